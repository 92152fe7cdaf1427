/*
 * Motion sensor scene entity carrying two polar angles, an azimuth angle, and a zone size and
 * orientation. Clone copies these values onto a new sensor, runs BaseClone, then attaches clones
 * of each resource data item and child.
 */
using System.Numerics;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Entities.Drawable;

public class LCMotionSensor : LCSensor
{
    public LCMotionSensor()
    {
    }

    public LCMotionSensor(LCSceneEntity baseObject) : base(baseObject)
    {
    }

    public float PolarAngle1 { get; set; }
    public float PolarAngle2 { get; set; }
    public float AzimuthAngle { get; set; }
    public Vector3 ZoneSize { get; set; }
    public Vector3 ZoneOrientation { get; set; }

    /// <summary>
    /// Only the three angles, the zone values and DrawingDataId are copied directly; everything
    /// else comes from BaseClone, and children are cloned with calculateScale false.
    /// </summary>
    public override LCSceneObject Clone(LCSceneObject parent, bool calculateScale = true)
    {
        var motionSensor = new LCMotionSensor
        {
            DrawingDataId = DrawingDataId,
            AzimuthAngle = AzimuthAngle,
            PolarAngle1 = PolarAngle1,
            PolarAngle2 = PolarAngle2,
            ZoneSize = ZoneSize,
            ZoneOrientation = ZoneOrientation,
        };
        
        BaseClone(parent, motionSensor, calculateScale);
        foreach (var res in ResourceDataList)
        {
            var resourceDataCopy = res.Clone();
            motionSensor.AddResourceData(resourceDataCopy);
        }
        
        foreach (var child in Children)
        {
            motionSensor.AddChild(child.Clone(motionSensor, false) as LCSceneEntity);
        }

        return motionSensor;
    }
}
