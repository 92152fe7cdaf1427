/*
 * Shows address universe groups and universes in a two-column tree with a toolbar and context
 * menu, and keeps it in step with the addressing manager. The manager's ObjectsUpdated event adds,
 * removes or clears tree items, and tree selection is reported through SelectionChanged as
 * LCAddressObject lists. Menu commands read the manager's SelectedUniverseObjects to decide their
 * target and whether they are enabled, then run command objects or a removal recorded in history.
 * Double-clicking a group renames it and double-clicking a universe opens its edit command.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.Blocks
{
    public class UniversesTreeViewModel : LCObjectTreeWithToolbarViewModel
    {
        /// <summary>
        /// Raised with only the address objects among the selected items.
        /// </summary>
        public event Action<List<LCAddressObject>> SelectionChanged;

        private readonly FactoryAddressingTreeItem _factory;
        private readonly IAddressingManager _addressingManager;
        private readonly IInteractionService _interactionService;
        private readonly ISelection _selection;

        public UniversesTreeViewModel(ISelection selection, IAddressingManager addressingManager, IInteractionService interactionService) : base(null)
        {
            _interactionService = interactionService;
            _addressingManager = addressingManager;
            _selection = selection;
            _factory = new FactoryAddressingTreeItem(addressingManager);

            Name = "UniversesTreeViewModel";

            addressingManager.ObjectsUpdated += OnUpdateObjects;

            SetTreeViewSettings();
            InitToolbarMenu();
            InitContextMenu();
        }

        private void OnUpdateObjects(object sender, UpdateObjectsEventArgs e)
        {
            // _isBusy stays set for the whole update, so selection changes caused by adding or
            // removing tree items are not reported through SelectionChanged.
            _isBusy = true;
            if (e.Action == InformAction.Add)
            {
                Add(e.Objects);
            }
            else if (e.Action == InformAction.Remove)
            {
                Remove(e.Objects);
            }
            else
            {
                // Any action other than Add or Remove just empties the tree.
                ClearTreeView();
            }

            _isBusy = false;
        }

        protected override FilterType[] Filter => new[]
        {
            FilterType.AddressUniverseGroup,
            FilterType.AddressUniverse,
        };

        private void SetTreeViewSettings()
        {
            EntitiesFilter = new EntitiesTreeFilter(new FilterType[1], true);
            TreeViewModel.ShowEntityIcons = false;
            // The name column is fixed at 100 pixels while the Info column takes star width; both
            // are read-only with custom sorting.
            TreeViewModel.Columns = new ObservableCollection<ColumnViewModel>
            {
                new TextColumnViewModel
                {
                    AllowSorting = DevExpress.Utils.DefaultBoolean.True, 
                    FieldName = "DisplayName",
                    FilterMode = DevExpress.Xpf.Grid.ColumnFilterMode.Value,
                    Header = Resources.Name, ReadOnly = true,
                    SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom, 
                    Width = new DevExpress.Xpf.Grid.GridColumnWidth(100, DevExpress.Xpf.Grid.GridColumnUnitType.Pixel)
                },
                new TextColumnViewModel
                {
                    AllowSorting = DevExpress.Utils.DefaultBoolean.True, 
                    FieldName = "Info",
                    FilterMode = DevExpress.Xpf.Grid.ColumnFilterMode.Value,
                    Header = Resources.AddressCells, 
                    ReadOnly = true,
                    SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom, 
                    Width = new DevExpress.Xpf.Grid.GridColumnWidth(50, DevExpress.Xpf.Grid.GridColumnUnitType.Star)
                }
            };
        }

        private void InitToolbarMenu()
        {
            var toolbarButtons = new ObservableCollection<BaseButtonVM>
            {
                new ButtonVM(Resources.Add, Enums.ToolbarIcons.Add, _ => AddObjectByPriority()) { SeparatorId = 0 },
                new ButtonVM(Resources.CollapseAll, Enums.ToolbarIcons.Collapse, TreeViewModel.CollapseAllCmd) { SeparatorId = 0 },
                new ButtonVM(Resources.ExpandAll, Enums.ToolbarIcons.Expand, TreeViewModel.ExpandAllCmd) { SeparatorId = 0 }
            };

            var filterMenuItems = InitFilterPopup(false, false);

            toolbarButtons.Add(new RootButtonVM(Resources.Filter, Enums.ToolbarIcons.Filter, filterMenuItems) { SeparatorId = 1 });

            // Delete is enabled only while the manager reports at least one selected universe
            // object.
            toolbarButtons.Add(new ButtonVM(Resources.Delete, Enums.ToolbarIcons.Remove, _ => RemoveAddressObjects(), _ => _addressingManager.SelectedUniverseObjects.Any()) { SeparatorId = 2 });
            ToolbarMenu = toolbarButtons;
        }

        private void InitContextMenu()
        {
            var menuButtons = new ObservableCollection<BaseButtonVM>
            {
                new ButtonVM(Resources.Cmd_AddUniverseGroup, _ => AddUniverseGroup(), _ => _addressingManager.SelectedUniverseObjects.FirstOrDefault() is not LCAddressUniverse),
                new ButtonVM(Resources.Cmd_AddUniverse, _ => AddUniverse()),
                new SeparatorBaseButtonVM(),
                new ButtonVM(Resources.ContextMenu_ExpandSelected, TreeViewModel.ExpandSelected),
                new ButtonVM(Resources.ContextMenu_Collapse, TreeViewModel.CollapseChildren), 
                new SeparatorBaseButtonVM(),
                new ButtonVM(Resources.Delete, Enums.ToolbarIcons.Remove, _ => RemoveAddressObjects(), _ => _addressingManager.SelectedUniverseObjects.Any()),
                new ButtonVM(Resources.Rename, Enums.ToolbarIcons.Rename, _ => RenameGroup(), _ => IsSingleGroupSelected()),
                new ButtonVM(Resources.Edit, Enums.ToolbarIcons.Rename, _ => ChangeUniverse(), _ => IsSingleUniverseSelected()),
            };

            TreeViewModel.ContextMenuVM = menuButtons;
        }

        private bool IsSingleGroupSelected()
        {
            // True when at least one selected object is a group, whatever else is selected; a
            // group plus two universes still returns true, and RenameGroup then acts on that
            // group.
            return _addressingManager.SelectedUniverseObjects.FirstOrDefault(x => x is LCAddressUniverseGroup) != null;
        }

        private bool IsSingleUniverseSelected()
        {
            // Same test for universes; ChangeUniverse acts on the first selected universe.
            return _addressingManager.SelectedUniverseObjects.FirstOrDefault(x => x is LCAddressUniverse) != null;
        }

        private void RenameGroup()
        {
            new RenameCmd(_selection, _interactionService).Execute(_addressingManager.SelectedUniverseObjects.FirstOrDefault(x => x is LCAddressUniverseGroup));
        }

        private void ChangeUniverse()
        {
            new ChangeUniverseObjectCmd(_addressingManager, _interactionService).Execute(_addressingManager.SelectedUniverseObjects.FirstOrDefault(x => x is LCAddressUniverse));
        }

        private void AddObjectByPriority()
        {
            // An empty selection adds a group; any selection adds a universe with the first
            // selected object, group or universe, passed to the command.
            if (!_addressingManager.SelectedUniverseObjects.Any())
            {
                AddUniverseGroup();
                return;
            }
            AddUniverse();
        }

        private void AddUniverseGroup()
        {
            // Passes the first selected group, or null when no group is selected, for example when
            // only universes are selected.
            new AddUniverseGroupCmd(_addressingManager).Execute(_addressingManager.SelectedUniverseObjects.FirstOrDefault(x => x is LCAddressUniverseGroup));
        }

        private void AddUniverse()
        {
            new AddUniverseObjectCmd(_addressingManager, _interactionService).Execute(_addressingManager.SelectedUniverseObjects.FirstOrDefault());
        }

        private void RemoveAddressObjects()
        {
            // Removes all selected objects in one history command under the given caption.
            HistoryCommandBuilder.Current.RemoveAddressObjects(_addressingManager.SelectedUniverseObjects, Resources.Cmd_RemoveUniverseObjects);
        }

        protected override void Activate()
        {
            // Selects the universe whose UId is 1 in both the tree and the manager, but only when
            // exactly one matches; with zero or several matches the selection is left unchanged.
            var nullUniverse = _addressingManager.GetPrimitives<LCAddressUniverse>(a => a.UId == 1);
            if (nullUniverse.Count == 1)
            {
                SelectTreeViewItems(new List<LCObject>(nullUniverse));
                _addressingManager.SelectedUniverseObjects = new List<LCAddressObject>(nullUniverse);
            }
        }

        protected override void OnTreeViewItemDoubleClicked(EntityTreeItem obj)
        {
            if (obj == null)
            {
                return;
            }

            var context = obj.Context;
            // Contexts that are neither a group nor a universe ignore the double-click.
            switch (context)
            {
                case LCAddressUniverseGroup:
                    RenameGroup();
                    break;
                case LCAddressUniverse:
                    ChangeUniverse();
                    break;
            }
        }

        protected override EntityTreeItem CreateTreeItem(LCObject context)
        {
            // Every tree item is built by the addressing factory.
            return _factory.Get(context);
        }

        protected override void OnTreeViewSelectionChanged()
        {
            // Skipped while the base class turns off selection handling or while OnUpdateObjects
            // is changing the tree.
            if (_reactOnChangeSelection == false || _isBusy)
            {
                return;
            }

            // OfType drops contexts that are not LCAddressObject, so a mixed selection reports
            // only address objects, and an empty list is still raised.
            var selectedItems = TreeViewModel.SelectedItems.Select(a => a.Context).ToList();
            SelectionChanged?.Invoke(selectedItems.OfType<LCAddressObject>().ToList());
        }
    }
}
