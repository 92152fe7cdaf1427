/*
 * Holds two enable-state converters for property grid rows. RowDataEnableConverter returns the
 * descriptor's IsEnabled, defaulting to true when none is found. VectorFieldEnableConverter uses
 * the converter parameter to choose the x, y or z flag of a ControlDescriptionVector3. Both treat
 * missing information as enabled.
 */
using DevExpress.Xpf.PropertyGrid;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Utils;
using System;
using System.ComponentModel;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters.PropertyGridConverters
{
    public class RowDataEnableConverter : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var descriptor = GetControlDescriptor(value);
            return descriptor?.IsEnabled ?? true;
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }
    /// <summary>
    /// Implements IValueConverter directly instead of deriving from AttributeConverter, and has its
    /// own GetControlDescriptor that looks only for ControlDescriptionVector3.
    /// </summary>
    public class VectorFieldEnableConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var descriptor = GetControlDescriptor(value);

            // Null description means we don't care, so return true
            if (descriptor is null)
                return true;

            var param = parameter as string;

            // No parameter means we don't care
            // return true
            if (param is null)
                return true;

            // Parameter matching ignores case, so "X" and "x" both select IsXFieldEnabled; any
            // other string leaves the field enabled.
            if (param.Equals("x", StringComparison.InvariantCultureIgnoreCase))
            {
                return descriptor.IsXFieldEnabled;
            }
            if (param.Equals("y", StringComparison.InvariantCultureIgnoreCase))
            {
                return descriptor.IsYFieldEnabled;
            }
            if (param.Equals("z", StringComparison.InvariantCultureIgnoreCase))
            {
                return descriptor.IsZFieldEnabled;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
        protected ControlDescriptionVector3 GetControlDescriptor(object value)
        {
            var rowData = value as DevExpress.Xpf.PropertyGrid.RowData;
            if (rowData is not null)
            {
                var prop = rowData.Description as CustomPropertyDescriptor;
                // The attribute is taken from what TypeDescriptor reports for the descriptor
                // object, falling back to the descriptor's own Attributes. Anything other than a
                // RowData with a CustomPropertyDescriptor yields null.
                if (prop is not null)
                    return (ControlDescriptionVector3)(TypeDescriptor.GetAttributes(prop)[typeof(ControlDescriptionVector3)] ?? prop.Attributes[typeof(ControlDescriptionVector3)]);
            }
            return null;
        }
    }

}
