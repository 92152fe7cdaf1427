using System.ComponentModel;

namespace AlbeDor.UI.Desktop.WPF.Views.Controls.FakeColorControl
{
    /// <summary>
    /// What the false-colour scale measures: illuminance or luminous intensity. The description is
    /// the unit the engine writes after a value under the pointer.
    /// </summary>
    public enum Units
    {
        [Description("lx")]
        Lux,
        [Description("cd")]
        Candel
    }
}
