/*
 * Groups sub-buttons under one captioned root button. It can optionally enable the root only while
 * at least one sub-button can run.
 */
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Enums;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace AlbeDor.ViewModel.MenuVM
{
    public class RootButtonVM : BaseButtonVM
    {
        /// <summary>
        /// По умолчанию свойства на контроллы в левой тулбар панели
        /// </summary>
        public RootButtonVM(string caption, IEnumerable<BaseButtonVM> lst = null, bool checkAvailability = false) : base(caption)
        {
            // SubItems is never null; a null list gives an empty collection.
            SubItems = lst != null ? new ObservableCollection<BaseButtonVM>(lst) : new ObservableCollection<BaseButtonVM>();
            if (checkAvailability)
                CreateDefaultCommand();
        }

        public RootButtonVM() : this("", new List<BaseButtonVM>(), false) { }

        /// <summary>
        /// Свойства на контролл из ленты модификатора объекта
        /// </summary>
        public RootButtonVM(string caption, ToolbarIcons icon, IEnumerable<BaseButtonVM> lst) : this(caption, lst)
        {
            SmallGlyph = icon;
        }

        private void CreateDefaultCommand()
        {
            // Executing does nothing. CanExecute asks each sub-button's command, passing that
            // sub-button as the parameter, and is false for an empty list. Every sub-button
            // therefore needs a Command.
            Command = new RelayCommand(
                _ => { },
                _ => SubItems.Any(b => b.Command.CanExecute(b))
                    );
        }

    }
}
