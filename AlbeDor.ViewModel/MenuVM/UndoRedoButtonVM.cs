/*
 * An undo or redo menu button that follows a history view model. It is enabled while that view
 * model lists any history actions.
 */
using System;
using System.Linq;
using System.Windows.Input;
using AlbeDor.ViewModel.Controls;

namespace AlbeDor.ViewModel.MenuVM
{
    public class UndoRedoButtonVM : BaseButtonVM
    {
        private HistoryActionViewModel _viewModel;

        public UndoRedoButtonVM(string caption, Enum icon, HistoryActionViewModel viewModel, ICommand command)
            : base(caption, icon)
        {
            Command = command;
            ViewModel = viewModel;
        }

        public HistoryActionViewModel ViewModel
        {
            get => _viewModel;
            set
            {
                // Assigning a view model moves the count subscription to it; the enabled state is
                // set once before subscribing, so it matches the current history.
                if (_viewModel != null) _viewModel.CommandCountChanged -= OnCommandCountChanged;
                _viewModel = value;
                if (_viewModel != null)
                {
                    UpdateEnable();
                    _viewModel.CommandCountChanged += OnCommandCountChanged;
                }
                NotifyPropertyChanged(nameof(ViewModel));
            }
        }

        /// <summary>
        /// Footer is null while no view model is assigned.
        /// </summary>
        public string Footer => _viewModel?.Footer;

        private void OnCommandCountChanged(object sender, EventArgs e) { UpdateEnable(); }

        private void UpdateEnable()
        {
            // The button is enabled when HistoryActions has at least one entry. This method runs
            // only while _viewModel is non-null, because the event subscription exists only then.
            IsEnabled = _viewModel.HistoryActions.Any();
        }
    }
}
