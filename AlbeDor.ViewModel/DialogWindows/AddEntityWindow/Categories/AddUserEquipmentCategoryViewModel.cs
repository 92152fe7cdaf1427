/*
 * User equipment category with add and delete commands. Add opens the custom-luminary dialog,
 * reloads the list and selects its last item. Delete asks for confirmation, deletes each selected
 * model through the user repository manager, clears the selection, saves once and reloads.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
using AlbeDor.ViewModel.Services;
using System.Linq;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories
{
    public class AddUserEquipmentCategoryViewModel : BaseAddCategoryViewModel
    {
        private IInteractionService _interactionService;
        public AddUserEquipmentCategoryViewModel(ICategoryRepositoryViewModel category, ISettingsService settingsService,
            IInteractionService interactionService) : base(category, settingsService, Resources.AddEntityDialog_UserEquipmentTab_RepositoryHeader)
        {
            _interactionService = interactionService;
            // Both inserts go to index 0, so the final order is Add, Delete, then the base
            // add-to-favourites command.
            this.Commands.Insert(0, new CommandAddDialog() { Caption = "remove", Description = Resources.Delete, CommandType = CommandAddDialogType.Delete, Command = DeleteCustomLuminary });
            this.Commands.Insert(0, new CommandAddDialog() { Caption = "add", Description = Resources.Add, CommandType = CommandAddDialogType.Add, Command = AddCustomLuminary });
        }
        
        private RelayCommand addCustomLuminary;
        /// <summary>
        /// No CanExecute is given, so Add is always enabled.
        /// </summary>
        public RelayCommand AddCustomLuminary => addCustomLuminary ??= new RelayCommand(_ =>
        {
            DoAddCustom();
        });
        private void DoAddCustom()
        {
            _interactionService.ShowAddCustomLuminaryDialog(null);
            DoRefresh();
            // After the reload, the last source item is selected, or null if the list is empty.
            Repository.SelectedItem = Repository.SourceItems.LastOrDefault();
        }
        private RelayCommand deleteCustomLuminary;
        public RelayCommand DeleteCustomLuminary => deleteCustomLuminary ??= new RelayCommand(_ =>
        {
            DoDeleteCustom();
        },
        _ =>
        {
            return Repository?.SelectedItem != null;
        });
        private void DoDeleteCustom()
        {
            if (_interactionService.ShowWarningBox(Resources.RemoveConfirmation, Resources.ApplicationName,
                MessageWindowButtons.YesNo) == MessageWindowResult.No)
            {
                return;
            }

            // The selection is copied first, because the deletions below may change the live
            // selection list.
            var selectedItems = Repository.SelectedItems.ToList();
            foreach (var selected in selectedItems)
            {
                // Each item is deleted by its model, and a single Save after the loop persists all
                // deletions.
                LCApplication.Instance.UserRepositoryManager.DeleteRepositoryItem(selected.Model);
            }
            Repository.SelectedItem = null;
            LCApplication.Instance.UserRepositoryManager.Save();
            DoRefresh();
        }
    }
}
