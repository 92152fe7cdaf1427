/*
 * View model for a tree of scenarios and their tasks, units, tracks, effects and transitions, with
 * a toolbar, a context menu and a copy/cut/paste clipboard. The scenario manager's ObjectsUpdated
 * event drives the tree: OnUpdateObjects adds, removes or clears items and then flags the tree for
 * resorting, while CreateTreeItem builds each item through the factory. The clipboard lives in two
 * arrays. Copy and Cut fill them, and Paste checks them against the manager again before handing
 * them to a selected paste target or cloning whole scenarios into one history command.
 */
using DevExpress.Utils;
using DevExpress.Xpf.Grid;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Utils.CustomEventArgs;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Controls.TreeViewModel;
using AlbeDor.ViewModel.Controls.TreeViewModel.Columns;
using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.Services;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using AlbeDor.Model.Entities.Playing;

namespace AlbeDor.ViewModel.Blocks {
    /// <summary>
    /// Задачи
    /// </summary>
    public class ScenarioTreeViewModel : LCObjectTreeWithToolbarViewModel {
        private readonly ScenarioManager _scenarioManager;
        private readonly ISelection _selection;
        private readonly IInteractionService _interactionService;
        private readonly FactoryScenarioTreeItem _factory;
        private readonly IProjectManager _projectManager;
        /// <summary>
        /// Tree items from the last Cut. When it is non-empty, the pending paste is a move: Paste
        /// and CanPaste pass `!_cutItems.Any()` to the target. It stays null until the first Copy
        /// or Cut, and CanPaste returns early in that state.
        /// </summary>
        private EntityTreeItem[] _cutItems;
        /// <summary>
        /// The objects captured at copy time. Paste looks them up in the manager again, because
        /// some may have been deleted since.
        /// </summary>
        private LCObject[] _itemsToPaste;

        private readonly RemoveSelectedLCObjectsCmd _removeCommand;

        public ScenarioTreeViewModel(ISelection selection, ScenarioManager scenarioManager, IScenarioPlayer scenarioPlayer, IInteractionService interactionService, IProjectManager projectManager,  IRoomManager roomManager) 
            : base(selection) {
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            _scenarioManager = scenarioManager ?? throw new ArgumentNullException(nameof(scenarioManager));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            
            Name = "ScenarioTreeViewModel";
            // The factory shares this view model's manager, player and interaction service.
            // CreateTreeItem uses it for every item the tree builds.
            _factory = new FactoryScenarioTreeItem(scenarioManager, scenarioPlayer, _interactionService);
            // Held weakly, so the long-lived manager does not keep this view model alive.
            System.Windows.WeakEventManager<ScenarioManager, UpdateObjectsEventArgs>.AddHandler(scenarioManager, nameof(ScenarioManager.ObjectsUpdated), OnUpdateObjects);
            // The remove command has to exist before InitToolbarMenu and InitContextMenu run,
            // because both menus reference it.
            _removeCommand = new RemoveSelectedLCObjectsCmd(selection, roomManager);
            SetTreeViewSettings();

            InitToolbarMenu();
            InitContextMenu();
        }

        ~ScenarioTreeViewModel() {
            // The finalizer also runs on an object whose constructor threw, and that happens
            // before _scenarioManager is assigned if interactionService is null.
            if (_scenarioManager==null) 
                return;
            _scenarioManager.ObjectsUpdated -= OnUpdateObjects;
        }

        protected override FilterType[] Filter => new[] {
            FilterType.Scenario,
            FilterType.ScenarioTask,
            FilterType.Unit,
            FilterType.Track,
            FilterType.Effect,
            FilterType.Transition,
        };

        /// <summary>
        /// A double-click collapses the tree both ways around the item.
        /// </summary>
        protected override void OnTreeViewItemDoubleClicked(EntityTreeItem obj) {
            TreeViewModel.DoCollapse(CollapseTypes.TwoWay);
        }

        private void SetTreeViewSettings() {
            EntitiesFilter = new EntitiesTreeFilter(new FilterType[1], true);
            TreeViewModel.ShowEntityIcons = true;
            // There are four columns: a star-sized name column, two 50-pixel read-only text
            // columns bound to Info and Info2, and a 40-pixel add column. Header sorting is
            // disabled on all of them.
            TreeViewModel.Columns = new() {
                new TextColumnViewModel() {
                    AllowSorting = DefaultBoolean.False,
                    FieldName = "DisplayName",
                    FilterMode = ColumnFilterMode.Value,
                    Header = Resources.Name,
                    ReadOnly = true,
                    SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom,
                    Width = new GridColumnWidth(100, GridColumnUnitType.Star),
                },
                new TextColumnViewModel() {
                    AllowSorting = DefaultBoolean.False,
                    FieldName = "Info",
                    FilterMode = ColumnFilterMode.Value,
                    Header = Resources.Entity_Raster,
                    ReadOnly = true,
                    SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom,
                    Width = new GridColumnWidth(50, GridColumnUnitType.Pixel),
                },
                new TextColumnViewModel() {
                    AllowSorting = DefaultBoolean.False,
                    FieldName = "Info2",
                    FilterMode = ColumnFilterMode.Value,
                    Header = Resources.Duration,
                    ReadOnly = true,
                    SortMode = DevExpress.XtraGrid.ColumnSortMode.Custom,
                    Width = new GridColumnWidth(50, GridColumnUnitType.Pixel),
                },
                new AddColumnViewModel() {
                    AllowSorting = DefaultBoolean.False,
                    Header = Resources.Add,
                    Width = new GridColumnWidth(40, GridColumnUnitType.Pixel)
                },
            };
        }
        
        #region Copy / Cut / Paste methods
        /// <summary>
        /// All selected items must be copyable and share one parent. For example, two tasks under
        /// the same scenario give true, while tasks from two different scenarios give two distinct
        /// ParentIds and false.
        /// </summary>
        public bool CanCopy() {
            if (TreeViewModel.SelectedItems.Count == 0) return false;
            if (TreeViewModel.SelectedItems.All(a => a.CanCopy))
                if (TreeViewModel.SelectedItems.Select(a => a.ParentId).Distinct().Count() == 1)
                    return true;
            return false;
        }

        /// <summary>
        /// This applies the same single-parent rule as CanCopy, but tests CanCut on each item.
        /// </summary>
        public bool CanCut() {
            if (TreeViewModel.SelectedItems.Count == 0) return false;
            if (TreeViewModel.SelectedItems.All(a => a.CanCut))
                if (TreeViewModel.SelectedItems.Select(a => a.ParentId).Distinct().Count() == 1)
                    return true;

            return false;
        }

        public void Copy() {
            // Clearing first means a Copy made after a Cut drops the cut state, so the next paste
            // copies instead of moving.
            ClearPasteItems();
            _itemsToPaste = TreeViewModel.SelectedItems.Select(a => a.Context).ToArray();
        }

        public void Cut() {
            // Copy must run first because it empties _cutItems; the cut items are recorded
            // afterwards.
            Copy();
            _cutItems = TreeViewModel.SelectedItems.ToArray();
        }

        public bool CanPaste() {
            if (_itemsToPaste == null || _itemsToPaste.Length == 0) return false;

            // All() is true on an empty selection, so the zero-selection branch below can be
            // reached. If more than one item is selected, the result is always false.
            if (TreeViewModel.SelectedItems.All(a => a is IPasteEntity)) {
                // вставка внутри элемента
                if (TreeViewModel.SelectedItems.Count == 1)
                    return Enumerable.Cast<IPasteEntity>(TreeViewModel.SelectedItems).All(a => a.CanPaste(_itemsToPaste, _cutItems.Any() == false));
                
                // вставка сценариев
                if (TreeViewModel.SelectedItems.Count == 0)
                    if (_itemsToPaste.All(x => x is Scenario))
                        return true;
            }
            return false;
        }

        public void Paste() {
            // Only clipboard objects that the manager still holds are kept.
            var copyItems = _scenarioManager.GetPrimitives<LCObject>(a => _itemsToPaste.Contains(a));
            if (copyItems.Count == 0) {
                _interactionService.ShowInformationBox(Resources.NoFindCopyItems, Resources.ApplicationName);
                ClearPasteItems();
                return;
            }

            // If some objects are missing, the user is asked. Only Yes continues, with just the
            // surviving objects. No or Cancel leave the clipboard as it was.
            if (copyItems.Count < _itemsToPaste.Length) {
                if (_interactionService.ShowWarningBox(Resources.NoFindAnyCopyItems, Resources.ApplicationName,
                        MessageWindowButtons.YesNoCancel) != MessageWindowResult.Yes)
                    return;

                _itemsToPaste = copyItems.ToArray();
            }

            // With a selection, the paste goes to the first selected IPasteEntity. The copy flag
            // is again true when nothing was cut.
            if (TreeViewModel.SelectedItems.Any()) {
                Enumerable.OfType<IPasteEntity>(TreeViewModel.SelectedItems).First()
                    ?.Paste(_itemsToPaste, _cutItems.Any() == false);
            }
            else if (TreeViewModel.SelectedItems.Count == 0) {
                // вставка сценариев
                if (_itemsToPaste.All(x => x is Scenario)) {
                    // With no selection, only a clipboard made entirely of scenarios is pasted at
                    // the root, as clones.
                    PasteScenarios(_itemsToPaste.Cast<Scenario>().ToArray());
                }
            }

            // After a cut-paste the clipboard is emptied, so the moved objects cannot be pasted
            // twice. A copy stays on the clipboard for repeated pastes.
            if (_cutItems.Any())
                ClearPasteItems();

            TreeViewModel.NeedSort = true;
        }
        #endregion
        
        private void ClearPasteItems() {
            // Empty arrays rather than null keep the Length and Any() checks in CanPaste and Paste
            // valid.
            _cutItems = Array.Empty<EntityTreeItem>();
            _itemsToPaste = Array.Empty<LCObject>();
        }

        private void InitToolbarMenu() {
            
            var menu = new ObservableCollection<MenuVM.BaseButtonVM>();
            // SeparatorId groups the buttons. Collapse and expand share group 0, the filter popup
            // is in 1 and delete is in 3.
            menu.Add(new MenuVM.ButtonVM(Resources.CollapseAll, ToolbarIcons.Collapse, TreeViewModel.CollapseAllCmd) { SeparatorId = 0 });
            menu.Add(new MenuVM.ButtonVM(Resources.ExpandAll, ToolbarIcons.Expand, TreeViewModel.ExpandAllCmd) { SeparatorId = 0 });
            
            var filters = InitFilterPopup(false, false);
            menu.Add(new MenuVM.RootButtonVM(Resources.Filter, ToolbarIcons.Filter, filters) { SeparatorId = 1 });
            menu.Add(new MenuVM.ButtonVM(Resources.Delete, ToolbarIcons.Remove, _removeCommand) { SeparatorId = 3 });

            ToolbarMenu = menu;
        }

        private void InitContextMenu() {
            
            var menu = new ObservableCollection<MenuVM.BaseButtonVM>();
            // Each clipboard entry uses the matching Can method as its enabled condition, so the
            // entry is greyed out when that method returns false.
            menu.Add(new MenuVM.ButtonVM(Resources.Copy, _ => Copy(), _ => CanCopy()));
            menu.Add(new MenuVM.ButtonVM(Resources.Cut, _ => Cut(), _ => CanCut()));
            menu.Add(new MenuVM.ButtonVM(Resources.Paste, _ => Paste(), _ => CanPaste()));

            menu.Add(new MenuVM.SeparatorBaseButtonVM());
            
            menu.Add(new MenuVM.ButtonVM(Resources.ContextMenu_ExpandSelected, TreeViewModel.ExpandSelected));
            menu.Add(new MenuVM.ButtonVM(Resources.ContextMenu_CollapseToParent, TreeViewModel.CollapseToParent));
            menu.Add(new MenuVM.ButtonVM(Resources.ContextMenu_Collapse, TreeViewModel.CollapseChildren));
            
            menu.Add(new MenuVM.SeparatorBaseButtonVM());
            menu.Add(new MenuVM.ButtonVM(Resources.Delete, ToolbarIcons.Remove, _removeCommand));

            TreeViewModel.ContextMenuVM = menu;
        }

        private void PasteScenarios(Scenario[] scenariosToPaste) {
            var items = new List<LCObject>();
            var names = new List<string>();
            foreach (Scenario scenario in scenariosToPaste) {
                // Each scenario is cloned through the manager. Anything whose clone is not a
                // Scenario is skipped.
                if (scenario.Clone(_scenarioManager, null) is not Scenario scenarioClone) {
                    continue;
                }

                // The clone is renamed until the manager accepts its name. Names generated earlier
                // in this batch are passed to GetNewName, so clones pasted together are not given
                // the same new name.
                while (!_scenarioManager.IsScenarioNameCorrect(scenarioClone.Name)) {
                    scenarioClone.Name = _scenarioManager.GetNewName(scenarioClone.Name, 0, names);
                    names.Add(scenarioClone.Name);
                }
                // The clone goes in first, followed by its own objects, so that one history
                // command adds them all.
                items.Add(scenarioClone);
                items.AddRange(scenarioClone.GetScenarioObjects());
            }
            HistoryCommandBuilder.Current.AddScenarioObjects(items.ToArray());
        }

        private void EnableDisableScenarios(Tuple<IEnumerable<string>, IEnumerable<string>> obj) {
            // A null tuple is ignored. Otherwise the two name sets go to a single history change
            // of enabled scenarios.
            if (obj == null)
                return;
            HistoryCommandBuilder.Current.ChangeEnabledScenarios(obj.Item1, obj.Item2);
        }

        private void OnUpdateObjects(object sender, UpdateObjectsEventArgs e) {
            // _isBusy stays set while the tree is patched, and the finally block resets it even
            // when an exception is thrown.
            _isBusy = true;
            try {
                switch (e.Action) {
                    case InformAction.Add:
                        Add(e.Objects);
                        break;

                    case InformAction.Remove:
                        Remove(e.Objects);
                        break;

                    // RemoveAll and any unknown action clear the tree rather than patching it.
                    case InformAction.RemoveAll:
                    default:
                        ClearTreeView();
                        break;
                }

                TreeViewModel.NeedSort = true;
            }
            catch (Exception ex) {
                // Errors are logged by message only and are not rethrown to the code that raised
                // the event.
                LogManager.GetCurrentClassLogger().Error(ex.Message);
            }
            finally {
                _isBusy = false;
            }
        }

        /// <summary>
        /// Tree items for any LCObject come from the scenario factory.
        /// </summary>
        protected override EntityTreeItem CreateTreeItem(LCObject context) => _factory.Get(context);
    }
}
