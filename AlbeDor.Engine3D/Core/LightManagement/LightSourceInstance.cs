/*
 * Keeps the per-frame engine state of one light. Update or UpdateFromCluster read a LightSource
 * and recompute its world position, an inverted orientation matrix, the light direction, six
 * cube-map shadow view-projections, a bounding frustum, cone angles, color id and a visibility
 * weight. GetDataForEngine then flattens that state, plus section and dimension values from the
 * EngineLightSource, into one float array. GetBoundingVolume stores the rotation-then-translation
 * matrix in _transform, which UpdateBounds reuses to rebuild the frustum without a full update.
 * GetDataForEngine and UpdateBounds both rely on an earlier Update or UpdateFromCluster, since
 * only those fill the shadow projections and the transform.
 */
namespace AlbeDor.Engine3D.Core.LightManagement;

using System;
using System.Collections.Generic;
using System.Numerics;
using CommonEntities;
using AlbeDor.Global;
using AlbeDor.Mathematics;
using AlbeDor.CommonEntities.Settings;


public class LightSourceInstance
{
    /// <summary>
    /// Replaced on every update; the bounds code reads its MaxInfluenceRadius, and CastShadows
    /// forwards its flag.
    /// </summary>
    private LightSource _lamp;

    /// <summary>
    /// Set once for the instance's lifetime; supplies the influence bounds, the IES table, and the
    /// section and dimension values packed for the engine.
    /// </summary>
    private readonly EngineLightSource _lightSource;
    private Vector3 _position;
    private Vector3 _direction;
    /// <summary>
    /// Rotation followed by translation, written only by GetBoundingVolume and read back by
    /// UpdateBounds.
    /// </summary>
    private Matrix4x4 _transform;
    /// <summary>
    /// Holds the inverse of the light's rotation, so it carries vectors from world space into light
    /// space; GetDirection inverts it back to get the forward rotation.
    /// </summary>
    private Matrix4x4 _orientation;
    /// <summary>
    /// One cube-map face: its view and projection, their product, and the near and far planes
    /// packed beside them.
    /// </summary>
    private readonly struct ViewProjections
    {
        public readonly Matrix4x4 View;
        public readonly Matrix4x4 Proj;
        public readonly Matrix4x4 ViewProj;
        public readonly float ZNear;
        public readonly float ZFar;
        public ViewProjections(Matrix4x4 view, Matrix4x4 proj, Matrix4x4 viewProj, float zNear, float zFar)
        {
            View = view;
            Proj = proj;
            ViewProj = viewProj;
            ZNear = zNear;
            ZFar = zFar;
        }
    }
    private const int NumberOfShadowCubemapViewProjections = 6;

    /// <summary>
    /// Look directions for the faces +X, -X, +Y, -Y, +Z, -Z; Ups gives each face's up vector at the
    /// same index.
    /// </summary>
    private static readonly List<Vector3> Targets = new List<Vector3>
    {
        Vector3.UnitX,
        -Vector3.UnitX,
        Vector3.UnitY,
        -Vector3.UnitY,
        Vector3.UnitZ,
        -Vector3.UnitZ
    };

    /// <summary>
    /// The two Y faces use Z as up, because an up vector parallel to the look direction leaves
    /// CreateLookAt no defined orientation.
    /// </summary>
    private static readonly List<Vector3> Ups = new List<Vector3>
    {
        Vector3.UnitY,
        Vector3.UnitY,
        Vector3.UnitZ,
        Vector3.UnitZ,
        Vector3.UnitY,
        Vector3.UnitY
    };

    private ViewProjections[] _shadowCubemapViewProjections;
    private float _outerAngle;
    private float _innerAngle;
    private float _colorId;
    private float _visible;

    /// <summary>
    /// Index starts at -1, and the shadow projections stay unset until the first Update or
    /// UpdateFromCluster.
    /// </summary>
    public LightSourceInstance(LightSource lamp, EngineLightSource lightSource)
    {
        _lamp = lamp;
        _lightSource = lightSource;
        _position = Vector3.Zero;
        _direction = LumSettings.DefaultLumDirection;
        _outerAngle = 1.046f;
        _innerAngle = 0.523f;
        _orientation = Matrix4x4.Identity;
        _colorId = LumSettings.DefaultLumColorId;
        _visible = 1f;
        Index = -1;
    }

    public Vector3 Position => _position;
    public Matrix4x4 Orientation => _orientation;
    public float ColorId { get => _colorId; set => _colorId = value; }
    public float Visible { get => _visible; set => _visible = value; }

    public Frustum BoundingVolume { get; private set; }
    public int Index { get; set; }
    public bool CastShadows => _lamp.CastShadows;
    public int ShadowIndex { get; set; }

    /// <summary>
    /// The layout, in order: position (3), direction (3), outer and inner angle (2), orientation
    /// matrix (16), color id and visibility (2), six faces of view, projection, view-projection and
    /// near/far (50 each), four section and shadow values, then the caller's index, for 331 floats.
    /// The size expression must grow with any field added, or the last writes run past the end.
    /// </summary>
    public float[] GetDataForEngine(int index)
    {
        var data = new float[3 + 3 + 2
        + 16
        + 2
        + (16 + 16 + 16 + 2) * NumberOfShadowCubemapViewProjections
        + 4
        + 1];
        var idx = 0;

        data[idx++] = _position.X;
        data[idx++] = _position.Y;
        data[idx++] = _position.Z;

        data[idx++] = _direction.X;
        data[idx++] = _direction.Y;
        data[idx++] = _direction.Z;

        data[idx++] = _outerAngle;
        data[idx++] = _innerAngle;

        // Transformation
        Helper.AddMatrix(data, ref idx, _orientation);

        data[idx++] = _colorId;
        data[idx++] = _visible;

        for (var k = 0; k < NumberOfShadowCubemapViewProjections; k++)
        {
            Helper.AddMatrix(data, ref idx, _shadowCubemapViewProjections[k].View);

            Helper.AddMatrix(data, ref idx, _shadowCubemapViewProjections[k].Proj);

            Helper.AddMatrix(data, ref idx, _shadowCubemapViewProjections[k].ViewProj);

            data[idx++] = _shadowCubemapViewProjections[k].ZNear;
            data[idx++] = _shadowCubemapViewProjections[k].ZFar;
        }

        data[idx++] = _lightSource.NumberOfSections;
        data[idx++] = _lightSource.PrimaryDimensionId;
        data[idx++] = _lightSource.PrimaryDimension;
        data[idx++] = ShadowIndex;

        // The last slot takes the argument, not the Index property, and needs no increment since
        // nothing follows.
        data[idx] = index;

        return data;
    }

    public LightSource GetLamp() => _lamp;

    public float[] GetIesData() => _lightSource.IesData;

    /// <summary>
    /// Uses the largest full edge of the influence bounds, not half of it; a size of (4, 10, 6)
    /// gives 10.
    /// </summary>
    private float GetBoundingSphereRadius()
    {
        var size = _lightSource.InfluenceBounds.GetSize();
        return MathF.Max(size.Y, MathF.Max(size.Z, size.X));
    }

    /// <summary>
    /// Builds a cube centred on the position with half-edge radius: radius 2 at (1, 1, 1) gives
    /// (-1, -1, -1) to (3, 3, 3).
    /// </summary>
    public BoundingBox GetSurroundingBoundingBox(float radius)
    {
        var extent = new Vector3(radius);
        var min = _position - extent;
        var size = 2 * extent;
        return new BoundingBox(min, min + size);
    }

    /// <summary>
    /// A pixelIndex of -1 takes the lamp's single position, and any other value takes that pixel's
    /// position along a linear lamp. The shadow projections need the new position, and _lamp must
    /// be replaced before GetBoundingVolume because that reads its MaxInfluenceRadius. Visibility
    /// is spread over the pixels: a visible lamp of 4 pixels gives 0.25, and a hidden one gives -1.
    /// </summary>
    public void Update(LightSource lamp, int pixelIndex)
    {
        _position = pixelIndex == -1 ? 
            Helpers.GetLightSourcePosition(lamp)
            : Helpers.GetLinearLightSourcePosition(lamp, pixelIndex);
        // The primary-direction rotation is applied first and the lamp's own orientation after it,
        // since System.Numerics quaternion products apply the right operand first.
        var primaryDirectionOrientation = LCMath.GetOrientation(lamp.PrimaryDirection, -(float)Math.PI / 2);
        var orientation = lamp.Transform.Orientation * primaryDirectionOrientation;
        _orientation = LightSourceOrientationFromQuaternion(orientation);
        _direction = GetDirection(_orientation);
        _shadowCubemapViewProjections = GetShadowCubemapViewProjections(_position);
        _lamp = lamp;
        BoundingVolume = GetBoundingVolume(_position, primaryDirectionOrientation, lamp.Transform.Orientation, Quaternion.Identity);
        _outerAngle = lamp.OuterAngle.ToRadians();
        _innerAngle = lamp.InnerAngle.ToRadians();
        _colorId = lamp.ColorId;
        _visible = lamp.Visible ? 1.0f / (lamp.PixelCount) : -1.0f;
    }

    /// <summary>
    /// Follows the same steps as Update, but the lamp's position is local to the cluster node and
    /// is carried into world space by the cluster's scale, then rotation, then translation. The
    /// orientation gets the cluster's rotation only, with no scale.
    /// </summary>
    public void UpdateFromCluster(Node cluster, LightSource lamp, int pixelIndex)
    {
        var clusterScale = Matrix4x4.CreateScale(cluster.Transform.Scale);
        var clusterRotation = Matrix4x4.CreateFromQuaternion(cluster.Transform.Orientation);
        var clusterPosition = Matrix4x4.CreateTranslation(cluster.Transform.Position);
        var cluster2GlobalTransform = clusterScale * clusterRotation * clusterPosition;

        var localPosition = pixelIndex == -1 ? 
            Helpers.GetLightSourcePosition(lamp)
            : Helpers.GetLinearLightSourcePosition(lamp, pixelIndex);
        _position = Vector3.Transform(localPosition, cluster2GlobalTransform);
        var primaryDirectionOrientation = LCMath.GetOrientation(lamp.PrimaryDirection, -(float)Math.PI / 2);
        var localOrientation = lamp.Transform.Orientation * primaryDirectionOrientation;
        var parentOrientation = cluster.Transform.Orientation;
        _orientation = LightSourceOrientationFromQuaternion(localOrientation, parentOrientation);

        _direction = GetDirection(_orientation);
        _shadowCubemapViewProjections = GetShadowCubemapViewProjections(_position);
        _lamp = lamp;
        BoundingVolume = GetBoundingVolume(_position, primaryDirectionOrientation, lamp.Transform.Orientation, cluster.Transform.Orientation);
        _outerAngle = lamp.OuterAngle.ToRadians();
        _innerAngle = lamp.InnerAngle.ToRadians();
        _colorId = lamp.ColorId;
        _visible = lamp.Visible ? 1.0f / (lamp.PixelCount) : -1.0f;
    }

    private static Matrix4x4 LightSourceOrientationFromQuaternion(Quaternion orientation)
    {
        return (Matrix4x4.CreateFromQuaternion(orientation)).Inverse();
    }

    /// <summary>
    /// The local rotation is applied before the parent's, in the row-vector order that
    /// System.Numerics matrices use.
    /// </summary>
    private static Matrix4x4 LightSourceOrientationFromQuaternion(Quaternion localOrientation,
        Quaternion parentOrientation)
    {
        var localOrientationMatrix = Matrix4x4.CreateFromQuaternion(localOrientation);
        var parentOrientationMatrix = Matrix4x4.CreateFromQuaternion(parentOrientation);
        return (localOrientationMatrix * parentOrientationMatrix).Inverse();
    }

    /// <summary>
    /// Undoes the stored inversion, rotates the default direction by the forward rotation and
    /// normalizes the result.
    /// </summary>
    private static Vector3 GetDirection(Matrix4x4 inverseTransform)
    {
        return Vector3.Normalize(Vector3.Transform(LumSettings.DefaultLumDirection, inverseTransform.Inverse()));
    }

    /// <summary>
    /// All six faces share one square 90-degree projection, so together they cover the whole sphere
    /// around the light. The far plane is the largest influence extent clamped to 1..100: 250
    /// becomes 100 and 0.3 becomes 1.
    /// </summary>
    private ViewProjections[] GetShadowCubemapViewProjections(Vector3 position)
    {
        var viewProjections = new ViewProjections[NumberOfShadowCubemapViewProjections];

        var fieldOfView = 90f.ToRadians();
        const float nearPlane = 0.01f;
        var farPlane = GetBoundingSphereRadius();
        farPlane = farPlane.Clamped(1f, 100f);
        var proj = Matrix4x4.CreatePerspectiveFieldOfView(fieldOfView, 1f, nearPlane, farPlane);

        for (var i = 0; i < NumberOfShadowCubemapViewProjections; i++)
        {
            var target = position + Targets[i];
            var up = Ups[i];
            var view = Matrix4x4.CreateLookAt(position, target, up);
            // View times projection, so the view is applied first under row-vector matrices.
            var viewProj = view * proj;
            viewProjections[i] = new ViewProjections(view, proj, viewProj, nearPlane, farPlane);
        }

        return viewProjections;
    }

    /// <summary>
    /// Builds the box of the influence bounds in light space as six normalized planes, then moves
    /// it by the light's rotation (primary direction, then lamp, then parent) and its position.
    /// </summary>
    private Frustum GetBoundingVolume(Vector3 position, Quaternion lampPrimaryDirectionOrientation, Quaternion lampOrientation, Quaternion parentOrientation)
    {
        var bounds = _lightSource.InfluenceBounds;
        var min = bounds.Minimum;
        var max = bounds.Maximum;
        // A radius of zero or less leaves the bounds unclamped; otherwise each axis is cut to plus
        // or minus the radius, so bounds -5..8 with radius 6 become -5..6.
        if (_lamp.MaxInfluenceRadius > 0)
        {
            min.X = Math.Max(min.X, -_lamp.MaxInfluenceRadius);
            min.Y = Math.Max(min.Y, -_lamp.MaxInfluenceRadius);
            min.Z = Math.Max(min.Z, -_lamp.MaxInfluenceRadius);

            max.X = Math.Min(max.X, _lamp.MaxInfluenceRadius);
            max.Y = Math.Min(max.Y, _lamp.MaxInfluenceRadius);
            max.Z = Math.Min(max.Z, _lamp.MaxInfluenceRadius);
        }
        var plane0 = Plane.Normalize(Utilities.GetPlane(Vector3.UnitY, max));
        var plane1 = Plane.Normalize(Utilities.GetPlane(-Vector3.UnitY, min));
        var plane2 = Plane.Normalize(Utilities.GetPlane(Vector3.UnitX, max));
        var plane3 = Plane.Normalize(Utilities.GetPlane(-Vector3.UnitX, min));
        var plane4 = Plane.Normalize(Utilities.GetPlane(Vector3.UnitZ, max));
        var plane5 = Plane.Normalize(Utilities.GetPlane(-Vector3.UnitZ, min));

        var frustum = new Frustum(plane0, plane1, plane2, plane3, plane4, plane5);
        var orientation = parentOrientation * lampOrientation * lampPrimaryDirectionOrientation;
        var translation = Matrix4x4.CreateTranslation(position);
        var rotation = Matrix4x4.CreateFromQuaternion(orientation);
        // Kept so that UpdateBounds can re-place a rebuilt box without recomputing position or
        // orientation.
        _transform = rotation * translation;
        return frustum.GetTransformedFrustum(_transform);
    }

    /// <summary>
    /// Repeats the box building of GetBoundingVolume with the current bounds and radius but reuses
    /// the last stored _transform, so a light that has moved or rotated still needs Update or
    /// UpdateFromCluster.
    /// </summary>
    public void UpdateBounds()
    {
        var bounds = _lightSource.InfluenceBounds;
        var min = bounds.Minimum;
        var max = bounds.Maximum;
        if (_lamp.MaxInfluenceRadius > 0)
        {
            min.X = Math.Max(min.X, -_lamp.MaxInfluenceRadius);
            min.Y = Math.Max(min.Y, -_lamp.MaxInfluenceRadius);
            min.Z = Math.Max(min.Z, -_lamp.MaxInfluenceRadius);

            max.X = Math.Min(max.X, _lamp.MaxInfluenceRadius);
            max.Y = Math.Min(max.Y, _lamp.MaxInfluenceRadius);
            max.Z = Math.Min(max.Z, _lamp.MaxInfluenceRadius);
        }
        var plane0 = Plane.Normalize(Utilities.GetPlane(Vector3.UnitY, max));
        var plane1 = Plane.Normalize(Utilities.GetPlane(-Vector3.UnitY, min));
        var plane2 = Plane.Normalize(Utilities.GetPlane(Vector3.UnitX, max));
        var plane3 = Plane.Normalize(Utilities.GetPlane(-Vector3.UnitX, min));
        var plane4 = Plane.Normalize(Utilities.GetPlane(Vector3.UnitZ, max));
        var plane5 = Plane.Normalize(Utilities.GetPlane(-Vector3.UnitZ, min));

        var frustum = new Frustum(plane0, plane1, plane2, plane3, plane4, plane5);
        BoundingVolume = frustum.GetTransformedFrustum(_transform);
    }
}
