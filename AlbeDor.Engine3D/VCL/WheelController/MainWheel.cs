/*
 * Visual component on the sensor-zone layer that produces no entities. SetParameters ignores its
 * arguments and only raises the visual-state notification, and viewport changes are passed on to
 * OnViewportChanged.
 */
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Base;
using System.Collections.Generic;

namespace AlbeDor.Engine3D.VCL.WheelController;

public class MainWheel : VisualComponent
{
    public override VCLAlpha Alpha => VCLAlpha.SensorZone;

    public override void SetParameters(VisualComponentArgs vcArgs)
    {
        Update();
    }

    public override IEnumerable<Entity> GetItems()
    {
        return new List<Entity>();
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
