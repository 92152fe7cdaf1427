using AlbeDor.CommonEntities.Settings;
using AlbeDor.Mathematics;
using System.Numerics;

namespace AlbeDor.CommonEntities.Drawable
{
    /// <summary>
    /// A luminaire read from a photometric file (IES, EULUMDAT, CIBSE): its description, its
    /// shape and its light distribution, plus the distribution sampled into a texture for the
    /// engine.
    /// </summary>
    public class LumDescriptor
    {
        public string FileName { get; set; }
        public string Manufacturer { get; set; } = string.Empty;

        /// <summary>
        /// Luminous flux of one lamp, lm.
        /// </summary>
        public float LightFlux { get; set; }

        /// <summary>
        /// Input power, W.
        /// </summary>
        public float Power { get; set; }

        public LumDefinition Definition { get; set; } = new LumDefinition();
        public LumGeometry Geometry { get; set; } = new LumGeometry();
        public LumPhotometry Photometry { get; set; } = new LumPhotometry();

        /// <summary>
        /// Samples the candela table into Photometry.Texture, one value per degree of azimuth (C,
        /// LumSettings.IESTextureXResolution columns) and per polar angle from 0 (straight down)
        /// to 180 (LumSettings.IESTextureYResolution rows): Texture[polar * columns + azimuth], in
        /// cd. Also sets MaxCandels, the luminaire flux (Photometry.Flux) and the bounds of the
        /// photometric solid scaled to a maximum of 1 (Photometry.BoundingBox).
        /// </summary>
        public void GenerateTexture()
        {
            var ph = Photometry;
            if (ph.Candels == null || ph.AzimutAngles == null || ph.PolarAngles == null ||
                ph.Candels.GetLength(0) == 0 || ph.Candels.GetLength(1) == 0)
            {
                ph.Texture = null;
                return;
            }

            ph.MaxCandels = 0;
            foreach (var value in ph.Candels)
                ph.MaxCandels = Math.Max(ph.MaxCandels, value);

            const int columns = LumSettings.IESTextureXResolution;
            const int rows = LumSettings.IESTextureYResolution;
            var texture = new float[columns * rows];
            var polarStep = 180f / (rows - 1);
            var azimuthStep = 360f / columns;
            var flux = 0.0;
            var min = Vector3.Zero;
            var max = Vector3.Zero;

            for (int p = 0; p < rows; p++)
            {
                var gamma = p * polarStep;
                var gammaRad = LCMath.ToRadians(gamma);
                for (int a = 0; a < columns; a++)
                {
                    var c = a * azimuthStep;
                    var intensity = ph.GetCandela(c, gamma);
                    texture[p * columns + a] = intensity;

                    flux += intensity * Math.Sin(gammaRad);

                    if (ph.MaxCandels > 0)
                    {
                        var cRad = LCMath.ToRadians(c);
                        var direction = new Vector3(
                            MathF.Sin(gammaRad) * MathF.Cos(cRad),
                            -MathF.Cos(gammaRad),
                            MathF.Sin(gammaRad) * MathF.Sin(cRad));
                        var point = direction * (intensity / ph.MaxCandels);
                        min = Vector3.Min(min, point);
                        max = Vector3.Max(max, point);
                    }
                }
            }

            ph.Texture = texture;
            ph.Flux = (float)(flux * LCMath.ToRadians(polarStep) * LCMath.ToRadians(azimuthStep));
            ph.BoundingBox = new BoundingBox(min, max);
        }
    }
}
