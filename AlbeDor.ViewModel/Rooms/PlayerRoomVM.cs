/*
 * Sets up the player room: a file menu without the ControlXExport entry, the rooms menu, a Control
 * Settings entry and the shared View and help menus. On activation it turns off first-pixel
 * highlighting after the base activation runs.
 */
using System;
using System.Collections.Generic;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Providers;
using AlbeDor.Model.Services.Updating;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Blocks;
using AlbeDor.ViewModel.MenuVM;
using AlbeDor.ViewModel.Services;

namespace AlbeDor.ViewModel.Rooms
{
    public class PlayerRoomVM : BasePlayerRoomVM
    {
        public PlayerRoomVM(Room room, BlockLayoutVM[] blocksLayoutVm,
            ISelection selObj, Func<bool> isSave, IProjectManager projectManager,
            ILayerManager layerManager, SceneManager logicalTree,
            ScenarioManager scenarioManager,
            IRoomManager roomManager,
            IScenarioPlayer scenarioPlayer, ISettingsService settingsService,
            IInteractionService interactionService, IUpdatingService updatingService) : base(room, blocksLayoutVm,
            selObj, isSave, projectManager, layerManager, logicalTree, scenarioManager, roomManager, scenarioPlayer, settingsService, interactionService, updatingService)
        {
            FileMenu = ConstructFileMenu([Resources.New, Resources.Menu_Open, Resources.Save, Resources.SaveAs, Resources.Menu_ProjectInfo,
                Resources.Menu_ExportToSfx,  Resources.Menu_Configuration, Resources.Close, Resources.Exit]);
            // The command itself does nothing. Its can-execute returns FileMenu.IsEnabled, so the
            // menu's enabled state decides whether it can be executed.
            FileMenu.Command = new Command(() => { }, _ => FileMenu.IsEnabled);

            RoomsMenu = GetRoomsMenu(Resources.RoomPlayer);

            LeftMenu = [FileMenu];
            LeftMenu.AddRange(RoomsMenu);

            // Registers the Control Settings button in _itemTemplatesDict under its resource
            // string; it is not placed in LeftMenu or RightMenu here.
            _itemTemplatesDict[Resources.ControlSettings] = new ButtonVM(Resources.ControlSettings, new Command(ShowControlSettings2));

            RightMenu = new() { _itemTemplatesDict[Resources.View], _helpMenu };
        }

        private void ShowControlSettings2()
        {
            mw.ShowControlSettings(false);
        }

        public override void Activate()
        {
            base.Activate();
            // Set after base.Activate, so this value holds whatever the base activation did to it.
            RoomManager.HighlightLampFirstPixel = false;
        }
    }
}
