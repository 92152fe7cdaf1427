/*
 * Box component that forwards transform, box type and colour to one BaseVisualBox, resending them
 * on every assignment.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.Selection;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL;

public class VisualBox : VclComponent
{
    public VisualBox()
    {
        box = new BaseVisualBox();

        // The box is created first because this assignment already calls SetParameters on it.
        Transform = Transforms.Identity();

        _components.Add(box);
    }

    private readonly BaseVisualBox box;

    private Transforms transform;

    private VisualBoxType boxType;

    private Vector4 boxColor;

    public Transforms Transform
    {
        get { return transform; }
        set
        {
            transform = value;

            SetParameters();
        }
    }

    public VisualBoxType BoxType
    {
        get { return boxType; }
        set
        {
            boxType = value;

            SetParameters();
        }
    }
    
    public Vector4 Color
    {
        get { return boxColor; }
        set
        {
            boxColor = value;

            SetParameters();
        }
    }

    protected override void SetVisible(bool visibleValue)
    {
        box.Visible = visibleValue;
    }

    private void SetParameters()
    {
        // Face is the enum default and the grid is 0 by 0, so no face or grid data is passed.
        var boxArgs = new VisualBoxArgs(
            Transform,
            boxType,
            boxColor,
            default,
            0,
            0);

        box.SetParameters(boxArgs);
    }
}
