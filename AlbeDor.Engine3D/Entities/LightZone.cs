/*
 * Builds a wireframe gizmo mesh for a lamp's light distribution. BuildPrimitives.LightZone3D turns
 * the lamp's Texture values into a triangle list, oriented from the lamp's primary direction, and
 * the list is loaded into the entity's drawing data.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.Entities.Settings;
using AlbeDor.Engine3D.Entities.Utilities;
using AlbeDor.Mathematics;
using SharpDX.Direct3D11;
using System;
using System.Collections.Generic;
using System.Numerics;

namespace AlbeDor.Engine3D.Entities
{
    public class LightZone : Entity
    {
        public LightZone(LightSource lamp)
        {
            SetSceneObjectName("LIGHT_ZONE");

            var rotationQuaternion = LCMath.GetOrientation(lamp.PrimaryDirection, -MathF.PI / 2);

            // System.Numerics quaternion products apply the right operand first, so the
            // GetOrientation result is followed by a quarter turn about PrimaryDirection.
            rotationQuaternion = Quaternion.CreateFromAxisAngle(lamp.PrimaryDirection, MathF.PI / 2) * rotationQuaternion;

            BuildLightZone(lamp.Texture, rotationQuaternion);
        }

        private void BuildLightZone(float[] iesData, Quaternion orientation)
        {
            const uint LightZoneSphereStepRatio = 8;

            List<float> elements = BuildPrimitives.LightZone3D(iesData,
                   orientation,
                   ColorSettings.LightZoneColor,
                   LightZoneSphereStepRatio);

            this.EngineDrawingData.BuildTriangleListWithGizmoShader(elements);
            this.EngineDrawingData.SetFillMode(FillMode.Wireframe);
        }
    }
}
