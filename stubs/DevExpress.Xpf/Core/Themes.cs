// Plain stand-in for the DevExpress.Xpf.Core theme types (not served by any registry): thin types
// that let the project's code compile and run; no vendor code. A theme here is a name with a colour
// palette; applying it puts the palette's colours into the application resources as brushes under
// their palette keys.
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace DevExpress.Xpf.Core
{
    public static class CompatibilitySettings
    {
        public static bool UseLightweightThemes { get; set; }
    }

    public class LightweightTheme
    {
        public static readonly LightweightTheme Win11Dark = new LightweightTheme("Win11Dark", "Windows 11 Dark", new Dictionary<string, Color>());

        public LightweightTheme(string name, string caption, IDictionary<string, Color> palette)
        {
            Name = name;
            Caption = caption;
            Palette = new Dictionary<string, Color>(palette);
        }

        public string Name { get; }
        public string Caption { get; }
        public IReadOnlyDictionary<string, Color> Palette { get; }

        /// <summary>A theme with the base theme's palette and the given colours replacing or adding entries.</summary>
        public static LightweightTheme OverridePalette(LightweightTheme baseTheme, string name, bool supportBurgerCustomColors,
            string caption, IDictionary<string, Color> overriddenPalette)
        {
            var palette = new Dictionary<string, Color>();
            foreach (var pair in baseTheme.Palette)
                palette[pair.Key] = pair.Value;
            foreach (var pair in overriddenPalette)
                palette[pair.Key] = pair.Value;
            return new LightweightTheme(name, caption, palette);
        }
    }

    public static class LightweightThemeManager
    {
        private static readonly Dictionary<string, LightweightTheme> _themes = new Dictionary<string, LightweightTheme>
        {
            { LightweightTheme.Win11Dark.Name, LightweightTheme.Win11Dark }
        };

        public static void RegisterTheme(LightweightTheme theme) => _themes[theme.Name] = theme;

        public static LightweightTheme GetTheme(string name) => name != null && _themes.TryGetValue(name, out var theme) ? theme : null;
    }

    public static class ApplicationThemeHelper
    {
        private static string _applicationThemeName;

        /// <summary>
        /// Setting the name of a registered theme puts its palette into Application.Current's
        /// resources as SolidColorBrushes keyed by the palette names.
        /// </summary>
        public static string ApplicationThemeName
        {
            get => _applicationThemeName;
            set
            {
                _applicationThemeName = value;
                var theme = LightweightThemeManager.GetTheme(value);
                var resources = Application.Current?.Resources;
                if (theme == null || resources == null)
                    return;
                foreach (var pair in theme.Palette)
                    resources[pair.Key] = new SolidColorBrush(pair.Value);
            }
        }
    }
}
