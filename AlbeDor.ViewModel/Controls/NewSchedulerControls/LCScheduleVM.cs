/*
 * Wraps an LCSchedule for binding. Name, IsSelected, IsCurrent and Index read and write straight
 * through to the model and notify only when the value changes. The model's Changed event is
 * subscribed in the constructor and removed in the finalizer. It is routed to ModelChanged, which
 * refreshes IsCurrent or rebuilds the current and next task captions. UpdateCurrentNextText and
 * ClearCurrentNextText let callers rebuild or blank the same captions directly, and both caption
 * setters notify through NotifyPropertyChangedOnUI.
 */
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.ViewModel.Base;
using System;

namespace AlbeDor.ViewModel.Controls.NewSchedulerControls
{
    public class LCScheduleVM : Notifier
    {
        public LCScheduleVM(LCSchedule model)
        {
            Model = model;
            Model.Changed += ModelChanged;
        }

        ~LCScheduleVM()
        {
            Model.Changed -= ModelChanged;
        }

        /// <summary>
        /// Receives property names from the model, and any name other than the three handled is
        /// ignored.
        /// </summary>
        private void ModelChanged(string propertyName)
        {
            switch (propertyName)
            {
                case nameof(Model.IsCurrent):
                    NotifyPropertyChanged(nameof(IsCurrent));
                    break;
                case nameof(Model.CurrentScheduleItem):
                    // The caption is the scenario display name followed by the real start time in
                    // HH:mm:ss MM.dd.yyyy form. It is empty when there is no current item.
                    CurrentScheduleTaskName = Model.CurrentScheduleItem != null ? $"{Model.CurrentScheduleItem?.Scenario?.ScenarioDispName} ({Model?.CurrentScheduleItem?.RealStartTime:HH:mm:ss MM.dd.yyyy})" : string.Empty;
                    break;
                case nameof(Model.NextScheduleItem):
                    NextScheduleTaskName = Model.NextScheduleItem != null ? $"{Model.NextScheduleItem?.Scenario?.ScenarioDispName} ({Model?.NextScheduleItem?.RealStartTime:HH:mm:ss MM.dd.yyyy})" : string.Empty;
                    break;
            }
        }

        /// <summary>
        /// Only raises the IsCurrent notification; the model's value is not changed here.
        /// </summary>
        public void CurrentScheduleChanged()
        {
            ModelChanged(nameof(Model.IsCurrent));
        }

        private LCSchedule _model;

        public LCSchedule Model
        {
            get => _model;
            // Init-only, so the model is fixed for the life of the view model, and the Changed
            // subscription made in the constructor stays tied to it.
            init
            {
                _model = value;
                NotifyPropertyChanged(nameof(Model));
            }
        }

        public string Name
        {
            get => Model.Name;
            set
            {
                if (Model.Name != value)
                {
                    Model.Name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }

        public bool IsSelected
        {
            get => Model.IsSelected;
            set
            {
                if (Model.IsSelected != value)
                {
                    Model.IsSelected = value;
                    NotifyPropertyChanged(nameof(IsSelected));
                }
            }
        }

        public bool IsCurrent
        {
            get => Model.IsCurrent;
            set
            {
                if (Model.IsCurrent != value)
                {
                    Model.IsCurrent = value;
                    NotifyPropertyChanged(nameof(IsCurrent));
                }
            }
        }

        public int Index
        {
            get => Model.Index;
            set
            {
                if (Model.Index != value)
                {
                    Model.Index = value;
                    NotifyPropertyChanged(nameof(Index));
                }
            }
        }

        public void ClearCurrentNextText()
        {
            CurrentScheduleTaskName = string.Empty;
            NextScheduleTaskName = string.Empty;
        }

        public void UpdateCurrentNextText()
        {
            // Unlike ModelChanged, these captions use the scenario Name and put a dd.MM.yyyy
            // HH:mm:ss time in square brackets.
            CurrentScheduleTaskName = Model?.CurrentScheduleItem != null ? $"{Model.CurrentScheduleItem?.Scenario?.Name} [{Model?.CurrentScheduleItem?.RealStartTime:dd.MM.yyyy HH:mm:ss}]" : string.Empty;

            if (Model?.NextScheduleItem == null)
            {
                NextScheduleTaskName = string.Empty;
            }
            else
            {
                // When the next item is the same object as the current one, its NextStartTime is
                // shown instead of RealStartTime, which the current caption already displays.
                if (Model?.NextScheduleItem != Model?.CurrentScheduleItem)
                {
                    NextScheduleTaskName = $"{Model?.NextScheduleItem?.Scenario?.Name} [{Model?.NextScheduleItem?.RealStartTime:dd.MM.yyyy HH:mm:ss}]";
                }
                else
                {
                    NextScheduleTaskName = $"{Model?.NextScheduleItem?.Scenario?.Name} [{Model?.NextScheduleItem?.NextStartTime:dd.MM.yyyy HH:mm:ss}]";
                }
            }
        }

        string _currentScheduleTaskName;
        public string CurrentScheduleTaskName
        {
            get => _currentScheduleTaskName;
            set
            {
                // Assigning the same text again raises no notification.
                if (_currentScheduleTaskName != value)
                {
                    _currentScheduleTaskName = value;

                    NotifyPropertyChangedOnUI(nameof(CurrentScheduleTaskName));
                }
            }
        }

        string _nextScheduleTaskName;
        public string NextScheduleTaskName
        {
            get => _nextScheduleTaskName;
            set
            {
                if (_nextScheduleTaskName != value)
                {
                    _nextScheduleTaskName = value;

                    NotifyPropertyChangedOnUI(nameof(NextScheduleTaskName));
                }
            }
        }
    }
}
