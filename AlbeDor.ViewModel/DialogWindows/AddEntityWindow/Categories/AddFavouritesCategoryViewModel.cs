/*
 * Favourites category whose only command removes the selected items from the favourites list in
 * the application settings and then reloads. Its Init override differs from the base: it
 * re-subscribes and reloads the repository on every call, and then restores the selection saved by
 * SaveSelectedItems.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories
{
    public class AddFavouritesCategoryViewModel : BaseAddCategoryViewModel
    {
        public AddFavouritesCategoryViewModel(ICategoryRepositoryViewModel category, ISettingsService settingsService) : base(category, settingsService, Resources.AddEntity_Favourites)
        {
            // Replaces the base command list rather than inserting into it, so this tab offers no
            // add-to-favourites command.
            Commands = new ObservableCollection<CommandAddDialog>
            {
                new CommandAddDialog()
                {
                    Caption = Resources.DeleteFromFavourites,
                    Description = Resources.DeleteFromFavourites,
                    Command=Delete,
                    CommandType = CommandAddDialogType.Delete
                }
            };
        }
        private RelayCommand delete;
        public RelayCommand Delete => delete ??= new RelayCommand(_ =>
        {
            DoDelete();
        },
        _ =>
        {
            return Repository.SelectedItem != null;
        });
        private void DoDelete()
        {
            var favourites = _applicationSettings.FavouritesLuminaries;

            foreach (var selected in Repository.SelectedItems)
            {
                // Favourites are stored as the string form of the item Id, the same form that the
                // base DoAddToFavourites writes.
                favourites.Remove(selected.Id.ToString());
            }
            DoRefresh();
        }
        public override void Init()
        {
            if (Repository != null)
            {
                // Removing the handlers before adding them keeps repeated Init calls from
                // attaching each handler more than once.
                Repository.BusyChanged -= Repository_BusyChanged;
                Repository.SelectionChanged -= Repository_SelectionChanged;

                Repository.BusyChanged += Repository_BusyChanged;
                Repository.SelectionChanged += Repository_SelectionChanged;

                Repository.ColumnNames = ColumnNames;
                // Unlike the base Init, there is no isInit guard here, so the list is reloaded
                // every time the tab is initialised.
                Repository.LoadRepository();

                // The earlier selection is restored after the reload, and its first item becomes
                // the current SelectedItem.
                Repository.SelectedItems.Clear();
                Repository.SelectedItems.AddRange(savedItems);
                if (Repository.SelectedItems.Count > 0)
                {
                    Repository.SelectedItem = Repository.SelectedItems[0];
                }

            }
            NotifyPropertyChanged(nameof(Repository));
        }
    }
}
