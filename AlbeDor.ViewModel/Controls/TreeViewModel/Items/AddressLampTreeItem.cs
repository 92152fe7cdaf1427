/*
 * Shows a lamp whose icon and filter category follow whether it has address data, refreshing the
 * icon each time the lamp raises LampAddressChanged.
 */
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.ViewModel.Enums;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class AddressLampTreeItem : SceneEntityTreeItem
    {
        private readonly TreeIcons _defaultIcon;
        public AddressLampTreeItem(LCLamp lamp, TreeIcons icon, FilterType filterType) : base(lamp, icon, filterType)
        {
            _defaultIcon = icon;
            _lamp = lamp;
            _lamp.LampAddressChanged += RefreshIcon;
            RefreshIcon();
        }
        private LCLamp _lamp;
        private void RefreshIcon()
        {
            // Addressed lamps get the AddressLamp icon, and unaddressed ones fall back to the icon
            // given at construction.
            var icon = _lamp.AddressData == null ? _defaultIcon : TreeIcons.AddressLamp;
            UpdateIcon(icon);
        }

        /// <summary>
        /// Computed from the lamp on each read, so this does not report the filterType passed to
        /// the constructor.
        /// </summary>
        public override FilterType FilterType => _lamp.AddressData != null ? FilterType.LampAddressed : FilterType.Lamp;

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();
            _lamp.LampAddressChanged -= RefreshIcon;
            _lamp = null;
        }
    }
}
