/*
 * Supplies the NullText of the row's control descriptor to the property grid, or null when no
 * descriptor is found. ConvertBack passes the value through unchanged.
 */
using DevExpress.Xpf.PropertyGrid;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using System;

namespace AlbeDor.UI.Desktop.WPF.Converters.PropertyGridConverters
{
    public class NullTextConverter : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var descriptor =GetControlDescriptor(value);
            return descriptor?.NullText;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

}
