/*
 * Gives the Minimum of the control descriptor found for the bound row, falling back to 0 when no
 * descriptor exists, so a bound editor always gets a number. Edits pass back unchanged.
 */
using DevExpress.Xpf.PropertyGrid;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using System;

namespace AlbeDor.UI.Desktop.WPF.Converters.PropertyGridConverters
{
    public class MinimumConverter : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var descriptor = GetControlDescriptor(value);
            return descriptor?.Minimum??0;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

}
