/*
 * Gives DevExpress property grid rows the button command, the button title and the tick frequency
 * declared on a property through a ControlDescription attribute. Each concrete converter calls the
 * shared GetControlDescriptor with the row's RowData and reads one member of the result.
 * ConvertBack passes values through unchanged.
 */
using System;
using AlbeDor.ViewModel.Utils;
using System.ComponentModel;
using DevExpress.Xpf.PropertyGrid;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.UI.Desktop.WPF.Converters.PropertyGridConverters
{
    public class ActionConverter : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // When no descriptor is found, the action is null, but a Command is still built around
            // it.
            var action = GetControlDescriptor(value)?.Action;
            return new Command(action);
        }
        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }

    public class ActionTitleConverter : AttributeConverter
    {
        public override object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return GetControlDescriptor(value)?.ActionTitle;
        }

        public override object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value;
        }
    }


    public abstract class AttributeConverter : System.Windows.Data.IValueConverter
    {
        public abstract object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);
        public abstract object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture);


        /// <summary>
        /// A descriptor is found only when the row's Description is a CustomPropertyDescriptor. The
        /// attributes that TypeDescriptor reports are tried first, then the descriptor's own
        /// Attributes collection. Null is returned when neither holds a ControlDescription.
        /// </summary>
        protected ControlDescription GetControlDescriptor(object value)
        {
            if (value is RowData rd && rd.Description is CustomPropertyDescriptor desc)
            {
                // The TypeDescriptor lookup comes first, so an attribute it reports wins over one
                // found only in the member collection.
                if (TypeDescriptor.GetAttributes(desc)[typeof(ControlDescription)] is ControlDescription cd)
                {
                    return cd;
                }
                // 直接通过 MemberDescriptor.Attributes 获取自定义特性
                if (desc.Attributes[typeof(ControlDescription)] is ControlDescription custom)
                {
                    return custom;
                }
            }
            return null;
        }
    }
}
