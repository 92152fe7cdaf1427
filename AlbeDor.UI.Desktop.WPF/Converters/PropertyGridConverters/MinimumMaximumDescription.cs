/*
 * Builds a one-way range caption from the row's control descriptor: the localized Range label
 * followed by the minimum and maximum. A missing descriptor shows both bounds as 0.
 */
using DevExpress.Xpf.PropertyGrid;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using System;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters.PropertyGridConverters
{
    [ValueConversion(typeof(object), typeof(string))]
    public class MinimumMaximumDescription : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var maximum = GetControlDescriptor(value)?.Maximum?? 0;
            var minimum = GetControlDescriptor(value)?.Minimum?? 0;
            // Bounds are rounded to two places and printed as float in the current culture. For
            // example, 0.125 and 10 give ": 0.12 - 10", because Math.Round rounds a midpoint to
            // the even digit.
            return $"{UI.Strings.Resources.Range}: {(float)Math.Round(minimum, 2)} - {(float)Math.Round(maximum, 2)}";
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException("MinimumMaximumDescription.ConvertBack");
        }
    }

}
