/*
 * Direction for an effect: inside, outside or random. Each member has a Description identifier
 * named after it.
 */
using System.ComponentModel;

namespace AlbeDor.Model.Entities.Playing.Effects.Enums
{
    public enum InOutDirection
    {
        [Description("InOutDirection_Inside")]
        Inside,

        [Description("InOutDirection_OutSide")]
        Outside,

        [Description("InOutDirection_Random")]
        Random,
    }
}
