using AlbeDor.Mathematics;

namespace AlbeDor.CommonEntities.Drawable
{
    /// <summary>
    /// The light distribution: Candels[azimuth, polar] in cd for the AzimutAngles (C planes) and
    /// PolarAngles (0 is straight down) of the file, in degrees.
    /// </summary>
    public class LumPhotometry
    {
        public int PolarCount { get; set; }
        public int AzimutCount { get; set; }
        public float[] PolarAngles { get; set; }
        public float[] AzimutAngles { get; set; }
        public float[,] Candels { get; set; }

        public int LampNum { get; set; }
        public float Multiplier { get; set; } = 1;
        public float BallastCoeff { get; set; } = 1;

        /// <summary>
        /// 1 type C, 2 type B, 3 type A (IES).
        /// </summary>
        public int PhotometryType { get; set; }
        public string PhotometryTypeValue => PhotometryType switch
        {
            1 => "Type C",
            2 => "Type B",
            3 => "Type A",
            _ => string.Empty
        };

        public float[] DirectRatios { get; set; }
        public float DownwardFluxFraction { get; set; }
        public float LightOutputRatioLuminaire { get; set; }
        public float ColorTemperature { get; set; }
        public string ColorConstant { get; set; } = string.Empty;
        public string Distribution { get; set; } = string.Empty;
        public string Ballast { get; set; } = string.Empty;
        public string BallastCategory { get; set; } = string.Empty;
        public string FlashArea { get; set; } = string.Empty;

        public bool IsNearField { get; set; }
        public float D1 { get; set; }
        public float D2 { get; set; }
        public float D3 { get; set; }

        #region Set by LumDescriptor.GenerateTexture
        public float MaxCandels { get; set; }
        /// <summary>
        /// Luminaire flux integrated from the distribution, lm.
        /// </summary>
        public float Flux { get; set; }
        public float[] Texture { get; set; }
        public BoundingBox BoundingBox { get; set; }
        #endregion

        /// <summary>
        /// Intensity at azimuth c and polar angle gamma (degrees), interpolated linearly in both.
        /// Azimuths missing from a symmetric file are folded onto the ones given (one plane: all
        /// around; 0-90: each quadrant; 0-180: both halves); polar angles outside the table give 0.
        /// </summary>
        internal float GetCandela(float c, float gamma)
        {
            if (Candels == null || AzimutAngles == null || PolarAngles == null || AzimutAngles.Length == 0 || PolarAngles.Length == 0)
                return 0;

            if (gamma < PolarAngles[0] || gamma > PolarAngles[^1])
                return 0;

            c %= 360f;
            if (c < 0) c += 360f;

            var first = AzimutAngles[0];
            var last = AzimutAngles[^1];
            var span = last - first;
            if (AzimutAngles.Length > 1)
            {
                if (span <= 90f + 1e-3f)
                {
                    if (c > 180f) c = 360f - c;
                    if (c > 90f) c = 180f - c;
                }
                else if (span <= 180f + 1e-3f)
                {
                    if (c > 180f) c = 360f - c;
                }
            }

            int i0, i1;
            float t;
            if (AzimutAngles.Length == 1)
            {
                i0 = i1 = 0;
                t = 0;
            }
            else if (c <= first)
            {
                i0 = i1 = 0;
                t = 0;
            }
            else if (c >= last)
            {
                // A full circle wraps from the last plane back to the first one at 360.
                if (span > 180f + 1e-3f && last < 360f)
                {
                    i0 = AzimutAngles.Length - 1;
                    i1 = 0;
                    t = (c - last) / (360f - last + first);
                }
                else
                {
                    i0 = i1 = AzimutAngles.Length - 1;
                    t = 0;
                }
            }
            else
            {
                i0 = FindInterval(AzimutAngles, c);
                i1 = i0 + 1;
                t = (c - AzimutAngles[i0]) / (AzimutAngles[i1] - AzimutAngles[i0]);
            }

            var v0 = GetPolarCandela(i0, gamma);
            var v1 = i1 == i0 ? v0 : GetPolarCandela(i1, gamma);
            return v0 + (v1 - v0) * t;
        }

        private float GetPolarCandela(int azimuthIndex, float gamma)
        {
            if (PolarAngles.Length == 1)
                return Candels[azimuthIndex, 0];

            var j = FindInterval(PolarAngles, gamma);
            if (j >= PolarAngles.Length - 1)
                return Candels[azimuthIndex, PolarAngles.Length - 1];

            var range = PolarAngles[j + 1] - PolarAngles[j];
            var t = range > 0 ? (gamma - PolarAngles[j]) / range : 0;
            return Candels[azimuthIndex, j] + (Candels[azimuthIndex, j + 1] - Candels[azimuthIndex, j]) * t;
        }

        /// <summary>
        /// The last index whose angle is not above x, in an ascending table.
        /// </summary>
        private static int FindInterval(float[] angles, float x)
        {
            int lo = 0, hi = angles.Length - 1;
            while (lo < hi)
            {
                int mid = (lo + hi + 1) / 2;
                if (angles[mid] <= x) lo = mid;
                else hi = mid - 1;
            }
            return lo;
        }
    }
}
