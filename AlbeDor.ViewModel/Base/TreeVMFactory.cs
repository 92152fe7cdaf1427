/*
 * Builds the property-grid view model for the selected model objects. One object is looked up by
 * its exact runtime type in a table of creator functions built in the constructor, and each
 * creator hands its view model only the services it takes. Several objects become one SelectionVM
 * over the LCSceneObject instances among them. Null or empty input, and any object whose type has
 * no entry, give null.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Entities.Nondrawable.Cluster;
using AlbeDor.Model.Entities.Addressing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.LT;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.PropertyGridItems;
using AlbeDor.ViewModel.PropertyGridItems.Addressing;
using AlbeDor.ViewModel.PropertyGridItems.Effects;
using AlbeDor.ViewModel.PropertyGridItems.UnitVM;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Addressing.CreationParams;

namespace AlbeDor.ViewModel.Base
{
    public class TreeVMFactory : ITreeVMFactory
    {
        private readonly ISettingsService _settingsService;
        private readonly IProjectManager _projectManager;
        private readonly IScenarioPlayer _scenarioPlayer;
        private readonly IRoomManager _roomManager;
        private readonly IColorsMap _colorsMap;
        private readonly IInteractionService _interactionService;
        private readonly SceneManager _sceneManager;
        private readonly RasterManager _rasterManager;
        private readonly IAddressingManager _addressingManager;
        private readonly ISelection _selection;
        private readonly IGizmoProcessor _gizmoProcessor;
        /// <summary>
        /// Keyed by exact runtime type, so a subclass of a listed type has no entry of its own.
        /// Filled only by InitFunctionDictionary.
        /// </summary>
        private Dictionary<Type, Func<LCObject, IVisualAppearence>> _creatorFunctionByType;
        
        /// <summary>
        /// Every dependency is required and a null one throws ArgumentNullException.
        /// </summary>
        public TreeVMFactory(ISettingsService settingsService,
            IProjectManager projectManager,
            ILogicalTreeService logicalTreeService,
            RasterManager rasterManager,
            IAddressingManager addressingManager,
            IScenarioPlayer scenarioPlayer,
            IRoomManager roomManager,
            IColorsMap colorsMap,
            IInteractionService interactionService,
            ISelection selection,
            IGizmoProcessor gizmoProcessor)
        {
            _settingsService = settingsService ?? throw new ArgumentNullException(nameof(settingsService));
            _projectManager = projectManager ?? throw new ArgumentNullException(nameof(projectManager));
            _scenarioPlayer = scenarioPlayer ?? throw new ArgumentNullException(nameof(scenarioPlayer));
            _roomManager = roomManager ?? throw new ArgumentNullException(nameof(roomManager));
            _colorsMap = colorsMap ?? throw new ArgumentNullException(nameof(colorsMap));
            _rasterManager = rasterManager ?? throw new ArgumentNullException(nameof(rasterManager));
            _interactionService = interactionService ?? throw new ArgumentNullException(nameof(interactionService));
            _selection = selection ?? throw new ArgumentNullException(nameof(selection));
            _gizmoProcessor = gizmoProcessor ?? throw new ArgumentNullException(nameof(gizmoProcessor));
            _addressingManager = addressingManager ?? throw new ArgumentNullException(nameof(addressingManager));
            // Checked on its own because the service is not kept; only the tree it returns is
            // stored.
            if (logicalTreeService == null)
            { 
                throw new ArgumentNullException(nameof(logicalTreeService));
            }
            // Captured once, so every scene view model built later shares this default tree.
            _sceneManager = logicalTreeService.GetLogicalTree(LogicalTreeType.Default);
            InitFunctionDictionary();
        }

        /// <summary>
        /// Null or empty gives null, more than one object gives a combined selection, and exactly
        /// one goes to the single-object overload.
        /// </summary>
        public IVisualAppearence GetViewModel(List<LCObject> lcObjects)
        {
            if(lcObjects == null || lcObjects.Count == 0)
            {
                return null;
            }

            if(lcObjects.Count > 1)
            {
                // Only scene objects take part in multi-selection. Example: with three objects of
                // which two are LCSceneObject, the SelectionVM covers those two; with none of
                // them, the result is null although several were selected.
                var list = lcObjects.OfType<LCSceneObject>().ToList();
                if (list.Count <= 0)
                {
                    return null;
                }
                return new SelectionVM(list, _roomManager, _selection, _gizmoProcessor, _colorsMap, _interactionService, _sceneManager);
            }
            
            // A one-element list reaches the same lookup as a direct call, so a single object that
            // is not a scene object can still get a view model.
            return GetViewModel(lcObjects[0]);
        }

        public IVisualAppearence GetViewModel(LCObject lcObject)
        {
            if(lcObject == null)
            {
                return null;
            }

            // GetType gives the exact type, not assignability, so an unlisted derived type returns
            // null here.
            if(!_creatorFunctionByType.TryGetValue(lcObject.GetType(), out var value))
            {
                return null;
            }  

            // A new view model is built on each call; nothing is cached.
            return value.Invoke(lcObject);
        }

        /// <summary>
        /// Each creator casts with as, and because its key equals the object's runtime type the
        /// cast gives a non-null value. The lambdas read the service fields when invoked, not when
        /// the table is built.
        /// </summary>
        private void InitFunctionDictionary()
        {
            // The raster list given to track, unit, scenario task and scenario view models comes
            // from a GetPrimitives call made each time one of them is created, not once when the
            // table is built. Scene entries take the scene tree, room manager, color map and
            // interaction service; address port view models always get false.
            _creatorFunctionByType = new Dictionary<Type, Func<LCObject, IVisualAppearence>>()
            {
                { typeof(LCLamp), model => new LampVM<LCLamp>(model as LCLamp, _sceneManager, _roomManager, _colorsMap, _interactionService) },
                { typeof(LCCustomLamp), model => new CustomLampVM<LCCustomLamp>(model as LCCustomLamp, _sceneManager, _roomManager, _colorsMap, _interactionService) },
                { typeof(LCCustomDirectViewLamp), model => new CustomDirectViewLampVM<LCCustomDirectViewLamp>(model as LCCustomDirectViewLamp, _sceneManager, _roomManager, _colorsMap, _interactionService) },
                { typeof(LCRadialCluster), model => new RadialClusterVM<LCRadialCluster>(model as LCRadialCluster, _sceneManager, _roomManager, _colorsMap, _interactionService) },
                { typeof(LCCartesianCluster), model => new ClusterVM<LCCartesianCluster>(model as LCCartesianCluster, _sceneManager, _roomManager, _colorsMap, _interactionService) },
                { typeof(LCSceneEntity), model => new SceneEntityVM<LCSceneEntity>(model as LCSceneEntity, _sceneManager, _roomManager, _colorsMap, _interactionService) },
                { typeof(Raster), model => new RasterVM<Raster>(model as Raster, _rasterManager) },
                { typeof(Camera), model => new CameraVM<Camera>(model as Camera) },
                { typeof(StoredSelection), model => new StoredSelectionVM<StoredSelection>(model as StoredSelection) },

                { typeof(StaticColor), model => new StaticColorVM<StaticColor>(model as StaticColor, _interactionService) },
                { typeof(Avi), model => new AviEffectVM<Avi>(model as Avi, _settingsService, _interactionService, _projectManager) },
                { typeof(Gradient), model => new GradientEffectVM<Gradient>(model as Gradient, _interactionService) },
                { typeof(Transit), model => new TransitVM<Transit>(model as Transit, _interactionService) },
                { typeof(Flame), model => new FlameEffectVM<Flame>(model as Flame, _interactionService) },
                { typeof(Stars), model => new StarsEffectVM<Stars>(model as Stars, _interactionService) },
                { typeof(Fill), model => new FillEffectVM<Fill>(model as Fill, _interactionService) },
                { typeof(Flash), model => new FlashEffectVM<Flash>(model as Flash, _interactionService) },
                { typeof(Texture), model => new TextureEffectVM<Texture>(model as Texture, _projectManager, _interactionService, _settingsService) },
                { typeof(Transition), model => new TransitionVM<Transition>(model as Transition) },
                { typeof(ShaderEffect), model => new ShaderEffectVM<ShaderEffect>(model as ShaderEffect, _interactionService) },
                { typeof(Track), model => new TrackVM<Track>(model as Track, _rasterManager.GetPrimitives<Raster>()) },
                { typeof(Unit), model => new UnitVM<Unit>(model as Unit, _rasterManager.GetPrimitives<Raster>()) },
                { typeof(ScenarioTask), model => new ScenarioTaskVM<ScenarioTask>(model as ScenarioTask, _rasterManager.GetPrimitives<Raster>()) },
                { typeof(Scenario), model => new ScenarioVM<Scenario>(model as Scenario, _rasterManager.GetPrimitives<Raster>()) },

                { typeof(AddressingCreationParams), model => new AddressingCreationVM<AddressingCreationParams>(model as AddressingCreationParams, _addressingManager) },
                { typeof(LCAddressDeviceGroup), model => new DeviceGroupVM<LCAddressDeviceGroup>(model as LCAddressDeviceGroup) },
                { typeof(LCAddressUniverseGroup), model => new UniverseGroupVM<LCAddressUniverseGroup>(model as LCAddressUniverseGroup) },
                { typeof(LCArtNetAddressDevice), model => new ArtNetAddressDeviceVM<LCArtNetAddressDevice>(model as LCArtNetAddressDevice) },
                { typeof(LCAddressDevicePort), model => new AddressPortVM<LCAddressDevicePort>(model as LCAddressDevicePort, false) },
                { typeof(LCAddressUniverse), model => new UniverseVM<LCAddressUniverse>(model as LCAddressUniverse, _addressingManager) }
            };
        }
    }
}
