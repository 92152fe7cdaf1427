/*
 * Two property grid converters read mask settings from the control descriptor found for a row.
 * MaskConverter returns the mask string, or an empty string when there is no descriptor.
 * MaskTypeConverter returns the matching DevExpress MaskType, or None when there is no descriptor.
 */
using DevExpress.Xpf.Editors;
using DevExpress.Xpf.PropertyGrid;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using System;

namespace AlbeDor.UI.Desktop.WPF.Converters.PropertyGridConverters
{
    public class MaskConverter : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var descriptor = GetControlDescriptor(value);
            return descriptor is null ? string.Empty : descriptor.Mask;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

    }

    public class MaskTypeConverter : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var descriptor = GetControlDescriptor(value);
            // The descriptor's mask type is converted by member name, so a name such as "Numeric"
            // becomes MaskType.Numeric. A name with no DevExpress counterpart makes Enum.Parse
            // throw.
            return descriptor is null
                ? MaskType.None
                : (MaskType)Enum.Parse(typeof(MaskType), descriptor.MaskType.ToString());
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }

    }
}
