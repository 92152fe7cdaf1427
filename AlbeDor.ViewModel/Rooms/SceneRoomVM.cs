/*
 * Builds the view-model for the scene room: the menus, the toolbar, the tree context menu and the
 * hot keys, wired to the shared selection, the scene tree and the property grid. The constructor
 * runs in a set order. It builds the gizmo check buttons first, because the context-menu and
 * toolbar steps that follow read them, and then brings the mode analyzer into line with the
 * current room state. From then on, manipulation-type changes keep the analyzer updated through a
 * room-state event. While the room is active, each selection change updates the property grid and
 * the tree highlight and rebuilds the context menu. The gizmo hot keys switch the manipulation
 * type on and off through the history command builder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using NLog;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Tools;
using AlbeDor.Model.Base;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.Commands;
using AlbeDor.ViewModel.Enums;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;
using AlbeDor.UI.Strings;
using Helper = AlbeDor.Global.Helper;

namespace AlbeDor.ViewModel.Rooms
{
    /// <summary>
    /// Scene-room variant of RoomVM that adds gizmo, cluster, tool and graphic-mode controls to the
    /// toolbar templates inherited from the base class.
    /// </summary>
    public class SceneRoomVM : RoomVM
    {
        #region Fields

        /// <summary>
        /// The gizmo buttons are kept as fields because the toolbar adds these exact instances and
        /// the W/E/R hot keys read their IsEnabled flags, so a hot key is only usable when its
        /// toolbar button is.
        /// </summary>
        private readonly CheckButtonVM _translateGizmoBtn;
        private readonly CheckButtonVM _rotateGizmoBtn;
        private readonly CheckButtonVM _scaleGizmoBtn;
        private readonly CheckButtonVM _clusterDimensionGizmoBtn;
        private readonly CheckButtonVM _aimingPointGizmoBtn;
        private readonly CheckButtonVM _attachGizmoBtn;
        private readonly SceneTreeViewModel _treeViewModel;
        private readonly ITreeVMFactory _treeVmFactory;
        private readonly PropertyGridViewModel _propertyGrid;

        /// <summary>
        /// The tree menu items are created once in ComposeContextMenu and reused by every call to
        /// UpdateContextMenu, which only reorders them into a new collection.
        /// </summary>
        private ButtonVM _copyMenu;
        private ButtonVM _cutMenu;
        private ButtonVM _pasteMenu;
        private ButtonVM _expandSelectedMenu;
        private ButtonVM _collapseMenu;
        private ButtonVM _collapseToParentMenu;

        private static readonly Logger _logger = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructors

        public SceneRoomVM(Room sr, BlockLayoutVM[] blocksLayoutVm, 
            SceneTreeViewModel tree, PropertyGridViewModel propertyGrid, ISelection selection, Func<bool> isSave, 
            IProjectManager projectManager, ILayerManager layerManager, SceneManager logicalTree, IRoomManager roomManager, 
            ISettingsService settingsService, IInteractionService interactionService, ISaveLoadMeshService saveLoadMeshService, 
            ITreeVMFactory treeVmFactory, IScenarioPlayer scenarioPlayer, IUpdatingService updatingService) : 
            base(sr, blocksLayoutVm, selection, isSave, projectManager, layerManager, logicalTree, roomManager, 
            settingsService, interactionService, scenarioPlayer, updatingService)
        {
            // Only the three dependencies this class uses directly are checked here; all the other
            // arguments go straight to the base constructor.
            _treeViewModel = tree ?? throw new ArgumentNullException(nameof(tree));
            _propertyGrid = propertyGrid ?? throw new ArgumentNullException(nameof(propertyGrid));

            _treeVmFactory = treeVmFactory ?? throw new ArgumentNullException(nameof(treeVmFactory));

            BarButtonVM fileMenu = ConstructFileMenu(Resources.New, Resources.Menu_Open, Resources.Save, Resources.SaveAs, 
                Resources.Menu_ProjectInfo,
                Resources.Menu_ExportToSfx,  Resources.Menu_Configuration, Resources.Close, Resources.Exit);
            var roomMenu = GetRoomsMenu(Resources.RoomScene);
            LeftMenu = new List<BaseButtonVM>() { fileMenu };
            LeftMenu.AddRange(roomMenu);
            // The View entry is looked up by its localized resource string, so it must already be
            // registered under that exact key.
            RightMenu = new List<BaseButtonVM> { _itemTemplatesDict[Resources.View], _helpMenu };

            _translateGizmoBtn = new GizmoCheckButtonVM(Model, Resources.Move, MainToolbarIcons.Move, ManipulationTypes.Translate);
            _rotateGizmoBtn = new GizmoCheckButtonVM(Model, Resources.Rotate, MainToolbarIcons.Rotate, ManipulationTypes.Rotate);
            _scaleGizmoBtn = new GizmoCheckButtonVM(Model, Resources.Scale, MainToolbarIcons.Scale, ManipulationTypes.Scale);
            _aimingPointGizmoBtn = new GizmoCheckButtonVM(Model, Resources.LightAimingPoint, MainToolbarIcons.LightTarget, ManipulationTypes.AimingPoint);
            _attachGizmoBtn = new GizmoCheckButtonVM(Model, Resources.AttachToSurface, MainToolbarIcons.Attach, ManipulationTypes.AttachToSurface);
            // Unlike the other gizmo buttons, the cluster dimension button also receives the
            // selection.
            _clusterDimensionGizmoBtn = new ClusterGizmoCheckButtonVM(selection, Model, Resources.Dimensions, MainToolbarIcons.Dimension, ManipulationTypes.ClusterDimension);

            // These calls must follow the gizmo buttons above: ComposeToolBar adds those fields to
            // the toolbar, and before this point they would still be null.
            ComposeContextMenu(saveLoadMeshService, roomManager);
            ComposeToolBar();
            // This syncs the analyzer with the starting manipulation type and pivot flag, since
            // the event below only reports later changes.
            UpdateModeAnalyzer();

            Model.RoomState.ManipTypeSelLevelChanged += OnRoomStateChanged;
        }

        #endregion

        #region Properties

        public override Visibility HardwareSignalVisibility => Visibility.Collapsed;

        #endregion

        #region Methods

        private void OnRoomStateChanged(object sender, RoomStateChangedEventArgs e)
        {
            UpdateModeAnalyzer();
        }

        private void UpdateModeAnalyzer()
        {
            // The analyzer is fed the current manipulation type together with whether the pivot is
            // selected; both values are read fresh on every call.
            Model.ModeAnalyzer.Update(Model.RoomState.ManipulationType, Model.RoomState.IsPivotSelected);
        }

        private void ComposeContextMenu(ISaveLoadMeshService saveLoadMeshService, IRoomManager roomManager)
        {
            // This replaces the base Replace template with a command that knows about the scene
            // layers and the room manager.
            _contextTemplateDict[TreeContextMenuCmd.Replace] = new ButtonVM(Resources.ContextMenu_Replace, 
                new ReplaceSceneObjectsCmd(_selection, mw, mv, _layerManager, roomManager));

            var replaceToLumSurfaceCmd = new ReplaceToLumSurfaceCmd(_selection, _layerManager, _projectManager, mv, 
                saveLoadMeshService, roomManager);
            // Executing this entry goes through the async wrapper so a waiting indicator is shown,
            // while CanExecute asks the command directly with a null parameter.
            _contextTemplateDict[TreeContextMenuCmd.CreateLumSurface] = new ButtonVM(Resources.ContextMenu_CreateLumSurface, 
                o => ReplaceToLumSurfaceCmd(replaceToLumSurfaceCmd), o => replaceToLumSurfaceCmd.CanExecute(null));

            _copyMenu = new ButtonVM(Resources.Copy, (o) => _treeViewModel.Copy(), (o) => _treeViewModel.CanCopy());
            _cutMenu = new ButtonVM(Resources.Cut, (o) => _treeViewModel.Cut(), (o) => _treeViewModel.CanCut());
            _pasteMenu = new ButtonVM(Resources.Paste, (o) => _treeViewModel.Paste(), (o) => _treeViewModel.CanPaste());
            // These three items take the tree's own methods as their actions.
            _expandSelectedMenu = new ButtonVM(Resources.ContextMenu_ExpandSelected, _treeViewModel.TreeViewModel.ExpandSelected);
            // This item is labelled and wired as collapse-to-parent; go by its action and label,
            // not by the field name.
            _collapseMenu = new ButtonVM(Resources.ContextMenu_CollapseToParent, _treeViewModel.TreeViewModel.CollapseToParent);
            // This item carries the Collapse label and collapses the node's children.
            _collapseToParentMenu = new ButtonVM(Resources.ContextMenu_Collapse, _treeViewModel.TreeViewModel.CollapseChildren);

            // Builds the first menu now so the tree has a context menu before any selection change
            // arrives.
            UpdateContextMenu();
        }

        /// <summary>
        /// Shows the waiting indicator, then runs the command inside a task from
        /// Task.Factory.StartNew. Awaiting that task brings any exception from Execute back here to
        /// be logged. The finally block clears the indicator on success and on failure alike.
        /// </summary>
        private async void ReplaceToLumSurfaceCmd(ReplaceToLumSurfaceCmd replaceToLumSurfaceCmd)
        {
            try
            {
                LCApplication.Instance.RaiseApplicationIsWaiting(true, Resources.CreatingLumSurface);
                await Task.Factory.StartNew(() => replaceToLumSurfaceCmd.Execute(null));
            }
            catch (Exception e)
            {
                _logger.Error(e);
            }
            finally
            {
                LCApplication.Instance.RaiseApplicationIsWaiting(false, string.Empty);
            }
        }

        private void ComposeToolBar()
        {
            // The Add root holds two AddSceneObjectCmd instances that differ only in their last
            // flag: false for adding from the library, true for importing a model.
            _toolbarTemplatesDict[ToolbarCmds.Add] = new RootButtonVM(Resources.Add, new List<BaseButtonVM>
            {
                new ButtonVM(Resources.AddFromLib, MainToolbarIcons.AddFromLib, new AddSceneObjectCmd(mw, mv, Model.ModeAnalyzer, RoomState, _layerManager, false))
            });

            _toolbarTemplatesDict[ToolbarCmds.Add].SubItems.Add(new ButtonVM(Resources.Import, MainToolbarIcons.ImportModel,
                new AddSceneObjectCmd(mw, mv, Model.ModeAnalyzer, RoomState, _layerManager, true)));

            _toolbarTemplatesDict[ToolbarCmds.CoordinateReferenceSystem] = new RootButtonVM(Resources.CoordinateReferenceSystem,
                new List<BaseButtonVM>
            {
                new ReferenceSystemComboVM(Model.RoomState)
            });
            
            // The SelectionFunction, ClusterSelectionLevel, GraphicMode and UndoRedo entries are
            // read but not created in this method, so they must already exist in the dictionary
            // when it runs.
            _toolbarTemplatesDict[ToolbarCmds.SelectionFunction].SubItems.Add(_translateGizmoBtn);
            _toolbarTemplatesDict[ToolbarCmds.SelectionFunction].SubItems.Add(_rotateGizmoBtn);
            _toolbarTemplatesDict[ToolbarCmds.SelectionFunction].SubItems.Add(_scaleGizmoBtn);
            _toolbarTemplatesDict[ToolbarCmds.SelectionFunction].SubItems.Add(_attachGizmoBtn);
            // The pivot button gets the selection as well, so it can react to what is currently
            // selected.
            _toolbarTemplatesDict[ToolbarCmds.SelectionFunction].SubItems.Add(new PivotSelLevelCheckButtonVM(Model, _selection));
           
            _toolbarTemplatesDict[ToolbarCmds.ClusterSelectionLevel].SubItems.Add(new BarButtonVM(Resources.CreateCluster, MainToolbarIcons.ClusterLevel, 
                 new CreateClusterCmd(_layerManager, mv, mw, _selection, RoomState)));
            _toolbarTemplatesDict[ToolbarCmds.ClusterSelectionLevel].SubItems.Add(_clusterDimensionGizmoBtn);
            // This Step button uses ManipulationTypes.ClusterDimension, the same manipulation type
            // as the dimension button added just before it.
            _toolbarTemplatesDict[ToolbarCmds.ClusterSelectionLevel].SubItems.Add(new ClusterGizmoCheckButtonVM(_selection, Model,
                Resources.Step, MainToolbarIcons.Step, ManipulationTypes.ClusterDimension));
            _toolbarTemplatesDict[ToolbarCmds.ClusterSelectionLevel].SubItems.Add(new ClusterGizmoCheckButtonVM(_selection, Model,
                Resources.ChangeAngle, MainToolbarIcons.RadialAngle, ManipulationTypes.ClusterAngle));

            // Tools is assigned a fresh root here, and it also takes the shared isolate button and
            // the aiming-point gizmo.
            _toolbarTemplatesDict[ToolbarCmds.Tools] = new RootButtonVM(Resources.Tools,
                new List<BaseButtonVM>
                {
                    new ShowRulerCheckButtonVM(mv, Model, Resources.Ruler, MainToolbarIcons.Ruler, ManipulationTypes.Ruler),
                    new LightZoneComboVM(Model.RoomState),
                    _isolateButtonVM,
                    _aimingPointGizmoBtn
                });
            
            // These graphic-mode controls are appended after whatever the GraphicMode root already
            // holds, including the shared presets and cameras combos.
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new LumLightStatesComboButtonVM(RoomManager, _selection));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new HighlightLampFirstPixelButtonVm(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new FakeColorsButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new AmbientLightButtonVM(RoomManager));
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_presetsComboBox);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(_camerasComboBox);
            _toolbarTemplatesDict[ToolbarCmds.GraphicMode].SubItems.Add(new RtRenderingMenuItemTemplate(Resources.RealtimeRendering, 
                MainToolbarIcons.RealtimeSettings, _settingsService));

            _toolbarTemplatesDict[ToolbarCmds.Visualization] = new RootButtonVM(Resources.Visualization,
                new List<BaseButtonVM>
                {
                    new ButtonVM(Resources.MakeScreenshot, MainToolbarIcons.ScreenshotLC, new CaptureSceneEngineCmd(_projectManager, mw, _settingsService))
                });

            // The root's list order fixes the order of groups on the toolbar; the root itself has
            // an empty label.
            _toolbarTemplate = new RootButtonVM("", new List<BaseButtonVM>{
                _toolbarTemplatesDict[ToolbarCmds.Add],
                _toolbarTemplatesDict[ToolbarCmds.UndoRedo],
                _toolbarTemplatesDict[ToolbarCmds.CoordinateReferenceSystem],
                _toolbarTemplatesDict[ToolbarCmds.SelectionFunction],
                _toolbarTemplatesDict[ToolbarCmds.ClusterSelectionLevel],
                _toolbarTemplatesDict[ToolbarCmds.Tools],
                _toolbarTemplatesDict[ToolbarCmds.GraphicMode],
                _toolbarTemplatesDict[ToolbarCmds.Visualization]
            });
        }

        /// <summary>
        /// Activate and Deactivate must come in pairs, since each Activate adds one more
        /// subscription to the Changed event.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            // The room only follows selection changes while it is active.
            _selection.Changed += SelectionChanged;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // Unsubscribing stops this room from updating the grid, tree and menu while another
            // room is shown.
            _selection.Changed -= SelectionChanged;
        }

        /// <summary>
        /// For each selection change, the selected objects are turned into a single tree view-model
        /// for the property grid. The tree highlight is then synced to the same objects, and the
        /// context menu is rebuilt for the new selection type.
        /// </summary>
        private void SelectionChanged(object sender, EventArgs e)
        {
            var selectedItem = _treeVmFactory.GetViewModel(_selection.Objects);
            _propertyGrid.SetSelection(selectedItem, VisualAppearenceTypes.Standart);
            _treeViewModel.SelectTreeViewItems(_selection.Objects);
            UpdateContextMenu();
        }

        /// <summary>
        /// Builds a new collection and assigns it, instead of changing the old one, so the tree
        /// receives a complete menu in a single assignment.
        /// </summary>
        private void UpdateContextMenu()
        {
            var menu = new System.Collections.ObjectModel.ObservableCollection<BaseButtonVM>();
            // The first entries depend on the selection. A cluster selection starts with Cluster, a
            // selection holding a stored selection starts with that entry, and any other selection
            // starts with Group.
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
                // All returns true when there are no LCSceneEntity objects. An empty selection
                // therefore gets the separator, and so does a selection of two entities that both
                // have children and are not always fixed. A single entity with no children gets no
                // separator.
                if (_selection.Objects.OfType<LCSceneEntity>()
                    .All(x => !x.IsAlwaysFixed && x.Children.Any()))
                {
                    menu.Add(new SeparatorBaseButtonVM());
                }

                menu.Add(_contextTemplateDict[TreeContextMenuCmd.StorageSelection]);
            }

            // All selection types share this tail, which holds the visibility, tree
            // expand/collapse, clipboard, edit and replace entries.
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Select]);
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Hide]);
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Freeze]);
            menu.Add(new SeparatorBaseButtonVM());
            menu.Add(_expandSelectedMenu);
            menu.Add(_collapseMenu);
            menu.Add(_collapseToParentMenu);
            menu.Add(new SeparatorBaseButtonVM());
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Clone]);
            menu.Add(_copyMenu);
            menu.Add(_cutMenu);
            menu.Add(_pasteMenu);
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Rename]);
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Delete]);
            menu.Add(new SeparatorBaseButtonVM());
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.Replace]);
            menu.Add(_contextTemplateDict[TreeContextMenuCmd.CreateLumSurface]);

            // Assigning the new collection replaces the tree's current context menu.
            _treeViewModel.TreeViewModel.ContextMenuVM = menu;
        }

        protected override void LoadHotKeys()
        {
            // CTRL+A selects only top-level scene objects (those whose Parent is null) through the
            // history builder, so the selection can be undone.
            _hotKeyItems.Add(new HotKeyAccordance("CTRL+A", new Command(() =>
                    HistoryCommandBuilder.Current.SelectObjects(mv.GetPrimitives<LCSceneObject>().Where(x => x.Parent == null), false)),
                Resources.Select));

            _hotKeyItems.Add(new HotKeyAccordance("CTRL+SHIFT+O", new AddSceneObjectCmd(mw, mv, Model.ModeAnalyzer, RoomState, _layerManager, false), Resources.OpenAddSubject));

            // The base hot keys go after the room's two CTRL shortcuts and before the screenshot
            // key, which keeps this order in the list.
            _hotKeyItems.AddRange(_baseHotKeys.Values);

            _hotKeyItems.Add(new HotKeyAccordance("ALT+K", new CaptureSceneEngineCmd(_projectManager, mw, _settingsService), Resources.MakeScreenshot));

           // The dictionary only groups the three gizmo keys; just its values are used. The R key
           // carries the Dimensions label even though it toggles Scale.
           var gizmoBtns = new Dictionary<Operation,HotKeyAccordance>
           { { Operation.Translate,
                new HotKeyAccordance("W", new Command(() => OnOffGizmo(ManipulationTypes.Translate), o => _translateGizmoBtn.IsEnabled), Resources.Move) },

               { Operation.Rotate,
                new HotKeyAccordance("E", new Command(() => OnOffGizmo(ManipulationTypes.Rotate), o => _rotateGizmoBtn.IsEnabled), Resources.Rotate) },

                { Operation.Scale,
                new HotKeyAccordance("R", new Command(() => OnOffGizmo(ManipulationTypes.Scale), o => _scaleGizmoBtn.IsEnabled), Resources.Dimensions ) },
           };
            _hotKeyItems.AddRange(gizmoBtns.Values);

            // The test-engine hot keys are added only in developing mode.
            if (Helper.IsDevelopingMode)
            {
                _hotKeyItems.AddRange(_testEngineHotKeys);
            }
        }

        /// <summary>
        /// Toggles a gizmo on or off. With Translate active, pressing W sets None; with Rotate
        /// active, pressing W sets Translate. The change goes through the history builder, so it
        /// can be undone like the other edits.
        /// </summary>
        private void OnOffGizmo(ManipulationTypes type)
        {
            var newValue = RoomState.ManipulationType == type ? ManipulationTypes.None : type;
            HistoryCommandBuilder.Current.ChangeManipulationType(newValue, Model.ModeAnalyzer, Model.RoomState);
        }

        #endregion
    }
}
