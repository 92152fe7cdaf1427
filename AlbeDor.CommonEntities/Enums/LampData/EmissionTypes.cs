/*
 * Byte-backed emission kinds with literal Description keys: Spotlight (0) and DirectView (1).
 */
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums.LampData;

public enum EmissionTypes : byte    
{
    [Description("Spotlight")]
    Spotlight,

    [Description("DirectView")]
    DirectView,
}
