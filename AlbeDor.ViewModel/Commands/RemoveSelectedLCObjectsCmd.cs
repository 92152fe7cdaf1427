/*
 * Deletes the selected objects whose exact runtime type the current room lists as removable. It
 * first takes them out of the selection and then removes them, all inside one history container.
 * Whether the command is enabled is decided by the room's objects manager over the whole
 * selection, not by the type list used in Execute.
 */
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.LT;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Commands;

public class RemoveSelectedLCObjectsCmd : CustomCommand
{
    private readonly ISelection _selection;
    private readonly IRoomManager _roomManager;

    public RemoveSelectedLCObjectsCmd(ISelection selection, IRoomManager roomManager)
    {
        (_selection, _roomManager) = (selection, roomManager);
        Predicate = new(_ => CanExecute());
    }

    public override void Execute(object parameter)
    {
        // Contains compares exact types, so an instance of a subclass of a listed type is kept
        // unless the subclass is also listed.
        Type[] removableTypes = _roomManager.CurrentRoom.CanRemoveTypes;

        var removableObjs = new List<LCObject>();
        foreach (LCObject obj in _selection.Objects)
        {
            if (removableTypes.Contains(obj.GetType()))
            {
                removableObjs.Add(obj);
            }
        }

        // Nothing is recorded when no selected object qualifies.
        if (removableObjs.Any() == false)
        {
            return;
        }

        HistoryCommandBuilder.Current.OpenContainer();
        // The objects leave the selection before they are removed, both inside the same container.
        HistoryCommandBuilder.Current.ExceptFromSelection(removableObjs);
        HistoryCommandBuilder.Current.RemoveObjects(removableObjs);
        HistoryCommandBuilder.Current.CloseContainer();
    }

    private bool CanExecute()
    {
        var selectedObjs = _selection.Objects;

        // A missing room or objects manager disables the command; the selection is copied into an
        // array for CanRemoveObjects.
        return _roomManager.CurrentRoom?.LCObjectsManager is not null && _roomManager.CurrentRoom.LCObjectsManager.CanRemoveObjects([.. selectedObjs]);
    }
}
