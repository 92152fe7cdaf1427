/*
 * Describes one lighting preset as a set of typed parameters, each bound to an editor kind. The
 * preset covers total and ambient intensity, ambient and directional colour, the directional
 * light's vertical angle and compass side, a skybox picture and where it is loaded from, and a
 * name, read-only flag and numeric id. The constructor builds every parameter with a caption, a
 * key taken from the property name and an editor kind. It adds all of them except ReadOnly to the
 * base List, then assigns the defaults and calls SubscriptionChanges.
 */
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Color;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Engine3D.Resources;

namespace AlbeDor.Engine3D.Core.Settings
{
    public class BaseLightSettings : BaseSetting
    {
        public BaseLightSettings()
        {
            Location = SettingsLocation.Local;

            // Slider range is 1 to 100, and the default of 100 sits at the top of it.
            TotalIntensity = new IntParam(Resources.Resources.LightSettings_TotalIntensity, nameof(TotalIntensity), ControlParamEnum.Slider)
            {
                Minimum = 1,
                Maximum = 100
            };

            // Precision 0 with a range of 0 to 12000 edits this float as a whole number; the
            // default is 300.
            GlobalAmbientIntensity = new FloatParam(Resources.Resources.LightSettings_GlobalAmbientIntensity, nameof(GlobalAmbientIntensity), ControlParamEnum.TextEditorWithMask)
            {
                Minimum = 0,
                Maximum = 12000,
                Precision = 0
            };

            GlobalAmbientColor = new ColorParam(Resources.Resources.LightSettings_GlobalAmbientColor, nameof(GlobalAmbientColor), ControlParamEnum.PopupColorEdit);

            DirectionalLightIntensity = new FloatParam(Resources.Resources.LightSettings_DirectionalLightIntencity, nameof(DirectionalLightIntensity), ControlParamEnum.TextEditorWithMask)
            {
                Minimum = 0,
                Maximum = 100000,
                Precision = 0
            };

            DirectionalLightColor = new ColorParam(Resources.Resources.LightSettings_ColorOfDirectionalLight, nameof(DirectionalLightColor), ControlParamEnum.PopupColorEdit);
            // Degrees of elevation for the directional light, limited to 0–90; the default of 45
            // is midway.
            VerticalAngle = new IntParam(Resources.Resources.LightSettings_DirectionalLightLatitude, nameof(VerticalAngle), ControlParamEnum.Slider)
            {
                Minimum = 0,
                Maximum = 90
            };

            // The combo box lists the WorldSides values, with Southeast as the default.
            LightDirection = new EnumParam(Resources.Resources.LightSettings_DirectionalLight, nameof(LightDirection), typeof(WorldSides), null, ControlParamEnum.ComboBoxEx);
            // This parameter and the next use literal captions and ControlParamEnum.None, unlike
            // the other parameters, which take captions from resources.
            SkyboxResource = new ResourceParam("Resource", nameof(SkyboxResource), ControlParamEnum.None);
            SkyboxLocation = new EnumParam("SkyboxLocation", nameof(SkyboxLocation), typeof(Core.Settings.SkyboxLocation), null, ControlParamEnum.None);
            Name = new StringParam(Resources.Resources.Name, nameof(Name), ControlParamEnum.TextEdit);
            ReadOnly = new BoolParam(nameof(ReadOnly), nameof(ReadOnly), ControlParamEnum.None);
            Id = new IntParam(nameof(Id), nameof(Id), ControlParamEnum.None)
            {
                Minimum = 0,
                Maximum = 10000
            };

            // Order here is the order of the base List; ReadOnly is created above but not added.
            List.AddRange(new UniParam[]
            {
                Name,
                TotalIntensity,
                GlobalAmbientIntensity,
                GlobalAmbientColor,
                DirectionalLightIntensity,
                DirectionalLightColor,
                VerticalAngle,
                LightDirection,
                SkyboxResource,
                SkyboxLocation,
                Id
            });

            // Defaults are assigned before SubscriptionChanges is called, so setting the initial
            // values happens ahead of that base call.
            ToDefault();
            SubscriptionChanges();
        }

        public IntParam TotalIntensity { get; }
        public FloatParam GlobalAmbientIntensity { get; }
        public ColorParam GlobalAmbientColor { get; }
        public FloatParam DirectionalLightIntensity { get; }
        public ColorParam DirectionalLightColor { get; }
        public IntParam VerticalAngle { get; }
        public EnumParam LightDirection { get; }
        public ResourceParam SkyboxResource { get; }
        public EnumParam SkyboxLocation { get; }
        public StringParam Name { get; }
        public BoolParam ReadOnly { get; }
        public IntParam Id { get; }

        /// <summary>
        /// Resets all twelve parameters, ReadOnly included. The skybox is the relative path
        /// "Pictures/Skyboxes/Day.png" paired with the AppDirectory location, and Name becomes
        /// empty with Id 0.
        /// </summary>
        public override void ToDefault()
        {
            TotalIntensity.Value = 100;
            GlobalAmbientIntensity.Value = 300;
            GlobalAmbientColor.Value = new RGB(255, 255, 255);
            DirectionalLightIntensity.Value = 300;
            DirectionalLightColor.Value = new RGB(255, 255, 255);
            VerticalAngle.Value = 45;
            LightDirection.Value = WorldSides.Southeast;
            SkyboxResource.Value = "Pictures/Skyboxes/Day.png";
            SkyboxLocation.Value = Core.Settings.SkyboxLocation.AppDirectory;
            Name.Value = string.Empty;
            Id.Value = 0;
            ReadOnly.Value = false;
        }
    }
}
