/*
 * Base tree node for scene objects that mirrors the object's visibility and lock state into the
 * Visible and Freeze columns. It also picks a fixed or default icon for the object. Four model
 * events are subscribed in the constructor and removed in UnsubscribeFromAllEvents. That method
 * also clears the object reference, after which the null-conditional getters all return false.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Commands;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items;

public class SceneObjectTreeItem : EntityTreeItem
{
    private LCSceneObject _object;

    /// <summary>
    /// Icon shown while the object is fixed; _defaultIcon is shown otherwise.
    /// </summary>
    private readonly TreeIcons _fixedIcon;
    private readonly TreeIcons _defaultIcon;

    public SceneObjectTreeItem(LCSceneObject obj, TreeIcons icon, TreeIcons fixedIcon, FilterType filterType)
        : base(obj, icon, filterType)
    {
        _object = obj;
        _fixedIcon = fixedIcon;
        _defaultIcon = icon;
        _object.IsVisibleChanged += OnIsVisibleChanged;
        _object.IsLockedChanged += OnIsLockedChanged;
        _object.IsLockFeatureEnabledChanged += OnIsLockFeatureEnabledFeatureChanged;
        _object.IsVisibleFeatureEnabledChanged += OnIsVisibleFeatureEnabledFeatureChanged;
        UpdateIcon();
    }

    public override bool EnableFreezeColumn => _object?.IsLockFeatureEnabled ?? false;

    public override bool EnableVisibleColumn => _object?.IsVisibleFeatureEnabled ?? false;

    public override bool Visible 
    {
        get => _object?.IsVisible ?? false;
        // The assigned value is not passed on. The setter runs ShowObjectCmd with this item as the
        // parameter, and the displayed value is refreshed through IsVisibleChanged.
        set => new ShowObjectCmd(_object).Execute(this);
    }

    public override bool Freeze
    {
        get => _object?.IsLocked ?? false;
        // Follows the same pattern as Visible but runs FreezeObjectCmd, and the getter reflects
        // IsLocked.
        set => new FreezeObjectCmd(_object).Execute(this);
    }

    public override void UnsubscribeFromAllEvents()
    {
        base.UnsubscribeFromAllEvents();
        _object.IsVisibleChanged -= OnIsVisibleChanged;
        _object.IsLockedChanged -= OnIsLockedChanged;
        _object.IsLockFeatureEnabledChanged -= OnIsLockFeatureEnabledFeatureChanged;
        _object.IsVisibleFeatureEnabledChanged -= OnIsVisibleFeatureEnabledFeatureChanged;
        _object = null;
    }

    public void UpdateIcon()
    {
        // Lamps keep their current icon, and an unsubscribed item does nothing.
        if (_object == null || _object is LCLamp) return;
        var iconType = _object.IsFixed ? _fixedIcon : _defaultIcon;
        if (_object is LCSceneEntity e)
        {
            // A scene entity that is always fixed or has no children shows the plain SceneEntity
            // icon whatever IsFixed says. For example, a fixed entity with three children gets
            // _fixedIcon, and the same entity with none gets SceneEntity.
            if (e.IsAlwaysFixed || e.Children.Count == 0)
                iconType = TreeIcons.SceneEntity;
        }
        UpdateIcon(iconType);
    }

    private void OnIsLockedChanged(object sender, System.EventArgs e)
    {
        // Each model event maps to a notification for the column property it drives.
        TryNotifyPropertyChanged(nameof(Freeze));
    }

    private void OnIsVisibleChanged(object sender, System.EventArgs e)
    {
        TryNotifyPropertyChanged(nameof(Visible));
    }

    private void OnIsLockFeatureEnabledFeatureChanged(object sender, System.EventArgs e)
    {
        TryNotifyPropertyChanged(nameof(EnableFreezeColumn));
    }

    private void OnIsVisibleFeatureEnabledFeatureChanged(object sender, System.EventArgs e)
    {
        TryNotifyPropertyChanged(nameof(EnableVisibleColumn));
    }
}
