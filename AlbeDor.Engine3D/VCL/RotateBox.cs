/*
 * Combines a visual box, a rotation gizmo and a start-point marker into one editable component,
 * with all three registered in the inherited component list. Each property setter returns early on
 * an unchanged value, stores the new one and calls SetParameters. SetParameters resends every
 * stored value to the box, but sends values to the gizmo only when the position has moved. A gizmo
 * rotation is written back into the current transform, the box is refreshed and TransformChanged
 * is raised. ShowStartPoint places the marker on the first grid cell of a chosen corner.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.GizmoController;
using AlbeDor.Engine3D.VCL.Selection;
using AlbeDor.Mathematics;
using System.Numerics;
using System.Collections.Generic;
using EditorGizmoController = AlbeDor.Engine3D.VCL.GizmoController.RotateGizmo;

namespace AlbeDor.Engine3D.VCL;

public class RotateBox : VclComponent
{
    private readonly EditorGizmoController _gizmo;
    private readonly BaseVisualBox _box;
    private readonly ProjectionStartPoint _topLeftCell;
    /// <summary>
    /// Last position sent to the gizmo, so changes to size, colour, type, grid or face alone skip
    /// the gizmo. It starts at zero, so a transform placed at the origin does not reach the gizmo
    /// until its position changes.
    /// </summary>
    private Vector3 _previousPosition;
    private Transforms _transform;
    private VisualBoxType _boxType;
    private Vector4 _boxColor;
    private int _width;
    private int _height;
    private FaceTypes _face;

    public event EventHandler TransformChanged;

    public RotateBox()
    {
        _gizmo = new EditorGizmoController();
        _gizmo.GizmoChanged += OnGizmoChanged;

        _box = new BaseVisualBox();
        
        _topLeftCell = new ProjectionStartPoint();

        _transform = Transforms.Identity();
        _previousPosition = Vector3.Zero;
        
        _components.Add(_box);
        _components.Add(_gizmo);
        _components.Add(_topLeftCell);
    }

    public bool IsObjectPicked
    {
        get => _gizmo.IsObjectPicked;
        set => _gizmo.IsObjectPicked = value;
    }

    public Transforms Transform
    {
        get { return _transform; }
        set
        {
            // Equal values return early, so repeated assignments do not resend parameters to the
            // box.
            if (_transform.Equals(value))
                return;

            _transform = value;
            SetParameters();
        }
    }

    public VisualBoxType BoxType
    {
        set
        {
            if (_boxType == value)
                return;

            _boxType = value;
            SetParameters();
        }
    }

    public Vector4 Color
    {
        set
        {
            if (value.Equals(_boxColor))
                return;

            _boxColor = value;
            SetParameters();
        }
    }

    public int GridWidth
    {
        set
        {
            if (_width == value)
                return;

            _width = value;
            SetParameters();
        }
    }

    public int GridHeight
    {
        set
        {
            if (_height == value)
                return;

            _height = value;
            SetParameters();
        }
    }

    public FaceTypes Face
    {
        get { return _face; }
        set
        {
            if (_face == value)
                return;

            _face = value;
            SetParameters();
        }

    }

    public bool IsEditable { get; set; }
    public bool IsStartPointVisible { get; set; }

    /// <summary>
    /// IsEditable and IsStartPointVisible are read only here, so changing them takes effect the
    /// next time Visible is assigned. The gizmo and the marker show only when their own flag and
    /// the requested visibility are both true.
    /// </summary>
    protected override void SetVisible(bool visibleValue)
    {
        _gizmo.Visible = IsEditable && visibleValue;
        _box.Visible = visibleValue;
        _topLeftCell.Visible = IsStartPointVisible && visibleValue;
    }

    public List<FaceTypes> GetVisibleFaces(Vector3 cameraLookVector)
    {
        return _box.GetVisibleFaces(cameraLookVector);
    }

    /// <summary>
    /// Uses the Scale of the passed transforms, not this box's own. Example: Scale (2, 3, 4) gives
    /// 6 for Left/Right, 8 for Front/Back and 12 for Top/Bottom; any other face value gives 0.
    /// </summary>
    public float GetArea(FaceTypes faceType, Transforms transforms)
    {
        float width = transforms.Scale.X;
        float length = transforms.Scale.Y;
        float height = transforms.Scale.Z;

        switch (faceType)
        {
            case FaceTypes.Left:
            case FaceTypes.Right:
                return width * length;
            case FaceTypes.Front:
            case FaceTypes.Back:
                return width * height;
            case FaceTypes.Top:
            case FaceTypes.Bottom:
                return length * height;
            default:
                return 0f;
        }
    }


    private void SetParameters()
    {
        var boxArgs = new VisualBoxArgs(
            Transform,
            _boxType,
            _boxColor,
            _face,
            _width,
            _height);

        _box.SetParameters(boxArgs);

        // The gizmo gets unit scale and axes that are not axis aligned, and a change of
        // orientation alone does not resend it.
        if (Transform.Position == _previousPosition)
            return;

        var gizmoArgs = new GizmoArgs(
            Transform.Position,
            Transform.Orientation,
            Vector3.One,
            axisAligned: false);

        _previousPosition = Transform.Position;
        _gizmo.SetParameters(gizmoArgs);
    }

    /// <summary>
    /// Works in a frame built from the box position and orientation with unit scale, so the box
    /// scale is applied by hand. X and Y reach the chosen corner and then step back half a grid
    /// cell, and Z sits on the box's -Z face. GridWidth and GridHeight must be nonzero, because
    /// they divide the scale.
    /// </summary>
    public void ShowStartPoint(Corners startPointPosition, Quaternion rotation, bool isZPositive)
    {
        var tf = new Transforms(_transform.Position, _transform.Orientation, Vector3.One);
        var localPosition = Vector3.Transform(_transform.Position, tf.GetMatrix().Inverse());
        var localScale = _transform.Scale;
        // Half of one cell. Example: Scale (4, 2, 1) with a 4 by 2 grid gives (0.5, 0.5), so
        // TopLeft lands at offset (-1.5, -0.5, -0.5), which is the centre of the first cell.
        var cellSize = new Vector2(localScale.X / _width / 2, localScale.Y / _height / 2);
        Vector3 resultPosition = Vector3.Zero;
        
        switch (startPointPosition)
        {
            case Corners.TopLeft:
                resultPosition = new Vector3(localPosition.X - localScale.X / 2 + cellSize.X, localPosition.Y - localScale.Y / 2 + cellSize.Y, localPosition.Z - localScale.Z / 2);
                break;
            case Corners.TopRight:
                resultPosition = new Vector3(localPosition.X + localScale.X / 2 - cellSize.X, localPosition.Y - localScale.Y / 2 + cellSize.Y, localPosition.Z - localScale.Z / 2);
                break;
            case Corners.BottomLeft:
                resultPosition = new Vector3(localPosition.X - localScale.X / 2 + cellSize.X, localPosition.Y + localScale.Y / 2 - cellSize.Y, localPosition.Z - localScale.Z / 2);
                break;
            case Corners.BottomRight:
                resultPosition = new Vector3(localPosition.X + localScale.X / 2 - cellSize.X, localPosition.Y + localScale.Y / 2 - cellSize.Y, localPosition.Z - localScale.Z / 2);
                break;
        }

        // Returns the local point to world space; a corner that no case matches leaves it at the
        // local origin.
        resultPosition = Vector3.Transform(resultPosition, tf.GetMatrix());

        // The marker's orientation is the box orientation combined with the extra rotation, at
        // unit scale.
        var p = new ProjectionStartPointArgs(new Transforms(resultPosition, tf.Orientation * rotation, Vector3.One), isZPositive);
        _topLeftCell.SetParameters(p);
    }

    public float RotateStep
    { 
        get => _gizmo.RotateStep;
        set => _gizmo.RotateStep = value; 
    }

    /// <summary>
    /// The new orientation is written into the existing transform object, which bypasses the
    /// Transform setter, so SetParameters is called directly. The position is unchanged, so only
    /// the box is refreshed before listeners are notified.
    /// </summary>
    private void OnGizmoChanged(object sender, GizmoChangedEventArgs args)
    {
        Transform.Orientation = args.Orientation;

        SetParameters();
        OnTransformChanged();
    }

    private void OnTransformChanged()
    {
        TransformChanged?.Invoke(this, EventArgs.Empty);
    }
}
