/*
 * Stores wheel content given through SetContent and creates a MainWheel that is not added to the
 * inherited component list.
 */
using AlbeDor.Engine3D.VCL.WheelController;
using System.Drawing;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.Wheel;

public class Wheel : VclComponent
{
    private WheelContent _content;

    private MainWheel _mainWheel;

    public Wheel()
    {
        _mainWheel = new MainWheel();
        
    }

    public void SetContent(WheelContent content)
    {
        _content = content;
    }

    public void Show(Point screenPoint)
    {
        
    }
}
