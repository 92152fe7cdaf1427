/*
 * Argument type for wheel visual components; Transform can be set only inside this class.
 */
using System.Drawing;
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.Base;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.WheelController;

public class WheelArgs : VisualComponentArgs
{
    public WheelArgs(Point screenPoint)
    {
        
    }

    public Transforms Transform { get; private set; }
}
