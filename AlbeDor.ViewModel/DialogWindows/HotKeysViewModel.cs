/*
 * Dialog view model that exposes a collection of hot key accordances for display and notifies the
 * view only when a different collection is assigned. Its Activate and Deactivate overrides do
 * nothing and do not call the base versions.
 */
using System.Collections.Generic;
using AlbeDor.Model.Services.Providers;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Commands;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class HotKeysViewModel : BaseDialogViewModel
    {
        private IEnumerable<HotKeyAccordance> _hotKeyItems;

        public IEnumerable<HotKeyAccordance> HotKeyItems
        {
            get => _hotKeyItems;
            set
            {
                if (Equals(_hotKeyItems, value))
                    return; // Нет изменений — уходим

                _hotKeyItems = value; // Сохраняем
                NotifyPropertyChanged(nameof(HotKeyItems));
            }
        }

        public override void Activate()
        {

        }

        public override void Deactivate()
        {

        }
    }
}
