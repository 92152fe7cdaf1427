/*
 * Value converters for the shader editor's uniform panels, which turn an LCUniformViewModel or its
 * string-stored values into what editor controls bind to, and back. Step and format are both
 * worked out from the uniform's Min/Max span, so a numeric editor's increment and its shown
 * decimals stay matched. The string converters always parse and print with the invariant culture,
 * so values keep '.' as the decimal mark whatever the user's locale. Vectors are kept as
 * comma-separated text and printed in the angle-bracket form that Vector2/Vector4.ToString gives.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using AlbeDor.ShaderEditor.ViewModels.LCShaders;
using AlbeDor.ShaderEffects.Extensions;
using AlbeDor.ShaderEffects.LCShaders;
using System;
using System.Linq;
using System.Numerics;

namespace AlbeDor.ShaderEditor.Views.Converters;

/// <summary>
/// Picks a numeric increment of about one hundredth of the uniform's range, rounded down to a power
/// of ten.
/// </summary>
public class StepFromRangeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is LCUniformViewModel uniform)
        {
            if (uniform.UniformType == LCUniformType.Float)
            {
                // Both limits must parse; otherwise, and for types other than Float and Integer,
                // the 0.01 default is used.
                if (float.TryParse(uniform.Min, System.Globalization.CultureInfo.InvariantCulture, out var min) && float.TryParse(uniform.Max, System.Globalization.CultureInfo.InvariantCulture, out var max))
                {
                    // Example: Min 0 and Max 10 give log10(0.1) = -1, so the step is 10^-1 = 0.1;
                    // Max 1000 gives floor(log10 10) = 1 and a step of 10.
                    var pow = Math.Floor(Math.Log10((max - min) / 100));
                    return Math.Pow(10, pow);
                }
            }
            else if (uniform.UniformType == LCUniformType.Integer)
                return 1;
        }
        return 0.01f;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
}

/// <summary>
/// Builds a number format whose decimal count matches the step from StepFromRangeConverter, so the
/// shown digits follow the increment.
/// </summary>
public class FormatFromRangeConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is LCUniformViewModel uniform)
        {
            if (uniform.UniformType == LCUniformType.Float)
            {
                if (float.TryParse(uniform.Min, System.Globalization.CultureInfo.InvariantCulture, out var min) && float.TryParse(uniform.Max, System.Globalization.CultureInfo.InvariantCulture, out var max))
                {
                    var pow = Math.Floor(Math.Log10((max - min) / 100));
                    // Equal or reversed limits give no usable exponent; use the default format.
                    if (double.IsNaN(pow) || double.IsInfinity(pow))
                        return "0.00";
                    // A step of 1 or more needs no decimals.
                    if (pow >= 0)
                        return "0";
                    // One zero per negative power: a range of 0 to 10 gives pow -1 and "0.0", and
                    // 0 to 1 gives pow -2 and "0.00".
                    return $"0.{string.Join(string.Empty, Enumerable.Repeat("0", (int)Math.Abs(pow)))}";
                }
            }
            else if (uniform.UniformType == LCUniformType.Integer)
                return "0";
        }
        return "0.00";
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture) => throw new NotImplementedException();
}

/// <summary>
/// Converts between a uniform's stored string and a float editor; text that does not parse shows as
/// 0.
/// </summary>
public class StringToFloatConverters : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is string str)
        {
            return float.TryParse(str, System.Globalization.CultureInfo.InvariantCulture, out var result) ? result : 0f;
        }
        return 0f;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is float floatValue)
            return floatValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        else if (value is double doubleValue)
            return doubleValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        else if (value is decimal decimalValue)
            return decimalValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
        else return value?.ToString() ?? "0";
    }
}

/// <summary>
/// Parses as float and truncates toward zero, so "3.7" shows as 3 and "-2.5" as -2; ConvertBack
/// truncates the same way before storing.
/// </summary>
public class StringIntConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is string str)
        {
            return float.TryParse(str, System.Globalization.CultureInfo.InvariantCulture, out var result) ? (int)result : 0f;
        }
        return 0f;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is float floatValue)
            return ((int)floatValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
        else if (value is double doubleValue)
            return ((int)doubleValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
        else if (value is decimal decimalValue)
            return ((int)decimalValue).ToString(System.Globalization.CultureInfo.InvariantCulture);
        else return value?.ToString() ?? "0";
    }
}

/// <summary>
/// Converts comma-separated text to a Vector2 and writes it back in Vector2's angle-bracket text
/// form.
/// </summary>
public class StringVectorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is string str)
        {
            return str.ToVector2(new[] { "," });
        }
        return Vector2.Zero;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is Vector2 vec2)
            return vec2.ToString("", System.Globalization.CultureInfo.InvariantCulture);
        return "<0,0>";
    }
}

/// <summary>
/// Reads the stored X,Y,Z,W components as red, green, blue and alpha fractions.
/// </summary>
public class Vector4ToColorConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        if (value is string str)
        {
            var vector4 = str.ToVector4(new[] { "," });
            if (vector4 != null)
            {
                // Alpha comes from W. Each fraction is scaled by 255 and truncated, so 0.5 gives
                // 127 and 1.0 gives 255.
                return Avalonia.Media.Color.FromArgb(
                    (byte)(vector4.Value.W * 255),
                    (byte)(vector4.Value.X * 255),
                    (byte)(vector4.Value.Y * 255),
                    (byte)(vector4.Value.Z * 255));
            }
        }
        return Avalonia.Media.Colors.Black;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
        // Any value that is not a Color is written back as all zeros.
        var vec4Value = Vector4.Zero;
        if (value is Avalonia.Media.Color color)
            vec4Value = new Vector4(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, color.A / 255.0f);
        return vec4Value.ToString("", System.Globalization.CultureInfo.InvariantCulture);
    }
}

public static class StringFormatConverter
{
    /// <summary>
    /// Prints both components with two decimal places.
    /// </summary>
    public static Avalonia.Data.Converters.FuncValueConverter<System.Numerics.Vector2, string> FormatV2To3Digit { get; } = new
        (vector2 => vector2.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
    /// <summary>
    /// Empty text, or text with no parsable Vector4, falls back to a zero vector string.
    /// </summary>
    public static Avalonia.Data.Converters.FuncValueConverter<string, string> FormatV4To3Digit { get; } = new
        (vector4 => { if (!string.IsNullOrEmpty(vector4) && vector4.ToVector4(new[] { "," }) is { } vec4) { return vec4.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture); } return "<0,0,0,0>"; });
    /// <summary>
    /// Shows a float with three decimals, or "0" when the text is not a number.
    /// </summary>
    public static Avalonia.Data.Converters.FuncValueConverter<string, string> Float3DString { get; } = new
        (value => float.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, out var num) ? num.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture) : "0");

    /// <summary>
    /// Only Float, Point and Integer uniforms get a "Min - Max" label; all other types and
    /// non-uniform values give null.
    /// </summary>
    public static Avalonia.Data.Converters.FuncValueConverter<LCUniformViewModel, string?> GetRange { get; } = new(
    value =>
    {
        if (value is LCUniformViewModel uniform) 
            if (uniform.UniformType == LCUniformType.Float || uniform.UniformType == LCUniformType.Point || uniform.UniformType == LCUniformType.Integer)
                return $"{uniform.Min} - {uniform.Max}";
        return null;
    });
}
