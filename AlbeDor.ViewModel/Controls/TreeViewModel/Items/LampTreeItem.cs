/*
 * Shows a lamp whose icon switches to the lamp-off icon while the lamp is off and back to the
 * constructor's icon while it is on, refreshed on each IsLightOnChanged.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class LampTreeItem : SceneEntityTreeItem
    {
        private readonly TreeIcons _defaultIcon;
        public LampTreeItem(
            LCLamp obj,
            TreeIcons icon,
            FilterType filterType)
            : base(
                  obj,
                  icon,
                  filterType)
        {
            _defaultIcon = icon;
            _lamp = obj;
            _lamp.IsLightOnChanged += LampIsLightOnChanged;
            // Sets the starting icon right away, so the row shows the correct state before any
            // IsLightOnChanged arrives.
            RefreshIcon();
        }

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            _lamp.IsLightOnChanged -= LampIsLightOnChanged;
            _lamp = null;
        }

        private LCLamp _lamp;
        private void LampIsLightOnChanged()
        {
            RefreshIcon();
        }

        private void RefreshIcon()
        {
            var icon = _lamp.IsLightOn ? _defaultIcon : TreeIcons.LampOff;
            UpdateIcon(icon);
        }
    }
}
