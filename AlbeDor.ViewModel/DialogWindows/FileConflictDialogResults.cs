/*
 * Choice returned by a file conflict dialog: none, rename or replace. None is the zero value.
 */
namespace AlbeDor.ViewModel.DialogWindows;
public enum FileConflictDialogResults
{
    None,
    Rename,
    Replace,
}
