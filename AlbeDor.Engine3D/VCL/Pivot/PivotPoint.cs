/*
 * Keeps one position and orientation taken from TransformArgs and reapplies them, with a scale
 * that depends on the screen, to every instance of a single sphere mesh. SetParameters stores the
 * transform and calls Update; Update and the viewport handler both run Place and differ only in
 * which change notification they raise afterwards.
 */
using System.Collections.Generic;
using System.Numerics;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.Pivot;

/// <summary>
/// Marks the point objects turn about or snap to: a small sphere at the given position, sized by
/// the screen scale so it keeps one size on screen.
/// </summary>
public class PivotPoint : VisualComponent
{
    /// <summary>
    /// Mesh diameter before instance scaling; Place sets each instance's scale to ScreenScale on
    /// top of it.
    /// </summary>
    private const float Diameter = 0.05f;

    private Vector3 _position;
    /// <summary>
    /// Starts as Identity, and _position starts at zero, so instances placed before any
    /// SetParameters sit unrotated at the origin.
    /// </summary>
    private Quaternion _orientation = Quaternion.Identity;

    public PivotPoint()
    {
        SetSceneObjectName("PIVOT_POINT");
        // Mesh and colour are built once here; later calls only move, turn and scale the
        // instances.
        EngineDrawingData.BuildTriangleListWithGizmoShader(BuildPrimitives.Sphere3D(ColorSettings.SelectedFrameColor, Diameter));
    }

    public override VCLAlpha Alpha => VCLAlpha.PivotPoint;

    public override IEnumerable<Entity> GetItems() => [this];

    public override void SetParameters(VisualComponentArgs vcArgs)
    {
        // Arguments of any other type leave the stored transform as it was and raise no
        // notification.
        if (vcArgs is not TransformArgs transformArgs)
        {
            return;
        }

        _position = transformArgs.Position;
        _orientation = transformArgs.Orientation;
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
        // Screen scale is recomputed from the stored position before the loop, so every instance
        // receives the same value.
        UpdateScreenScale(_position);
        foreach (var instanceId in Instances.Keys)
        {
            UpdateInstancePosition(instanceId, _position);
            UpdateInstanceOrientation(instanceId, _orientation);
            UpdateInstanceScale(instanceId, ScreenScale);
        }
    }
}
