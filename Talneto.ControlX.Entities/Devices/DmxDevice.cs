/*
 * Holds a fixed five-byte frame header in a read-only field.
 */
using System.Text.Json.Serialization;


namespace Talneto.ControlX.Entities.Devices
{
    public class DmxDevice
    {
        private readonly byte[] _frameStart
             = new byte[]
             {
                 0x7E,
                 0x06,
                 0x01,
                 0x02,
                 0x00
             };


    }
}
