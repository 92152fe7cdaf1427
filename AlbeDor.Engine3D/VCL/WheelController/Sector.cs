/*
 * Visual component drawn on the sensor-zone layer with an empty item list. Any SetParameters call
 * just triggers Update, which raises the visual-state notification, and viewport changes go to
 * OnViewportChanged.
 */
using System.Collections.Generic;
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.Entities;
using AlbeDor.Engine3D.VCL.Base;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL.WheelController;

public class Sector : VisualComponent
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
