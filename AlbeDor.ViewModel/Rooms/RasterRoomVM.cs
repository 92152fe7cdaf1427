/*
 * Raster room view model: it extends the shared room view model with a raster editor, a lamp scene
 * tree and a raster tree. The lamp tree can be filtered down to the lamps projected by the raster
 * open in the editor, and that filter runs again whenever the raster tree raises its event.
 * Activate subscribes to selection and projection events, and Deactivate stops the editor and
 * removes those subscriptions, so the two calls come in pairs. When a projection stops, the last
 * raster held by the raster manager is selected in the raster tree and opened in the editor.
 */
namespace AlbeDor.ViewModel.Rooms
{
    using System.Threading.Tasks;
    using DevExpress.Data.Filtering;
    using DevExpress.Mvvm.Native;
    using AlbeDor.Model.LT;
    using AlbeDor.Model.Entities.Base;
    using AlbeDor.Model.Rooms;
    using AlbeDor.Model.Services.ProjectManager;
    using AlbeDor.Model.Services.Updating;
    using AlbeDor.Model.Tools;
    using AlbeDor.ViewModel.Base;
    using AlbeDor.ViewModel.Controls.TreeViewModel.Items;
    using AlbeDor.ViewModel.Enums;

    using MenuVM;
    using Blocks;
    using CommonEntities.Interfaces;
    using Services;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Microsoft.Win32;
    using System.Collections.ObjectModel;
    using Model.Entities.Nondrawable;
    using UI.Strings;
    using Model.Entities.Drawable;
    using Model.Enums;
    using Model.Services.CommandBuilder;
    using Model.Services.Providers;
    using NLog;
    using Global;

    public class RasterRoomVM : RoomVM
    {
        private readonly RasterEditorViewModel _editorViewModel;
        private readonly SceneTreeViewModel _lampsTreeViewModel;
        private readonly RastersTreeViewModel _rastersTreeViewModel;
        private readonly SceneManager _sceneManager;
        private readonly IInteractionService _interactionService;
        /// <summary>
        /// Last filter flag passed in by the lamp tree. OnRasterChanged reuses it, so a raster
        /// change keeps whatever filter mode is already on.
        /// </summary>
        private bool _isRasterFilterLamps;
        private readonly RasterManager _rasterManager;
        private readonly GraphicViewModel _gvm;
        /// <summary>
        /// Searched by GetActiveLayoutBlock, which decides where Ctrl+A goes.
        /// </summary>
        private readonly BlockLayoutVM[] blockLayoutVMs;
        public RasterRoomVM(Room room, BlockLayoutVM[] blocksLayoutVm, GraphicViewModel gvm, SceneTreeViewModel lampsTreeViewModel,
            RastersTreeViewModel rastersTreeViewModel, RasterEditorViewModel editorViewModel,
            ISelection selection, Func<bool> isSave, IProjectManager projectManager,
            ILayerManager layerManager, SceneManager logicalTree, IRoomManager roomManager,
            ISettingsService settingsService, IInteractionService interactionService, 
            IScenarioPlayer scenarioPlayer, RasterManager rasterManage, IUpdatingService updatingService) :
            base(room, blocksLayoutVm, selection, isSave, projectManager,
                layerManager, logicalTree, roomManager, settingsService, interactionService, scenarioPlayer, updatingService)
        {
            // Both tree events lead to lamp filtering. The lamp tree supplies the flag directly,
            // and the raster tree triggers a rerun that uses the stored flag.
            this._lampsTreeViewModel = lampsTreeViewModel;
            this._lampsTreeViewModel.FilterLampsByRaster += FilterLamps;

            this._rastersTreeViewModel = rastersTreeViewModel;
            this._rastersTreeViewModel.FilterLampsByRaster += OnRasterChanged;

            this._sceneManager = logicalTree;
            this._interactionService = interactionService;
            this._gvm = gvm;
            this._rasterManager = rasterManage;
            blockLayoutVMs = blocksLayoutVm;
            ComposeMenu();
            InitToolBarMenu();
            this._editorViewModel = editorViewModel;
            // Runs after the lamp tree and the selection are available, because the menu binds
            // lamp tree expand and collapse actions.
            UpdateContextMenu();
        }

        private async void OnRasterChanged(object sender, EventArgs e)
        {
            // Waits 100 ms, then runs FilterLamps again with the stored flag, so the flag itself
            // does not change.
            await Task.Delay(100);
            FilterLamps(sender, this._isRasterFilterLamps);
        }

        /// <summary>
        /// Sets IsInFilter on every lamp tree item and then filters the tree on that mark. With e
        /// true and a Raster in the editor, an item is marked when its context Id equals the LampId
        /// of a projection entry. For example, projections with LampIds 3 and 7 leave only items 3
        /// and 7 visible. In every other case all items are unmarked and the filter is IsInFilter
        /// == false, which matches all of them.
        /// </summary>
        private async void FilterLamps(object sender, bool e)
        {
            if (this._isRasterFilterLamps != e)
            {
                this._isRasterFilterLamps = e;
            }

            var items = this._lampsTreeViewModel.TreeViewModel.ItemsSource;
            if (e)
            {
                //найдем растр в положенние и заполним его проецируемыми лампами


                if (_editorViewModel.Raster is Raster raster)
                {
                    // Duplicate lamp ids do no harm, because the list is only used for Contains.
                    List<int> ids = [];
                    var projectedLamps = raster.Projection;
                    foreach (var item in projectedLamps)
                    {
                        ids.Add(item.LampId);
                    }

                    foreach (var item in items)
                    {
                        item.IsInFilter = ids.Contains(item.Context.Id);
                    }

                    this.SelectLamps(true);
                }
                else
                {
                    foreach (var item in items)
                    {
                        item.IsInFilter = false;
                    }
                    this.SelectLamps(false);
                }
            }
            else
            {
                foreach (var item in items)
                {
                    item.IsInFilter = false;
                }
                this.SelectLamps(false);
            }
        }

        /// <summary>
        /// Sets FilterString to empty before assigning the new criteria text, so the property
        /// changes even when the new text equals the old text.
        /// </summary>
        private void SelectLamps(bool value)
        {
            this._lampsTreeViewModel.FilterString = string.Empty;
            CriteriaOperator op = CriteriaOperator.FromLambda<EntityTreeItem>(
                    c => c.IsInFilter == value);
            this._lampsTreeViewModel.FilterString = op.ToString();
        }

        /// <summary>
        /// The hardware signal UI is hidden in this room.
        /// </summary>
        public override System.Windows.Visibility HardwareSignalVisibility => System.Windows.Visibility.Hidden;

        /// <summary>
        /// Replaces the Tools root with one that holds only the isolate button. Appends raster room
        /// entries to the shared GraphicMode group. The finished toolbar shows UndoRedo,
        /// SelectionFunction, Tools and GraphicMode in that order.
        /// </summary>
        private void InitToolBarMenu()
        {

            _toolbarTemplatesDict[ToolbarCmds.Tools] = new RootButtonVM(Resources.Support,
                [
                    _isolateButtonVM
                ], false);
            // These Add calls extend the existing GraphicMode entry on every run; the constructor
            // runs this method once.
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new LumLightStatesComboButtonVM(RoomManager, _selection));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new HighlightLampFirstPixelButtonVm(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new AmbientLightButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_presetsComboBox);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_camerasComboBox);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new RtRenderingMenuItemTemplate(Resources.RealtimeRendering,
                    MainToolbarIcons.RealtimeSettings, _settingsService));

            _toolbarTemplate = new RootButtonVM("",
                [
                    _toolbarTemplatesDict[ToolbarCmds.UndoRedo],
                    _toolbarTemplatesDict[ToolbarCmds.SelectionFunction],
                    _toolbarTemplatesDict[ToolbarCmds.Tools],
                    _toolbarTemplatesDict[ToolbarCmds.GraphicMode],
                ], false);
        }

        /// <summary>
        /// Rebuilds the lamp tree context menu from the current selection. SelectionChanged calls
        /// it after each change.
        /// </summary>
        private void UpdateContextMenu()
        {
            ObservableCollection<BaseButtonVM> menu = [];
            // A cluster selection puts the Cluster commands first; a selection holding a
            // stored selection puts StorageSelection first; any other selection starts with Group.
            if (_selection.Type == SelectionType.Cluster)
            {
                menu.Add(_contextTemplateDict[TreeContextMenuCmd.Cluster]);
                menu.Add(new SeparatorBaseButtonVM());
                menu.Add(_contextTemplateDict[TreeContextMenuCmd.StorageSelection]);
            }
            else if (_selection.Objects.Any(x => x is StoredSelection))
            {
                menu.Add(_contextTemplateDict[TreeContextMenuCmd.StorageSelection]);
                menu.Add(new SeparatorBaseButtonVM());
                menu.Add(_contextTemplateDict[TreeContextMenuCmd.Group]);
            }
            else
            {
                menu.Add(_contextTemplateDict[TreeContextMenuCmd.Group]);
                // A separator follows Group only when every selected scene entity is not always
                // fixed and has children. If no scene entities are selected, All returns true and
                // the separator is added.
                if (_selection.Objects.OfType<LCSceneEntity>().All(x => !x.IsAlwaysFixed && x.Children.Any()))
                    menu.Add(new SeparatorBaseButtonVM());
                menu.Add(_contextTemplateDict[TreeContextMenuCmd.StorageSelection]);
            }

            // These entries and the tree expand and collapse buttons close every menu variant.
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Select]);
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Hide]);
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Freeze]);
            menu.Add(new SeparatorBaseButtonVM());
            menu.Add(new ButtonVM(Resources.ContextMenu_ExpandSelected, this._lampsTreeViewModel.TreeViewModel.ExpandSelected));
            menu.Add(new ButtonVM(Resources.ContextMenu_Collapse, this._lampsTreeViewModel.TreeViewModel.CollapseChildren));
            menu.Add(new ButtonVM(Resources.ContextMenu_CollapseToParent, this._lampsTreeViewModel.TreeViewModel.CollapseToParent));

            this._lampsTreeViewModel.TreeViewModel.ContextMenuVM = menu;
        }

        /// <summary>
        /// The left menu is the file menu followed by the buttons from GetRoomsMenu for the raster
        /// room resource. The right menu holds View and Help.
        /// </summary>
        private void ComposeMenu()
        {
            BarButtonVM fileMenu = ConstructFileMenu(
                Resources.New, Resources.Menu_Open, Resources.Save, Resources.SaveAs, Resources.Menu_ProjectInfo,
                Resources.Menu_ExportToSfx, Resources.Menu_Configuration, Resources.Close, Resources.Exit);

            CheckButtonVM[] roomsMenu = GetRoomsMenu(Resources.RoomRaster);

            LeftMenu =
            [
                fileMenu,
                ..roomsMenu
            ];

            RightMenu =
            [
                _itemTemplatesDict[Resources.View],
                _helpMenu
            ];
        }

        /// <summary>
        /// Returns the first active layout, or null if none is active.
        /// </summary>
        private IBlockLayoutViewModel GetActiveLayoutBlock() => blockLayoutVMs.FirstOrDefault(x => x.IsActive);

        protected override void LoadHotKeys()
        {
            _hotKeyItems.Add(new HotKeyAccordance("CTRL+A",
                new Command(() =>
                {
                    IBlockLayoutViewModel activeBlock = GetActiveLayoutBlock();
                    // A null active block fails this pattern, so Ctrl+A selects every lamp in the
                    // scene. Only an active raster editor block gets SelectAll instead.
                    if (activeBlock is not { Content.BlockName: BlocksEnum.RasterEditor })
                    {
                        HistoryCommandBuilder.Current.SelectObjects(_sceneManager.GetPrimitives<LCLamp>(), false);
                    }
                    else
                    {
                        _editorViewModel.SelectAll = true;
                    }
                }),
                Resources.Select, Visibility.Visible));

            // Base hotkeys come after Ctrl+A. Test engine hotkeys are added only in developing
            // mode.
            _hotKeyItems.AddRange(_baseHotKeys.Values);
            if (Helper.IsDevelopingMode)
                _hotKeyItems.AddRange(_testEngineHotKeys);
        }

        /// <summary>
        /// The room switch goes ahead only if the editor agrees to deactivate. Otherwise the call
        /// is dropped and this room stays.
        /// </summary>
        protected override void RoomChanged(Rooms type)
        {
            if (this._editorViewModel.CanDeactivate())
                base.RoomChanged(type);
        }

        /// <summary>
        /// Handlers are attached after base activation and removed in Deactivate. Calling Activate
        /// twice without Deactivate would attach each handler twice.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            this._selection.Changed += this.SelectionChanged;
            this._editorViewModel.StartProjection += this.OnStartProjection;
            this._editorViewModel.StopProjection += this.OnStopProjection;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Stops the editor before detaching its projection handlers.
            this._editorViewModel.Stop();
            this._editorViewModel.StartProjection -= this.OnStartProjection;
            this._editorViewModel.StopProjection -= this.OnStopProjection;
            this._selection.Changed -= this.SelectionChanged;
        }

        /// <summary>
        /// Copies the selection into both trees and rebuilds the context menu, since its first
        /// group depends on the selection type.
        /// </summary>
        private void SelectionChanged(object sender, EventArgs e)
        {
            _lampsTreeViewModel.SelectTreeViewItems(_selection.Objects);
            _rastersTreeViewModel.SelectRasterTreeViewItems(_selection.Objects);
            UpdateContextMenu();
        }

        private void OnStartProjection(bool isEditable)
        {
            // Starts projection in the graphic view with the editor's editable flag; the second
            // argument is always true here.
            this._gvm.StartProjectioning(isEditable, true);
        }
        private void OnStopProjection(object sender, EventArgs e)
        {
            this._gvm.StopProjectioning();
            // Takes the last raster from the manager. If there is none, an error is logged and the
            // editor keeps its current raster.
            var lastAddedRaster = this._rasterManager.GetPrimitives<Raster>().LastOrDefault();
            if (lastAddedRaster == null)
            {
                LogManager.GetCurrentClassLogger().Error("No rasters after creation!!");
                return;
            }
            // Finds the raster tree items whose context Id matches that raster, selects them, and
            // then opens the raster in the editor.
            var selected = this._rastersTreeViewModel.TreeViewModel.ItemsSource.Where(x => x.Context.Id == lastAddedRaster.Id).Select(s => s.Context).ToList();

            _rastersTreeViewModel.SelectTreeViewItems(selected);

            this._editorViewModel.Raster = lastAddedRaster;
        }


    }
}
