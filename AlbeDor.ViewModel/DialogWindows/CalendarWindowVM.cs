/*
 * Backs a date-picking dialog that confirms itself as soon as a date is selected; the constructor
 * keeps the full DateTime it is given but starts the selection at its date part.
 */
using System;
using System.Windows;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class CalendarWindowVM : BaseDialogViewModel
    {
        #region - Fields -

        private DateTime _selectedDate;

        #endregion

        #region - Constructors -

        public CalendarWindowVM(DateTime dateTime)
        {
            CurrentDateTime = dateTime;
            _selectedDate = CurrentDateTime.Date;
        }

        #endregion

        #region - Public & internal Properties and Indexers -

        public DateTime   CurrentDateTime           { get; set; }

        public DateTime SelectedDate
        {
            get => _selectedDate;
            set
            {
                _selectedDate = value;
                // CurrentDateTime takes the selected value, so the time of day passed to the
                // constructor is replaced by whatever the selection carries.
                CurrentDateTime = _selectedDate;
                
                NotifyPropertyChangedOnUI(nameof(SelectedDate));
                // Choosing a date runs OK at once through the UI dispatcher, with no separate
                // confirm step.
                Application.Current.Dispatcher.Invoke(OkCommand.Execute);
            }
        }

        #endregion
    }
}
