/*
 * Immutable pair of transforms for a light-zone component: the lamp's own transform and its
 * parent's transform.
 */
using AlbeDor.CommonEntities;
using AlbeDor.Engine3D.VCL.Base;

namespace AlbeDor.Engine3D.VCL.LightZone {
    public class LightZoneArgs : VisualComponentArgs {
        public LightZoneArgs(Transforms transform, Transforms parentTransform) {
            Transform = transform;
            ParentTransform = parentTransform;
        }

        public Transforms Transform { get; }
        public Transforms ParentTransform { get; }
    }
}
