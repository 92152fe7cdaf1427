namespace AlbeDor.CommonEntities.Color
{
    /// <summary>
    /// Blends the colour of an upper track (b) onto the colour below it (a). The mixing mode is
    /// the model's Mixing enum, read by member name: Normal, Dissolve, Darken, Multiply, Lighten,
    /// LastReceived.
    /// </summary>
    public static class ColorBlending
    {
        /// <summary>
        /// The mode gives the blended colour and opacity (0-1) how far the result moves from a
        /// towards it. Dissolve takes b whole for a share of the calls equal to opacity;
        /// LastReceived always takes b; an unknown mode blends as Normal.
        /// </summary>
        public static CompositeColor Blend<TMixing>(CompositeColor a, CompositeColor b, TMixing mixing, float opacity)
            where TMixing : struct, Enum
        {
            switch (mixing.ToString())
            {
                case "Dissolve":
                    return LCRandom.RandomNext(100) < opacity * 100 ? b : a;
                case "Darken":
                    return CompositeColor.Lerp(a, Channels(a, b, Math.Min), opacity);
                case "Multiply":
                    return CompositeColor.Lerp(a, Channels(a, b, (x, y) => x * y / 255), opacity);
                case "Lighten":
                    return CompositeColor.Lerp(a, Channels(a, b, Math.Max), opacity);
                case "LastReceived":
                    return b;
                default:
                    return CompositeColor.Lerp(a, b, opacity);
            }
        }

        /// <summary>
        /// CCT is a temperature, so it follows b rather than being combined.
        /// </summary>
        private static CompositeColor Channels(CompositeColor a, CompositeColor b, Func<int, int, int> op)
        {
            return new CompositeColor(
                (byte)op(a.Red, b.Red),
                (byte)op(a.Green, b.Green),
                (byte)op(a.Blue, b.Blue),
                (byte)op(a.Amber, b.Amber),
                b.CCT,
                (byte)op(a.White, b.White));
        }
    }
}
