/*
 * Numeric formats for sensor values: 16-bit integer, 32-bit integer or float.
 */
using System;

namespace AlbeDor.Model.Entities.Playing.Effects.Enums
{
    public enum SensorUnits
    {
        Int16,

        Int32,

        Float,

    }
}
