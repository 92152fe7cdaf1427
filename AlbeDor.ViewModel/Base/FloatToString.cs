/*
 * Pairs a float with a display string and raises FloatChanged only when the float is set to a
 * value that LCMath.NearEqual does not match to the current one.
 */
using AlbeDor.Mathematics;
using System;

namespace AlbeDor.ViewModel.Base
{
    public class FloatToString
    {
        private float _floatValue;

        /// <summary>
        /// Setting the field directly here means construction never raises FloatChanged.
        /// </summary>
        public FloatToString(float floatValue, string stringValue)
        {
            _floatValue = floatValue;
            StringValue = stringValue;
        }

        public float FloatValue
        {
            get { return _floatValue; }
            set 
            {
                if (LCMath.NearEqual(_floatValue, value))
                {
                    return;
                }
                _floatValue = value;
                FloatChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public string StringValue { get; set; }

        public event EventHandler FloatChanged;
    }
}
