/*
 * Input interface kinds IP, UDP and USB, each with a Description.
 */
using System.ComponentModel;

namespace AlbeDor.Model.Enums
{
    public enum InputInterface
    {
        [Description("Ip")]
        IP,
        
        [Description("Udp")]
        Udp,
        
        [Description("Usb")]
        Usb
    }
}
