/*
 * View model for the scene tree panel. It sets up the tree's columns and toolbar, and keeps the
 * tree in step with the SceneManager through its ObjectsUpdated event, adding, removing or
 * clearing items. It also implements copy, cut and paste with two buffers. Copy stores the
 * selected model objects. Cut also stores the selected tree items, and whether that second buffer
 * is empty decides if a paste copies or moves. Paste first re-checks the stored objects against
 * the scene, then hands them to the first pasteable selected item, or to the history command
 * builder when nothing is selected.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using UI_Strings = AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Blocks
{
    using Rooms = AlbeDor.Model.Rooms.Rooms;
    public class SceneTreeViewModel : LCObjectTreeWithToolbarViewModel
    {
        #region fields
        private readonly IInteractionService _interactionService;
        private readonly SceneManager _logicalTree;
        private readonly AlbeDor.Model.Tools.ISelection _selection;
        private readonly Room _room;
        private bool _isCurRasterFiltered;
        /// <summary>
        /// Public handler field, invoked by FilterLampsInCurRaster with the new on/off state of the
        /// raster lamp filter.
        /// </summary>
        public EventHandler<bool> FilterLampsByRaster;

        private readonly RemoveSelectedLCObjectsCmd _removeCommand;
        private readonly AddCameraCmd _addCameraCmd;
        private readonly CameraToObjectCmd _cameraToObjectCmd;
        /// <summary>
        /// Model objects captured by the last Copy or Cut. ClearPasteItems resets this to an empty
        /// array rather than null, and the constructor calls it, so CanPaste and Paste can call Any
        /// on it directly.
        /// </summary>
        private LCObject[] _itemsToPaste;
        /// <summary>
        /// Holds items only after Cut. Paste and CanPaste pass !_cutItems.Any() as their copy flag,
        /// so an empty array means copy and a filled one means move.
        /// </summary>
        private EntityTreeItem[] _cutItems;

        /// <summary>
        /// Object types dropped from Add notifications before they reach the tree.
        /// </summary>
        private static Type[] BlackListTypes { get; } = {
            typeof(Layer),
            typeof(Project),
        };

        #endregion
        /// <summary>
        /// The commands are created before InitToolbarMenu, because the toolbar buttons are built
        /// from them. The buffers are initialised before the update handler is subscribed.
        /// </summary>
        public SceneTreeViewModel(AlbeDor.Model.Tools.ISelection selection, SceneManager logicalTree, IInteractionService interactionService, IRoomManager roomManager, Room room) : base(selection)
        {
            _room = room;
            _interactionService = interactionService;
            _logicalTree = logicalTree;
            _selection = selection;

            Name = nameof(SceneTreeViewModel);

            _addCameraCmd = new AddCameraCmd(logicalTree);
            _cameraToObjectCmd = new CameraToObjectCmd(selection, logicalTree, roomManager);
            _removeCommand = new RemoveSelectedLCObjectsCmd(selection, roomManager);

            SetTreeViewSettings();

            InitToolbarMenu();

            ClearPasteItems();
            _logicalTree.ObjectsUpdated += OnUpdateObjects;
        }

        #region Overridden
        /// <summary>
        /// The six entity kinds this tree offers in its filter.
        /// </summary>
        protected override FilterType[] Filter
        {
            get
            {
                return new[]
                {
                    FilterType.Cluster,
                    FilterType.Group,
                    FilterType.SceneEntity,
                    FilterType.Lamp,
                    FilterType.Camera,
                    FilterType.StoredSelection
                };
            }
        }

        /// <summary>
        /// Detaches OnUpdateObjects from the scene manager's event when the instance is finalized.
        /// </summary>
        ~SceneTreeViewModel()
        {
            if (_logicalTree != null)
                _logicalTree.ObjectsUpdated -= OnUpdateObjects;
        }

        private void SetTreeViewSettings()
        {
            EntitiesFilter = new EntitiesTreeFilter(new[] { FilterType.Cluster }, true, true, true);
            
            TreeViewModel.ShowEntityIcons = true;
            // Three columns: a read-only, 100-pixel display name with custom sort mode, and two
            // auto-width toggle columns bound to Visible and Freeze.
            TreeViewModel.Columns = new ObservableCollection<ColumnViewModel>
                {
                    new TextColumnViewModel
                    {
                        AllowSorting = DefaultBoolean.False,
                        FieldName = "DisplayName",
                        FilterMode = ColumnFilterMode.Value,
                        Header = UI_Strings.Resources.Name,
                        ReadOnly = true,
                        SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom,
                        Width = new GridColumnWidth(100, GridColumnUnitType.Pixel)
                    }, 
                    new VisibleColumnViewModel()
                    {
                        AllowSorting = DefaultBoolean.False,
                        FieldName = "Visible",
                        Header = UI_Strings.Resources.Visibility,
                        Width = new GridColumnWidth(24, GridColumnUnitType.Auto)
                    },
                    new FreezeColumnViewModel()
                    {
                        AllowSorting = DefaultBoolean.False,
                        FieldName = "Freeze",
                        Header = UI_Strings.Resources.Freeze,
                        Width = new GridColumnWidth(24, GridColumnUnitType.Auto)
                    },
                };
            
        }

        public bool CanCopy()
        {
            // The empty-selection check is needed because All returns true on an empty sequence.
            if (TreeViewModel.SelectedItems.Count == 0)
                return false;
            return TreeViewModel.SelectedItems.All(a=>a.CanCopy);
        }

        public bool CanCut()
        {
            if (TreeViewModel.SelectedItems.Count == 0)
                return false;
            return TreeViewModel.SelectedItems.All(a=>a.CanCut);
        }

        public void Copy()
        {
            // Clearing first also empties the cut buffer, so a Copy after a pending Cut turns the
            // next paste back into a copy.
            ClearPasteItems();
            // Stores model objects rather than tree items, so that Paste can check they still
            // exist in the scene.
            _itemsToPaste = TreeViewModel.SelectedItems.Select(a => a.Context).ToArray();
        }

        public void Cut()
        {
            Copy();
            // Copy has just cleared the cut buffer, so both buffers now come from the same
            // selection.
            _cutItems = TreeViewModel.SelectedItems.ToArray();
        }

        public bool CanPaste()
        {
            if (_itemsToPaste.Any())
            {
                // Every selected item must accept the paste. With an empty selection, All is true,
                // so pasting at scene level is allowed.
                return TreeViewModel.SelectedItems.All(a => a is IPasteEntity) &&
                       TreeViewModel.SelectedItems.Cast<IPasteEntity>().All(a => a.CanPaste(_itemsToPaste, !_cutItems.Any()));
            }
            return false;
        }

        public void Paste()
        {
            // Re-queries the scene to drop objects deleted since they were copied. Example: 3
            // objects copied and 1 since deleted gives 2 valid items, 2 < 3, so the warning is
            // shown.
            var validPasteItems = _logicalTree.GetPrimitives<LCObject>(a => _itemsToPaste.Contains(a));
            if (validPasteItems.Count == 0)
            {
                // Nothing copied survives, so the user is told and both buffers are cleared.
                _interactionService.ShowInformationBox(UI_Strings.Resources.NoFindCopyItems, UI_Strings.Resources.ApplicationName);
                ClearPasteItems();
                return;
            }
            if (validPasteItems.Count < _itemsToPaste.Count())
            {
                var pasteResult = _interactionService.ShowWarningBox(UI_Strings.Resources.NoFindAnyCopyItems,
                    UI_Strings.Resources.ApplicationName, MessageWindowButtons.YesNoCancel);
                // Any answer other than Yes aborts and leaves the buffers unchanged. Yes narrows
                // the buffer to the surviving objects, so later pastes use only those.
                if (pasteResult != MessageWindowResult.Yes)
                {
                    return;
                }
                else
                {
                    _itemsToPaste = validPasteItems.ToArray();
                }
            }

            if (TreeViewModel.SelectedItems.Any())
            {
                // Only the first selected item that implements IPasteEntity receives the paste.
                TreeViewModel.SelectedItems
                    .OfType<IPasteEntity>()
                    .First()?.Paste(_itemsToPaste, !_cutItems.Any());
            }
            else
            {
                // With no selection, only the LCSceneEntity objects in the buffer are pasted,
                // through the history builder with a null target.
                HistoryCommandBuilder.Current.PasteSceneEntities(null,
                    _itemsToPaste.OfType<LCSceneEntity>().ToList(),
                    !_cutItems.Any());
            }

            // After a cut, the buffers are emptied so the moved objects cannot be pasted twice. A
            // copy buffer is kept for repeated pastes.
            if (_cutItems.Any())
                ClearPasteItems();
            // Requests a re-sort so the pasted items take their place in order.
            TreeViewModel.NeedSort = true;
        }

        protected override void OnTreeViewItemDoubleClicked(EntityTreeItem obj)
        {
            // Double-clicking a tree item runs the camera-to-object command, with this view model
            // as its parameter.
            if(_cameraToObjectCmd != null)
                _cameraToObjectCmd.Execute(this);
        }

        private void ClearPasteItems()
        {
            _cutItems = Array.Empty<EntityTreeItem>();
            _itemsToPaste = Array.Empty<LCObject>();
        }

        private void InitToolbarMenu()
        {
            // Show/hide and freeze/unfreeze reuse one command type each, chosen by the boolean
            // argument, and act on the current selection.
            ICommand showCmd = new ShowSelectionCmd(_selection, true);
            ICommand hideCmd = new ShowSelectionCmd(_selection, false);
            ICommand freezeCmd = new FreezeSelectionCmd(_selection, true);
            ICommand unfreezeCmd = new FreezeSelectionCmd(_selection, false);

            var filterButtons = InitFilterPopup(true, true);
            
            // Buttons sharing a SeparatorId form one group on the toolbar.
            var collection = new ObservableCollection<BaseButtonVM>
            {
                new ButtonVM(UI_Strings.Resources.CollapseAll, ToolbarIcons.Collapse, TreeViewModel.CollapseAllCmd){ SeparatorId = 0 },
                new ButtonVM(UI_Strings.Resources.ExpandAll, ToolbarIcons.Expand, TreeViewModel.ExpandAllCmd){ SeparatorId = 0 },
                new RootButtonVM(UI_Strings.Resources.Filter, ToolbarIcons.Filter, filterButtons) { SeparatorId =  1 },

                new ButtonVM(UI_Strings.Resources.AddCamera, ToolbarIcons.AddCamera, _addCameraCmd){ SeparatorId = 2 },

                new ButtonVM(UI_Strings.Resources.Delete, ToolbarIcons.Remove, _removeCommand) { SeparatorId = 3 }, 
                new ButtonVM(UI_Strings.Resources.Show, ToolbarIcons.Visible, showCmd){ SeparatorId = 4 },
                new ButtonVM(UI_Strings.Resources.Hide, ToolbarIcons.Hidden, hideCmd){ SeparatorId = 4 },
                new ButtonVM(UI_Strings.Resources.Freeze, ToolbarIcons.Freeze, freezeCmd){ SeparatorId = 5 },
                new ButtonVM(UI_Strings.Resources.UnFreeze, ToolbarIcons.Unfreeze, unfreezeCmd){ SeparatorId = 5 },
            };
            
            // The raster lamp filter button is added only in the raster room.
            if (_room.Type == Rooms.Raster)
            {
                // The check button's action toggles the filter through FilterLampsInCurRaster.
                collection.Add(new CheckButtonVM(UI_Strings.Resources.RasterLampFilter, ToolbarIcons.Raster, _ => FilterLampsInCurRaster(), null) { SeparatorId = 6 });
            }
            ToolbarMenu = collection;
        }

        private void OnUpdateObjects(object sender, UpdateObjectsEventArgs e)
        {
            // _isBusy is raised for the whole update and reset afterwards. An Add passes the
            // raster-room flag to Add, and any action other than Add or Remove clears the tree.
            _isBusy = true;
            if (e.Action == InformAction.Add)
            {
                // The second argument is true only in the raster room.
                Add(e.Objects.Where(a => !BlackListTypes.Contains(a.GetType())).ToList(), _room.Type == Rooms.Raster );
            }
            else if (e.Action == InformAction.Remove)
            {
                Remove(e.Objects);
            }
            else //Clear
            {
                ClearTreeView();
            }
            _isBusy = false;
        }

        /// <summary>
        /// Objects that are not LCSceneObject are always accepted. Scene objects are accepted only
        /// when this room reports them as available.
        /// </summary>
        protected override bool CanAddToTree(LCObject lcObject) => lcObject is not LCSceneObject sceneObject || _room.IsAvailable(sceneObject);

        private void FilterLampsInCurRaster()
        {
            // Flips the stored state, so the first click reports true and the second false.
            _isCurRasterFiltered = !_isCurRasterFiltered;
            FilterLampsByRaster(this, _isCurRasterFiltered);
        }
        #endregion
    }
}
