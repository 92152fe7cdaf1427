/*
 * Rotation direction for an effect: clockwise, counter-clockwise or random. Each member is tagged
 * with a Description identifier.
 */
using System.ComponentModel;

namespace AlbeDor.Model.Entities.Playing.Effects.Enums
{
    public enum Rotation
    {
        [Description("Rotation_Clockwise")]
        Clockwise,

        [Description("Rotation_CounterClockwise")]
        CounterClockwise,

        [Description("Rotation_Random")]
        Random,
    }
}
