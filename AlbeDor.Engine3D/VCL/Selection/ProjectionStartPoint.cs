using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.Selection;

/// <summary>
/// Marks the cell where a projection starts: a small pyramid on the box face, its tip pointing
/// out along +Z or -Z of the marker's frame. Its size follows the screen scale, so it keeps one
/// size on screen.
/// </summary>
public class ProjectionStartPoint : VisualComponent
{
    private const float MarkerSize = 0.05f;

    /// <summary>
    /// Until SetParameters runs, the marker sits at the origin with its tip along +Z.
    /// </summary>
    private Transforms _transform = Transforms.Identity();
    private bool _isZPositive = true;

    public ProjectionStartPoint()
    {
        SetSceneObjectName("PROJECTION_START_POINT");
        Build();
    }

    /// <summary>
    /// PivotPoint is not one of the groups in VclManager.SetViewport, so this marker is refreshed
    /// with the gizmos.
    /// </summary>
    public override VCLAlpha Alpha => VCLAlpha.PivotPoint;

    public override IEnumerable<Entity> GetItems() => [this];

    public override void SetParameters(VisualComponentArgs vcArgs)
    {
        if (vcArgs is not ProjectionStartPointArgs args)
        {
            return;
        }

        _transform = args.Transform;
        _isZPositive = args.IsZPositive;
        // The tip direction is baked into the vertices, so a changed IsZPositive needs a rebuild
        // before placing.
        Build();
        Update();
    }

    public override void Update()
    {
        Place();
        OnVisualStateChanged();
    }

    protected override void UpdateByViewportChanged()
    {
        Place();
        OnViewportChanged();
    }

    private void Place()
    {
        // The screen scale is computed before the instances read it.
        UpdateScreenScale(_transform.Position);
        foreach (var instanceId in Instances.Keys)
        {
            UpdateInstancePosition(instanceId, _transform.Position);
            UpdateInstanceOrientation(instanceId, _transform.Orientation);
            // Only ScreenScale sizes the marker; the transform's scale is never used.
            UpdateInstanceScale(instanceId, ScreenScale);
        }
    }

    private void Build()
    {
        // The base is a square MarkerSize wide in the Z = 0 plane, and the tip stands MarkerSize
        // above or below it.
        var tip = new Vector3(0, 0, _isZPositive ? MarkerSize : -MarkerSize);
        var half = MarkerSize / 2;
        var baseCorners = new[]
        {
            new Vector3(-half, -half, 0), new Vector3(half, -half, 0),
            new Vector3(half, half, 0), new Vector3(-half, half, 0)
        };
        var color = ColorSettings.TaggedSphereNodeColor;
        var vertices = new List<float>();
        for (int i = 0; i < 4; i++)
        {
            // (i + 1) % 4 wraps corner 3 back to corner 0, closing the fourth side.
            BuildPrimitives.TriangleForGizmoShader(vertices, baseCorners[i], baseCorners[(i + 1) % 4], tip, color);
        }

        // The base is closed by two triangles over the diagonal from corner 0 to corner 2.
        BuildPrimitives.TriangleForGizmoShader(vertices, baseCorners[0], baseCorners[2], baseCorners[1], color);
        BuildPrimitives.TriangleForGizmoShader(vertices, baseCorners[0], baseCorners[3], baseCorners[2], color);
        EngineDrawingData.BuildTriangleListWithGizmoShader(vertices);
        EngineDrawingData.SetGeometryDirty(true);
    }
}
