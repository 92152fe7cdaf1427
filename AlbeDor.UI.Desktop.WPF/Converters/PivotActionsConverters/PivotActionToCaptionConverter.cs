/*
 * Turns a PivotActions or CustomShaderAction value into its localized caption from
 * Strings.Resources, for one-way display.
 */
using AlbeDor.ViewModel.DialogWindows.ChangeEffect;
using AlbeDor.ViewModel.Utils;
using System;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters.PivotActionsConverters
{
    public class PivotActionToCaptionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            if (value is not null)
            {
                // Both enum checks run in sequence. A PivotActions member without a case falls
                // through the second check, which can't match it, to the empty string.
                if (value is PivotActions outVal)
                {
                    switch(outVal)
                    {
                        case PivotActions.Reset:
                            return Strings.Resources.ResetPivot;
                        case PivotActions.ToCenterGroup: 
                            return Strings.Resources.PivotToCenter;
                    }
                }
                if (value is CustomShaderAction custom)
                {
                    switch (custom)
                    {
                        case CustomShaderAction.Default:
                            return Strings.Resources.Default;
                        case CustomShaderAction.OpenInEditor:
                            return Strings.Resources.ShaderOpenEditor; 
                        case CustomShaderAction.Refresh:
                            return Strings.Resources.Refresh;
                    }
                }
            }
            // Null, other types and unlisted members all display as an empty caption.
            return string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // UnsetValue tells the binding engine not to write anything back to the source.
            return System.Windows.DependencyProperty.UnsetValue;
        }
    }

}
