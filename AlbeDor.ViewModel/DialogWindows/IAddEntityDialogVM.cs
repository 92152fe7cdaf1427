/*
 * Add-entity dialog state: the chosen scene object, the add-window and attach-to-surface flags,
 * and a custom luminary command.
 */
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using System.Windows.Input;

namespace AlbeDor.ViewModel.DialogWindows;
public interface IAddEntityDialogVM
{
    ICommand AddCustomLuminaryCommand { get; set; }

    SaveLoadDto SceneObjectToAdd { get; set; }

    bool IsAddWindow { get; set; }

    bool AttachToSurface { get; set; }
}
