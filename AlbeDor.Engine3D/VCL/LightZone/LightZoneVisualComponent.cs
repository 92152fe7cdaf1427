/*
 * Keeps a single light-zone entity, built from a light source, in step with a lamp. SetParameters
 * acts only on LightZoneArgs. It places the instance at the lamp position plus the source shift
 * rotated by the lamp orientation, applies the fixed zone scale and the parent transform, and then
 * raises a visual-state change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.LightZone {
    public class LightZoneVisualComponent : VisualComponent {
        private readonly Vector3 _scale;
        private Entities.LightZone _lightZone;
        private readonly Vector3 _lightSourceShift;

        public LightZoneVisualComponent(LightSource lightSource, Vector3 zoneScale) {
            _lightZone = new Entities.LightZone(lightSource);
            _lightSourceShift = lightSource.LightSourceShift;
            _scale = zoneScale;
        }

        public override VCLAlpha Alpha => VCLAlpha.LightZone;

        public override void SetParameters(VisualComponentArgs vcArgs) {
            if (vcArgs is LightZoneArgs lightZoneArgs) {
                // Only the first instance is moved; First throws if the entity has no instances.
                var instance = _lightZone.Instances.First().Key;

                _lightZone.UpdateInstancePosition(instance, GetLightSourcePositionFrom(lightZoneArgs.Transform.Position, lightZoneArgs.Transform.Orientation));
                _lightZone.UpdateInstanceOrientation(instance, lightZoneArgs.Transform.Orientation);
                _lightZone.UpdateInstanceScale(instance, _scale);
                _lightZone.UpdateInstanceParentPosition(instance, lightZoneArgs.ParentTransform.Position);
                _lightZone.UpdateInstanceParentOrientation(instance, lightZoneArgs.ParentTransform.Orientation);
                Update();
            }
        }

        public override IEnumerable<Entities.Entity> GetItems() {
            return new List<Entities.Entity> {
                _lightZone
            };
        }

        public override void Update() {
            OnVisualStateChanged();
        }

        protected override void UpdateByViewportChanged() {
            OnViewportChanged();
        }

        private Vector3 GetLightSourcePositionFrom(Vector3 lampPosition, Quaternion lampOrientation) {
            // lampPosition + shift - lampPosition reduces to the shift itself. The shift is
            // rotated by the lamp orientation and then added back to the lamp position. For
            // example, a shift of (0,1,0) with a 90-degree turn about Z and a lamp at (5,0,0)
            // gives (4,0,0).
            Vector3 lightSourceShift = lampPosition + _lightSourceShift - lampPosition;
            
            var rotatedPoint = Vector3.Transform(lightSourceShift, lampOrientation);
            return rotatedPoint + lampPosition;
        }
    }
}
