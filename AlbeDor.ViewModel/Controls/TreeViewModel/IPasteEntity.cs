/*
 * Lets a tree item check for and perform a paste of model objects.
 */
using AlbeDor.Model.Entities.Base;

namespace AlbeDor.ViewModel.Controls.TreeViewModel;

public interface IPasteEntity
{
    bool CanPaste(LCObject[] entities, bool isCopy);
    void Paste(LCObject[] entities, bool isCopy);
}
