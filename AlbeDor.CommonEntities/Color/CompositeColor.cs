using System.Globalization;
using System.Numerics;

namespace AlbeDor.CommonEntities.Color
{
    /// <summary>
    /// The colour a lamp is driven with: red, green, blue, amber, colour temperature (CCT) and
    /// white channels, 0-255 each. A struct, so arrays of it are frame buffers.
    /// </summary>
    public struct CompositeColor : IEquatable<CompositeColor>
    {
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        public byte Amber { get; set; }
        /// <summary>
        /// Temperature of the white channel, 0 warm to 255 cold.
        /// </summary>
        public byte CCT { get; set; }
        public byte White { get; set; }

        public CompositeColor(byte red, byte green, byte blue, byte amber = 0, byte cct = 0, byte white = 0)
        {
            Red = red;
            Green = green;
            Blue = blue;
            Amber = amber;
            CCT = cct;
            White = white;
        }

        public static CompositeColor BlackColor => new(0, 0, 0);
        public static CompositeColor WhiteColor => new(255, 255, 255);
        public static CompositeColor RedColor => new(255, 0, 0);
        public static CompositeColor GreenColor => new(0, 255, 0);
        public static CompositeColor BlueColor => new(0, 0, 255);
        public static CompositeColor CyanColor => new(0, 255, 255);
        public static CompositeColor MagentaColor => new(255, 0, 255);
        public static CompositeColor AmberColor => new(0, 0, 0, 255);
        /// <summary>
        /// Every channel full.
        /// </summary>
        public static CompositeColor Max => new(255, 255, 255, 255, 255, 255);

        #region Mixing

        public static CompositeColor Lerp(CompositeColor a, CompositeColor b, float t)
        {
            return new CompositeColor(
                LerpChannel(a.Red, b.Red, t),
                LerpChannel(a.Green, b.Green, t),
                LerpChannel(a.Blue, b.Blue, t),
                LerpChannel(a.Amber, b.Amber, t),
                LerpChannel(a.CCT, b.CCT, t),
                LerpChannel(a.White, b.White, t));
        }

        public CompositeColor LerpToBlack(float t) => Lerp(this, BlackColor, t);

        public CompositeColor LerpFromBlack(float t) => Lerp(BlackColor, this, t);

        /// <summary>
        /// Scales every channel except CCT, which is a temperature, not a level.
        /// </summary>
        public CompositeColor Multiply(float factor)
        {
            return new CompositeColor(Scale(Red, factor), Scale(Green, factor), Scale(Blue, factor),
                Scale(Amber, factor), CCT, Scale(White, factor));
        }

        public static CompositeColor operator *(CompositeColor color, float factor) => color.Multiply(factor);

        /// <summary>
        /// The colour as a lamp with these colour channels shows it: channels it has no emitter
        /// for are off. Every white channel code drives White.
        /// </summary>
        public CompositeColor GetLampColor(IEnumerable<LampColor> lampColors)
        {
            if (lampColors == null)
                return this;

            var codes = lampColors.Select(x => x.ColorCode).ToList();
            var hasWhite = codes.Any(LampColor.IsWhite);
            return new CompositeColor(
                codes.Contains(ColorCodes.Red) ? Red : (byte)0,
                codes.Contains(ColorCodes.Green) ? Green : (byte)0,
                codes.Contains(ColorCodes.Blue) ? Blue : (byte)0,
                codes.Contains(ColorCodes.Amber) ? Amber : (byte)0,
                hasWhite ? CCT : (byte)0,
                hasWhite ? White : (byte)0);
        }

        /// <summary>
        /// True when a lamp with these colour channels can show the colour: every lit channel has
        /// its emitter.
        /// </summary>
        public bool Contains(IEnumerable<LampColor> lampColors) => GetLampColor(lampColors) == this;

        /// <summary>
        /// The RGB seen when all channels are lit together: amber adds (255, 191, 0), white adds
        /// a white tinted by CCT from warm (255, 180, 110) to cold (200, 220, 255).
        /// </summary>
        public RGB CalculateResultColor()
        {
            var v = ToVector4();
            return new RGB(ToByte(v.X * 255f), ToByte(v.Y * 255f), ToByte(v.Z * 255f));
        }

        /// <summary>
        /// CalculateResultColor as 0-1 channels with alpha 1.
        /// </summary>
        public Vector4 ToVector4()
        {
            var t = CCT / 255f;
            var whiteTint = Vector3.Lerp(new Vector3(255, 180, 110), new Vector3(200, 220, 255), t) / 255f;
            var w = White / 255f;
            var a = Amber / 255f;
            var r = Red / 255f + a + w * whiteTint.X;
            var g = Green / 255f + a * (191f / 255f) + w * whiteTint.Y;
            var b = Blue / 255f + w * whiteTint.Z;
            return new Vector4(Math.Min(r, 1f), Math.Min(g, 1f), Math.Min(b, 1f), 1f);
        }

        #endregion

        #region HSB

        /// <summary>
        /// Hue 0-359, saturation and brightness 0-100 of the red, green and blue channels, rounded.
        /// </summary>
        public void GetHSB(ref int hue, ref byte saturation, ref byte brightness)
        {
            float r = Red / 255f, g = Green / 255f, b = Blue / 255f;
            var max = Math.Max(r, Math.Max(g, b));
            var min = Math.Min(r, Math.Min(g, b));
            var delta = max - min;

            brightness = (byte)MathF.Round(max * 100f);
            saturation = (byte)MathF.Round(max <= 0 ? 0 : delta / max * 100f);
            if (delta <= 0)
            {
                hue = 0;
                return;
            }

            float h;
            if (max == r)
                h = 60f * (((g - b) / delta) % 6f);
            else if (max == g)
                h = 60f * ((b - r) / delta + 2f);
            else
                h = 60f * ((r - g) / delta + 4f);
            hue = ((int)MathF.Round(h) + 360) % 360;
        }

        /// <summary>
        /// Red, green and blue 0-255 from hue 0-360, saturation and value 0-100, as GetHSB gives them.
        /// </summary>
        public static void HsvToRgb(out float r, out float g, out float b, float h, float s, float v)
        {
            h = ((h % 360f) + 360f) % 360f;
            s /= 100f;
            v /= 100f;
            var c = v * s;
            var x = c * (1 - Math.Abs((h / 60f) % 2f - 1));
            var m = v - c;
            float r1, g1, b1;
            if (h < 60) { r1 = c; g1 = x; b1 = 0; }
            else if (h < 120) { r1 = x; g1 = c; b1 = 0; }
            else if (h < 180) { r1 = 0; g1 = c; b1 = x; }
            else if (h < 240) { r1 = 0; g1 = x; b1 = c; }
            else if (h < 300) { r1 = x; g1 = 0; b1 = c; }
            else { r1 = c; g1 = 0; b1 = x; }
            r = (r1 + m) * 255f;
            g = (g1 + m) * 255f;
            b = (b1 + m) * 255f;
        }

        #endregion

        #region Text

        /// <summary>
        /// "R;G;B;A;CCT;W", as FromString reads it.
        /// </summary>
        public override string ToString() => $"{Red};{Green};{Blue};{Amber};{CCT};{White}";

        /// <summary>
        /// Reads ToString's form; missing trailing channels are 0.
        /// </summary>
        public static CompositeColor FromString(string value)
        {
            var parts = (value ?? string.Empty).Split(';', StringSplitOptions.TrimEntries);
            byte Part(int i) => i < parts.Length && byte.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out var b) ? b : (byte)0;
            return new CompositeColor(Part(0), Part(1), Part(2), Part(3), Part(4), Part(5));
        }

        #endregion

        #region Equality

        public bool Equals(CompositeColor other) =>
            Red == other.Red && Green == other.Green && Blue == other.Blue &&
            Amber == other.Amber && CCT == other.CCT && White == other.White;

        public override bool Equals(object obj) => obj is CompositeColor other && Equals(other);

        public override int GetHashCode() => HashCode.Combine(Red, Green, Blue, Amber, CCT, White);

        public static bool operator ==(CompositeColor a, CompositeColor b) => a.Equals(b);
        public static bool operator !=(CompositeColor a, CompositeColor b) => !a.Equals(b);

        #endregion

        private static byte LerpChannel(byte a, byte b, float t) => ToByte(a + (b - a) * t);

        private static byte Scale(byte value, float factor) => ToByte(value * factor);

        private static byte ToByte(float value) => (byte)Math.Clamp(MathF.Round(value), 0f, 255f);
    }
}
