/*
 * Application-level converter settings with three parameters: a post-converter preset chosen from
 * a combo box, a flip-normals checkbox and a normal smoothing angle slider. The constructor adds
 * all three to the inherited List. It then applies the defaults through ToDefault and only
 * afterwards calls SubscriptionChanges. ToDefault can also be called later to reset all three
 * values.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.UI.Strings;

namespace AlbeDor.CommonEntities.Settings
{
	/// <summary>
	/// Настройки приложения
	/// </summary>
	public class ConverterSettings : BaseSetting
	{
		public ConverterSettings() : base()
		{
			Location = SettingsLocation.Application;

			PostConverterPreset = new EnumParam(Resources.PostConverterPreset, "PostConverterPreset", typeof(PostConverterPresetTypes), null, ControlParamEnum.ComboBoxEdit);
            FlipNormals = new BoolParam(Resources.FlipNormals, "FlipNormals", ControlParamEnum.CheckEdit);
            // The slider range is 1 to 175, and the default of 66 set in ToDefault lies inside it.
            NormalSmoothingAngle = new FloatParam(Resources.NormalSmoothingAngel, "NormalSmoothingAngle", ControlParamEnum.Slider) { Minimum = 1, Maximum = 175 };

			List.AddRange(new UniParam[]
			{
				PostConverterPreset,
                FlipNormals,
                NormalSmoothingAngle
            });

			ToDefault();
			SubscriptionChanges();
		}

		/// <summary>
		/// Key identifying this settings group.
		/// </summary>
		public const string Name = "ConverterSettings";

        public EnumParam PostConverterPreset { get; }
        public BoolParam FlipNormals { get; }
        public FloatParam NormalSmoothingAngle { get; }

        public override void ToDefault()
        {
			// Each call overwrites current values: preset TargetRealTimeMaximumQuality, no
			// flipping, smoothing angle 66.
			PostConverterPreset.Value = PostConverterPresetTypes.TargetRealTimeMaximumQuality;
			FlipNormals.Value = false;
			NormalSmoothingAngle.Value = 66;
        }
    }
}
