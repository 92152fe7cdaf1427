namespace AlbeDor.CommonEntities.Color
{
    /// <summary>
    /// One colour channel of a lamp, written in catalogues as a band such as "R_650" (code, then
    /// optionally the wavelength or temperature) or as the code alone ("R").
    /// </summary>
    public class LampColor
    {
        public LampColor(ColorCodes colorCode)
        {
            ColorCode = colorCode;
            Band = GetCode(colorCode);
        }

        /// <summary>
        /// The code before '_' is, in any case, a short code as GetCode writes it ("R", "WW",
        /// "_5000K"), a ColorCodes name ("Green") or "A" for amber; "W_3000", "W_4000", "W_5000" name
        /// the whites by temperature. A code that names no channel gives a ColorCode that matches
        /// none (-1).
        /// </summary>
        public LampColor(string band)
        {
            Band = band ?? string.Empty;
            var parts = Band.Split('_', 2);
            var code = parts[0].Length == 0 ? Band : parts[0];
            var suffix = parts.Length > 1 ? parts[1] : string.Empty;

            if (code.Equals("A", StringComparison.OrdinalIgnoreCase))
                ColorCode = ColorCodes.Amber;
            else if (code.Equals("W", StringComparison.OrdinalIgnoreCase) && suffix == "3000")
                ColorCode = ColorCodes.White3000;
            else if (code.Equals("W", StringComparison.OrdinalIgnoreCase) && suffix == "4000")
                ColorCode = ColorCodes.White4000;
            else if (code.Equals("W", StringComparison.OrdinalIgnoreCase) && suffix == "5000")
                ColorCode = ColorCodes.White5000;
            else if (Enum.GetValues<ColorCodes>().Where(c => GetCode(c).Equals(code, StringComparison.OrdinalIgnoreCase)).ToList() is [var shortCode])
                ColorCode = shortCode;
            else if (Enum.TryParse<ColorCodes>(code, true, out var colorCode) && Enum.IsDefined(colorCode))
                ColorCode = colorCode;
            else
                ColorCode = (ColorCodes)(-1);
        }

        public ColorCodes ColorCode { get; }

        /// <summary>
        /// The text the channel was read from, or its code.
        /// </summary>
        public string Band { get; }

        public override string ToString() => Band;

        internal static bool IsWhite(ColorCodes code) =>
            code is ColorCodes.White3000 or ColorCodes.White4000 or ColorCodes.White5000;

        /// <summary>
        /// One fixed short code per channel, read back by the band constructor.
        /// </summary>
        private static string GetCode(ColorCodes code) => code switch
        {
            ColorCodes.Red => "R",
            ColorCodes.Green => "G",
            ColorCodes.Blue => "B",
            ColorCodes.Amber => "Amber",
            ColorCodes.Cian => "C",
            ColorCodes.White3000 => "WW",
            ColorCodes.White4000 => "W",
            ColorCodes.White5000 => "_5000K",
            _ => code.ToString()
        };
    }
}
