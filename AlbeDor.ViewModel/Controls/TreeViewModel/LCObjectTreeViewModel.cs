/*
 * Holds the state a tree view binds to: the item list, the selection, column and context menu
 * settings, a filter text, and requests for sorting, refreshing displayed items and collapsing or
 * expanding. Setters raise change notifications through the Notifier base. Commands turn user
 * gestures into SelectionChanged and DoubleClicked events or into a CollapseType request.
 * NeedSort, NeedUpdateDisplayItems and CollapseType notify only when set to an active value, so
 * the same request can be raised again. The display-items command keeps IsDisplay set on exactly
 * the items it last received.
 */
using DevExpress.Mvvm;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace AlbeDor.ViewModel.Controls.TreeViewModel;

public class LCObjectTreeViewModel : Notifier
{
    private BindingList<EntityTreeItem> _selectedItems;
    private List<EntityTreeItem> _displayItems;
    private EntityTreeItem? _scrollToItem;
    private bool _isSortable;

    public event Action? SelectionChanged;
    public event Action<EntityTreeItem>? DoubleClicked;

    private bool _showEntityIcons;
    private bool _showVisibleColumn;
    private bool _showFreezeColumn;
    private bool _showAddColumn;
    private bool _showInfoColumn;
    private bool _needSort;
    private bool _needUpdateDisplayItems;
    private CollapseTypes _collapseType;
    private ObservableCollection<BaseButtonVM> _contextMenuVM;

    #region Commands

    private RelayCommand _doubleClickCommand;
    private RelayCommand _selectCommand;
    private RelayCommand _displayItemsCommand;

    /// <summary>
    /// Commands are created on first access and then reused; SelectCommand only forwards to
    /// SelectionChanged and ignores its parameter.
    /// </summary>
    public ICommand SelectCommand => _selectCommand ?? (_selectCommand = new RelayCommand(_ => { SelectionChanged?.Invoke(); }));

    /// <summary>
    /// Passes the first selected item, or null when nothing is selected, to DoubleClicked handlers.
    /// </summary>
    public ICommand DoubleClickCommand => _doubleClickCommand ??= new RelayCommand(_ => { DoubleClicked?.Invoke(SelectedItems.FirstOrDefault()); });

    public ICommand DisplayItemsCommand => _displayItemsCommand ?? (_displayItemsCommand = new RelayCommand(DisplayItemsChanged));

    #endregion

    public LCObjectTreeViewModel()
    {
        _displayItems = new List<EntityTreeItem>();
        ItemsSource = new BindingList<EntityTreeItem>();
        _selectedItems = new BindingList<EntityTreeItem>();

        _contextMenuVM = new ObservableCollection<BaseButtonVM>();
        // Every collapse command only records its request in CollapseType; CollapseToParent is
        // additionally enabled only while SelectionHasParent returns true.
        CollapseAllCmd = new RelayCommand(_ => DoCollapse(CollapseTypes.All));
        ExpandAllCmd = new RelayCommand(_ => DoCollapse(CollapseTypes.ExpandAll));
        ExpandSelected = new RelayCommand(_ => DoCollapse(CollapseTypes.ExpandSelected));
        CollapseToParent = new RelayCommand(_ => DoCollapse(CollapseTypes.ToParent), _ => SelectionHasParent());
        CollapseChildren = new RelayCommand(_ => DoCollapse(CollapseTypes.Children));
    }

    /// <summary>
    /// Treats an item as having a parent when its ParentId is greater than zero, so a selection
    /// with ParentId values 0 and 7 returns true, one with only 0 returns false, and an empty
    /// selection returns false.
    /// </summary>
    private bool SelectionHasParent()
    {
        foreach (var item in _selectedItems)
        {
            if (item.ParentId > 0) return true;
        }
        return false;
    }

    public EntityTreeItem? ScrollToItem
    {
        get => _scrollToItem;
        set
        {
            // Notifies only on change, so assigning the item already held raises nothing.
            if (_scrollToItem != value)
            {
                _scrollToItem = value;
                NotifyPropertyChangedOnUI(nameof(ScrollToItem));
            }
        }
    }

    /// <summary>
    /// Scans ItemsSource once and keeps items whose Id is in ids, so the result follows ItemsSource
    /// order rather than ids order, a repeated id adds no extra item, and an empty ids gives an
    /// empty list.
    /// </summary>
    public List<EntityTreeItem> GetItemsById(params int[] ids)
    {
        var output = new List<EntityTreeItem>(ids.Length);
        foreach (var item in ItemsSource)
        {
            if (ids.Contains(item.Id)) output.Add(item);
        }
        return output;
    }

    public BindingList<EntityTreeItem> ItemsSource { get; }

    public BindingList<EntityTreeItem> SelectedItems
    {
        get => _selectedItems;
        // Notifies even when the same list is assigned; SelectionHasParent reads whichever list is
        // current.
        set
        {
            _selectedItems = value;
            NotifyPropertyChangedOnUI(nameof(SelectedItems));
        }
    }

    private ObservableCollection<ColumnViewModel> _columns;
    /// <summary>
    /// Все колонки виджета
    /// </summary>
    public ObservableCollection<ColumnViewModel> Columns { get => _columns; set { _columns = value; NotifyPropertyChangedOnUI(nameof(Columns)); } }

    public bool IsSortable
    {
        get => _isSortable;
        set
        {
            if (_isSortable == value) return;
            _isSortable = value;
            NotifyPropertyChangedOnUI(nameof(IsSortable));
        }
    }

    public bool NeedUpdateDisplayItems
    {
        get => _needUpdateDisplayItems;
        // Notifies only when set to true and without an equality check, so each assignment of true
        // raises a new request while resetting to false stays silent.
        set
        {
            _needUpdateDisplayItems = value;
            if (_needUpdateDisplayItems) NotifyPropertyChangedOnUI(nameof(NeedUpdateDisplayItems));
        }
    }

    public bool NeedSort
    {
        get => _needSort;
        // Same pattern as NeedUpdateDisplayItems: true always notifies, false never does.
        set
        {
            _needSort = value;
            if (_needSort) NotifyPropertyChangedOnUI(nameof(NeedSort));
        }
    }

    public bool ShowFreezeColumn
    {
        get => _showFreezeColumn;
        set
        {
            if (_showFreezeColumn == value) return;
            _showFreezeColumn = value;
            NotifyPropertyChangedOnUI(nameof(ShowFreezeColumn));
        }
    }

    public bool ShowVisibleColumn
    {
        get => _showVisibleColumn;
        set
        {
            if (_showVisibleColumn == value) return;
            _showVisibleColumn = value;
            NotifyPropertyChangedOnUI(nameof(ShowVisibleColumn));
        }
    }

    public bool ShowAddColumn
    {
        get => _showAddColumn;
        set
        {
            if (_showAddColumn == value) return;
            _showAddColumn = value;
            NotifyPropertyChangedOnUI(nameof(ShowAddColumn));
        }
    }

    public bool ShowInfoColumn
    {
        get => _showInfoColumn;
        set
        {
            if (_showInfoColumn == value) return;
            _showInfoColumn = value;
            NotifyPropertyChangedOnUI(nameof(ShowInfoColumn));
        }
    }

    private string _infoColumnHeader;
    public string InfoColumnHeader
    {
        get => _infoColumnHeader;
        set
        {
            if (_infoColumnHeader == value) return;
            _infoColumnHeader = value;
            NotifyPropertyChangedOnUI(nameof(InfoColumnHeader));
        }
    }

    public bool ShowEntityIcons
    {
        get => _showEntityIcons;
        set
        {
            if (_showEntityIcons == value) return;
            _showEntityIcons = value;
            NotifyPropertyChangedOnUI(nameof(ShowEntityIcons));
        }
    }

    public CollapseTypes CollapseType
    {
        get => _collapseType;
        // Setting None is silent; any other value notifies every time, even when repeated, so
        // invoking ExpandAllCmd twice raises two notifications.
        set
        {
            _collapseType = value;
            if (_collapseType != CollapseTypes.None) NotifyPropertyChangedOnUI(nameof(CollapseType));
        }
    }

    public ICommand ExpandAllCmd { get; }
    public ICommand ExpandSelected { get; }
    public ICommand CollapseAllCmd { get; }
    public ICommand CollapseToParent { get; }
    public ICommand CollapseChildren { get; }
    public ObservableCollection<BaseButtonVM> ContextMenuVM
    {
        get => _contextMenuVM;
        set
        {
            if (_contextMenuVM == value) return;
            _contextMenuVM = value;
            NotifyPropertyChangedOnUI(nameof(ContextMenuVM));
        }
    }

    protected internal void DoCollapse(CollapseTypes type)
    {
        CollapseType = type;
    }

    private string _filterString;
    public string FilterString
    {
        get => _filterString;
        set
        {
            if (_filterString == value) return;
            _filterString = value;
            // Unlike the other properties here, this notifies through NotifyPropertyChanged rather
            // than NotifyPropertyChangedOnUI.
            NotifyPropertyChanged(nameof(FilterString));
        }
    }

    /// <summary>
    /// Expects the parameter to be a List&lt;object&gt;; any other type makes the cast throw. Items
    /// from the previous call lose IsDisplay before the new EntityTreeItem entries gain it, so an
    /// item in both sets ends with IsDisplay true, and entries of other types are ignored.
    /// </summary>
    private void DisplayItemsChanged(object coll)
    {
        _displayItems.ForEach(a => a.IsDisplay = false);
        _displayItems = ((List<object>)coll).OfType<EntityTreeItem>().ToList();
        _displayItems.ForEach(a => a.IsDisplay = true);
    }
}
