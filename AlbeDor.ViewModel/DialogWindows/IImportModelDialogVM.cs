/*
 * Import-model dialog state: the resulting scene object, the attach-to-surface flag, the source
 * file path and the window title.
 */
using AlbeDor.Model.Entities.Drawable.SceneEntityData;
using System.ComponentModel.DataAnnotations;

namespace AlbeDor.ViewModel.DialogWindows;
public interface IImportModelDialogVM
{
    SaveLoadDto SceneObjectToAdd { get; set; }
    bool AttachToSurface { get; set; }

    string FilePath { get; set; }
    string Title { get; set; }
}
