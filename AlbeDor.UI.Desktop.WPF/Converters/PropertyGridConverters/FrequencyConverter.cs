/*
 * Sets a property grid editor's tick frequency from the ControlDescription on the row, using 0.1
 * when the row has no such description.
 */
using System;
using DevExpress.Xpf.PropertyGrid;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;

namespace AlbeDor.UI.Desktop.WPF.Converters.PropertyGridConverters
{
    public class FrequencyConverter : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetControlDescriptor(value)?.TickFrequency ?? 0.1;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
}
