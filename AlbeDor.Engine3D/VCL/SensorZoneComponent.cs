/*
 * Holds a sensor zone's own transform and its parent's transform. Both are pushed to the wrapped
 * SensorZone whenever either is assigned, with no check for unchanged values.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.SensorsZone;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL;

public class SensorZoneComponent : VclComponent
{
    private Transforms _parentTransform;
    private Transforms _transform;

    private readonly SensorZone _sensorZone;

    public SensorZoneComponent(float polarAngle1, float polarAngle2, float azimuthAngle2, Vector3 zoneOrientation, Vector3 zoneSize)
    {
        _sensorZone = new SensorZone(polarAngle1, polarAngle2, azimuthAngle2, zoneOrientation, zoneSize);

        _parentTransform = Transforms.Identity();
        _transform = Transforms.Identity();

        _components.Add(_sensorZone);
    }

    public Transforms Transform
    {
        get { return _transform; }
        set
        {
            _transform = value;

            SetParameters();
        }
    }

    public Transforms ParentTransform
    {
        get { return _parentTransform; }
        set
        {
            // A null parent falls back to identity, so the zone always receives a parent
            // transform; the Transform setter has no such fallback.
            _parentTransform = value ?? Transforms.Identity();

            SetParameters();
        }
    }

    private void SetParameters()
    {
        var szArgs = new SensorZoneArgs(_transform, _parentTransform);
        _sensorZone.SetParameters(szArgs);
    }
}
