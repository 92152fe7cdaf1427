/*
 * Maps between the addressing order enum and the canvas animation enum for WPF bindings,
 * translating LeftToRight and Snake to the member of the same name in each direction. A value of
 * any other type, or any other enum member, passes through unchanged.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using AlbeDor.Model.Entities.Addressing.CreationParams;
using static AlbeDor.UI.Desktop.WPF.Views.Controls.RasterCanvas;
using static AlbeDor.Model.Entities.Addressing.CreationParams.AddressingCreationParams;

namespace AlbeDor.UI.Desktop.WPF.Converters;

public class AddressingOrderTypeToAnimationTypeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not OrderTypes order)
            return value;

        // For an unmatched OrderTypes member the result is still that OrderTypes value, so the
        // target receives the source enum rather than an AnimationTypes.
        return order switch
        {
            OrderTypes.LeftToRight => AnimationTypes.LeftToRight,
            OrderTypes.Snake => AnimationTypes.Snake,
            _ => value
        };
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is not AnimationTypes animationType)
            return value;

        return animationType switch
        {
            AnimationTypes.LeftToRight => OrderTypes.LeftToRight,
            AnimationTypes.Snake => OrderTypes.Snake,
            _ => value,
        };
    }
}
