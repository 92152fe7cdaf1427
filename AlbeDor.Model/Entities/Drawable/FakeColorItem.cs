/*
 * Value holder for an indexed color entry: left and right values, a WPF background color and a
 * smoothing flag, all set by its constructor.
 */
using System.Windows.Media;

namespace AlbeDor.Model.Entities.Drawable;

public class FakeColorItem
{
    public FakeColorItem(int index, double leftValue, double rightValue, Color backColor, bool isSmooth)
    {
        Index = index;
        LeftVal = leftValue;
        RightVal = rightValue;
        BackgroundColor = backColor;
        IsSmooth = isSmooth;
    }

    public int Index {get; set;}
    public double LeftVal {get;set;} = 0.0;
    public double RightVal {get;set;}
    public Color BackgroundColor { get; set; }
    public bool IsSmooth { get; set; } = false;
}
