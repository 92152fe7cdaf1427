/*
 * Face culling choices; each Description is a literal key string, and None, value 0, is the
 * default.
 */
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums
{
    public enum CullMode : byte
    {
        [Description("CullMode_None")]
        None,
        [Description("CullMode_Front")]
        Front,
        [Description("CullMode_Back")]
        Back
    }
}
