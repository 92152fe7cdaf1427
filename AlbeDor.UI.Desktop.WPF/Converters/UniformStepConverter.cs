/*
 * Picks a slider step for a shader uniform's view model. Enum uniforms step by 1. Otherwise the
 * step is one hundredth of the parsed Minimum–Maximum range, capped at 1. The conversion is
 * one-way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using AlbeDor.ShaderEffects.LCShaders;
using AlbeDor.ViewModel.PropertyGridItems.Effects.Shaders;

namespace AlbeDor.UI.Desktop.WPF.Converters
{
    public class UniformStepConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is UniformViewModel vm)
            {
                if (vm.UniformType == LCUniformType.Enum)
                {
                    // Enums step by whole values. This branch returns an int, while the other
                    // paths return a float.
                    return 1;
                }

                if (float.TryParse(vm.Minimum, NumberStyles.Float, CultureInfo.InvariantCulture, out float minVal) &&
                    float.TryParse(vm.Maximum, NumberStyles.Float, CultureInfo.InvariantCulture, out float maxVal))
                {
                    float range = maxVal - minVal;

                    // For example, 0 to 50 gives 0.5, and 0 to 1000 gives 10, which is then capped
                    // to 1.
                    float tick = range / 100f;

                    if (tick > 1)
                    {
                        tick = 1;
                    }
                    return tick;
                }
            }
            // This default applies when the value is not a UniformViewModel or when either bound
            // fails to parse.
            return 0.1f;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
