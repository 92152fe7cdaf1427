/*
 * Property grid converter that exposes the ItemSource of the control descriptor that the inherited
 * GetControlDescriptor finds for the bound value, or null when none is found. ConvertBack returns
 * the edited value unchanged.
 */
using DevExpress.Xpf.PropertyGrid;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using System;

namespace AlbeDor.UI.Desktop.WPF.Converters.PropertyGridConverters
{
    public class ItemSourceConverter : AttributeConverter  
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var descriptor = GetControlDescriptor(value);
            return descriptor?.ItemSource;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

}
