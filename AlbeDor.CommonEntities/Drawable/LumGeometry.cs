using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Settings;
using System.Numerics;

namespace AlbeDor.CommonEntities.Drawable
{
    /// <summary>
    /// Size and shape of the luminaire and of its luminous area, and the tilt table.
    /// </summary>
    public class LumGeometry
    {
        public float Width { get; set; }
        public float Length { get; set; }
        public float Height { get; set; }

        public float LumAreaBase { get; set; }
        public float LumAreaSide { get; set; }
        public float LumAreaEnd { get; set; }

        public LumShapes Shape { get; set; } = LumShapes.Unknown;

        /// <summary>
        /// True when the file gives sizes in metres.
        /// </summary>
        public bool MetricSys { get; set; }
        public string MetricSysValue => MetricSys ? "Meters" : "Feet";

        public int SetsOfLamps { get; set; }

        public bool IsTilt { get; set; }
        public int TiltOrientation { get; set; }
        public int TiltAnglesCount { get; set; }
        public float[] TiltAngles { get; set; }
        public float[] TiltMultipliers { get; set; }

        /// <summary>
        /// Direction of the polar angle 0 in the luminaire's space.
        /// </summary>
        public Vector3 PrimaryDirection { get; set; } = LumSettings.DefaultLumDirection;
    }
}
