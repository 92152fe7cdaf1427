/*
 * Groups one pane's five parameters (view type, fill mode, camera position, camera target and
 * camera type) into the inherited List, so they can be saved and read back generically. It also
 * exposes two events: one to pull camera state before a save and one to announce a load.
 */
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.Engine3D.CameraManagement.Settings
{
    public class ViewportSettings : BaseSetting
    {
        public event Action? UpdateCameraSettings;
        public event Action? SettingsLoaded;

        public ViewportSettings() : base()
        {
            ViewType = new EnumParam(UI.Strings.Resources.CameraViewType, "ViewType", typeof(CameraViewType));
            FillMode = new EnumParam(UI.Strings.Resources.FillMode, "FillMode", typeof(FillMode));
            CameraFrom = new Vector3Param("CameraFrom", "CameraFrom", ControlParamEnum.None);
            CameraTo = new Vector3Param("CameraTo", "CameraTo", ControlParamEnum.None);
            CameraType = new EnumParam("CameraType", "CameraType", typeof(CameraTypes));
            // This is the order in which the manager writes the parameters to XML. ToDefault below
            // assigns through these properties, so they must be built first.
            List.AddRange(new UniParam[]
            {
                ViewType,
                FillMode,
                CameraFrom,
                CameraTo,
                CameraType
            });
            ToDefault();
            SubscriptionChanges();
        }

        public Vector3Param CameraFrom { get; }
        public Vector3Param CameraTo { get; }
        public EnumParam CameraType { get; }
        public EnumParam ViewType { get; }
        public EnumParam FillMode { get; }

        public void RaiseUpdateCameraSettings()
        {
            UpdateCameraSettings?.Invoke();
        }

        public void RaiseSettingsLoaded()
        {
            SettingsLoaded?.Invoke();
        }

        /// <summary>
        /// These are generic defaults; the layout manager overwrites them for each pane with its
        /// own camera positions.
        /// </summary>
        public override void ToDefault()
        {
            ViewType.Value = CameraViewType.Free;
            FillMode.Value = CommonEntities.Enums.FillMode.Textured;
            CameraFrom.Value = System.Numerics.Vector3.One;
            CameraTo.Value = System.Numerics.Vector3.One;
            CameraType.Value = CameraTypes.Camera3DCrystalBall;
        }
    }
}
