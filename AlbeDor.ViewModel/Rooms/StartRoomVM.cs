using System;
using System.Collections.Generic;
using System.Windows;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Rooms;

/// <summary>
/// Start room view model: the start page with no project open. Its file menu offers a new
/// project (in the editor only), opening, settings and exit; the page's own New and Open buttons
/// run the same commands as that menu.
/// </summary>
public class StartRoomVM : RoomVM
{
    public StartRoomVM(Room room, BlockLayoutVM[] blocksLayoutVm, StartPageViewModel startPage,
        ISelection selection, Func<bool> isSave, IProjectManager projectManager, ILayerManager layerManager,
        SceneManager sceneManager, IRoomManager roomManager, ISettingsService settingsService,
        IInteractionService interactionService, IScenarioPlayer scenarioPlayer, IUpdatingService updatingService) :
        base(room, blocksLayoutVm, selection, isSave, projectManager, layerManager, sceneManager, roomManager,
            settingsService, interactionService, scenarioPlayer, updatingService)
    {
        if (startPage == null)
            throw new ArgumentNullException(nameof(startPage));
        startPage.DoStartNewProject += (_, _) => OnStartProject();
        startPage.DoShowProjectGridWindow += (_, _) => ShowOpenProjectDialog();

        // UpdateOpenMenu puts the Open submenu at index 1 of this menu in the editor and at index 0
        // elsewhere, so New is listed only in the editor.
        var fileMenu = Global.Helper.ApplicationName == "AlbeDor"
            ? ConstructFileMenu(Resources.New, Resources.Menu_Open, Resources.Menu_Configuration, Resources.Exit)
            : ConstructFileMenu(Resources.Menu_Open, Resources.Menu_Configuration, Resources.Exit);
        LeftMenu = new List<BaseButtonVM> { fileMenu };
        RightMenu = new List<BaseButtonVM> { _helpMenu };
        _toolbarTemplate = new RootButtonVM();
        _contextMenuTemplate = new RootButtonVM();
    }

    /// <summary>
    /// No project is open here, so the signal indicator is not shown.
    /// </summary>
    public override Visibility HardwareSignalVisibility => Visibility.Collapsed;

    /// <summary>
    /// Only the keys that need no open project: new, open and settings.
    /// </summary>
    protected override void LoadHotKeys()
    {
        _hotKeyItems.Add(_baseHotKeys[Operation.NewProject]);
        _hotKeyItems.Add(_baseHotKeys[Operation.OpenProject]);
        _hotKeyItems.Add(_baseHotKeys[Operation.OpenOptionsWindow]);
    }
}
