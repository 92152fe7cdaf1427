/*
 * Recent-items category with a delete command. After a Yes/No confirmation, it removes the
 * selected items' Ids from the recent list in the application settings, saves the user repository
 * and reloads.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
using AlbeDor.ViewModel.Services;
using System;
using System.Linq;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories
{
    public class AddRecentCategoryViewModel : BaseAddCategoryViewModel
    {
        private IInteractionService _interactionService;
        public AddRecentCategoryViewModel(ICategoryRepositoryViewModel category, ISettingsService settingsService, IInteractionService interactionService) : base(category, settingsService, Resources.Recent)
        {
            _interactionService = interactionService;
            // Inserted at index 0, so Delete comes before the base add-to-favourites command.
            this.Commands.Insert(0, new CommandAddDialog() { Caption = "remove", Description = Resources.Delete, CommandType = CommandAddDialogType.Delete, Command = DeleteCommand});
        }
       
        private RelayCommand deleteCommand;
        public RelayCommand DeleteCommand => deleteCommand ??= new RelayCommand(_ =>
        {
            DoDeleteRecent();
        },
        _ =>
        {
            return Repository?.SelectedItem != null;
        });
        private void DoDeleteRecent()
        {
            // Answering No aborts; any other result goes on with the removal.
            if (_interactionService.ShowWarningBox(Resources.RemoveConfirmation,Resources.ApplicationName, 
                MessageWindowButtons.YesNo) == MessageWindowResult.No)
            {
                return;
            }

            // The loop works on a copy, so changes to the selection made inside it do not disturb
            // the enumeration.
            var selectedItems = Repository.SelectedItems.ToList();
            foreach (var selected in selectedItems)
            {
                Repository.SelectedItem = null;
                foreach (var recentItem in _applicationSettings.RecentLuminaries.Value)
                {
                    // Recent entries are Guid strings parsed for the comparison. Only the first
                    // match is removed, and break leaves the loop right after removal, so the
                    // changed list is not enumerated further.
                    if (Guid.Parse(recentItem) == selected.Id)
                    {
                        _applicationSettings.RecentLuminaries.Value.RemoveAt(_applicationSettings.RecentLuminaries.Value.IndexOf(recentItem));
                        break;
                    }
                }
                
            }
            // The repository is saved once after all removals, then reloaded to reflect them.
            LCApplication.Instance.UserRepositoryManager.Save();
            DoRefresh();
        }
    }
    
}
