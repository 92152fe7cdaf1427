/*
 * Holds one layout's per-pane settings, keyed by pane id, and the id of its maximized pane. Two
 * events let a live layout push its state in before saving and refresh itself after loading.
 */
using AlbeDor.CommonEntities.Enums;

namespace AlbeDor.Engine3D.CameraManagement.Settings
{
    public class LayoutSettings
    {
        public event Action? UpdateLayoutSettings;
        public event Action? SettingsLoaded;

        public LayoutSettings(ViewportsLayoutType viewportLayoutType)
        {
            ViewportLayoutType = viewportLayoutType;
            ViewPortSettings = new();
        }

        public ViewportsLayoutType ViewportLayoutType { get; }
        /// <summary>
        /// -1 means no pane is maximized.
        /// </summary>
        public int MaximizedViewPortId { get; set; }
        public Dictionary<int, ViewportSettings> ViewPortSettings { get; }

        public void RaiseUpdateLayoutSettings()
        {
            UpdateLayoutSettings?.Invoke();
        }

        public void RaiseSettingsLoaded()
        {
            SettingsLoaded?.Invoke();
        }
    }
}
