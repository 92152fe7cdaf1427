/*
 * Output protocol choice: Art-Net or sACN.
 */
using System.ComponentModel;

namespace AlbeDor.Model.Enums
{
    public enum ProtocolType
    {
        [Description("ArtNet")]
        ArtNet,

        [Description("sACN")]
        SAcn
    }
}
