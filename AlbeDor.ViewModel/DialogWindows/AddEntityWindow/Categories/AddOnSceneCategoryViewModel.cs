/*
 * Category for the project tab, with only the base behaviour: the add-to-favourites command and a
 * title taken from a resource string.
 */
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Repositories;
using AlbeDor.UI.Strings;

namespace AlbeDor.ViewModel.DialogWindows.AddEntityWindow.Categories
{
    public class AddOnSceneCategoryViewModel : BaseAddCategoryViewModel
    {
        public AddOnSceneCategoryViewModel(ICategoryRepositoryViewModel category, ISettingsService settingsService) : base(category, settingsService, Resources.AddEntity_Project)
        {
        }
    }
}
