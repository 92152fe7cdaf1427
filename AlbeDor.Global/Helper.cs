using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using AlbeDor.UI.Strings;

namespace AlbeDor.Global
{
    /// <summary>
    /// Helpers shared by every part: the running program's name and mode, enum lists and captions,
    /// hash helpers and small conversions.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Name of the running program's assembly: "AlbeDor" for the editor, "AlbeDor.Visualizer",
        /// "AlbeDor.Control"... The user's folders (LCFileManager) and the start-up registry value
        /// are kept under it.
        /// </summary>
        public static string ApplicationName { get; } =
            Assembly.GetEntryAssembly()?.GetName().Name ?? "AlbeDor";

        /// <summary>
        /// True only in the editor itself.
        /// </summary>
        public static bool IsAlbeDor => ApplicationName == "AlbeDor";

        /// <summary>
        /// Set at start-up from the command line; shows the developer tools of the rooms.
        /// </summary>
        public static bool IsDevelopingMode { get; set; }

        /// <summary>
        /// Shortest effect or unit on a timeline, in ticks (ms): one step of the 100-tick grid.
        /// </summary>
        public const long MinEffectDuration = 100;

        /// <summary>
        /// Numeric mask prefix of the property grid; the callers append the number of decimals.
        /// </summary>
        public const string FormatGeneral = "f";

        /// <summary>
        /// Set by the 3D engine when its Direct3D device was made with the debug layer.
        /// </summary>
        public static bool IsDx11DebugEnabled { get; set; }

        /// <summary>
        /// Writes the 16 elements of the matrix row by row from data[idx] on and moves idx past them.
        /// </summary>
        public static void AddMatrix(float[] data, ref int idx, System.Numerics.Matrix4x4 matrix)
        {
            data[idx++] = matrix.M11; data[idx++] = matrix.M12; data[idx++] = matrix.M13; data[idx++] = matrix.M14;
            data[idx++] = matrix.M21; data[idx++] = matrix.M22; data[idx++] = matrix.M23; data[idx++] = matrix.M24;
            data[idx++] = matrix.M31; data[idx++] = matrix.M32; data[idx++] = matrix.M33; data[idx++] = matrix.M34;
            data[idx++] = matrix.M41; data[idx++] = matrix.M42; data[idx++] = matrix.M43; data[idx++] = matrix.M44;
        }

        /// <summary>
        /// Pins the array until the returned handle is disposed; the handle converts to the address
        /// of the first element.
        /// </summary>
        public static PinnedArray GetIntPtr(Array array) => new PinnedArray(array);

        /// <summary>
        /// A rectangle in window pixels (origin top-left, Y down) as normalised device coordinates
        /// (-1..1, Y up): minimum is its bottom-left corner, maximum its top-right one.
        /// </summary>
        public static void Map2NDC(System.Numerics.Vector2 origin, System.Numerics.Vector2 size, System.Numerics.Vector2 windowSize,
            out System.Numerics.Vector2 minimum, out System.Numerics.Vector2 maximum)
        {
            minimum = new System.Numerics.Vector2(2f * origin.X / windowSize.X - 1f, 1f - 2f * (origin.Y + size.Y) / windowSize.Y);
            maximum = new System.Numerics.Vector2(2f * (origin.X + size.X) / windowSize.X - 1f, 1f - 2f * origin.Y / windowSize.Y);
        }

        /// <summary>
        /// Surface of a lamp's light distribution: iesData holds azimuthCount x polarCount intensities
        /// (one degree apart, row by polar angle from straight down). Each point lies along its
        /// direction at startDistance plus the intensity relative to the strongest one, turned by
        /// the orientation; the result is indexed [azimuth, polar].
        /// </summary>
        public static System.Numerics.Vector3[,] GetLightZoneData(float[] iesData, int azimuthCount, int polarCount,
            System.Numerics.Quaternion orientation, float startDistance)
        {
            var points = new System.Numerics.Vector3[azimuthCount, polarCount];
            var maximum = 0f;
            foreach (var value in iesData)
                maximum = Math.Max(maximum, value);
            for (int i = 0; i < azimuthCount; i++)
            {
                var azimuth = i * MathF.PI / 180f;
                for (int j = 0; j < polarCount; j++)
                {
                    var polar = j * MathF.PI / 180f;
                    var index = j * azimuthCount + i;
                    var intensity = maximum > 0 && index < iesData.Length ? iesData[index] / maximum : 0f;
                    var direction = new System.Numerics.Vector3(MathF.Sin(polar) * MathF.Cos(azimuth), -MathF.Cos(polar), MathF.Sin(polar) * MathF.Sin(azimuth));
                    points[i, j] = System.Numerics.Vector3.Transform(direction * (startDistance + intensity), orientation);
                }
            }
            return points;
        }

        /// <summary>
        /// Runs the action on every item of a sequence; a null sequence runs nothing.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            if (source == null)
                return;
            foreach (var item in source)
                action(item);
        }

        /// <summary>
        /// Each value once, in order, even where the enum gives a value a second name.
        /// </summary>
        public static List<T> GetEnumValues<T>() where T : struct, Enum
        {
            return Enum.GetValues<T>().Distinct().ToList();
        }

        /// <summary>
        /// The caption of an enum value: its [Description] names a UiStrings entry, read in the
        /// current UI culture. A value without a description, or whose entry is missing, shows its
        /// description or its name as it is.
        /// </summary>
        public static string GetEnumFriendlyName(this Enum value)
        {
            if (value == null)
                return string.Empty;

            var name = value.ToString();
            // A value with several names takes the description of whichever name has one.
            var description = value.GetType().GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => Equals(f.GetValue(null), value))
                .Select(f => f.GetCustomAttribute<DescriptionAttribute>()?.Description)
                .FirstOrDefault(d => !string.IsNullOrEmpty(d));
            if (string.IsNullOrEmpty(description))
                return name;

            return UiStrings.ResourceManager.GetString(description, UiStrings.Culture ?? CultureInfo.CurrentUICulture)
                   ?? description;
        }

        /// <summary>
        /// The enum value's name, e.g. for a parser key; a value with no name gives its number.
        /// </summary>
        public static string ConvertToString(this Enum value) => value.ToString();

        /// <summary>
        /// Written in the current culture, which is how the repository reads it back
        /// (DateTime.Parse).
        /// </summary>
        public static string DateTimeToString(DateTime dateTime) =>
            dateTime.ToString(CultureInfo.CurrentCulture);

        public static string GetDirectoryName(string path) => Path.GetDirectoryName(path);

        /// <summary>
        /// "#RRGGBB".
        /// </summary>
        public static string ToHexString(System.Drawing.Color color) =>
            $"#{color.R:X2}{color.G:X2}{color.B:X2}";

        #region Hash codes
        // Stable across runs (unlike HashCode.Combine), since the ids built from them are saved.

        public static int CombineHashCodes(int h1, int h2)
        {
            unchecked
            {
                return ((h1 << 5) + h1) ^ h2;
            }
        }

        /// <summary>
        /// Depends on the order of the values; null or empty gives 0.
        /// </summary>
        public static int GetArrayHashCode(int[] values) => GetListHashCode(values);

        public static int GetListHashCode(IEnumerable<int> values)
        {
            if (values == null)
                return 0;

            int hash = 0;
            foreach (var value in values)
                hash = CombineHashCodes(hash, value);
            return hash;
        }
        #endregion

        /// <summary>
        /// Natural order for names: digit runs compare by number, so "Lamp 2" comes before
        /// "Lamp 10"; text compares ignoring case.
        /// </summary>
        public static int AlphaNumComparator(string x, string y)
        {
            if (ReferenceEquals(x, y)) return 0;
            if (x == null) return -1;
            if (y == null) return 1;

            int i = 0, j = 0;
            while (i < x.Length && j < y.Length)
            {
                if (char.IsDigit(x[i]) && char.IsDigit(y[j]))
                {
                    int si = i, sj = j;
                    while (i < x.Length && char.IsDigit(x[i])) i++;
                    while (j < y.Length && char.IsDigit(y[j])) j++;
                    var nx = x.Substring(si, i - si).TrimStart('0');
                    var ny = y.Substring(sj, j - sj).TrimStart('0');
                    if (nx.Length != ny.Length)
                        return nx.Length.CompareTo(ny.Length);
                    int c = string.CompareOrdinal(nx, ny);
                    if (c != 0)
                        return c;
                }
                else
                {
                    int c = char.ToUpperInvariant(x[i]).CompareTo(char.ToUpperInvariant(y[j]));
                    if (c != 0)
                        return c;
                    i++;
                    j++;
                }
            }
            return (x.Length - i).CompareTo(y.Length - j);
        }
    }

    /// <summary>
    /// A pinned managed array (Helper.GetIntPtr). A value made from a bare address owns no pin.
    /// </summary>
    public readonly struct PinnedArray : IDisposable
    {
        private readonly System.Runtime.InteropServices.GCHandle _handle;
        private readonly IntPtr _address;

        public PinnedArray(Array array)
        {
            _handle = System.Runtime.InteropServices.GCHandle.Alloc(array, System.Runtime.InteropServices.GCHandleType.Pinned);
            _address = _handle.AddrOfPinnedObject();
        }

        private PinnedArray(IntPtr address)
        {
            _handle = default;
            _address = address;
        }

        public static implicit operator IntPtr(PinnedArray pinnedArray) => pinnedArray._address;

        public static implicit operator PinnedArray(IntPtr address) => new PinnedArray(address);

        public void Dispose()
        {
            if (_handle.IsAllocated)
                _handle.Free();
        }
    }
}
