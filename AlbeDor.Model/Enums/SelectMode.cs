/*
 * Selection modes Whole, Part and Visible, each tagged with a Description identifier.
 */
using AlbeDor.UI.Strings;
using System.ComponentModel;

namespace AlbeDor.Model.Enums
{
    public enum SelectMode
    {
        [Description("SelectMode_Whole")]
        Whole,

        [Description("SelectMode_Part")]
        Part,

        [Description("SelectMode_Visible")]
        Visible
    }
}
