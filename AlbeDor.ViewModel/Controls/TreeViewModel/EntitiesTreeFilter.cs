/*
 * Holds the options for filtering the entities tree: which filter types to include, whether frozen
 * and hidden items are shown, and whether to clear the text. By default everything is shown. Only
 * ClearText can change after construction.
 */
namespace AlbeDor.ViewModel.Controls.TreeViewModel
{
    using System.Collections.Generic;
    public class EntitiesTreeFilter
    {
        public EntitiesTreeFilter(IEnumerable<FilterType> filterTypes, bool showFreezeItems = true, bool showHiddenItems = true, bool clearText = true)
        {
            FilterTypes = filterTypes;
            ShowHiddenItems = showHiddenItems;
            ClearText = clearText;
            ShowFreezeItems = showFreezeItems;
        }
        public IEnumerable<FilterType> FilterTypes { get; }
        public bool ShowHiddenItems { get; }
        public bool ShowFreezeItems { get; }
        public bool ClearText { get; set; }
    }
}
