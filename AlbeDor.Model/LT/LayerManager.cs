/*
 * Tracks the scene's layers, which layer is active, and which top-level scene objects each layer
 * holds. One layer is marked default: RemoveLayers refuses to delete it, and objects taken out of
 * other layers can be moved into it. Switching ActiveLayer pushes the layer's lock and visibility
 * onto its instances. CreateDefaultLayer and Restore both begin with Reset, then build a fresh
 * list. LayersAdded and LayersRemoved pass the affected layers as the sender instead of this
 * manager.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.LT;
public class LayerManager : ILayerManager
{
    private Layer? _activeLayer;

    public LayerManager()
    {
        Layers = new List<Layer>();
    }

    public event EventHandler? LayersAdded;
    public event EventHandler? LayersRemoved;
    public event EventHandler? IsActiveChange;

    public List<Layer> Layers { get; }

    public Layer? ActiveLayer
    {
        get => _activeLayer;
        set
        {
            // Assigning the same layer does nothing and raises no event.
            if (_activeLayer == value) return;
            // The old layer is cleared first so that only the new one ends up with IsActive true.
            UpdateActiveLayer(false);
            _activeLayer = value;
            UpdateActiveLayer(true);
            IsActiveChange?.Invoke(this, EventArgs.Empty);
        }
    }

    public Layer? GetDefaultLayer()
    {
        return Layers.FirstOrDefault(x => x.IsDefault);
    }

    public void AddNewLayers(params Layer[] layersToAdd)
    {
        if (layersToAdd == null || !layersToAdd.Any()) return;
        Layers.AddRange(layersToAdd);
        LayersAdded?.Invoke(layersToAdd, EventArgs.Empty);
    }

    public void RemoveLayers(params Layer[] layersToDelete)
    {
        if (layersToDelete != null && layersToDelete.Any())
        {
            var defaultLayer = GetDefaultLayer();

            foreach (var layer in layersToDelete)
            {
                // The check runs per layer. Layers earlier in the array are already removed when
                // the default layer is reached and this throws.
                if (layer == defaultLayer) throw new Exception("Remove default layer");

                var objectsToUpdate = layer.Instances.ToArray();
                layer.RemoveInstances(objectsToUpdate);
                defaultLayer!.AddInstances(objectsToUpdate);

                Layers.Remove(layer);
                // Going through the property makes the default layer active and raises
                // IsActiveChange.
                if (layer == _activeLayer) ActiveLayer = defaultLayer;
            }

            LayersRemoved?.Invoke(layersToDelete, EventArgs.Empty);
        }
    }

    public void AddSceneObjectsToLayer(Layer layer, IEnumerable<LCSceneObject> transformationObjects)
    {
        var objectList = transformationObjects.ToList();
        if (!Layers.Contains(layer))
        {
            throw new ArgumentException("AddSceneObjectToLayer. Layer is not exist");
        }

        var objectsLayerMap = GetLayerObjectsMap(objectList);
        foreach (var map in objectsLayerMap)
        {
            map.Key.RemoveInstances(map.Value);
        }

        // Only top-level objects (Parent null) are added. A child resolves to its root's layer
        // through GetObjectLayer.
        layer.AddInstances(objectList.Where(a1 => a1.Parent == null).ToArray());
    }

    public void RemoveSceneObjectsFromLayer(IEnumerable<LCSceneObject> transformationObjects, bool removePermanently)
    {
        var objectsToRemove = GetLayerObjectsMap(transformationObjects);
        foreach (var map in objectsToRemove)
        {
            map.Key.RemoveInstances(map.Value);
        }

        if (!removePermanently)
        {
            GetDefaultLayer()!.AddInstances(objectsToRemove.SelectMany(gr => gr.Value).ToArray());
        }
    }

    public Dictionary<Layer, LCSceneObject[]> GetLayerObjectsMap(IEnumerable<LCSceneObject> objects)
    {
        // Children are skipped and objects in no layer are dropped. For example, roots A in L1, B
        // in L2 and C in none give {L1: [A], L2: [B]}.
        return objects.Where(a => a.Parent == null).GroupBy(GetObjectLayer)
            .Where(a => a.Key != null)
            .ToDictionary(a => a.Key!, b => b.ToArray());
    }

    public Layer? GetObjectLayer(LCSceneObject transformationObject)
    {
        // Walks up the parent chain until some layer contains the object or one of its ancestors.
        // It returns null once the root is passed.
        while (true)
        {
            foreach (var layer in Layers)
            {
                if (layer.Contains(transformationObject))
                {
                    return layer;
                }
            }

            if (transformationObject.Parent == null) break;
            transformationObject = transformationObject.Parent;
        }

        return null;
    }

    public void Reset()
    {
        if (Layers.Count > 0)
        {
            // The snapshot is taken before Clear, so handlers still see the removed layers.
            LayersRemoved?.Invoke(Layers.ToArray(), EventArgs.Empty);
            Layers.Clear();
        }

        // The field is set directly, so the old layer keeps its IsActive flag and no
        // IsActiveChange is raised.
        _activeLayer = null;
    }

    public void CreateDefaultLayer(SceneManager logicalTree)
    {
        Reset();
        var defaultLayer = GetDefaultLayer(logicalTree);
        ActiveLayer = defaultLayer;
        Layers.Add(defaultLayer);
        LayersAdded?.Invoke(Layers.ToArray(), EventArgs.Empty);
    }

    public void Restore(SceneManager logicalTree)
    {
        var layers = logicalTree.GetPrimitives<Layer>().ToList();

        Reset();

        Layers.AddRange(layers);

        var defLayer = Layers.FirstOrDefault(a => a.IsDefault);
        if (defLayer == null)
        {
            defLayer = GetDefaultLayer(logicalTree);
            // Without a stored default layer, every scene object that resolves to no layer is
            // adopted by the new one, which then goes to the front.
            foreach (var sceneObject in logicalTree.GetPrimitives<LCSceneObject>())
            {
                if (GetObjectLayer(sceneObject) == null)
                {
                    defLayer.AddInstances(sceneObject);
                }
            }
            Layers.Insert(0, defLayer);
        }

        // A stored active layer wins over the default. The field is set without raising
        // IsActiveChange.
        _activeLayer = Layers.FirstOrDefault(l => l.IsActive) ?? defLayer;
        UpdateActiveLayer(true);

        LayersAdded?.Invoke(Layers.ToArray(), EventArgs.Empty);
    }

    private Layer GetDefaultLayer(SceneManager logicalTree)
    {
        Layer defLayer =
            new Layer(isDefault: true)
            {
                IsActive = true,
                Name = Resources.Default,
            };

        logicalTree.RegisterObject(defLayer, 0);
        logicalTree.AddObjects(defLayer);

        return defLayer;
    }

    private void UpdateActiveLayer(bool isActive)
    {
        if (_activeLayer == null) return;
        _activeLayer.IsActive = isActive;
        foreach (var actObj in _activeLayer.Instances)
        {
            // Lock is enabled only for an unlocked layer, and visibility mirrors the layer. This
            // also runs for the outgoing layer, where only IsActive differs.
            actObj.IsLockFeatureEnabled = !_activeLayer.IsLocked;
            actObj.IsVisibleFeatureEnabled = _activeLayer.IsVisible;
        }
    }
}
