/*
 * Lets a rotation stored as a Quaternion be shown and edited as three Euler angles in degrees.
 * ConvertBack turns the degrees into radians and rebuilds the quaternion. A value of any other
 * type passes through unchanged in both directions.
 */
using System;
using System.Numerics;
using System.Windows;
using System.Windows.Data;
using AlbeDor.Mathematics;
namespace AlbeDor.UI.Desktop.WPF.Converters
{
    public class QuaternionToEulerAnglesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Quaternion quaternion)
            {
                // The angles come back in radians and are changed to degrees per axis, so that the
                // editor shows human-readable values.
                var v = quaternion.ToEulerAngles();
                var x = v.X.ToDegrees();
                var y = v.Y.ToDegrees();
                var z = v.Z.ToDegrees();
                return new Vector3(x, y, z);
            }
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Vector3 euler)
            {
                var x = euler.X.ToRadians();
                var y = euler.Y.ToRadians();
                var z = euler.Z.ToRadians();
                return (new Vector3(x, y, z)).ToQuaternion();
            }
            return value;
        }
    }
}
