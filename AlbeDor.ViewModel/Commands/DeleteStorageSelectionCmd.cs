/*
 * Deletes the selected stored selections and clears them, together with everything they contain,
 * from the current selection. The command is enabled whenever at least one StoredSelection is
 * selected.
 */
using System.Collections.Generic;
using System.Linq;
using AlbeDor.Model.Entities.Nondrawable;
using AlbeDor.Model.Services.CommandBuilder;
using AlbeDor.Model.Tools;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.Commands;

internal class DeleteStorageSelectionCmd : CustomCommand
{
    private readonly ISelection _selection;

    public DeleteStorageSelectionCmd(ISelection selection)
    {
        _selection = selection;
        Predicate = _ => _selection.Objects.OfType<StoredSelection>().Any();
    }

    public override void Execute(object parameter)
    {
        var selectedStorageObjects = _selection.Objects.OfType<StoredSelection>().ToList();
        var containedObjects = selectedStorageObjects
            .SelectMany(ss => ss.Entities)
            .OfType<Model.Entities.Base.LCObject>().ToList();
        // The exclusion list holds the contained LCObjects plus the stored selections themselves.
        containedObjects.AddRange(selectedStorageObjects);

        HistoryCommandBuilder.Current.OpenContainer();
        // Only the stored selection objects are removed; the entities they refer to stay in the
        // scene.
        HistoryCommandBuilder.Current.RemoveObjects(selectedStorageObjects);
        // Both removal and deselection sit in one container, so a single undo restores the stored
        // selections and the selection state together.
        HistoryCommandBuilder.Current.ExceptFromSelection(containedObjects);
        HistoryCommandBuilder.Current.CloseContainer();        
    }
}
