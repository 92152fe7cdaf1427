/*
 * Builds and activates the application's colour theme, then loads the shared styles. ApplyTheme
 * switches DevExpress to lightweight themes and overrides chosen palette entries of Win11Dark with
 * fixed colours. It registers the result as CustomTheme and makes it the application theme by that
 * name. Finally it merges AppResources.xaml into the application resources, so a current
 * Application object must already exist when this runs.
 */
using DevExpress.Xpf.Core;
using System.Collections.Generic;
using System.Windows.Media;

namespace AlbeDor.UI.Desktop.WPF.Themes
{
    public static class AppThemeHelper
    {
        public static void ApplyTheme()
        {
            CompatibilitySettings.UseLightweightThemes = true;
            // Each key names a palette entry of the base theme, and each value is parsed as
            // #AARRGGBB, so the first byte is opacity: #17ffffff is white at 0x17/255, about 9%
            // opaque, and #64ffffff is about 39%.
            var overriddenPalette = new Dictionary<string, Color>
            {
                //背景
                { "WindowBackground", (Color)ColorConverter.ConvertFromString("#ff02111d") },

                //边界
                { "Border", (Color)ColorConverter.ConvertFromString("#407d7d7d") },

                { "PanelBorder", (Color)ColorConverter.ConvertFromString("#FF606060") },

                { "PanelBackground", (Color)ColorConverter.ConvertFromString("#ff293038") },

                { "Editor.Background", (Color)ColorConverter.ConvertFromString("#ff293038") },

                //背景
                { "Control.Background", (Color)ColorConverter.ConvertFromString("#ff293038") },

                { "FlyoutBackground", (Color)ColorConverter.ConvertFromString("#ff293038") },

                // 按钮的样式
                { "Button.SimpleButtonBackground", (Color)ColorConverter.ConvertFromString("#17ffffff") },

                { "Button.HoverBackground", (Color)ColorConverter.ConvertFromString("#26ffffff") },

                { "Button.SimpleButtonHoverBorder", (Color)ColorConverter.ConvertFromString("#32ffffff") },

                { "Button.CheckedBackground", (Color)ColorConverter.ConvertFromString("#48ffffff") },

                { "Button.CheckedBorder", (Color)ColorConverter.ConvertFromString("#64ffffff") }
            };


            LightweightTheme overriddenTheme = LightweightTheme.OverridePalette(
                baseTheme: LightweightTheme.Win11Dark, 
                name: "CustomTheme",
                supportBurgerCustomColors: false,
                caption: "Custom Theme",
                overriddenPalette
                
                ); 

            // The theme is registered before its name is assigned, because the application theme
            // is selected by the registered name.
            LightweightThemeManager.RegisterTheme(overriddenTheme);
            ApplicationThemeHelper.ApplicationThemeName = overriddenTheme.Name;

            // The brushes, styles, templates and icons the views and their code look up.
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(new System.Windows.ResourceDictionary
            {
                Source = new System.Uri("pack://application:,,,/AlbeDor.UI.Desktop.WPF;component/Styles/AppResources.xaml", System.UriKind.Absolute)
            });
        }
    }
}
