/*
 * Toggles an isolate mode that hides every scene primitive except the selected objects and their
 * relatives, then restores the earlier visibility when run again. Execute reads the room state to
 * choose Isolate or CancelIsolate. Both paths pass a visibility map to Exec, which records the
 * isolate-state change and the visibility change inside one history container. The visibility from
 * before isolation is kept in a field so that cancelling can restore it.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands;

internal class IsolateCmd : CustomCommand
{
    private readonly SceneManager _logicalTree;
    private readonly ISelection _selection;
    private readonly RoomState _state;
    /// <summary>
    /// Holds each primitive's visibility as it was just before the last Isolate; it stays empty
    /// until the first Isolate.
    /// </summary>
    private Dictionary<LCLayeredObject, bool> _oldSceneObjectToVisible;

    public IsolateCmd(SceneManager logicalTree, ISelection selection, RoomState state)
    {
        _logicalTree = logicalTree;
        _selection = selection;
        _state = state;
        _oldSceneObjectToVisible = new();
        Predicate = new(_ => CanExecute());
    }

    public override void Execute(object parameter)
    {
        if (_state.Isolate)
        {
            CancelIsolate();
            return;
        }
        Isolate();
    }

    internal void Undo()
    {
        CancelIsolate();
    }

    private bool CanExecute()
    {
        // The command stays enabled while isolated, even with nothing selected, so the mode can be
        // left.
        return _state.Isolate || _selection.TransformationObjects.Any();
    }

    private void Isolate()
    {
        List<LCSceneObject> selection = new();
        foreach (var obj in _selection.TransformationObjects)
        {
            selection.Add(obj);
            // The ancestors and descendants of each selected object stay visible along with it.
            selection.AddRange(obj.GetAllParents());
            selection.AddRange(obj.GetAllChildren<LCSceneObject>());
        }

        Dictionary<LCLayeredObject, bool> sceneObjectToVisible = _logicalTree.GetPrimitives<LCSceneObject>().ToDictionary<LCSceneObject, LCLayeredObject, bool>(a => a, _ => false);
        // Indexer assignment adds a missing key, so a related object that is not a primitive still
        // ends up in the map as visible.
        selection.ForEach(a => sceneObjectToVisible[a] = true);

        // The old visibility is read before Exec changes anything, and it covers every key of the
        // new map, including the added relatives.
        _oldSceneObjectToVisible = sceneObjectToVisible.ToDictionary(a => a.Key, a => a.Key.IsVisible);

        Exec(sceneObjectToVisible);
    }

    private void CancelIsolate()
    {
        Exec(_oldSceneObjectToVisible);
    }

    private void Exec(Dictionary<LCLayeredObject, bool> objs)
    {
        HistoryCommandBuilder.Current.OpenContainer();
        HistoryCommandBuilder.Current.ChangeIsolateState(_state);
        HistoryCommandBuilder.Current.SetVisibility(objs);
        HistoryCommandBuilder.Current.CloseContainer();
    }
}
