/*
 * Position and orientation of an object, held as a Vector3 and a Quaternion. Each setter raises
 * its own change event. The text form is "x;y;z x;y;z;w": one space separates position from
 * quaternion, and semicolons separate components. The string constructor parses it with invariant
 * culture, and ToString writes it back through LCMath.FloatToString. GetTransforms combines both
 * with unit scale.
 */
using AlbeDor.Mathematics;
using System.Globalization;
using System.Numerics;
using AlbeDor.CommonEntities;

namespace AlbeDor.Model.Base
{
    public class Pivot
    {
        public Pivot()
        {
            // Assigned to the fields directly, so no change event is raised while constructing.
            _position = Vector3.Zero;
            _orientation = Quaternion.Identity;
        }

        /// <summary>
        /// Needs at least two space-separated parts with three and four numbers. Fewer parts throw
        /// from the array index, and bad numbers throw from float.Parse.
        /// </summary>
        public Pivot(string info)
        {
            // position          ; orientation
            // x ; y ; z ;  x ; y ; z ; w
            string[] pair = info.Split(' ');
            string position = pair[0];
            string orientation = pair[1];

            string[] posValues = position.Split(';');

            float posX = float.Parse(posValues[0], CultureInfo.InvariantCulture);
            float posY = float.Parse(posValues[1], CultureInfo.InvariantCulture);
            float posZ = float.Parse(posValues[2], CultureInfo.InvariantCulture);

            // Goes through the property, but no handler can be attached yet, so no event fires.
            Position = new(posX, posY, posZ);

            string[] angleValues = orientation.Split(';');

            float X = float.Parse(angleValues[0], CultureInfo.InvariantCulture);
            float Y = float.Parse(angleValues[1], CultureInfo.InvariantCulture);
            float Z = float.Parse(angleValues[2], CultureInfo.InvariantCulture);
            float W = float.Parse(angleValues[3], CultureInfo.InvariantCulture);

            Orientation = new(X, Y, Z, W);
        }
        public event System.Action<Vector3> PositionChanged;
        private Vector3 _position;
        public Vector3 Position
        {
            get => _position;
            set
            {
                // An equal value returns early, so PositionChanged fires only on a real change.
                if (_position == value)
                    return;

                _position = value;
                PositionChanged?.Invoke(_position);
            }
        }

        public event System.Action<Quaternion> OrientationChanged;
        private Quaternion _orientation;
        public Quaternion Orientation
        {
            get => _orientation;
            set
            {
                // Quaternion equality is component-wise, so q and -q still count as a change even
                // though they describe the same rotation.
                if (_orientation == value)
                    return;

                _orientation = value;

                OrientationChanged?.Invoke(_orientation);
            }
        }

        public Transforms GetTransforms() => new Transforms(Position, Orientation, Vector3.One);

        public override string ToString()
        {
            var pos = string.Join(";", LCMath.FloatToString(Position.X),
                                      LCMath.FloatToString(Position.Y),
                                      LCMath.FloatToString(Position.Z));

            var angles = string.Join(";", LCMath.FloatToString(Orientation.X),
                                         LCMath.FloatToString(Orientation.Y),
                                         LCMath.FloatToString(Orientation.Z),
                                         LCMath.FloatToString(Orientation.W));

            // Uses a single space between the two groups, which is what the string constructor
            // splits on.
            return string.Join(" ", pos, angles);
        }
    }
}
