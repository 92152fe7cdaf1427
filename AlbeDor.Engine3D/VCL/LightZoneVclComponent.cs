/*
 * Passes a transform and a parent transform to one LightZoneVisualComponent built from a light
 * source and zone scale. Both transforms start as identity, and each assignment sends the pair
 * again as LightZoneArgs.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.Base;
using AlbeDor.Engine3D.VCL.LightZone;
using System.Numerics;

namespace AlbeDor.Engine3D.VCL {
    public class LightZoneVclComponent : VclComponent {

        #region Fields

        private Transforms _parentTransform;
        private Transforms _transform;

        private LightZoneVisualComponent _lightZoneVisualComponent;
        #endregion
        #region Constructors

        public LightZoneVclComponent(LightSource lightSource, Vector3 zoneScale) {
            _lightZoneVisualComponent = new LightZoneVisualComponent(lightSource, zoneScale);
            _parentTransform = Transforms.Identity();
            _transform = Transforms.Identity();
            _components.Add(_lightZoneVisualComponent);
        }
        #endregion

        #region Properties
        public Transforms Transform {
            get => _transform;
            set {
                _transform = value;
                SetParameters();
            }
        }
        public Transforms ParentTransform {
            get => _parentTransform;
            set {
                // A null parent falls back to identity, whereas Transform is stored as given, null
                // included.
                _parentTransform = value ?? Transforms.Identity();
                SetParameters();
            }
        }
        #endregion
        #region Methods

        private void SetParameters() {
            // Both fields are sent together, so the visual component gets the whole pair even when
            // only one of them changed.
            LightZoneArgs args = new LightZoneArgs(_transform, _parentTransform);
            _lightZoneVisualComponent.SetParameters(args);
        }
        #endregion
    }
}
