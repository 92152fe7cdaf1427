/*
 * Combines two bound values so the result never falls below the first one, which acts as a lower
 * bound. The second value is returned when it is larger or when the bound is negative; otherwise
 * the bound itself is returned. The branch is chosen by the runtime type of the first value:
 * string, float, int, double or long.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace AlbeDor.UI.Desktop.WPF.Converters;

public class MinimumValueMultiConverter : IMultiValueConverter
{
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
        // A null bound yields the int 0, whatever the target type.
        if (values[0] == null)
            return 0;

        // Если целевое значение - строка, то и сравнение ведем по строковому представлению (например для приведения формата записи чисел)
        // Данный функционал не рассчитан на применение в местах, где необходимо видеть значение при наборе (например ввод "12" -> предменяется "1" и пользователь вынужден корректировать)
        if (values[0] is string)
        {
            // The bound text is parsed with the invariant culture. For example, "2.5" with a
            // second value of 1 returns the original string "2.5".
            var threshold = double.Parse((string)values[0], CultureInfo.InvariantCulture);
            if (System.Convert.ToDouble(values[1]) > threshold || threshold < 0)
                return values[1];
        
            return values[0];
        }
        
        if (values[0] is float)
        {
            var threshold = (float)System.Convert.ToSingle(values[0]);
            var valueToCompare = System.Convert.ToSingle(values[1]);

            // A negative bound turns the limit off: with bound -1 and value -10 the result is -10.
            if (valueToCompare > threshold || threshold < 0)
                return System.Convert.ToSingle(values[1]);

            return System.Convert.ToSingle(values[0]);
        }
        if (values[0] is int)
        {
            var threshold = System.Convert.ToInt32(values[0]);
            var valueToCompare = System.Convert.ToInt32(values[1]);

            if (valueToCompare > threshold || threshold < 0)
                return values[1];

            return values[0];
        }
        if (values[0] is double)
        {
            var threshold = (double)values[0];
            // Both values are unboxed as double here, so the second value must also be a boxed
            // double.
            if ((double)values[1] > threshold || threshold < 0)
                return values[1];

            return values[0];
        }
        if (values[0] is long)
        {
            var threshold = (long)values[0];
            if (System.Convert.ToDouble(values[1]) > threshold || threshold < 0)
                return values[1];

            return values[0];
        }

        throw new ArgumentException("Wrong first parametr type");
    }

    /// <summary>
    /// Only the converted value goes back, as the single element of the array.
    /// </summary>
    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
        return new object[] { value };
    }
}
