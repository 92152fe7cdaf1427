/*
 * Picks a geometry resource for a CustomShaderAction, searching from the application's main window
 * so that both window and application resources are reached.
 */
using AlbeDor.ViewModel.DialogWindows.ChangeEffect;
using AlbeDor.ViewModel.Utils;
using System;
using System.Windows;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters.PivotActionsConverters
{
    public class PivotActionToPathConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value is not null)
            {
                if (value is CustomShaderAction custom)
                {
                    switch (custom)
                    {
                        case CustomShaderAction.Default:
                            // The null-conditional chain yields null when there is no current
                            // application or main window, and TryFindResource yields null for a
                            // missing key.
                            return System.Windows.Application.Current?.MainWindow?.TryFindResource("ByDefault");
                        case CustomShaderAction.OpenInEditor:
                            return System.Windows.Application.Current?.MainWindow?.TryFindResource("EditShader");
                        case CustomShaderAction.Refresh:
                            return System.Windows.Application.Current?.MainWindow?.TryFindResource("RefreshGeometry");
                    }
                }
            }
            // PivotActions values, null and other types get an empty string rather than a
            // resource.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }

}
