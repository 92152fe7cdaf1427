/*
 * Blend modes: normal, dissolve, darken, multiply, lighten and last received. ScenarioFrame.Blend
 * and TrackMixingInfo take one of these values.
 */
using System.ComponentModel;

namespace AlbeDor.Model.Entities.Playing.Effects.Enums
{
    public enum Mixing
    {
        [Description("Mixing_Normal")]
        Normal,

        [Description("Mixing_Dissolve")]
        Dissolve,

        [Description("Mixing_Darken")]
        Darken,

        [Description("Mixing_Multiply")]
        Multiply,
        
        [Description("Mixing_Lighten")]
        Lighten,

        [Description("Mixing_LastReceived")]
        LastReceived
    }
}
