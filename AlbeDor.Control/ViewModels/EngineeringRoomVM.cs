/*
 * Specialises the shared engineering room view model for the control application by replacing its
 * menus. The constructor forwards every dependency unchanged to the base and then builds a left
 * menu with file actions and room buttons, and a right menu with view and help entries.
 * Context-menu updates are switched off.
 */
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.ViewModel.Rooms;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using AlbeDor.UI.Desktop.WPF.Themes;

namespace AlbeDor.Control.ViewModels;

public class EngineeringRoomVM : AlbeDor.ViewModel.Rooms.EngineeringRoomVM
{
    public EngineeringRoomVM(Room room, BlockLayoutVM[] blocksLayoutVm, EngineeringViewModel engineeringVm, DevicesViewModel devicesViewModel, UniversesTreeViewModel universesTree,
        GraphicViewModel graphicViewModel, AddressRoomSceneTreeViewModel lampsTree, PropertyGridViewModel propertyGrid,
        ISelection selection, Func<bool> isSave, IProjectManager projectManager,
        ILayerManager layerManager, SceneManager sceneManager, IAddressingManager addressingManager,
        ScenarioManager scenarioManager, IRoomManager roomManager, ISettingsService settingsService,
        IInteractionService interactionService, ITreeVMFactory treeVmFactory, IScenarioPlayer scenarioPlayer, IUpdatingService updatingService)
        : base(room, blocksLayoutVm, engineeringVm, devicesViewModel, universesTree, graphicViewModel, lampsTree, propertyGrid, selection, isSave, projectManager, layerManager, sceneManager, addressingManager, scenarioManager, roomManager, settingsService, interactionService, treeVmFactory, scenarioPlayer, updatingService)
    {
        // Runs after the base constructor, which must already have filled _itemTemplatesDict and
        // _helpMenu used below.
        ComposeMenu();
    }

    /// <summary>
    /// Empty override: any UpdateContextMenu call leaves the context menu as it is.
    /// </summary>
    protected override void UpdateContextMenu()
    {
    }

    private void ComposeMenu()
    {
        var fileMenu =
            ConstructFileMenu(Resources.Menu_Open, Resources.Save, Resources.SaveAs, Resources.Menu_ProjectInfo,Resources.Menu_Configuration, Resources.Exit);

        var roomsMenu =
            GetRoomsMenu(Resources.RoomEngineering);

        // The file menu comes first, followed by the room buttons that GetRoomsMenu returns for
        // the engineering room.
        LeftMenu = new List<BaseButtonVM>
            { fileMenu };
        LeftMenu.AddRange(roomsMenu);

        // The indexer throws if the base dictionary has no View entry.
        RightMenu = new List<BaseButtonVM>
        {
            _itemTemplatesDict[Resources.View],
            _helpMenu
        }; 
    }

}
