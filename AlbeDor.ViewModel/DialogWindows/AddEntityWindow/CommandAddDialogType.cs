/*
 * Command kinds for the add-entity dialog: add, delete, export or add to favourites.
 */
namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow;
public enum CommandAddDialogType
{
    Add,
    Delete,
    Export,
    ToFavourites
}
