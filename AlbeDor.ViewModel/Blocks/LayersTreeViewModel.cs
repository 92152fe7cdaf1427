/*
 * Keeps a layer tree panel in step with the layer manager, the layers' own instance lists and the
 * shared selection. Layer manager events add layer rows at the root (parent id 0) with their
 * instance rows under each layer's id, or remove both, and per-layer events do the same for single
 * instances. Scene objects' fixed-state events refresh their row icons, and the active layer's row
 * is marked after every change of active layer or added batch. Selection changes are copied into
 * the grid's selected rows while a base-class flag is cleared so the grid does not copy them back.
 * The toolbar and context menu bind commands to the same selection and scene manager.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using UIStrings = AlbeDor.UI.Strings.Resources;

namespace AlbeDor.ViewModel.Blocks
{
    public class LayersTreeViewModel : LCObjectTreeWithToolbarViewModel
    {
        #region Fields
        /// <summary>
        /// One instance serves both the toolbar Delete button and the context menu Delete entry.
        /// </summary>
        private readonly RemoveSelectedLCObjectsCmd _removeCommand;
        private readonly SelectLayerInstancesCmd _selectLayerChildrenCmd;
        private readonly CameraToObjectCmd _cameraToObjectCmd;

        private readonly IInteractionService _interactionService;
        private readonly ILayerManager _layerManager;
        private readonly SceneManager _logicalTree;
        /// <summary>
        /// Row currently marked as the active layer; kept so the previous row can be unmarked
        /// before another is marked.
        /// </summary>
        private LayerTreeItem _active;
        #endregion
        #region Constructor
        /// <summary>
        /// The fields are assigned before the Init calls because the menus pass _layerManager,
        /// _logicalTree and _interactionService into their commands. Events are attached last, once
        /// the tree and menus exist.
        /// </summary>
        public LayersTreeViewModel(ISelection selection, SceneManager logicalTree, IInteractionService interactionService, Model.Rooms.IRoomManager roomManager, ILayerManager layerManager) : base(selection)
        {
            _layerManager = layerManager;
            _interactionService = interactionService;
            _logicalTree = logicalTree;

            Name = "LayersTreeViewModel";

            _removeCommand = new RemoveSelectedLCObjectsCmd(selection, roomManager);
            _cameraToObjectCmd = new CameraToObjectCmd(selection, logicalTree, roomManager);
            _selectLayerChildrenCmd = new SelectLayerInstancesCmd(selection);

            InitTreeView();
            InitToolbarMenu();
            InitContextMenu();

            _layerManager.IsActiveChange += OnIsActiveLayerChange;
            _layerManager.LayersAdded += OnLayerAdded;
            _layerManager.LayersRemoved += OnLayerRemoved;
            selection.Changed += OnSelectionChanged;
        }
        /// <summary>
        /// Detaches the handlers attached in the constructor, reaching the selection through the
        /// base-class Selection property.
        /// </summary>
        ~LayersTreeViewModel()
        {
            _layerManager.IsActiveChange -= OnIsActiveLayerChange;
            _layerManager.LayersAdded -= OnLayerAdded;
            _layerManager.LayersRemoved -= OnLayerRemoved;
            Selection.Changed -= OnSelectionChanged;
        }
        private void InitTreeView()
        {
            TreeViewModel.ShowEntityIcons = true;
            // The name column takes all width left after the two 24-pixel icon columns, and its
            // sorting uses custom mode rather than plain value order.
            TreeViewModel.Columns = new ObservableCollection<ColumnViewModel>
            {
                new TextColumnViewModel
                {
                    AllowSorting = DefaultBoolean.True,
                    FieldName = "DisplayName",
                    FilterMode = ColumnFilterMode.Value,
                    Header = UIStrings.Name,
                    ReadOnly = true,
                    SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom,
                    Width = new GridColumnWidth(100, GridColumnUnitType.Star)
                },
                new VisibleColumnViewModel
                {
                    AllowSorting = DefaultBoolean.True,
                    FieldName = "Visible",
                    Header = UIStrings.Visibility,
                    Width = new GridColumnWidth(24, GridColumnUnitType.Pixel),
                },
                new FreezeColumnViewModel
                {
                    AllowSorting = DefaultBoolean.True,
                    FieldName = "Freeze",
                    Header = UIStrings.Freeze,
                    Width = new GridColumnWidth(24, GridColumnUnitType.Pixel),
                },
            };
        }
        #endregion

        #region Properties
        /// <summary>
        /// Entity kinds this panel's tree shows: layers, clusters, lamps and scene entities.
        /// </summary>
        protected override FilterType[] Filter => new[] { FilterType.Layer, FilterType.Cluster, FilterType.Lamp, FilterType.SceneEntity };
        #endregion

        #region Methods
        /// <summary>
        /// The clicked row is not used directly: both commands read the current selection.
        /// Selecting the layer's instances wins whenever that command can run, and moving the
        /// camera is the fallback.
        /// </summary>
        protected override void OnTreeViewItemDoubleClicked(EntityTreeItem obj)
        {
            if (_selectLayerChildrenCmd.CanExecute(this))
                _selectLayerChildrenCmd.Execute(this);
            else
                _cameraToObjectCmd.Execute(this);
        }
        /// <summary>
        /// Entries appear in the order added: layer and stored-selection entries,
        /// Select/Hide/Freeze submenus, expand and collapse actions, then rename and delete.
        /// </summary>
        private void InitContextMenu()
        {
            List<BaseButtonVM> buttons = new();

            buttons.Add(new LayersButtonVM(UIStrings.ContextMenu_Layer, this.Selection, _layerManager, _logicalTree));

            buttons.Add(new SeparatorBaseButtonVM());
            buttons.Add(new StorageSelectionButtonVM(UIStrings.ContextMenu_StoredSelection, this.Selection, _logicalTree));

            ButtonVM[] selectButtons = new ButtonVM[]
            {
                new ButtonVM(UIStrings.ContextMenu_Similar, new SelectSimilarCmd(this.Selection, _logicalTree)),
                new ButtonVM(UIStrings.ContextMenu_Parent, new SelectParentCmd(this.Selection, _logicalTree))
            };

            buttons.Add(new RootButtonVM(UIStrings.ContextMenu_Select, selectButtons));

            BaseButtonVM[] hideButtons = new BaseButtonVM[]
            {
                new ButtonVM(UIStrings.ContextMenu_HideSelected, new ShowSelectionCmd(Selection, false)),
                new ButtonVM(UIStrings.ContextMenu_HideUnselected, new ShowUnselectionCmd(Selection, _logicalTree, false)),
                new ButtonVM(UIStrings.ContextMenu_HideAll, new ShowAllCmd(_logicalTree, false)),
                new SeparatorBaseButtonVM(),
                new ButtonVM(UIStrings.ContextMenu_ShowAll, new ShowAllCmd(_logicalTree, true))
            };
            buttons.Add(new RootButtonVM(UIStrings.ContextMenu_Hide, hideButtons));

            BaseButtonVM[] freezeButtons = new BaseButtonVM[]
            {
                new ButtonVM(UIStrings.ContextMenu_FreezeSelected, new FreezeSelectionCmd(Selection, true)),
                new ButtonVM(UIStrings.ContextMenu_FreezeUnselected, new FreezeUnselectionCmd(Selection, _logicalTree, true)),
                new ButtonVM(UIStrings.ContextMenu_FreezeAll, new FreezeAllCmd(_logicalTree, true)),
                new SeparatorBaseButtonVM(),
                new ButtonVM(UIStrings.ContextMenu_UnfreezeAll, new FreezeAllCmd(_logicalTree, false))
            };
            buttons.Add(new RootButtonVM(UIStrings.ContextMenu_Freeze, freezeButtons));
            buttons.Add(new SeparatorBaseButtonVM());
            buttons.Add(new ButtonVM(UIStrings.ContextMenu_ExpandSelected, TreeViewModel.ExpandSelected));
            buttons.Add(new ButtonVM(UIStrings.ContextMenu_Collapse, TreeViewModel.CollapseChildren));
            buttons.Add(new ButtonVM(UIStrings.ContextMenu_CollapseToParent, TreeViewModel.CollapseToParent));
            buttons.Add(new SeparatorBaseButtonVM());
            buttons.Add(new ButtonVM(UIStrings.ContextMenu_Rename, new RenameCmd(this.Selection, _interactionService)));
            buttons.Add(new ButtonVM(UIStrings.ContextMenu_Delete, _removeCommand));
            TreeViewModel.ContextMenuVM = new(buttons);
        }
        /// <summary>
        /// Shows the application's waiting state, then runs the command on a task so the caller is
        /// not blocked. Because the method is async void, exceptions are caught and logged here,
        /// and the finally block clears the waiting state even when the command fails.
        /// </summary>
        private async void ReplaceToLumSurfaceCmd(ReplaceToLumSurfaceCmd cmd)
        {
            try
            {
                LCApplication.Instance.RaiseApplicationIsWaiting(true, UIStrings.CreatingLumSurface);
                await Task.Factory.StartNew(() =>
                {
                    cmd.Execute(null);
                });
            }
            catch (Exception ex)
            {
                LogManager.GetCurrentClassLogger().Error(ex);
            }
            finally
            {
                LCApplication.Instance.RaiseApplicationIsWaiting(false, string.Empty);
            }
        }
        /// <summary>
        /// Equal SeparatorId values group buttons together; ids 0 to 5 give six groups:
        /// expand/collapse, filter, layer actions, delete, show/hide, freeze/unfreeze.
        /// </summary>
        private void InitToolbarMenu()
        {
            // This panel's filter popup offers the frozen and hidden toggles besides the type buttons.
            var filterButtons = InitFilterPopup(true, true);
            ToolbarMenu = new ObservableCollection<BaseButtonVM>
            {
                new ButtonVM(UIStrings.CollapseAll, ToolbarIcons.Collapse, TreeViewModel.CollapseAllCmd) { SeparatorId = 0 },
                new ButtonVM(UIStrings.ExpandAll, ToolbarIcons.Expand, TreeViewModel.ExpandAllCmd) { SeparatorId = 0 },
                new RootButtonVM(UIStrings.Filter, ToolbarIcons.Filter, filterButtons) { SeparatorId = 1 },

                new ButtonVM(UIStrings.AddLayer, ToolbarIcons.AddLayer, new AddLayerCmd(Selection, _logicalTree)) { SeparatorId = 2 },
                new ButtonVM(UIStrings.AddToLayer, ToolbarIcons.AddToLayer, new AddToActiveLayer(Selection, _layerManager)) { SeparatorId = 2 },
                new ButtonVM(UIStrings.MakeLayerActive, ToolbarIcons.SetLayerAsActive, new SetLayerAsActiveCmd(Selection)) { SeparatorId = 2 },

                new ButtonVM(UIStrings.Delete, ToolbarIcons.Remove, _removeCommand) { SeparatorId = 3 },

                new ButtonVM(UIStrings.Show, ToolbarIcons.Visible, new ShowSelectionCmd(Selection, true)) { SeparatorId = 4 },
                new ButtonVM(UIStrings.Hide, ToolbarIcons.Hidden, new ShowSelectionCmd(Selection, false))  { SeparatorId = 4 },

                new ButtonVM(UIStrings.Freeze, ToolbarIcons.Freeze, new FreezeSelectionCmd(Selection, true)) { SeparatorId = 5 },
                new ButtonVM(UIStrings.UnFreeze, ToolbarIcons.Unfreeze, new FreezeSelectionCmd(Selection, false)) { SeparatorId = 5 },
            };
        }
        private void OnSelectionChanged(object sender, EventArgs e)
        {
            // Cleared while the grid selection is rewritten so the base class's handler for grid
            // selection changes does not push the same rows back into Selection.
            this._reactOnChangeSelection = false;

            // Example: selection ids {5, 9} over rows 1 to 10 yields rows 5 and 9, in ItemsSource
            // order. An empty selection yields an empty list and a null scroll target.
            var ids = Selection.Objects.Select(a => a.Id).ToList();
            var buf = new System.ComponentModel.BindingList<EntityTreeItem>();
            foreach (var entity in TreeViewModel.ItemsSource)
            {
                if (ids.Contains(entity.Id))
                    buf.Add(entity);
            }
            TreeViewModel.SelectedItems = buf;
            // Scrolls to the first selected row in tree order, not the first selected object.
            TreeViewModel.ScrollToItem = TreeViewModel.SelectedItems.FirstOrDefault();
            this._reactOnChangeSelection = true;
        }
        private void OnLayerRemoved(object sender, EventArgs e)
        {
            // The layers arrive as the sender; any other sender is ignored.
            if (sender is IEnumerable<Layer> layers)
            {
                var list = layers.ToList();
                // Handlers are detached before the rows go, so the removed layers raise no more
                // instance events into this panel.
                list.ForEach(Unsubscribe);
                // Layer rows are removed first, then the rows of every instance they held.
                Remove(list);
                Remove(list.SelectMany(x => x.Instances));
            }
        }
        private void OnLayerAdded(object sender, EventArgs e)
        {
            if (sender is IEnumerable<Layer> layers)
            {
                var list = layers.ToList();
                // Layers go at the root with parent id 0, then each layer's instances are added
                // under that layer's id.
                Add(0, list);
                foreach (var layer in list)
                {
                    Subscribe(layer);
                    Add(layer.Id, layer.Instances);
                }
                // Runs after the new rows exist so a newly added active layer can be found and
                // marked.
                UpdateActiveLayer();
            }
        }
        private void OnIsActiveLayerChange(object sender, EventArgs e) => UpdateActiveLayer();
        /// <summary>
        /// Does nothing when there is no active layer, no row with its id, or the row is not a
        /// LayerTreeItem; the previous mark then stays. If the same row is found again it is
        /// unmarked and marked again.
        /// </summary>
        private void UpdateActiveLayer()
        {
            var active = _layerManager.ActiveLayer;
            if (active is not null)
            {
                var item = TreeViewModel.GetItemsById(active.Id).FirstOrDefault();
                if (item is not null)
                {
                    if (item is LayerTreeItem ltItem)
                    {
                        _active?.SetAsNonActive();
                        _active = ltItem;
                        _active.SetAsActive();
                    }
                }
            }
        }
        /// <summary>
        /// Objects are processed in ascending Id order, and the HashSet drops repeated items. Rows
        /// are added in one AddRange and the display refresh is requested only when at least one
        /// row was built; empty input changes nothing.
        /// </summary>
        private void Add(int parentId, IEnumerable<LCLayeredObject> obj)
        {
            HashSet<EntityTreeItem> parents = new();
            foreach (var ent in obj.OrderBy(a => a.Id))
            {
                var item = CreateTreeItem(ent, parentId);
                parents.Add(item);

                // Scene objects are hooked so a change of their fixed state can refresh the row
                // icon; Remove unhooks them again.
                if (item.Context is LCSceneObject so)
                    so.IsFixedChanged += OnSceneObjectIsFixedChanged;
            }
            if (parents.Count > 0)
            {
                TreeViewModel.ItemsSource.AddRange(parents);
                TreeViewModel.NeedUpdateDisplayItems = true;
            }
        }
        /// <summary>
        /// Looks up the row by the object's id and refreshes its icon only when the row is a
        /// SceneEntityTreeItem.
        /// </summary>
        private void OnSceneObjectIsFixedChanged(object sender, EventArgs e)
        {
            if (sender is LCSceneObject so)
            {
                var item = TreeViewModel.GetItemsById(so.Id).FirstOrDefault();
                if (item is SceneEntityTreeItem se)
                {
                    se.UpdateIcon();
                }
            }
        }
        /// <summary>
        /// Returns early when no row matches any id. Matching rows are removed in one batch, then
        /// each has its own event subscriptions dropped and its scene object's fixed-state handler
        /// detached, before a display refresh is requested.
        /// </summary>
        private void Remove(IEnumerable<LCLayeredObject> objs)
        {
            var ids = objs.Select(a => a.Id).ToArray();
            var items = TreeViewModel.GetItemsById(ids);
            if (items.Count == 0)
                return;

            TreeViewModel.ItemsSource.RemoveRange(items);
            foreach (var item in items)
            {
                item.UnsubscribeFromAllEvents();

                if (item.Context is LCSceneObject so)
                    so.IsFixedChanged -= OnSceneObjectIsFixedChanged;
            }
            TreeViewModel.NeedUpdateDisplayItems = true;
        }
        /// <summary>
        /// Row type is chosen by FactoryLayerTreeItem from the object, with the given parent id.
        /// </summary>
        private EntityTreeItem CreateTreeItem(LCLayeredObject context, int parentId) => FactoryLayerTreeItem.Get(context, parentId);
        /// <summary>
        /// Paired with Unsubscribe: OnLayerAdded attaches these handlers and OnLayerRemoved
        /// detaches them.
        /// </summary>
        private void Subscribe(Layer layer)
        {
            layer.InstanceAdded += OnLayerInstanceAdded;
            layer.InstanceRemoved += OnLayerInstanceRemoved;
        }
        private void Unsubscribe(Layer layer)
        {
            layer.InstanceAdded -= OnLayerInstanceAdded;
            layer.InstanceRemoved -= OnLayerInstanceRemoved;
        }
        /// <summary>
        /// The event's objects are removed by id, without checking which layer raised it.
        /// </summary>
        private void OnLayerInstanceRemoved(object sender, LayeredObjectsEventArgs e)
        {
            if (sender is Layer)
                Remove(e.Objects);
        }
        private void OnLayerInstanceAdded(object sender, LayeredObjectsEventArgs e)
        {
            // New instances are placed under the id of the layer that raised the event.
            if (sender is Layer layer)
                Add(layer.Id, e.Objects);
        }
        #endregion
    }
}
