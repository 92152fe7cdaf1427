/*
 * Base view model for a tree of scene objects with a toolbar and a type-filter popup. The
 * constructor builds the tree view model and hooks its double-click and selection events.
 * InitFilterPopup creates check buttons, and their PropertyChanged handler rebuilds
 * EntitiesFilter; the bulk actions detach that handler while they flip buttons. Add and Remove
 * keep the tree items in step with model objects and hook each item's order-change and fixed-state
 * events. The _reactOnChangeSelection flag stops the tree's selection from being pushed back to
 * the model while the selection or items are changed here.
 */
using AlbeDor.Global;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using NLog;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace AlbeDor.ViewModel.Blocks
{
    /// <summary>
    /// Derived classes supply the filter types and the double-click handling. The Filter property
    /// must be ready before InitFilterPopup is called.
    /// </summary>
    public abstract class LCObjectTreeWithToolbarViewModel:BlockVM
    {
        /// <summary>
        /// Every check button in the popup: one per filter type plus the optional frozen and hidden
        /// buttons. The list is kept so bulk actions can detach and reattach the handler on all of
        /// them.
        /// </summary>
        private readonly List<CheckButtonVM> _typeFilterButtons;
        protected readonly ISelection Selection;

        private EntitiesTreeFilter _entitiesFilter;
        private ObservableCollection<BaseButtonVM> _toolbarMenu;
      
        /// <summary>
        /// While false, OnTreeViewSelectionChanged ignores tree selection changes.
        /// SelectTreeViewItems and Add clear it and then restore it.
        /// </summary>
        protected bool _reactOnChangeSelection;
        /// <summary>
        /// A second guard read by OnTreeViewSelectionChanged; this class only reads it.
        /// </summary>
        protected volatile bool _isBusy;
        protected abstract FilterType[] Filter { get;}

        protected LCObjectTreeWithToolbarViewModel(ISelection selection)
        {
            Selection = selection;
            TreeViewModel = new LCObjectTreeViewModel();
            TreeViewModel.DoubleClicked += OnTreeViewItemDoubleClicked;
            TreeViewModel.SelectionChanged += OnTreeViewSelectionChanged;

            _toolbarMenu = new ObservableCollection<BaseButtonVM>();
            // Starts with no types but with frozen and hidden items shown. The last argument is
            // true here and in InitFilterPopup, and false for every filter built from user
            // actions.
            _entitiesFilter = new EntitiesTreeFilter(Array.Empty<FilterType>(), true, true, true);
            _typeFilterButtons = new List<CheckButtonVM>();
            _reactOnChangeSelection = true;
        }

        public string Name { get; set; }

        /// <summary>
        /// TreeViewModel can be null here only if construction failed before it was assigned, so
        /// the check avoids detaching from a missing tree.
        /// </summary>
        ~LCObjectTreeWithToolbarViewModel()
        {
            if (TreeViewModel is null)
            {
                return;
            }

            TreeViewModel.DoubleClicked -= OnTreeViewItemDoubleClicked;
            TreeViewModel.SelectionChanged -= OnTreeViewSelectionChanged;
        }

        protected abstract void OnTreeViewItemDoubleClicked(EntityTreeItem? obj);

        public LCObjectTreeViewModel TreeViewModel { get; }

        /// <summary>
        /// The reference comparison means every new EntitiesTreeFilter instance notifies, even when
        /// its content matches. Every filter change in this class builds a new instance, so each
        /// one reaches the UI.
        /// </summary>
        public EntitiesTreeFilter EntitiesFilter
        {
            get => _entitiesFilter;
            set
            {
                if (!ReferenceEquals(_entitiesFilter, value))
                {
                    _entitiesFilter = value;
                    NotifyPropertyChangedOnUI(nameof(EntitiesFilter));
                }
            }
        }

        public ObservableCollection<BaseButtonVM> ToolbarMenu
        {
            get => _toolbarMenu;
            set
            {
                if (!ReferenceEquals(_toolbarMenu, value))
                {
                    _toolbarMenu = value;
                    NotifyPropertyChangedOnUI(nameof(ToolbarMenu));
                }
            }
        }

        /// <summary>
        /// Forwards straight to the tree view model; no change notification is raised here.
        /// </summary>
        public string FilterString
        {
            get => TreeViewModel.FilterString;
            set => TreeViewModel.FilterString = value;
        }

        /// <summary>
        /// Rebuilds the popup from Filter. Old handlers are detached first so discarded buttons
        /// stop updating the filter. Example: Filter = {Lamp, Sensor} with both flags true gives 2
        /// type buttons, the frozen and hidden buttons, then 3 action buttons, 7 items in all. A
        /// type missing from FilterHelper's map makes GetFilterData throw KeyNotFoundException.
        /// </summary>
        protected List<BaseButtonVM> InitFilterPopup(bool showFreezeButton, bool showVisibleButton)
        {
            _typeFilterButtons.ForEach(a => a.PropertyChanged -= TypeFilterButtonPropertyChanged);
            _typeFilterButtons.Clear();

            var result = new List<BaseButtonVM>();
            var pairs = new List<FilterData>();
            foreach (var item in Filter)
            {
                pairs.Add(FilterHelper.GetFilterData(item));
            }

            // Resets the filter to all types enabled, which matches the buttons, since each starts
            // checked.
            EntitiesFilter = new EntitiesTreeFilter(Filter, true, true, true);

            foreach (var pair in pairs)
            {
                var fltButtonVm = new CheckButtonVM(pair.Name, pair.Icon)
                {
                    IsChecked = true,
                    Value = pair.FilterType
                };

                // The handler is attached after the initializer sets IsChecked, so building the
                // button does not trigger a filter rebuild.
                fltButtonVm.PropertyChanged += TypeFilterButtonPropertyChanged;
                _typeFilterButtons.Add(fltButtonVm);
            }

            if (showFreezeButton)
            {
                // The frozen and hidden buttons get no Value. They are later told apart from type
                // buttons by a Value that is not a FilterType, and from each other by Caption.
                var fltFreezeButtonVm = new CheckButtonVM(Resources.FilterMenu_Frozen, ToolbarIcons.Freeze)
                {
                    IsChecked = true
                };

                fltFreezeButtonVm.PropertyChanged += TypeFilterButtonPropertyChanged; ;

                _typeFilterButtons.Add(fltFreezeButtonVm);
            }

            if (showVisibleButton)
            {
                var fltHiddenButtonVm = new CheckButtonVM(Resources.FilterMenu_Hidden, ToolbarIcons.Hidden)
                {
                    IsChecked = true
                };

                fltHiddenButtonVm.PropertyChanged += TypeFilterButtonPropertyChanged; ;

                _typeFilterButtons.Add(fltHiddenButtonVm);
            }

            // Final order: type buttons, frozen, hidden, then the three action buttons.
            result.AddRange(_typeFilterButtons);

            result.Add(new ToggleButtonVM(Resources.FilterMenu_DisplayAll,
                new RelayCommand(_ => UpdateFilter(true))));

            result.Add(new ToggleButtonVM(Resources.FilterMenu_HideAll,
                new RelayCommand(_ => UpdateFilter(false))));

            result.Add(new ToggleButtonVM(Resources.FilterMenu_InvertDisplay,
                new RelayCommand(_ => InvertFilter())));

            return result;
        }

        /// <summary>
        /// Flips every check button with handlers detached, so the filter is rebuilt once instead
        /// of once per button. If the frozen or hidden button is absent, the current flag is kept.
        /// Example: Lamp checked, Sensor unchecked, frozen checked becomes Sensor only with frozen
        /// items off.
        /// </summary>
        private void InvertFilter()
        {
            TreeViewModel.ExpandAllCmd.Execute(null);

            _typeFilterButtons.ForEach(a => a.PropertyChanged -= TypeFilterButtonPropertyChanged);
            _typeFilterButtons.ForEach(a => a.IsChecked = !a.IsChecked);

            var frozenButton = _typeFilterButtons.FirstOrDefault(a => a.Value is not FilterType && a.Caption == Resources.FilterMenu_Frozen);
            var hiddenButton = _typeFilterButtons.FirstOrDefault(a => a.Value is not FilterType && a.Caption == Resources.FilterMenu_Hidden);
            EntitiesFilter = new EntitiesTreeFilter
                (_typeFilterButtons.Where(a => a.IsChecked).Select(a => a.Value).OfType<FilterType>().ToList(),
                frozenButton?.IsChecked ?? _entitiesFilter.ShowFreezeItems,
                hiddenButton?.IsChecked ?? _entitiesFilter.ShowHiddenItems, false);

            // Reattaching lets later single clicks update the filter through
            // TypeFilterButtonPropertyChanged again.
            _typeFilterButtons.ForEach(a => a.PropertyChanged += TypeFilterButtonPropertyChanged);
        }

        /// <summary>
        /// Sets every button to the same state. The frozen and hidden flags take the value
        /// directly, even if those buttons were not created. With false, the type list comes out
        /// empty.
        /// </summary>
        private void UpdateFilter(bool value)
        {
            _typeFilterButtons.ForEach(a => a.PropertyChanged -= TypeFilterButtonPropertyChanged);
            _typeFilterButtons.ForEach(a => a.IsChecked = value);

            EntitiesFilter = new EntitiesTreeFilter
                (_typeFilterButtons.Where(a => a.IsChecked).Select(a => a.Value).OfType<FilterType>().ToList(),
                value, value, false);

            _typeFilterButtons.ForEach(a => a.PropertyChanged += TypeFilterButtonPropertyChanged);
        }

        /// <summary>
        /// Runs on any property change of a button, not only IsChecked. It starts from the current
        /// filter and changes only the part the sender controls.
        /// </summary>
        private void TypeFilterButtonPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            TreeViewModel.ExpandAllCmd.Execute(null);

            var showHidden = _entitiesFilter.ShowHiddenItems;
            var showFrozen = _entitiesFilter.ShowFreezeItems;
            // Copied so the current filter's list is not changed in place; List.Remove below drops
            // only the first matching occurrence.
            var filterTypes = _entitiesFilter.FilterTypes.ToList();
            var caller = sender as CheckButtonVM;

            // With a null or non-CheckButtonVM sender, the filter is rebuilt with unchanged
            // values, which still raises a notification.
            if (caller is not null)
            {
                if (caller.Value is FilterType fltType)
                {
                    if (caller.IsChecked)
                    {
                        filterTypes.Add(fltType);
                    }
                    else
                    {
                        filterTypes.Remove(fltType);
                    }
                }
                else
                {
                    // A button without a FilterType whose caption matches neither resource leaves
                    // both flags as they were.
                    if (caller.Caption == Resources.FilterMenu_Frozen)
                    {
                        showFrozen = caller.IsChecked;
                    }
                    else if (caller.Caption == Resources.FilterMenu_Hidden)
                    {
                        showHidden = caller.IsChecked;
                    }
                }
            }

            EntitiesFilter = new EntitiesTreeFilter(filterTypes, showFrozen, showHidden, false);
        }

        /// <summary>
        /// Selects the tree items whose Id matches one of the given objects by scanning ItemsSource
        /// once. ToDictionary throws on duplicate Ids; that is logged and the selection is left as
        /// it was. ScrollToItem becomes the first match, or null when nothing matched.
        /// </summary>
        public void SelectTreeViewItems(List<LCObject> lcObjects)
        {
            // Stops the selection set below from being sent back to the model as a new selection
            // command.
            _reactOnChangeSelection = false;

            try
            {
                var serviceDict = lcObjects.ToDictionary(x => x.Id);

                var matchedItems = new BindingList<EntityTreeItem>();
                foreach (var item in TreeViewModel.ItemsSource)
                {
                    if (serviceDict.ContainsKey(item.Id))
                    {
                        matchedItems.Add(item);
                    }
                }

                TreeViewModel.SelectedItems = matchedItems;
                TreeViewModel.ScrollToItem = TreeViewModel.SelectedItems.FirstOrDefault();
            }
            catch (Exception x)
            {
                LogManager.GetCurrentClassLogger().Error(x.Message);
            }
            finally
            {
                // Restored in finally so a failure cannot leave selection tracking switched off.
                _reactOnChangeSelection = true;
            }
        }

        /// <summary>
        /// Sends the tree selection to the model only when it differs from Selection.Objects.
        /// Example: tree {A, B} against selection {B, A} has equal counts and an empty Except, so
        /// no command is issued.
        /// </summary>
        protected virtual void OnTreeViewSelectionChanged()
        {
            if (_reactOnChangeSelection && !_isBusy)
            {
                var selectedObj = TreeViewModel.SelectedItems.Select(a => a.Context).ToList();

                if (selectedObj.Count != Selection.Objects.Count || selectedObj.Except(Selection.Objects).Any())
                {
                    HistoryCommandBuilder.Current.SelectObjects(selectedObj, false);
                }
            }
        }

        /// <summary>
        /// Handlers are removed at once on the calling thread, but the collection is cleared later
        /// through the dispatcher. Items can therefore still be present right after this returns.
        /// </summary>
        internal void ClearTreeView()
        {
            Helper.ForEach(TreeViewModel.ItemsSource, UnsubscribeItemFromAllEvents);

            Application.Current.Dispatcher.BeginInvoke(() =>
            {
                TreeViewModel.ItemsSource.Clear();
            }, DispatcherPriority.Normal);
        }

        /// <summary>
        /// Builds tree items for the objects and adds them in one batch. Selection reaction is off
        /// for the duration, and both return paths switch it back on.
        /// </summary>
        internal void Add(List<LCObject> addColl, bool checkParentOnExists = false)
        {
            _reactOnChangeSelection = false;

            if (addColl == null || addColl.Count == 0)
            {
                _reactOnChangeSelection = true;
                return;
            }

            var newItems = new HashSet<EntityTreeItem>();

            // The final groups are by ParentId across all types, in ascending ParentId order. The
            // inner type grouping only affects the order of elements within each parent group.
            var groups = from element in addColl
                         group element by element.GetType() into g
                         from element in g
                         group element by element.ParentId into g1
                         orderby g1.Key ascending
                         select g1;

            foreach (var grp in groups)
            {
                // Members of a group share a ParentId, so the first element stands for the group.
                // Groups under a fixed parent chain are skipped whole; ParentId 0 or below is
                // never checked.
                if (grp.Key > 0 && !CanAddPrimitive(grp.ElementAt(0)))
                {
                    continue;
                }

                foreach (var lcObject in grp)
                {
                    // Derived classes can reject individual objects through CanAddToTree.
                    if (!CanAddToTree(lcObject))
                    {
                        continue;
                    }

                    // Adds tree items for each ancestor of a scene entity that is not yet in
                    // ItemsSource. Contains and the HashSet rely on EntityTreeItem equality,
                    // because items from CreateTreeItem are compared that way.
                    if (checkParentOnExists && lcObject is LCSceneEntity lcEnt)
                    {
                        var parents = lcEnt.GetAllParents();
                        foreach (var parent in parents)
                        {
                            var parentItem = CreateTreeItem(parent);

                            if (parentItem != null)
                            {
                                if (!TreeViewModel.ItemsSource.Contains(parentItem))
                                {
                                    // Subscribing only when the set accepts the item keeps
                                    // handlers from being attached twice to the same item.
                                    if (newItems.Add(parentItem))
                                    {
                                        Subscribe(parentItem);
                                    }
                                }
                            }
                        }
                    }

                    var lcItem = CreateTreeItem(lcObject);
                    if (lcItem != null)
                    {
                        if (newItems.Add(lcItem))
                        {
                            Subscribe(lcItem);
                        }
                    }
                }
            }

            // One AddRange for the batch, then a flag so the tree refreshes its displayed items.
            if (newItems.Count > 0)
            {
                TreeViewModel.ItemsSource.AddRange(newItems);
                TreeViewModel.NeedUpdateDisplayItems = true;
            }

            _reactOnChangeSelection = true;
        }

        /// <summary>
        /// Removes the items for each object and all its descendants. Example: removing a group
        /// with Id 5 whose children are 6 and 7 removes the items with Ids 5, 6 and 7. Handlers are
        /// detached before the items leave the collection.
        /// </summary>
        protected void Remove(List<LCObject> removeColl)
        {
            var itemCol = new List<EntityTreeItem>();

            if (removeColl == null || removeColl.Count == 0)
            {
                return;
            }

            var ids = new HashSet<int>();

            foreach (var lcObject in removeColl)
            {
                var childrenList = lcObject.GetAllChildren<LCObject>();
                foreach (var chld in childrenList)
                {
                    ids.Add(chld.Id);
                }

                ids.Add(lcObject.Id);
            }

            foreach (var item in TreeViewModel.ItemsSource)
            {
                if (ids.Contains(item.Id))
                {
                    itemCol.Add(item);
                }
            }

            if (itemCol.Count > 0)
            {
                itemCol.ForEach(UnsubscribeItemFromAllEvents);

                TreeViewModel.ItemsSource.RemoveRange(itemCol);
                TreeViewModel.NeedUpdateDisplayItems = true;
            }
        }

        /// <summary>
        /// Hook for derived classes; by default every object is accepted.
        /// </summary>
        protected virtual bool CanAddToTree(LCObject lcObject)
        {
            return true;
        }

        /// <summary>
        /// Only scene objects can be refused; any other object passes.
        /// </summary>
        private static bool CanAddPrimitive(LCObject o)
        {
            if (o is LCSceneObject scnObj)
            {
                if (IsParentIsFixed(scnObj))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Walks up the parent chain recursively and stops at a null parent. A scene-entity parent
        /// counts as fixed if IsFixed or IsAlwaysFixed is set; other parents count only on IsFixed.
        /// Example: object, entity (not fixed), entity (IsAlwaysFixed) returns true.
        /// </summary>
        private static bool IsParentIsFixed(LCSceneObject o)
        {
            if (o.Parent is LCSceneEntity scn)
            {
                return (scn.IsAlwaysFixed || scn.IsFixed) || IsParentIsFixed(scn);
            }

            return o.Parent != null && (o.Parent.IsFixed || IsParentIsFixed(o.Parent));
        }

        /// <summary>
        /// Paired with UnsubscribeItemFromAllEvents; every item added to ItemsSource in Add goes
        /// through here.
        /// </summary>
        private void Subscribe(EntityTreeItem item)
        {
            item.ChildrenOrderChange += OnChildrenOrderChange;

            if (item.Context is LCSceneObject scnObj)
            {
                scnObj.IsFixedChanged += OnSceneObjectIsFixedChanged;
            }
        }

        /// <summary>
        /// Also called from ClearTreeView. The item's own UnsubscribeFromAllEvents runs after this
        /// class's handlers are removed.
        /// </summary>
        private void UnsubscribeItemFromAllEvents(EntityTreeItem item)
        {
            if (item.Context is LCSceneObject scnObj)
            {
                scnObj.IsFixedChanged -= OnSceneObjectIsFixedChanged;
            }

            item.ChildrenOrderChange -= OnChildrenOrderChange;
            item.UnsubscribeFromAllEvents();
        }

        /// <summary>
        /// When an object becomes fixed, all its descendants leave the tree. When it becomes unfree
        /// they are added back through Add, which applies CanAddPrimitive and CanAddToTree again.
        /// The object's own item then refreshes its icon.
        /// </summary>
        private void OnSceneObjectIsFixedChanged(object? sender, EventArgs e)
        {
            if (sender is LCSceneObject scnObj)
            {
                var childrenList = scnObj.GetAllChildren<LCObject>();

                if (scnObj.IsFixed)
                {
                    Remove(childrenList);
                }
                else
                {
                    Add(childrenList);
                }

                // Only the first item with that Id is refreshed; other item types are not
                // refreshed.
                var item = TreeViewModel.GetItemsById([scnObj.Id]).FirstOrDefault();

                if (item is SceneEntityTreeItem scnEntItem)
                {
                    scnEntItem.UpdateIcon();
                }
                else if (item is SceneObjectTreeItem scnItem)
                {
                    scnItem.UpdateIcon();
                }
            }
        }

        /// <summary>
        /// Only raises the flag; the sorting itself happens in the tree view model.
        /// </summary>
        private void OnChildrenOrderChange(object? sender, EventArgs e)
        {
            TreeViewModel.NeedSort = true;
        }

        /// <summary>
        /// Overridable factory; a null result makes Add skip the object.
        /// </summary>
        protected virtual EntityTreeItem? CreateTreeItem(LCObject context)
        {
            return FactorySceneTreeItem.Get(context);
        }

        /// <summary>
        /// Static map from filter type to the caption, icon and type shown on its popup button,
        /// built once in the static constructor. Some entries share captions or icons. Person
        /// reuses the SceneEntity icon, AddressUniverseGroup reuses the AddressGroup caption,
        /// Transition reuses the Effect icon, and the address types use ToolbarIcons.None.
        /// </summary>
        protected static class FilterHelper
        {
            private static readonly Dictionary<FilterType, FilterData> _map;
            static FilterHelper()
            {
                _map = new Dictionary<FilterType, FilterData>();

                _map[FilterType.Cluster] = new FilterData(
                    Resources.Entity_Cluster,
                    ToolbarIcons.Cluster,
                    FilterType.Cluster);

                _map[FilterType.SceneEntity] = new FilterData(
                    Resources.Entity_SceneEntity,
                    ToolbarIcons.SceneEntity,
                    FilterType.SceneEntity);

                _map[FilterType.Lamp] = new FilterData(
                    Resources.Entity_Lamp,
                    ToolbarIcons.Lamp,
                    FilterType.Lamp);

                _map[FilterType.Sensor] = new FilterData(
                    Resources.Entity_Sensor,
                    ToolbarIcons.Sensor,
                    FilterType.Sensor);

                _map[FilterType.Camera] = new FilterData(
                    Resources.Entity_Camera,
                    ToolbarIcons.Camera,
                    FilterType.Camera);

                _map[FilterType.Group] = new FilterData(
                    Resources.Entity_Group,
                    ToolbarIcons.Group,
                    FilterType.Group);

                _map[FilterType.StoredSelection] = new FilterData(
                    Resources.Entity_StoredSelection,
                    ToolbarIcons.StoredSelection,
                    FilterType.StoredSelection);

                _map[FilterType.Raster] = new FilterData(
                    Resources.Entity_Raster,
                    ToolbarIcons.Raster,
                    FilterType.Raster);

                _map[FilterType.Path] = new FilterData(
                    Resources.Entity_Path,
                    ToolbarIcons.Path,
                    FilterType.Path);

                _map[FilterType.Person] = new FilterData(
                    Resources.Entity_Person,
                    ToolbarIcons.SceneEntity,
                    FilterType.Person);

                _map[FilterType.AddressGroup] = new FilterData(
                    Resources.Entity_AddressGroup,
                    ToolbarIcons.None,
                    FilterType.AddressGroup);


                _map[FilterType.AddressDevice] = new FilterData(
                    Resources.Entity_AddressDevice,
                    ToolbarIcons.None,
                    FilterType.AddressDevice);

                _map[FilterType.AddressDevicePort] = new FilterData(
                    Resources.Entity_AddressDevicePort,
                    ToolbarIcons.None,
                    FilterType.AddressDevicePort);

                _map[FilterType.AddressUniverseGroup] = new FilterData(
                    Resources.Entity_AddressGroup,
                    ToolbarIcons.None,
                    FilterType.AddressUniverseGroup);

                _map[FilterType.AddressUniverse] = new FilterData(
                    Resources.Entity_AddressUniverse,
                    ToolbarIcons.None,
                    FilterType.AddressUniverse);

                _map[FilterType.LampAddressed] = new FilterData(
                    Resources.FilterMenu_ShowAddressedLuminaries,
                    ToolbarIcons.AddressLamp,
                    FilterType.LampAddressed);

                _map[FilterType.Scenario] = new FilterData(
                    Resources.Entity_Scenario,
                    ToolbarIcons.Scenario,
                    FilterType.Scenario);

                _map[FilterType.ScenarioTask] = new FilterData(
                    Resources.Entity_ScenarioTask,
                    ToolbarIcons.Task,
                    FilterType.ScenarioTask);

                _map[FilterType.Unit] = new FilterData(
                    Resources.Entity_Unit,
                    ToolbarIcons.Unit,
                    FilterType.Unit);

                _map[FilterType.Track] = new FilterData(
                    Resources.Entity_Track,
                    ToolbarIcons.Track,
                    FilterType.Track);

                _map[FilterType.Transition] = new FilterData(
                    Resources.Entity_Transition,
                    ToolbarIcons.Effect,
                    FilterType.Transition);

                _map[FilterType.Effect] = new FilterData(
                    Resources.Effect,
                    ToolbarIcons.Effect,
                    FilterType.Effect);

                _map[FilterType.Layer] = new FilterData(
                    Resources.Entity_Layer,
                    ToolbarIcons.Layer,
                    FilterType.Layer);
            }

            /// <summary>
            /// Throws KeyNotFoundException for any type with no entry in the map.
            /// </summary>
            public static FilterData GetFilterData(FilterType filterType)
            {
                return _map[filterType];
            }
        }

        /// <summary>
        /// Immutable caption, icon and type for one filter button. Despite its name, the
        /// filterTypes parameter holds a single type.
        /// </summary>
        public class FilterData
        {
            public FilterData(string name, ToolbarIcons icon, FilterType filterTypes)
            {
                Name = name;
                Icon = icon;
                FilterType = filterTypes;
            }


            public string Name { get; }
            public ToolbarIcons Icon { get; }
            public FilterType FilterType { get; }
        }
    }
}
