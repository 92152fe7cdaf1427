using AlbeDor.ViewModel.Base;
using System.Collections.Generic;

namespace AlbeDor.ViewModel.DialogWindows
{
    /// <summary> Диалог со списком данных </summary>
    public class ListDialogVM : BaseDialogViewModel
    {
        /// <summary> Модель диалога со списком данных </summary>
        /// <param name="listItems"> Элементы списка</param>
        /// <param name="caption"> Заголовок </param>
        public ListDialogVM(List<string> listItems, string caption)
        {
            ListItems = listItems;
            Caption = caption;
        }

        public string Caption { get; }

        /// <summary>
        /// The caller's list is kept as given, not copied.
        /// </summary>
        public List<string> ListItems { get; }
        /// <summary>
        /// Holds the chosen entry after the dialog closes; null if nothing was picked.
        /// </summary>
        public string SelectedItem { get; set; }

    }
}
