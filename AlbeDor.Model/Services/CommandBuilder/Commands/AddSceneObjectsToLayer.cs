/*
 * Moves scene objects onto a layer as an undoable command, adjusting their lock and visibility to
 * match the layer. The constructor reduces the given objects to their distinct root objects not
 * already on the layer and snapshots each root's visibility and lock. Execute records which layer
 * each root was on and applies the layer's state to the roots and their children. It then shows or
 * hides them in the scene and assigns them to the layer. Undo puts each root back on its recorded
 * layer and recomputes its state from that layer and the snapshot.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.CommandBuilder.Interfaces;
using AlbeDor.UI.Strings;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Services.CommandBuilder.Commands
{
    /// <summary>
    /// Команда добавляет объекты в слой
    /// </summary>
    public class AddSceneObjectsToLayer : IAppCommand
    {
        /// <summary>
        /// Visibility and lock of each root before the move, keyed by the root; Undo combines these
        /// values with the old layer's state.
        /// </summary>
        private readonly Dictionary<LCLayeredObject, bool> _oldSceneObjectToVisible;
        private readonly Dictionary<LCLayeredObject, bool> _oldSceneObjectToIsLocked;
        /// <summary>
        /// Filled by Execute, so Undo must run only after an Execute.
        /// </summary>
        private Dictionary<Layer, LCSceneObject[]> _oldSceneObjectsAtLayer;
        private readonly Layer _layer;

        private readonly List<LCSceneObject> _objects;
        private readonly ILayerManager _layerManager;
        private readonly SceneManager _sceneManager;

        public AddSceneObjectsToLayer(Layer layer, IEnumerable<LCSceneObject> objects, ILayerManager layerManager, SceneManager sceneManager)
        {
            _objects = objects.ToList();
            _layer = layer;
            _layerManager = layerManager;
            _sceneManager = sceneManager;

            var topLevelInstances = new List<LCSceneObject>();

            foreach (var lcSceneObject in _objects)
            {
                LCSceneObject topLevelInstance = lcSceneObject;
                // Climbs the Parent chain so that a child picked in the scene stands for its root
                // object; a root is its own result.
                for (; topLevelInstance.Parent != null; topLevelInstance = topLevelInstance.Parent);
                topLevelInstances.Add(topLevelInstance);

            }
            // Except drops roots already on this layer and also removes duplicates, e.g. two
            // children of one group yield one entry. This keeps the ToDictionary calls below from
            // meeting the same key twice.
            _objects = topLevelInstances.Except(layer.Instances).ToList();

            _oldSceneObjectToVisible = _objects.ToDictionary(a => (LCLayeredObject)a, a => a.IsVisible);
            _oldSceneObjectToIsLocked = _objects.ToDictionary(a => (LCLayeredObject)a, a => a.IsLocked);
            DisplayName = Resources.Cmd_AddObjectsToLayer;
        }

        public bool CommandChangesProject => true;

        public string DisplayName { get; set; }

        public void Execute()
        {
            _oldSceneObjectsAtLayer = _layerManager.GetLayerObjectsMap(_objects);

            var sceneObjectToVisible = new List<LCSceneObject>();

            foreach (var sceneObject in _objects)
            {
                // Example: a locked, visible layer makes each root locked with its lock toggle
                // disabled, while visibility keeps the root's own value. A hidden layer forces
                // IsVisible to false, so a later Undo needs the snapshot to bring it back.
                sceneObject.IsLockFeatureEnabled = !_layer.IsLocked;
                sceneObject.IsLocked = _layer.IsLocked || sceneObject.IsLocked;
                sceneObject.IsVisibleFeatureEnabled = _layer.IsVisible;
                sceneObject.IsVisible = _layer.IsVisible && sceneObject.IsVisible;
                sceneObjectToVisible.Add(sceneObject);
                foreach (var child in sceneObject.GetAllChildren<LCSceneObject>())
                {
                    // Children take the root's resulting visibility, whatever they had before.
                    child.IsVisible = sceneObject.IsVisible;
                    sceneObjectToVisible.Add(child);
                }
            }
            sceneObjectToVisible = sceneObjectToVisible.Distinct().ToList();
            ChangeVisibility(sceneObjectToVisible);

            _layerManager.AddSceneObjectsToLayer(_layer, _objects);

            _sceneManager.UpdateEngineInstances(_objects, false, true);
        }

        public void Undo()
        {
            var sceneObjectToVisible = new List<LCSceneObject>();

            foreach (var kvp in _oldSceneObjectsAtLayer)
            {
                var layer = kvp.Key;
                var sceneObjects = kvp.Value;
                _layerManager.AddSceneObjectsToLayer(layer, sceneObjects);
                foreach (var sceneObject in sceneObjects)
                {
                    sceneObject.IsLockFeatureEnabled = !layer.IsLocked;
                    // These lookups expect every object in the recorded map to be one of the roots
                    // snapshotted in the constructor.
                    sceneObject.IsLocked = layer.IsLocked || _oldSceneObjectToIsLocked[sceneObject];
                    sceneObject.IsVisibleFeatureEnabled = layer.IsVisible;
                    sceneObject.IsVisible = _oldSceneObjectToVisible[sceneObject] && layer.IsVisible;
                    sceneObjectToVisible.Add(sceneObject);

                    var children = sceneObject.GetAllChildren<LCSceneObject>();
                    children.ForEach(x => x.IsVisible = sceneObject.IsVisible);
                    sceneObjectToVisible.AddRange(children);
                }
            }
            sceneObjectToVisible = sceneObjectToVisible.Distinct().ToList();
            ChangeVisibility(sceneObjectToVisible);
        }

        private void ChangeVisibility(List<LCSceneObject> sceneObjectToVisible)
        {
            var visibleInstances = new List<LCSceneObject>();
            var notVisibleInstances = new List<LCSceneObject>();

            foreach (var si in sceneObjectToVisible)
            {
                if (si.IsVisible)
                {
                    visibleInstances.Add(si);
                }
                else
                {
                    notVisibleInstances.Add(si);
                }
            }
            _sceneManager.ShowObjects(visibleInstances);
            _sceneManager.HideObjects(notVisibleInstances);
        }
    }
}
