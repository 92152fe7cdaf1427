using System;
using System.Globalization;
using System.Linq;
using System.Numerics;

namespace AlbeDor.ShaderEffects.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Reads "&lt;0.5, 1&gt;" or "0.5,1" (invariant culture); null when the text does not hold two
        /// numbers.
        /// </summary>
        public static Vector2? ToVector2(this string text, params string[] separators)
        {
            var values = ToFloats(text, separators);
            return values is { Length: 2 } ? new Vector2(values[0], values[1]) : null;
        }

        /// <summary>
        /// Reads "&lt;1, 0.5, 0, 1&gt;" or "1,0.5,0,1" (invariant culture); null when the text does not
        /// hold four numbers.
        /// </summary>
        public static Vector4? ToVector4(this string text, params string[] separators)
        {
            var values = ToFloats(text, separators);
            return values is { Length: 4 } ? new Vector4(values[0], values[1], values[2], values[3]) : null;
        }

        static float[]? ToFloats(string text, string[] separators)
        {
            if (string.IsNullOrWhiteSpace(text))
                return null;
            var parts = text.Trim().TrimStart('<').TrimEnd('>')
                .Split(separators, StringSplitOptions.TrimEntries);
            var values = new float[parts.Length];
            for (var i = 0; i < parts.Length; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]))
                    return null;
            }
            return values;
        }
    }
}
