/*
 * Project-level rendering settings and the renderer's fixed default constants. The constructor
 * creates each editable parameter with its label, property name, editor kind and range, registers
 * the parameters in List, applies the defaults, then calls SubscriptionChanges. ToDefault holds
 * the starting value of each parameter, and the static fields describe a default voxel grid.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Engine3D.Core.Selection;
using AlbeDor.Engine3D.Resources;
using ResourcesUI = AlbeDor.UI.Strings.Resources;
using System.Numerics;
using AlbeDor.Mathematics;

namespace AlbeDor.Engine3D.Core.Settings
{
    public class RenderingSettings_Project : BaseSetting
    {
	    public const float DefaultVoxelSize = 1.0F;
		public const float DefaultVoxelGridWidth = 10.0F;
		public const float DefaultVoxelGridHeight = 10.0F;
		public const float DefaultVoxelGridDepth = 10.0F;
		
		/// <summary>
		/// The grid spans from its origin to origin plus size: (-5,-1,-5) to (5,9,5). It is centred
		/// on X and Z and extends mostly upward from just below zero.
		/// </summary>
		public static readonly Vector3 DefaultVoxelGridOrigin = new Vector3(-5.0F, -1.0F, -5.0F);
        public static readonly Vector3 DefaultVoxelGridSize = new Vector3(DefaultVoxelGridWidth, DefaultVoxelGridHeight, DefaultVoxelGridDepth);
	    public static readonly BoundingBox DefaultVoxelGridBounds = new BoundingBox(DefaultVoxelGridOrigin, DefaultVoxelGridOrigin + DefaultVoxelGridSize);
	    
		public const float DefaultLumThreshold = 1.0F;

		public const int GlowEffectGaussianBlurKernelSize = 10;

		/// <summary>
		/// 20.0F is angular factor added when changing from linear emulation to point source.
		/// It helps to ensure correspondence to the real situation.
		/// 1.0F means that beam angle of real light circle and emulation (thus X-Z plane)
		/// are one to one (treat things like box lamps as sphere).
		/// Bigger the factor more linear are the lamps, but less real-like will look the distance of
		/// transition artifact.
		/// </summary>
		public const float LinearLampsZoneAngularFactor = 20.0F;

        public RenderingSettings_Project()
        {
	        Location = SettingsLocation.Project;

			UseBackFaceCulling = new BoolParam(Resources.Resources.BackFaceCulling, nameof(UseBackFaceCulling), ControlParamEnum.CheckEdit);

			UseShadows = new BoolParam(Resources.Resources.RenderingSettings_UseShadows, nameof(UseShadows), ControlParamEnum.CheckEdit);

			EmulateLinearLamps = new BoolParam(Resources.Resources.RenderingSettings_EmulateLinearLamps, nameof(EmulateLinearLamps), ControlParamEnum.CheckEdit);

			// The allowed step range is 0.1 to 0.5, and the default of 0.2 falls within it.
			EmulateLinearLampStep = new FloatParam(Resources.Resources.EmulateLinearLampStep, nameof(EmulateLinearLampStep), ControlParamEnum.TextEditorWithMask)
			{
				Minimum = 0.1F,
				Maximum = 0.5F,
			};

			GlowFactor = new IntParam(Resources.Resources.RenderingSettings_GlowFactor, nameof(GlowFactor), ControlParamEnum.TextEditorWithMask)
            {
                Minimum = 0,
                Maximum = 100,
            };

            Gamma = new FloatParam(Resources.Resources.RenderingSettings_Gamma, nameof(Gamma), ControlParamEnum.TextEditorWithMask)
            {
                Minimum = 0.1F,
                Maximum = 10.0F,
            };

			// The value range comes from the Resolutions enum, and the default is Res1024x768.
			Resolution = new EnumParam(Resources.Resources.RenderingSettings_Resolution, nameof(Resolution), typeof(Resolutions), null, ControlParamEnum.ComboBoxEdit);

			// The limits reuse two constants, giving a range of 1.0 to 20.0; the default of 5.0
			// lies inside it.
			VoxelSize = new FloatParam(Resources.Resources.VoxelGridSize, nameof(VoxelSize), ControlParamEnum.TextEditorWithMask)
            {
	            Minimum = DefaultVoxelSize,
                Maximum = LinearLampsZoneAngularFactor
            };

			// The property name is the literal "Multisampling", which differs in case from the C#
			// property name.
			MultiSampling = new BoolParam(Resources.Resources.Antialiasing, "Multisampling", ControlParamEnum.CheckEdit);
			
			ShowLuminariesHousing = new EnumParam(Resources.Resources.ShowLuminariesHousing, nameof(ShowLuminariesHousing), typeof(ShowLuminariesHousing), null, ControlParamEnum.ComboBoxEdit);

			// Only parameters listed here go into List.
			List.AddRange(new UniParam[]
            {
				UseBackFaceCulling,
				UseShadows,
				EmulateLinearLamps,
				VoxelSize,
				GlowFactor,
				Gamma,
				Resolution,
				MultiSampling,
				ShowLuminariesHousing,
            });

            ToDefault();

			SubscriptionChanges();
		}


		public BoolParam UseBackFaceCulling { get; }

		public BoolParam UseShadows { get; }

        public BoolParam EmulateLinearLamps { get; }

		public IntParam GlowFactor { get; }

		public FloatParam Gamma { get; }
		
		public FloatParam VoxelSize { get; }
		
		public FloatParam EmulateLinearLampStep { get; }
		
		public EnumParam Resolution { get; }

		public BoolParam MultiSampling { get; }
		
		public EnumParam ShowLuminariesHousing { get; }

		/// <summary>
		/// Every default lies inside its parameter's range, for example Gamma 2.2 in 0.1 to 10.0
		/// and GlowFactor 50 in 0 to 100.
		/// </summary>
		public override void ToDefault()
        {
			UseBackFaceCulling.Value = true;
			UseShadows.Value = false;
			EmulateLinearLamps.Value = true;
			GlowFactor.Value = 50;
			Gamma.Value = 2.2F;
			EmulateLinearLampStep.Value = 0.2F;
			Resolution.Value = Resolutions.Res1024x768;

			VoxelSize.Value = 5.0F;
            MultiSampling.Value = true;
            ShowLuminariesHousing.Value = Core.Settings.ShowLuminariesHousing.Always;
        }
    }
}
