/*
 * Light sensor scene entity that adds nothing to its LCSensor base except a Clone that copies the
 * drawing data id, runs BaseClone, and then attaches clones of every resource data item and child.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.Model.Entities.Drawable;

public class LCLightSensor : LCSensor
{
    public LCLightSensor()
    {
    }

    public LCLightSensor(LCSceneEntity baseObject) : base(baseObject)
    {
    }

    /// <summary>
    /// Children are cloned with calculateScale false, so only the top-level clone uses the caller's
    /// flag.
    /// </summary>
    public override LCSceneObject Clone(LCSceneObject parent, bool calculateScale = true)
    {
        var lightSensor = new LCLightSensor
        {
            DrawingDataId = DrawingDataId,
        };
        
        BaseClone(parent, lightSensor, calculateScale);
        foreach (var res in ResourceDataList)
        {
            var resourceDataCopy = res.Clone();
            lightSensor.AddResourceData(resourceDataCopy);
        }
        
        foreach (var child in Children)
        {
            lightSensor.AddChild(child.Clone(lightSensor, false) as LCSceneEntity);
        }

        return lightSensor;
    }
}
