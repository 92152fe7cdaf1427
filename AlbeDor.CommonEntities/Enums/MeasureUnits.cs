/*
 * Length units stored as a byte, Millimeters 0 to Feet 5; each Description is a literal key equal
 * to the member name.
 */
using System.ComponentModel;

namespace AlbeDor.CommonEntities.Enums;

public enum MeasureUnits : byte

    {
        [Description("Millimeters")]
        Millimeters,
        [Description("Centimeters")]
        Centimeters,
        [Description("Meters")]
        Meters,
        [Description("Kilometers")]
        Kilometers,
        [Description("Inches")]
        Inches,
        [Description("Feet")]
        Feet
	}
