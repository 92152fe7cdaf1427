/*
 * Holds the current selection as a general object list, with separate views for scene objects and
 * lamps. It also exposes the selection type, cluster type, bounds, size, centre and transform box.
 * Update replaces or combines the selection according to a SelectionOption. GetPreviewType returns
 * the type and cluster type a new selection would produce, without applying it. Modifier-key flags
 * and change events let the UI follow changes to the selection and its transforms.
 */
using AlbeDor.Mathematics;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Drawable;
using AlbeDor.CommonEntities;
using System.Numerics;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.Model.Enums;
using AlbeDor.Model.Utils;
using AlbeDor.Model.Utils.CustomEventArgs;

namespace AlbeDor.Model.Tools;

public interface ISelection
{
    event EventHandler Changed;

    event EventHandler<TransformsEventArgs> TransformBoxChanged;

    void UpdateTransform();

    Transforms GetTransforms { get; }

    bool IsCtrlHold { get; set; }

    bool IsShiftHold { get; set; }

    Vector3 GetSize();

    Vector3 GetCenter();

    List<LCObject> Objects { get; }

    List<LCSceneObject> TransformationObjects { get; }

    List<LCLamp> Lamps { get; }

    SelectionType Type { get; }

    BoundingBox GetBounds();

    T GetSingleObject<T>() where T : class;

    void Update(IEnumerable<LCObject> newSelection, SelectionOption selectionOption = SelectionOption.New);

    SelectionType GetPreviewType(IEnumerable<LCObject> newSelection, SelectionOption selectionOption, out ClusterTypes newClusterType);

    ClusterTypes GetClusterType();

    bool SelectionIfChanged(ref List<int> nids);

    LCSceneObject FindAssociatedSceneObjectInSelection(LCSceneObject sceneObject);

    void Notify();

    /// <summary>
    /// Лишь очищает выделение.
    /// </summary>
    void Clear();
}
