/*
 * Shows a room's scene objects as a filterable tree with a toolbar, and supports copy, cut and
 * paste inside it. The constructor builds the filters, columns and toolbar, resets the clipboard,
 * and then subscribes to the scene manager's update event. From then on OnUpdateObjects adds or
 * removes tree items, and CanAddToTree and CreateTreeItem decide which objects appear and what
 * kind of item each becomes. Copy and Cut store the selected model objects, and Paste looks them
 * up again in the scene manager before pasting.
 */
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AlbeDor.ViewModel.Blocks
{
    using Rooms = AlbeDor.Model.Rooms.Rooms;
    public class AddressRoomSceneTreeViewModel : LCObjectTreeWithToolbarViewModel
    {
        /// <summary>
        /// A new array is built on each access. Objects of exactly these runtime types are dropped
        /// before Add.
        /// </summary>
        private static Type[] BlackListTypes => new[]
        {
            typeof(Layer),
            typeof(Project),
        };

        private readonly IInteractionService _interactionService;

        private readonly SceneManager _logicalTree;
        private readonly IAddressingManager _addressingManager;
        private readonly ISelection _selection;
        private readonly Room _room;
        private readonly IScenarioPlayer _scenarioPlayer;

        private readonly AddCameraCmd _addCameraCmd;
        private readonly CameraToObjectCmd _cameraToObjectCmd;

        /// <summary>
        /// Holds the model objects captured by Copy or Cut. Paste looks them up again, because they
        /// may have left the scene since then.
        /// </summary>
        private LCObject[] _itemsToPaste;
        /// <summary>
        /// Non-empty only after Cut, and this switches paste into cut mode. Every paste call
        /// receives !_cutItems.Any(), which is true for a plain copy.
        /// </summary>
        private IEnumerable<EntityTreeItem> _cutItems;

        /// <summary>
        /// Set once by InitFilterTypes and exposed through the Filter override. The lamp entries
        /// match the filter types chosen in CreateTreeItem.
        /// </summary>
        private FilterType[] _sceneFilter;
        protected override FilterType[] Filter => _sceneFilter;

        public AddressRoomSceneTreeViewModel(ISelection selection,
            SceneManager logicalTree,
            IAddressingManager addressingManager,
            IInteractionService interactionService,
            IRoomManager roomManager,
            IScenarioPlayer scenarioPlayer,
            Room room) : base(selection)
        {
            _room = room;
            _interactionService = interactionService;

            _logicalTree = logicalTree;
            _addressingManager = addressingManager;
            _selection = selection;
            _scenarioPlayer = scenarioPlayer;
            Name = "AddressRoomSceneTreeViewModel";

            _addCameraCmd = new AddCameraCmd(logicalTree);
            _cameraToObjectCmd = new CameraToObjectCmd(selection, logicalTree, roomManager);

            InitFilterTypes();
            SetTreeViewSettings();
            InitToolbarMenu();
            // This must run before any CanPaste or Paste call, because both call Any on the
            // clipboard fields, which start out null.
            ClearPasteItems();
            _logicalTree.ObjectsUpdated += OnUpdateObjects;
        }

        ~AddressRoomSceneTreeViewModel()
        {
            // Detaches the update handler only when a scene manager was supplied.
            if (_logicalTree != null)
                _logicalTree.ObjectsUpdated -= OnUpdateObjects;
        }

        private void InitFilterTypes()
        {
            _sceneFilter = new[]
            {
                FilterType.Cluster,
                FilterType.Group,
                FilterType.Lamp,
                FilterType.LampAddressed,
            };
        }

        private void SetTreeViewSettings()
        {
            EntitiesFilter = new EntitiesTreeFilter(new FilterType[1], true, true, true);
            TreeViewModel.ShowEntityIcons = true;

            // The name column takes the remaining width as a star size. The visibility and freeze
            // columns stay fixed at 24 pixels.
            TreeViewModel.Columns = new ObservableCollection<ColumnViewModel>
            {
                new TextColumnViewModel
                {
                    AllowSorting = DevExpress.Utils.DefaultBoolean.True,
                    FieldName = nameof(EntityTreeItem.DisplayName),
                    FilterMode = DevExpress.Xpf.Grid.ColumnFilterMode.Value,
                    Header = Resources.Name,
                    ReadOnly = true,
                    SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom,
                    Width = new DevExpress.Xpf.Grid.GridColumnWidth(100, DevExpress.Xpf.Grid.GridColumnUnitType.Star),
                },
                new VisibleColumnViewModel()
                {
                    AllowSorting = DevExpress.Utils.DefaultBoolean.True,
                    FieldName = nameof(EntityTreeItem.Visible),
                    Header = Resources.Visibility,
                    Width = new DevExpress.Xpf.Grid.GridColumnWidth(24, DevExpress.Xpf.Grid.GridColumnUnitType.Pixel),
                },
                new FreezeColumnViewModel()
                {
                    AllowSorting = DevExpress.Utils.DefaultBoolean.True,
                    FieldName = nameof(EntityTreeItem.Freeze),
                    Header = Resources.Freeze,
                    Width = new DevExpress.Xpf.Grid.GridColumnWidth(24, DevExpress.Xpf.Grid.GridColumnUnitType.Pixel),
                }
            };
        }

        public bool CanCopy()
        {
            // An empty selection can never be copied, even though All would return true for it.
            if (TreeViewModel.SelectedItems.Count == 0)
                return false;

            return TreeViewModel.SelectedItems.All(a => a.CanCopy);
        }

        public bool CanCut()
        {
            if (TreeViewModel.SelectedItems.Count == 0)
                return false;

            return TreeViewModel.SelectedItems.All(a => a.CanCut);
        }

        public void Copy()
        {
            // Clears any earlier cut state, so copying after a cut gives a plain copy.
            ClearPasteItems();
            _itemsToPaste = TreeViewModel.SelectedItems
            .Select(a => a.Context)
            .ToArray();
        }

        public void Cut()
        {
            // Copy resets _cutItems first, so the tree items must be recorded after it.
            Copy();
            _cutItems = TreeViewModel.SelectedItems.ToArray();
        }

        public bool CanPaste()
        {
            // With a non-empty clipboard and nothing selected, both All checks pass on the empty
            // selection and the result is true. That case is handled by the root-level branch in
            // Paste.
            if (_itemsToPaste.Any())
            {
                if (TreeViewModel.SelectedItems.All(a => a is IPasteEntity))
                {
                    return TreeViewModel.SelectedItems
                    .Cast<IPasteEntity>()
                    .All(a => a.CanPaste(_itemsToPaste, !_cutItems.Any()));
                }
            }

            return false;
        }

        public void Paste()
        {
            // Keeps only the clipboard objects the scene manager still returns. For example, if 3
            // objects were copied and 1 was deleted, newList has 2.
            var newList = _logicalTree.GetPrimitives<LCObject>(a => _itemsToPaste.Contains(a));
            if (newList.Count == 0)
            {
                _interactionService.ShowInformationBox(Resources.NoFindCopyItems, Resources.ApplicationName);
                ClearPasteItems();
                return;
            }

            if (newList.Count < _itemsToPaste.Count())
            {
                // Only Yes goes on, and it continues with the reduced set. No and Cancel leave the
                // clipboard unchanged.
                if (_interactionService.ShowWarningBox(Resources.NoFindAnyCopyItems, Resources.ApplicationName, MessageWindowButtons.YesNoCancel) != MessageWindowResult.Yes)
                    return;

                _itemsToPaste = newList.ToArray();
            }

            if (TreeViewModel.SelectedItems.Any())
            {
                // Only the first selected item that accepts pastes is used as the target.
                TreeViewModel.SelectedItems
                    .OfType<IPasteEntity>()
                    .First()
                    .Paste(_itemsToPaste, !_cutItems.Any());
            }
            else
            {
                // With no selection, only the scene entities are pasted, through the history
                // command builder, with a null first argument.
                HistoryCommandBuilder.Current.PasteSceneEntities(null, _itemsToPaste.OfType<LCSceneEntity>().ToList(), !_cutItems.Any());
            }

            // A cut clipboard is used once. A copied one stays available for more pastes.
            if (_cutItems.Any())
                ClearPasteItems();

            TreeViewModel.NeedSort = true;
        }

        protected override void OnTreeViewItemDoubleClicked(EntityTreeItem obj)
        {
            if (obj == null)
                return;

            // The camera command runs with this view model as its parameter, before the lamp
            // lookup.
            _cameraToObjectCmd.Execute(this);

            // The cast gives null for items that are not lamps, and that value is still passed to
            // FindLampAddress.
            var lamp = obj.Context as LCLamp;
            _addressingManager.FindLampAddress(lamp);
        }

        private void ClearPasteItems()
        {
            // Empty arrays instead of null let Any and Contains run without null checks.
            _cutItems = Array.Empty<EntityTreeItem>();
            _itemsToPaste = new LCObject[] { };
        }

        private void InitToolbarMenu()
        {
            ObservableCollection<BaseButtonVM> toolbarMenu = new ObservableCollection<BaseButtonVM>();

            toolbarMenu.Add(new ButtonVM(Resources.CollapseAll, ToolbarIcons.Collapse, TreeViewModel.CollapseAllCmd) { SeparatorId = 0 });
            toolbarMenu.Add(new ButtonVM(Resources.ExpandAll, ToolbarIcons.Expand, TreeViewModel.ExpandAllCmd) { SeparatorId = 0 });

            var filterMenu = InitFilterPopup(true, true);

            toolbarMenu.Add(new RootButtonVM(Resources.Filter, ToolbarIcons.Filter, filterMenu) { SeparatorId = 1 });

            toolbarMenu.Add(new ButtonVM(Resources.AddCamera, ToolbarIcons.AddCamera, _addCameraCmd) { SeparatorId = 2 });

            // Show and Hide share one command type, and the boolean picks the state. Freeze and
            // Unfreeze work the same way.
            toolbarMenu.Add(new ButtonVM(Resources.Show, ToolbarIcons.Visible, new ShowSelectionCmd(_selection, true)) { SeparatorId = 4 });
            toolbarMenu.Add(new ButtonVM(Resources.Hide, ToolbarIcons.Hidden, new ShowSelectionCmd(_selection, false)) { SeparatorId = 4 });
            toolbarMenu.Add(new ButtonVM(Resources.Freeze, ToolbarIcons.Freeze, new FreezeSelectionCmd(_selection, true)) { SeparatorId = 5 });
            toolbarMenu.Add(new ButtonVM(Resources.UnFreeze, ToolbarIcons.Unfreeze, new FreezeSelectionCmd(_selection, false)) { SeparatorId = 5 });
            toolbarMenu.Add(new ButtonVM(Resources.TestingLab, ToolbarIcons.TestingLab, new SetColorToLampDevicesCommand(_selection, _interactionService, _scenarioPlayer, _addressingManager)) { SeparatorId = 6 });

            ToolbarMenu = toolbarMenu;
        }

        private void OnUpdateObjects(object sender, UpdateObjectsEventArgs e)
        {
            // The flag stays raised for the whole tree update and is lowered at the end.
            _isBusy = true;
            if (e.Action == InformAction.Add)
            {
                // The second argument is true only in the engineering room.
                Add(e.Objects
                    .Where(a => !BlackListTypes.Contains(a.GetType()))
                    .ToList(),
                    _room.Type == Rooms.Engineering);
            }
            else if (e.Action == InformAction.Remove)
            {
                // Removals are not filtered by type, unlike additions.
                Remove(e.Objects);
            }
            else
            {
                // Any action other than Add or Remove clears the whole tree.
                ClearTreeView();
            }
            _isBusy = false;
        }

        protected override bool CanAddToTree(LCObject lcObject)
        {
            // Objects that are not scene objects are always accepted.
            if (lcObject is LCSceneObject so)
            {
                // фильтр по комнате
                if (!_room.IsAvailable(so))
                    return false;
            }
            
            return true;
        }

        protected override EntityTreeItem CreateTreeItem(LCObject context)
        {
            if (context is LCLamp lamp)
            {
                // A lamp with no AddressData is tagged Lamp, otherwise LampAddressed, so the
                // filter can tell addressed lamps from unaddressed ones.
                return new AddressLampTreeItem(lamp, TreeIcons.Lamp, lamp.AddressData == null ? FilterType.Lamp : FilterType.LampAddressed);
            }

            // Everything else, including groups and clusters, uses the base item factory.
            return base.CreateTreeItem(context);
        }
    }
}
