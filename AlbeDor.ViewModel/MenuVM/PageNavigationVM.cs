/*
 * Holds the current and total page numbers for page navigation. It reports changes to bindings
 * and, for the current page, to CurrentPageChanged subscribers.
 */
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.MenuVM
{
    public class PageNavigationVM:BaseButtonVM
    {

        public PageNavigationVM() : base("Pages") { }

        public event Action<int> CurrentPageChanged;

        private int _currentPage;
        public int CurrentPage 
        { 
            get => _currentPage;
            // There is no equality check: every assignment notifies and fires the event, even with
            // the same page. Nothing bounds the value to TotalPage.
            set
            {
                _currentPage = value;
                NotifyPropertyChanged(nameof(CurrentPage));
                CurrentPageChanged?.Invoke(_currentPage);
            }
        }

        private int _totalPage;
        public int TotalPage
        {
            get => _totalPage; 
            set
            {
                _totalPage = value;
                NotifyPropertyChanged(nameof(TotalPage));
            }
            }
    }
}
