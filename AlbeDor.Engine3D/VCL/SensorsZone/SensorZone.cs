using System.Collections.Generic;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Engine3D.VCL.Base;
using FillMode = SharpDX.Direct3D11.FillMode;

namespace AlbeDor.Engine3D.VCL.SensorsZone;

/// <summary>
/// Detection zone of a sensor: a unit sphere cut by the polar and azimuth angles (degrees, see
/// BuildPrimitives.Sector3D), turned by the zone orientation (Euler angles in degrees about X, Y
/// and Z) and stretched by the zone size, drawn as a wireframe at the sensor.
/// </summary>
public class SensorZone : VisualComponent
{
    private readonly Quaternion _zoneOrientation;
    private readonly Vector3 _zoneSize;

    public SensorZone(float polarAngle1, float polarAngle2, float azimuthAngle2, Vector3 zoneOrientation, Vector3 zoneSize)
    {
        SetSceneObjectName("SENSOR_ZONE");
        _zoneOrientation = Quaternion.CreateFromYawPitchRoll(
            MathF.PI / 180f * zoneOrientation.Y, MathF.PI / 180f * zoneOrientation.X, MathF.PI / 180f * zoneOrientation.Z);
        _zoneSize = zoneSize;

        var elements = BuildPrimitives.Sector3D(ColorSettings.ZoneColor, polarAngle1, polarAngle2, azimuthAngle2);
        EngineDrawingData.BuildTriangleListWithGizmoShader(elements);
        EngineDrawingData.SetFillMode(FillMode.Wireframe);
    }

    public override VCLAlpha Alpha => VCLAlpha.SensorZone;

    public override IEnumerable<Entity> GetItems() => [this];

    public override void SetParameters(VisualComponentArgs vcArgs)
    {
        if (vcArgs is not SensorZoneArgs args)
        {
            return;
        }

        foreach (var instanceId in Instances.Keys)
        {
            UpdateInstancePosition(instanceId, args.Transform.Position);
            UpdateInstanceOrientation(instanceId, _zoneOrientation * args.Transform.Orientation);
            UpdateInstanceScale(instanceId, _zoneSize);
            UpdateInstanceParentPosition(instanceId, args.ParentTransform.Position);
            UpdateInstanceParentOrientation(instanceId, args.ParentTransform.Orientation);
        }

        Update();
    }

    public override void Update()
    {
        OnVisualStateChanged();
    }

    protected override void UpdateByViewportChanged()
    {
        OnViewportChanged();
    }
}

/// <summary>
/// Carries the sensor's own transform and its parent's transform for placing the zone.
/// </summary>
public class SensorZoneArgs : VisualComponentArgs
{
    public SensorZoneArgs(Transforms transform, Transforms parentTransform)
    {
        Transform = transform;
        ParentTransform = parentTransform;
    }

    public Transforms Transform { get; }
    public Transforms ParentTransform { get; }
}
