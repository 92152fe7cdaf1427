/*
 * Lets the user resize a box by dragging one of six pyramid handles, each set at the centre of a
 * box face and pointing outward. SetParameters builds a box centred on the gizmo origin from the
 * given scale. During a drag, Recalculate maps the pointer hit positions into gizmo-local space,
 * ApplyDelta moves only the dragged face relative to the box captured at drag start, and
 * PlaceComponents moves the handles back to the face centres. A left-button press restores the box
 * captured at the last release, and the release commits the edited box as the start of the next
 * drag.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Input;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.Common;
using AlbeDor.Mathematics;
using AlbeDor.UI.Strings;

using System;
using System.Numerics;
using System.Collections.Generic;
using System.Linq;
namespace AlbeDor.Engine3D.VCL.GizmoController;

public class ClusterScaleGizmo : BaseGizmo
{
    /// <summary>
    /// Per-axis visibility flags from the scale arguments; UpdateComponents shows both handles of
    /// an axis only when its flag is set.
    /// </summary>
    private bool _xcomp;
    private bool _ycomp;
    private bool _zcomp;
    /// <summary>
    /// Box at the start of the current drag, in gizmo-local space; ApplyDelta offsets the dragged
    /// face from this box, not from currentAabBox.
    /// </summary>
    private BoundingBox initialAabBox = BoundingBox.Zero;
    /// <summary>
    /// Box being edited; it is replaced only by candidates that pass the minimum-size check in
    /// ApplyDelta.
    /// </summary>
    private BoundingBox currentAabBox = BoundingBox.Zero;

    /// <summary>
    /// Static, so each constructor overwrites it for every instance, and GizmoPyramid3D reads it
    /// while the handle geometry is built.
    /// </summary>
    private static float _componentSize = 0.5f;
    /// <summary>
    /// Per-axis lower bound on box size, taken from the scale arguments; zero allows a face to
    /// reach the opposite face but not pass it.
    /// </summary>
    private Vector3 minSizes = Vector3.Zero;
    /// <summary>
    /// World-space centre of the edited box, sent in place of the gizmo position when a change is
    /// emitted.
    /// </summary>
    private Vector3 globalCenter = Vector3.Zero;

    public ClusterScaleGizmo(float componentSize = 0.5f)
    {
        currentHighlightedComponent = GizmoComponentEnum.None;
        currentIntersectedComponent = GizmoComponentEnum.None;
        // Must be set before BuildClusterScaleGizmo, because the static pyramid builder reads this
        // value to size the geometry.
        _componentSize = componentSize;
        Type = ManipulationTypes.Scale;

        BuildClusterScaleGizmo();
    }

    public override VCLAlpha Alpha => VCLAlpha.ClusterScaleGizmo;

    private void BuildClusterScaleGizmo()
    {
        // Two handles per axis, one for the near (minimum) face and one for the far (maximum)
        // face, both drawn in that axis colour.
        BuildGizmoComponent(GizmoComponentEnum.XNear, GizmoPyramid3D(AxisAlignedBoxPlane.XNear, GizmoSettings.X3DGizmoAxisColor));
        BuildGizmoComponent(GizmoComponentEnum.XFar, GizmoPyramid3D(AxisAlignedBoxPlane.XFar, GizmoSettings.X3DGizmoAxisColor));

        BuildGizmoComponent(GizmoComponentEnum.YNear, GizmoPyramid3D(AxisAlignedBoxPlane.YNear, GizmoSettings.Y3DGizmoAxisColor));
        BuildGizmoComponent(GizmoComponentEnum.YFar, GizmoPyramid3D(AxisAlignedBoxPlane.YFar, GizmoSettings.Y3DGizmoAxisColor));

        BuildGizmoComponent(GizmoComponentEnum.ZNear, GizmoPyramid3D(AxisAlignedBoxPlane.ZNear, GizmoSettings.Z3DGizmoAxisColor));
        BuildGizmoComponent(GizmoComponentEnum.ZFar, GizmoPyramid3D(AxisAlignedBoxPlane.ZFar, GizmoSettings.Z3DGizmoAxisColor));

        // The axis colours have alpha 0.5, so the handles are drawn as see-through.
        SetTransparent(true);
    }

    /// <summary>
    /// Builds a square pyramid of side-to-apex height size and returns its triangles as a vertex
    /// buffer. With size 0.5 the base corners lie at ±0.25 on local X and Z, and the apex is at (0,
    /// 0.5, 0).
    /// </summary>
    private static List<float> GizmoPyramid3D(AxisAlignedBoxPlane planeToAttach, Vector4 color)
    {
        List<float> vertexBuffer = [];

        float size = _componentSize;
        float halfSize = size / 2.0f;

        Vector3[] vertices =
        [
            new(halfSize, 0.0f, 0.0f),
            new(0.0f, 0.0f, -halfSize),
            new(-halfSize, 0.0f, 0.0f),
            new(0.0f, 0.0f, halfSize),
            new(0.0f, size, 0.0f),
        ];

        // System.Numerics uses row vectors, so in each product the rotation is applied first and
        // the translation second. This turns the apex to point along the face's outward axis and
        // then moves the base size units out. For XFar with size 0.5 the base centre ends at
        // (0.5,0,0) and the apex at (1,0,0).
        Matrix4x4 transform = Matrix4x4.Identity;
        switch (planeToAttach)
        {
            case AxisAlignedBoxPlane.XNear:
                transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, (float)(Math.PI / 2)) *
                          Matrix4x4.CreateTranslation(-size, 0, 0);
                break;
            case AxisAlignedBoxPlane.XFar:
                transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, (float)(-Math.PI / 2)) *
                          Matrix4x4.CreateTranslation(size, 0, 0);
                break;
            case AxisAlignedBoxPlane.YNear:
                transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitZ, (float)Math.PI) *
                          Matrix4x4.CreateTranslation(0, -size, 0);
                break;
            case AxisAlignedBoxPlane.YFar:
                transform = Matrix4x4.CreateTranslation(0, size, 0);
                break;
            case AxisAlignedBoxPlane.ZNear:
                transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitX, (float)(-Math.PI / 2)) *
                          Matrix4x4.CreateTranslation(0, 0, -size);
                break;
            case AxisAlignedBoxPlane.ZFar:
                transform = Matrix4x4.CreateFromAxisAngle(Vector3.UnitX, (float)(Math.PI / 2)) *
                            Matrix4x4.CreateTranslation(0, 0, size);
                break;
        }

        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i] = Vector3.Transform(vertices[i], transform);
        }

        // The last vertex is the apex; the first four are the base corners in ring order.
        Vector3 apexWorld = vertices[^1];
        int triangleCount = vertices.Length - 1;
        for (int i = 0; i < triangleCount; i++)
        {
            // The modulo closes the ring, so i = 3 pairs corner 3 with corner 0 for the fourth
            // side face.
            int next = (i + 1) % triangleCount;
            BuildPrimitives.TriangleForGizmoShader(
                vertexBuffer,
                vertices[i],
                vertices[next],
                apexWorld,
                color
            );
        }

        // Two triangles sharing corner 0 close the square base, wound opposite to the side faces.
        BuildPrimitives.TriangleForGizmoShader(vertexBuffer, vertices[2], vertices[1], vertices[0], color);
        BuildPrimitives.TriangleForGizmoShader(vertexBuffer, vertices[3], vertices[2], vertices[0], color);

        return vertexBuffer;
    }

    /// <summary>
    /// Passes both points to Utilities.Project with the same origin and axis and returns end minus
    /// start; callers read only the component along the chosen axis.
    /// </summary>
    static Vector3 GetProjection(Vector3 current, Vector3 last, Vector3 origin1, Vector3 axis)
    {
        Vector3 projEnd = Utilities.Project(current, origin1, axis);
        Vector3 projStart = Utilities.Project(last, origin1, axis);
        return projEnd - projStart; // da proiezione locale a delta
    }

    /// <summary>
    /// Runs on each drag update. It turns the pointer motion into a face offset, moves the handles,
    /// and refreshes the scale and world centre used by EmitGizmoChanged.
    /// </summary>
    protected override void Recalculate()
    {
        // 1. Transform mouse world positions into gizmo-local space
        Vector3 lp = Vector3.Transform(currentIntersectionPosition, inverseTransform);
        Vector3 ls = Vector3.Transform(lastIntersectionPosition, inverseTransform);

        // With the origin at zero and unit axes, each delta's matching component is the pointer
        // displacement along that local axis; ApplyDelta uses only the one for the dragged face.
        var localDeltaX = GetProjection(lp, ls, Vector3.Zero, Vector3.UnitX);
        var localDeltaY = GetProjection(lp, ls, Vector3.Zero, Vector3.UnitY);
        var localDeltaZ = GetProjection(lp, ls, Vector3.Zero, Vector3.UnitZ);

        ApplyDelta(localDeltaX.X, localDeltaY.Y, localDeltaZ.Z);
        PlaceComponents();

        // The reported scale is the full box size. For example, a box running from -1 to 1.5 on X
        // gives a scale of 2.5 on X.
        currentScale = currentAabBox.GetSize();
        // The box centre is local, so it is taken through transform to get the world position
        // reported to listeners.
        globalCenter = Vector3.Transform(currentAabBox.GetCenter(), transform);
        changed = true;
    }

    /// <summary>
    /// Moves the first instance of a handle to a local position; does nothing if that handle was
    /// never built.
    /// </summary>
    private void PlaceComponent(GizmoComponentEnum componentId, System.Numerics.Vector3 position)
    {
        if (!gizmoComponents.TryGetValue(componentId, out var gizmoComponent))
        {
            return;
        }

        int instanceId = gizmoComponent.Instances.First().Key;
        gizmoComponent.UpdateInstancePosition(instanceId, position);
    }

    /// <summary>
    /// Offsets the dragged face from its drag-start position. For example, with an initial X range
    /// of -1..1, dragging XFar by 0.5 gives 1.5. The other five faces keep their current values,
    /// and if no handle is being dragged the box is unchanged.
    /// </summary>
    private void ApplyDelta(float dx, float dy, float dz)
    {
        Vector3 min = currentAabBox.Minimum;
        Vector3 max = currentAabBox.Maximum;

        // Apply delta only along the axis of the dragged face
        switch (currentIntersectedComponent)
        {
            case GizmoComponentEnum.XNear: min.X = initialAabBox.Minimum.X + dx; break;
            case GizmoComponentEnum.XFar: max.X = initialAabBox.Maximum.X + dx; break;
            case GizmoComponentEnum.YNear: min.Y = initialAabBox.Minimum.Y + dy; break;
            case GizmoComponentEnum.YFar: max.Y = initialAabBox.Maximum.Y + dy; break;
            case GizmoComponentEnum.ZNear: min.Z = initialAabBox.Minimum.Z + dz; break;
            case GizmoComponentEnum.ZFar: max.Z = initialAabBox.Maximum.Z + dz; break;
        }

        BoundingBox candidate = new BoundingBox(min, max);
        Vector3 size = candidate.GetSize();

        // Accept only if all dimensions are still positive (no inversion)
        bool valid = size.X >= minSizes.X &&
                     size.Y >= minSizes.Y &&
                     size.Z >= minSizes.Z &&
                     candidate.Maximum.X >= candidate.Minimum.X &&
                     candidate.Maximum.Y >= candidate.Minimum.Y &&
                     candidate.Maximum.Z >= candidate.Minimum.Z;

        if (valid)
        {
            currentAabBox = candidate;
        }
    }

    /// <summary>
    /// Puts each handle at the centre of its face. For example, for the box (-1,-2,-3)..(1,2,3),
    /// XFar sits at (1,0,0) and ZNear at (0,0,-3).
    /// </summary>
    private void PlaceComponents()
    {
        float minX = currentAabBox.Minimum.X;
        float minY = currentAabBox.Minimum.Y;
        float minZ = currentAabBox.Minimum.Z;
        float maxX = currentAabBox.Maximum.X;
        float maxY = currentAabBox.Maximum.Y;
        float maxZ = currentAabBox.Maximum.Z;

        float centerX = (maxX + minX) / 2f;
        float centerY = (maxY + minY) / 2f;
        float centerZ = (maxZ + minZ) / 2f;

        PlaceComponent(GizmoComponentEnum.XNear, new Vector3(minX, centerY, centerZ));
        PlaceComponent(GizmoComponentEnum.XFar, new Vector3(maxX, centerY, centerZ));

        PlaceComponent(GizmoComponentEnum.YNear, new Vector3(centerX, minY, centerZ));
        PlaceComponent(GizmoComponentEnum.YFar, new Vector3(centerX, maxY, centerZ));

        PlaceComponent(GizmoComponentEnum.ZNear, new Vector3(centerX, centerY, minZ));
        PlaceComponent(GizmoComponentEnum.ZFar, new Vector3(centerX, centerY, maxZ));
    }

    /// <summary>
    /// Chooses the drag plane. Both planes offered for an axis contain that axis, so motion along
    /// it can always be measured. The 0.5 threshold on the absolute dot product means the camera
    /// direction is within 60 degrees of the tested normal.
    /// </summary>
    protected override System.Numerics.Plane GetIntersectionPlane(Vector3 pointInPlane, GizmoComponentEnum intersectedComponent, Vector3 eyePos)
    {
        Vector3 viewDir = Vector3.Normalize(pointInPlane - eyePos); // camera → point
        switch (intersectedComponent)
        {
            // ── X scaling: drag along X — use the best available camera-facing plane ──
            case GizmoComponentEnum.XNear:
            case GizmoComponentEnum.XFar:
            {
                Vector3 planeNormalZ = localZAxis;
                Vector3 planeNormalY = localYAxis;
                // Prefer XY plane when camera is not edge-on to it; fall back to XZ
                if (System.Math.Abs(Vector3.Dot(viewDir, planeNormalZ)) < 0.5f)
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, planeNormalY);
                return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, planeNormalZ);
            }

            // ── Y scaling: drag along Y — use the best available camera-facing plane ──
            case GizmoComponentEnum.YNear:
            case GizmoComponentEnum.YFar:
            {
                Vector3 planeNormalZ = localZAxis;
                Vector3 planeNormalX = localXAxis;
                // Prefer XY plane (normal=Z) when camera is not edge-on to it
                if (!(System.Math.Abs(Vector3.Dot(viewDir, planeNormalZ)) < 0.5f))
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, planeNormalZ);
                return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, planeNormalX);
            }

            // ── Z scaling: drag along Z — use the best available camera-facing plane ──
            case GizmoComponentEnum.ZNear:
            case GizmoComponentEnum.ZFar:
            {
                Vector3 planeNormalY = localYAxis;
                Vector3 planeNormalX = localXAxis;
                // Prefer XZ plane (normal=Y) when camera is not edge-on to it
                if (!(System.Math.Abs(Vector3.Dot(viewDir, planeNormalY)) < 0.5f))
                    return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, planeNormalY);
                return Utilities.CreatePlaneFromPointAndNormal(pointInPlane, planeNormalX);
            }

            default:
                // Reached for None or any other non-scale handle.
                throw new ArgumentException("Wrong gismo component");
        }
    }

    /// <summary>
    /// The transform holds only rotation and translation, so the box size never goes into it. Its
    /// inverse is what Recalculate uses to bring hit points into local space.
    /// </summary>
    protected override void UpdateTransform()
    {
        Matrix4x4 rotationMatrix = Matrix4x4.CreateFromQuaternion(currentOrientation);
        Matrix4x4 translationMatrix = Matrix4x4.CreateTranslation(currentPosition);
        transform = rotationMatrix * translationMatrix;
        inverseTransform = transform.Inverse();
    }

    /// <summary>
    /// Each frame this sets every handle's screen-dependent scale, gives it the gizmo's pose as its
    /// parent, and shows or hides it by its axis flag; handles of any other kind stay hidden.
    /// </summary>
    protected override void UpdateComponents()
    {
        foreach ((GizmoComponentEnum gizmoComponentEnum, GizmoComponent gizmoComponent) in gizmoComponents)
        {
            // If the handle's position can't be read, its scale is left as it was.
            if (GetComponentAbsolutePosition(gizmoComponent, currentPosition,
                out Vector3 componentAbsolutePosition))
            {
                Vector3 screenScale = GetScreenScale(componentAbsolutePosition);
                gizmoComponent.UpdateScale(screenScale);
            }

            gizmoComponent.UpdateParentOrientation(currentOrientation);
            gizmoComponent.UpdateParentPosition(currentPosition);
            bool visible = false;
            switch (gizmoComponentEnum)
            {
                case GizmoComponentEnum.XNear:
                case GizmoComponentEnum.XFar:
                    visible = _xcomp;
                    break;
                case GizmoComponentEnum.YNear:
                case GizmoComponentEnum.YFar:
                    visible = _ycomp;
                    break;
                case GizmoComponentEnum.ZNear:
                case GizmoComponentEnum.ZFar:
                    visible = _zcomp;
                    break;
            }
            gizmoComponent.UpdateVisibility(visible);
        }
    }

    /// <summary>
    /// Returns the parent position plus the handle's instance position, with no rotation applied.
    /// On failure the output stays at the parent position and the method returns false.
    /// </summary>
    static bool GetComponentAbsolutePosition(GizmoComponent gizmoComponent, Vector3 parentPosition, out Vector3 componentAbsolutePosition)
    {
        componentAbsolutePosition = parentPosition;
        if (!gizmoComponent.GetPosition(out Vector3 position))
        {
            return false;
        }
        componentAbsolutePosition = parentPosition + position;
        return true;
    }

    protected override void EmitGizmoChanged(Vector3 position, Quaternion orientation, Vector3 scale)
    {
        // Sends the box's world centre rather than the given position; false marks the change as
        // not a copy-paste object.
        OnGizmoChanged(globalCenter, orientation, scale, false);
    }

    /// <summary>
    /// Ignores argument types other than ScaleGizmoArgs. The box is centred on the origin with the
    /// given scale as its size; for example, scale (2,4,6) gives (-1,-2,-3)..(1,2,3). The
    /// drag-start and current boxes both start equal to it.
    /// </summary>
    public override void SetParameters(VisualComponentArgs vcArgs)
    {
        if (vcArgs is not ScaleGizmoArgs cargs)
        {
            return;
        }

        minSizes = cargs.MinSizes;
        currentScale = lastScale = cargs.Transform.Scale;
        var col = new Vector3(-lastScale.X / 2.0f, -lastScale.Y / 2.0f, -lastScale.Z / 2.0f);
        var cor = new Vector3(lastScale.X / 2.0f, lastScale.Y / 2.0f, lastScale.Z / 2.0f);
        currentAabBox = initialAabBox = new BoundingBox(col, cor);

        _xcomp = cargs.XComp;
        _ycomp = cargs.YComp;
        _zcomp = cargs.ZComp;

        // The handles are placed before base.SetParameters runs, so they already match the new
        // box.
        PlaceComponents();

        base.SetParameters(vcArgs);
    }

    protected override bool OnLeftBtnDown(InputEventsArgs args)
    {
        // Discards any edit left from a rejected or unfinished drag, so the new drag starts from
        // the box committed at the last release.
        currentAabBox = initialAabBox;
        return base.OnLeftBtnDown(args);
    }

    protected override void OnLeftBtnUp(InputEventsArgs args)
    {
        // Commits the edited box, so the next drag offsets faces from this result.
        initialAabBox = currentAabBox;
        base.OnLeftBtnUp(args);
    }
}
