/*
 * Presents a test object as a tree node whose name and Visible column read from and write straight
 * to the model. The model's VisibilityChanged event refreshes the column.
 */
using System.ComponentModel;
using AlbeDor.Model.Entities.Base;
using AlbeDor.ViewModel.Enums;
using AlbeDor.Model.Entities.Nondrawable.Test;

namespace AlbeDor.ViewModel.Controls.TreeViewModel.Items;

public class TestObjectTreeItem : EntityTreeItem
{
    private LCTestObject _model;

    public TestObjectTreeItem(LCTestObject model, TreeIcons icon, FilterType filterType)
        : base(model, icon, filterType)
    {
        _model = model;
        _model.VisibilityChanged += VisibilityChanged;
    }

    private void VisibilityChanged()
    {
        TryNotifyPropertyChanged(nameof(Visible));
    }

    public override void UnsubscribeFromAllEvents()
    {
        base.UnsubscribeFromAllEvents();
        // The handler is removed before the reference is dropped, so the model no longer calls
        // into this item.
        _model.VisibilityChanged -= VisibilityChanged;
        _model = null;
    }

    public override bool EnableVisibleColumn => true;

    public override string DisplayName 
    {
        get => _model.Name;
    }

    public override bool Visible
    {
        get => _model.Visible;
        // Unlike scene objects, the value is written directly to the model rather than through a
        // command.
        set => _model.Visible = value;
    }
}
