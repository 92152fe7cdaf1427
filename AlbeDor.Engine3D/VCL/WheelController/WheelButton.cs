/*
 * Visual component on the sensor-zone layer whose GetItems returns a new empty list each call.
 * SetParameters ignores its arguments and calls Update to raise the visual-state notification, and
 * viewport changes are forwarded to OnViewportChanged.
 */
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Base;
using System.Collections.Generic;

namespace AlbeDor.Engine3D.VCL.WheelController;

public class WheelButton : VisualComponent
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
