/*
 * Shows a layer with visible and freeze columns whose availability follows the layer's feature
 * flags. Reading Visible or Freeze goes to the layer. Assigning either one runs a show or freeze
 * command on the layer instead of storing the value. Four layer events are turned into property
 * notifications for the matching columns. SetAsActive and SetAsNonActive switch the icon between
 * the active-layer icon and the constructor's icon.
 */
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Commands;
using System.Windows.Input;
using AlbeDor.ViewModel.Base;
using AlbeDor.Model.Entities.Base;
using System;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items
{
    public class LayerTreeItem : EntityTreeItem
    {
        private readonly TreeIcons _defaultIcon;
        private ICommand _freezeCommand;
        private ICommand _showCommand;
        public LayerTreeItem(Layer obj, int parentId, TreeIcons icon, FilterType filterType) : base(obj, icon, filterType)
        {
            ParentId = parentId;
            _defaultIcon = icon;
            _freezeCommand = new FreezeObjectCmd(obj);
            _showCommand = new ShowObjectCmd(obj);
            _layer = obj;

            // Only the layer's state at construction is read here. Later activation changes need
            // SetAsActive or SetAsNonActive to be called.
            if (obj.IsActive)
            {
                SetAsActive();
            }

            obj.IsVisibleChanged += OnIsVisibleChanged;
            obj.IsLockedChanged += OnIsLockedChanged;
            obj.IsLockFeatureEnabledChanged += OnIsLockFeatureEnabledFeatureChanged;
            obj.IsVisibleFeatureEnabledChanged += OnIsVisibleFeatureEnabledFeatureChanged;
        }

        private Layer _layer;

        public override bool EnableFreezeColumn => _layer.IsLockFeatureEnabled;
        public override bool EnableVisibleColumn => _layer.IsVisibleFeatureEnabled;
        public override int ParentId { get; }

        /// <summary>
        /// The assigned value is ignored: the setter executes the show command with this row, and
        /// IsVisibleChanged then triggers the Visible notification.
        /// </summary>
        public override bool Visible { get => _layer.IsVisible; set => _showCommand.Execute(this); }
        /// <summary>
        /// Likewise runs the freeze command with this row, and the IsLockedChanged handler then
        /// notifies Freeze.
        /// </summary>
        public override bool Freeze { get => _layer.IsLocked; set => _freezeCommand.Execute(this); }

        public override void UnsubscribeFromAllEvents()
        {
            base.UnsubscribeFromAllEvents();

            // The layer field is still set here, because base teardown clears only Context.
            _layer.IsVisibleChanged -= OnIsVisibleChanged;
            _layer.IsLockedChanged -= OnIsLockedChanged;
            _layer.IsLockFeatureEnabledChanged -= OnIsLockFeatureEnabledFeatureChanged;
            _layer.IsVisibleFeatureEnabledChanged -= OnIsVisibleFeatureEnabledFeatureChanged;

            _freezeCommand = null;
            _showCommand = null;
            _layer = null;
        }



        private void OnIsLockedChanged(object sender, EventArgs e)
        {
            TryNotifyPropertyChanged(nameof(Freeze));
        }

        private void OnIsVisibleChanged(object sender, EventArgs e)
        {
            TryNotifyPropertyChanged(nameof(Visible));
        }

        private void OnIsLockFeatureEnabledFeatureChanged(object sender, EventArgs e)
        {
            TryNotifyPropertyChanged(nameof(EnableFreezeColumn));
        }

        private void OnIsVisibleFeatureEnabledFeatureChanged(object sender, EventArgs e)
        {
            TryNotifyPropertyChanged(nameof(EnableVisibleColumn));
        }


        public void SetAsActive()
        {
            UpdateIcon(TreeIcons.ActiveLayer);
        }
        public void SetAsNonActive()
        {
            UpdateIcon(_defaultIcon);
        }
    }
}
