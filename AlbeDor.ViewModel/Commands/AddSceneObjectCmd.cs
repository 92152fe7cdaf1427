/*
 * Adds a scene entity chosen in a dialog: the import dialog when isImport is set, otherwise the
 * add-entity dialog, and the dialog calls AddObject with the loaded data. AddObject copies texture
 * files into the project's textures folder and registers the geometry and materials. It then
 * clones the first LCSceneEntity with its pivot reset and either switches to attach-to-surface
 * placement or adds the clone to the active layer and selects it. The wait cursor is hidden in the
 * finally block, so it is cleared on early return or exception too.
 */
using System.Linq;
using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Global;
using AlbeDor.Model;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Utils;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using SceneEntityData = AlbeDor.Model.Entities.Drawable.SceneEntityData;

namespace AlbeDor.ViewModel.Commands
{
    class AddSceneObjectCmd : CustomCommand
    {
        private readonly IInteractionService _interactionService;
        private readonly SceneManager _logicalTree;
        private readonly IModeAnalyzer _modeAnalyzer;
        private readonly ILayerManager _layerManager;
        private readonly RoomState _roomState;
        private readonly bool _isImport;

        public AddSceneObjectCmd(IInteractionService interactionService, SceneManager logicalTree, IModeAnalyzer modeAnalyzer, RoomState roomState, ILayerManager layerManager, bool isImport)
        {
            _interactionService = interactionService;
            _logicalTree = logicalTree;
            _modeAnalyzer = modeAnalyzer;
            _layerManager = layerManager;
            _roomState = roomState;
            _isImport = isImport;
        }

        public override void Execute(object parameter)
        {
            if (_isImport)
                _interactionService.ShowImportObjectDialog(AddObject);
            else
                _interactionService.ShowAddEntityDialog(AddObject);

        }

        protected internal void AddObject(SceneEntityData.SaveLoadDto obj, bool attachToSurface)
        {
            LCApplication.Instance.RaiseShowWaitCursor(true);
            try
            {
                foreach (var material in obj.Materials)
                {
                    // The project's Path is used when it is set, otherwise its TempPath, so the
                    // textures always have a target folder.
                    ResourceCache.CopyTextureFiles(material, LCFileManager.GetTexturesFolderPath(_logicalTree.CurrentProject.Path ?? _logicalTree.CurrentProject.TempPath));
                }

                _logicalTree.AddResources(obj.Geometry, obj.Materials);

                // Only the first LCSceneEntity among the loaded objects is added. If there is
                // none, or the clone is not an LCSceneEntity, nothing is added, but the textures
                // and resources have already been copied by then.
                var lcScene = obj.SaveLoadObjects.OfType<LCSceneEntity>().FirstOrDefault();
                if (lcScene == null)
                    return;

                lcScene = lcScene.Clone(null, true) as LCSceneEntity;

                if (lcScene == null) return;

                lcScene.PivotPoint.Position = Vector3.Zero;
                _logicalTree.RegisterObject(lcScene);

                // In attach-to-surface mode the object is added to the scene and stored as
                // ObjectToAdd directly instead of through history. Only the selection clearing and
                // the manipulation change are recorded, in their own container.
                if (attachToSurface)
                {
                    HistoryCommandBuilder.Current.OpenContainer();
                    HistoryCommandBuilder.Current.ClearSelection();
                    HistoryCommandBuilder.Current.ChangeManipulationType(ManipulationTypes.AttachToSurface, _modeAnalyzer, _roomState);
                    HistoryCommandBuilder.Current.CloseContainer();

                    _logicalTree.AddObjects(lcScene);
                    _logicalTree.ObjectToAdd = lcScene;

                }
                else
                {
                    // The history steps run between StartTransformation and EndTransformation.
                    // ClearSelection is recorded before the container that holds the layer
                    // addition and the new selection, not inside it.
                    _logicalTree.StartTransformation();

                    LCSceneEntity[] newObjects = [lcScene];

                    HistoryCommandBuilder.Current.ClearSelection();

                    HistoryCommandBuilder.Current.OpenContainer();
                    HistoryCommandBuilder.Current.AddLayeredObjects(_layerManager.ActiveLayer, newObjects);
                    HistoryCommandBuilder.Current.SelectObjects(newObjects);
                    HistoryCommandBuilder.Current.CloseContainer();

                    _logicalTree.EndTransformation();
                }
            }
            finally
            {
                LCApplication.Instance.RaiseShowWaitCursor(false);
            }

        }
    }
}
