using AlbeDor.Core.Services.DrawingDataCache;
using AlbeDor.Core.Services.Importer.Converters;
using AlbeDor.Model;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.DataCache;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Services.Repository;
using AlbeDor.Model.Services.Repository.Entities;
using AlbeDor.Model.Tools;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.CommonEntities.UniParams;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Hardware.Equipment;
using AlbeDor.Hardware.Equipment.Licensing;
using AlbeDor.Model.VideoMaker;
using AlbeDor.ViewModel;
using System.Windows;
using AlbeDor.Core.Services.Importer;

namespace AlbeDor.Visualizer.Services
{
    /// <summary>
    /// IProjectManager implementation whose members do nothing; it only keeps references to the
    /// room's managers and stores FilePath and Item.
    /// </summary>
    public class ProjectManager : IProjectManager
    {

        LayerManager _layerManager;
        ScenarioManager _scenarioManager;
        RoomManager _roomManager;



        /// <summary>
        /// roomManager.GameRoom must already be set, because both managers are read from it here.
        /// </summary>
        public ProjectManager(RoomManager roomManager)
        {
            _roomManager = roomManager;
            // The as casts leave the field null when the room holds a different ILayerManager or
            // ScenarioManager implementation.
            _layerManager = _roomManager.GameRoom.LayerManager as LayerManager;
            _scenarioManager = _roomManager.GameRoom.ScenarioManager as ScenarioManager;
        }

        public string FilePath { get; set; }

        public object Item { get; set; }

        /// <summary>
        /// Accepts the arguments but changes no state; devicesCountInAddress defaults to 18.
        /// </summary>
        public void AddAddressBlock(int addressableCount, int devicesCountInAddress = 18)
        {

        }

        public void Save()
        {

        }

        public void AttachLogicalTreeEvents()
        {

        }

        public void DetachLogicalTreeEvents()
        {

        }

        public void SelectEntity(SceneObject entity, bool selectInFloor = false, bool selectInScene = false)
        {

        }

        public void SetLayerVisibility(LayerEntity layerEntity)
        {

        }

        public void SetSelectedObjects()
        {

        }

        public void SetCurLayer()
        {

        }

        public void SetSelectedScene()
        {

        }
    }
}
