/*
 * Derives from the model's project manager and forwards every constructor dependency to the base
 * class, keeping three of them in visualizer fields. Besides those fields, it adds two settable
 * properties and a set of parameterless or simple public methods with empty bodies.
 */
using AlbeDor.Core.Services.DrawingDataCache;
using AlbeDor.Core.Services.Importer.Converters;
using AlbeDor.Model;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Serialization;
using AlbeDor.Model.Services.Repository;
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
    /// The model's project manager for the visualizer; the members added here do nothing, they
    /// only keep references to the managers and store FilePath and Item.
    /// </summary>
    public class ProjectManager : Model.Services.ProjectManager.ProjectManager
    {

        /// <summary>
        /// These references are not passed anywhere else in this class.
        /// </summary>
        LayerManager _layerManager;
        ScenarioManager _scenarioManager;
        RoomManager _roomManager;



        /// <summary>
        /// All ten parameters come from the container and are passed to the base constructor
        /// unchanged and in the same order.
        /// </summary>
        public ProjectManager(ISerializationManager serializationManager, ILogicalTreeService logicalTreeService, ScenarioManager scenarioManager, IScenarioPlayer scenarioPlayer, RasterManager rasterManager, IAddressingManager addressingManager, DocumentationManager documentationManager, ILayerManager layerManager, IRoomManager roomManager, ISettingsService settingsService)
            : base(serializationManager, logicalTreeService, scenarioManager, scenarioPlayer, rasterManager, addressingManager, documentationManager, layerManager, roomManager, settingsService)
        {
            // The as casts leave the field null when a different IRoomManager or ILayerManager
            // implementation is given.
            _roomManager = roomManager as RoomManager;
            _layerManager = layerManager as LayerManager;
            // This one needs no cast, because the parameter is already the concrete
            // ScenarioManager.
            _scenarioManager = scenarioManager;
        }

        /// <summary>
        /// A plain auto-property: it raises no change notification and is not checked.
        /// </summary>
        public string FilePath { get; set; }

        /// <summary>
        /// Typed as object, so callers must cast it back to whatever type they stored.
        /// </summary>
        public object Item { get; set; }

        /// <summary>
        /// Callers that omit devicesCountInAddress pass 18.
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

        public void SelectEntity(LCSceneObject entity, bool selectInFloor = false, bool selectInScene = false)
        {

        }

        public void SetLayerVisibility(Layer layerEntity)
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
