/*
 * Styles for the area an effect figure fills: one or two sides, rectangle, rhombus, circle and
 * fan, plus box-, angle- and distance-based modes. Each Description attribute carries an
 * identifier built as the type name, an underscore and the member name.
 */
using System.ComponentModel;

namespace AlbeDor.Model.Entities.Playing.Effects.Enums
{
    public enum FillStyles //область активности фигуры
    {
        [Description("FillStyles_OneSide")]
        OneSide,

        [Description("FillStyles_TwoSides")]
        TwoSides,

        [Description("FillStyles_Rect")]
        Rect,

        [Description("FillStyles_Rhombus")]
        Rhombus,

        [Description("FillStyles_Circle")]
        Circle,
        
        [Description("FillStyles_Fan")]
        Fan,

        [Description("FillStyles_ByBox")]
        ByBox,

        [Description("FillStyles_ByAngle")]
        ByAngle,

        [Description("FillStyles_ByDistance")]
        ByDistance
    }
}
