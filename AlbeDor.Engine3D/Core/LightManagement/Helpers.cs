/*
 * Extension methods on LightSource that check whether a lamp can be handled and compute the world
 * position of its emitter or of one section of a linear lamp.
 */
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Core.LightManagement;

public static class Helpers
{
    #region LightSource

    /// <summary>
    /// Only spotlight emission with a Line or Tube surface qualifies.
    /// </summary>
    public static bool Supported(this LightSource lamp)
    {
        if (lamp.LightType != LampData.EmissionTypes.Spotlight)
        {
            return false;
        }

        return lamp.LightForm is LampData.LightSurfaces.Line or LampData.LightSurfaces.Tube;
    }

    public static Vector3 GetLinearLightSourcePosition(this LightSource lamp, int sectionIndex)
    {
        float sectionInterval = lamp.PrimaryDimension / lamp.PixelCount;

        var lightSourcePos = lamp.Transform.Position;
        
        // Sections are centred along the axis chosen by PrimaryDimensionId (0 X, 1 Y, 2 Z; other
        // values shift no axis). Example: length 1 with 4 pixels gives interval 0.25 and shift
        // 0.375, so section 0 sits at -0.375 and section 3 at +0.375.
        float lampShift = 0.5f * (lamp.PrimaryDimension - sectionInterval);

        float sectionShift = sectionIndex * sectionInterval;

        switch (lamp.PrimaryDimensionId)
        {
            case 0:
                lightSourcePos.X -= lampShift;
                lightSourcePos.X += sectionShift;
                break;
            case 1:
                lightSourcePos.Y -= lampShift;
                lightSourcePos.Y += sectionShift;
                break;
            case 2:
                lightSourcePos.Z -= lampShift;
                lightSourcePos.Z += sectionShift;
                break;
        }

        lightSourcePos += lamp.LightSourceShift;

        // The offset is made relative to the position, transformed by the orientation and moved
        // back, so the orientation acts about the lamp's own position.
        lightSourcePos -= lamp.Transform.Position;
        lightSourcePos = Vector3.Transform(lightSourcePos, lamp.Transform.Orientation);
        lightSourcePos += lamp.Transform.Position;

        return lightSourcePos;
    }

    public static Vector3 GetLightSourcePosition(this LightSource lamp)
    {
        // The position cancels out, leaving LightSourceShift transformed by the orientation and
        // placed at the position.
        var result = lamp.Transform.Position + lamp.LightSourceShift - lamp.Transform.Position;
        result = Vector3.Transform(result, lamp.Transform.Orientation) + lamp.Transform.Position;

        return result;
    }


    #endregion
}
