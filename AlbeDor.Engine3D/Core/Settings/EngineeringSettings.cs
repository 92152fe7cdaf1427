/*
 * Holds three application-level distances that mark the level-of-detail bands, each a float edited
 * in a masked text box within 0 to 1000. The constructor creates them, adds them to the base List,
 * applies the defaults, then calls SubscriptionChanges.
 */
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;

namespace AlbeDor.Engine3D.Core.Settings
{
    public class EngineeringSettings : BaseSetting
    {
        public EngineeringSettings()
        {
            Location = SettingsLocation.Application;

            // Each of the three ranges is checked on its own; only the defaults 50, 100 and 125
            // keep minimum < middle < maximum.
            MinimumLodDistance = new FloatParam("LOD minimum distance", nameof(MinimumLodDistance), ControlParamEnum.TextEditorWithMask)
            {
                Minimum = 0,
                Maximum = 1000,
            };

            MiddleLodDistance = new FloatParam("LOD middle distance", nameof(MiddleLodDistance), ControlParamEnum.TextEditorWithMask)
            {
                Minimum = 0,
                Maximum = 1000,
            };

            MaximumLodDistance = new FloatParam("LOD maximum distance", nameof(MaximumLodDistance), ControlParamEnum.TextEditorWithMask)
            {
                Minimum = 0,
                Maximum = 1000,
            };

            List.AddRange(new UniParam[]
            {
                MinimumLodDistance,
                MiddleLodDistance,
                MaximumLodDistance,
            });

            ToDefault();
            SubscriptionChanges();
        }

        public FloatParam MinimumLodDistance { get; }
        public FloatParam MiddleLodDistance { get; }
        public FloatParam MaximumLodDistance { get; }

        /// <summary>
        /// Can be called again later to put all three distances back to 50, 100 and 125.
        /// </summary>
        public override void ToDefault()
        {
            MinimumLodDistance.Value = 50;
            MiddleLodDistance.Value = 100;
            MaximumLodDistance.Value = 125;
        }
    }
}
