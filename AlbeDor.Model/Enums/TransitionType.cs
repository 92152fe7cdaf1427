/*
 * Two transition kinds, mixing and fading, each with a Description identifier.
 */
using AlbeDor.UI.Strings;
using System.ComponentModel;

namespace AlbeDor.Model.Enums
{
    public enum TransitionType
    {
        [Description("TransitionType_Mixing")]
        Mixing,

        [Description("TransitionType_Fading")]
        Fading,
    }
}
