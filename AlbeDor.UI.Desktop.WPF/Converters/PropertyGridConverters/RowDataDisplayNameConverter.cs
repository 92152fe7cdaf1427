/*
 * Reads the DisplayName of the row's control descriptor for the property grid, using an empty
 * string when no descriptor is found so the binding always gets text. ConvertBack returns the
 * value as is.
 */
using DevExpress.Xpf.PropertyGrid;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using System;

namespace AlbeDor.UI.Desktop.WPF.Converters.PropertyGridConverters
{
    public class RowDataDisplayNameConverter : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var descriptor = GetControlDescriptor(value);
            return descriptor?.DisplayName ?? string.Empty;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

}
