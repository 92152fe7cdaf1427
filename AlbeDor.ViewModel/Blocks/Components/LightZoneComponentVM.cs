/*
 * Shows a light-zone visual for one lamp, built from the lamp's light source at unit scale, and
 * keeps its transform equal to the lamp's global transforms. Position and orientation changes of
 * the lamp both copy the full transform again. Hide also detaches these handlers and unregisters
 * the component from the engine, and nothing in this class registers it again.
 */
using System;
using System.Numerics;
using AlbeDor.Engine3D.VCL;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Blocks.Components
{
    public class LightZoneComponentVM : BaseComponentVM
    {
        private readonly LCLamp _lamp;
        private readonly LightZoneVclComponent _lightZoneComponent;
        private readonly SceneManager _logicalTree;
        private readonly Vector3 _lightZoneScale = Vector3.One;


        public LightZoneComponentVM(LCLamp lamp, SceneManager logicalTree)
        {
            _lamp = lamp ?? throw new ArgumentNullException(nameof(lamp));
            _logicalTree = logicalTree ?? throw new ArgumentNullException(nameof(logicalTree));

            _lightZoneComponent = new LightZoneVclComponent(Helper.ToLightSource(lamp), _lightZoneScale);

            _component = _lightZoneComponent;
            // The transform is set before registration, so the engine first sees the zone at the
            // lamp's place.
            _lightZoneComponent.Transform = _lamp.GetGlobalTransforms();
            _logicalTree.Engine.RegisterVcl(_component);

            SubscribeOnLampTransformChanges();
        }

        /// <summary>
        /// One handler serves both events because it copies the whole global transform, not just
        /// the part that changed.
        /// </summary>
        private void Lamp_PositionChanged(object sender, EventArgs e)
        {
            _lightZoneComponent.Transform = _lamp.GetGlobalTransforms();
        }

        public override void Hide()
        {
            base.Hide();
            UnsubscribeOnLampTransformChanges();
            _logicalTree.Engine.UnregisterVcl(_component);
        }

        private void SubscribeOnLampTransformChanges()
        {
            _lamp.PositionChanged += Lamp_PositionChanged;
            _lamp.OrientationChanged += Lamp_PositionChanged;
        }

        private void UnsubscribeOnLampTransformChanges()
        {
            _lamp.PositionChanged -= Lamp_PositionChanged;
            _lamp.OrientationChanged -= Lamp_PositionChanged;
        }
    }
}
