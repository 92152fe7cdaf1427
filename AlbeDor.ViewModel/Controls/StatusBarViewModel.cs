/*
 * Exposes the status bar's state for data binding: the translate and rotate step settings, the
 * selection outlining and bounding-box flags, cursor text, status message and hardware signal
 * indicator. The setting-backed properties hold no copy of their own; they read and write
 * ApplicationSettings directly. The constructor subscribes to SettingChanged, so a change made
 * elsewhere re-raises notifications for all six setting-backed properties. CursorInfo is rebuilt
 * by the cursor handler from the event's name, position, distance and light intensity.
 */
#region
using System;
using AlbeDor.Model.Settings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.BackgroundTasks;
using AlbeDor.Model.Rooms;
using AlbeDor.Model.Tools;
using AlbeDor.UI.Strings;
using System.Windows;
#endregion
namespace AlbeDor.ViewModel.Controls
{
    public class StatusBarViewModel : Notifier
    {
        private readonly ApplicationSettings _applicationSettings;
        private readonly IRoomManager _roomManager;
        private readonly ISelection _selection;
        /// <summary>
        /// Assigned from outside after construction; the setter notifies only when a different
        /// instance is assigned.
        /// </summary>
        private BackgroundTasksVM _backgroundTasksVM;
        private string _statusMessage;
        private string _cursorInfo;
        private bool _isSettingsEnabled;

        public StatusBarViewModel(ApplicationSettings applicationSettings, IRoomManager roomManager, ISelection selection)
        {
            _applicationSettings = applicationSettings;
            _roomManager = roomManager;
            _selection = selection;
            _applicationSettings.SettingChanged += ApplicationSettingChanged;
        }

        public BackgroundTasksVM BackgroundTasksVM
        {
            get => _backgroundTasksVM;
            set
            {
                if (_backgroundTasksVM == value) return;
                _backgroundTasksVM = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Has no equality check, so every assignment raises a notification, even when the text is
        /// unchanged.
        /// </summary>
        public string CursorInfo
        {
            get => _cursorInfo;
            set
            {
                _cursorInfo = value;
                NotifyPropertyChanged();
            }
        }

        public bool IsTranslateStepEnabled
        {
            get => _applicationSettings.TranslateStepEnabled.Value;
            set
            {
                if (_applicationSettings.TranslateStepEnabled.Value == value) return;
                _applicationSettings.TranslateStepEnabled.Value = value;
                NotifyPropertyChanged();
            }
        }

        public float TranslateStep
        {
            get => _applicationSettings.TranslateStep.Value;
            set
            {
                // Float comparison uses a tolerance: the value is stored only if it differs from
                // the current one by more than 0.000001, so 0.5 followed by 0.5000001 counts as no
                // change and raises nothing.
                if (!(Math.Abs(_applicationSettings.TranslateStep.Value - value) > 0.000001f)) return;
                _applicationSettings.TranslateStep.Value = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// Bounds are passed through from the setting for the view to bind to; this setter does not
        /// clamp against them.
        /// </summary>
        public float TranslateStepMinimum => _applicationSettings.TranslateStep.Minimum;
        public float TranslateStepMaximum => _applicationSettings.TranslateStep.Maximum;

        public bool IsRotateStepEnabled
        {
            get => _applicationSettings.RotateStepEnabled.Value;
            set
            {
                if (_applicationSettings.RotateStepEnabled.Value == value) return;
                _applicationSettings.RotateStepEnabled.Value = value;
                NotifyPropertyChanged();
            }
        }

        public float RotateStep
        {
            get => _applicationSettings.RotateStep.Value;
            set
            {
                if (!(Math.Abs(_applicationSettings.RotateStep.Value - value) > 0.000001f)) return;
                _applicationSettings.RotateStep.Value = value;
                NotifyPropertyChanged();
            }
        }

        public float RotateStepMinimum => _applicationSettings.RotateStep.Minimum;
        public float RotateStepMaximum => _applicationSettings.RotateStep.Maximum;

        public bool IsOutliningEnabled
        {
            get => _applicationSettings.SelectionOutliningEnabled.Value;
            set
            {
                if (_applicationSettings.SelectionOutliningEnabled.Value == value) return;
                _applicationSettings.SelectionOutliningEnabled.Value = value;
                // The selection is notified after the flag is written, so anything that
                // notification triggers already sees the new value.
                _selection.Notify();
                NotifyPropertyChanged();
            }
        }

        public bool IsBoundingBoxEnabled
        {
            get => _applicationSettings.SelectionBoundingBoxEnabled.Value;
            set
            {
                if (_applicationSettings.SelectionBoundingBoxEnabled.Value == value) return;
                _applicationSettings.SelectionBoundingBoxEnabled.Value = value;
                // Same order as IsOutliningEnabled: store the flag first, then notify the
                // selection.
                _selection.Notify();
                NotifyPropertyChanged();
            }
        }

        public bool IsSettingsEnabled
        {
            get => _isSettingsEnabled;
            set
            {
                if (_isSettingsEnabled == value) return;
                _isSettingsEnabled = value;
                NotifyPropertyChanged();
            }
        }

        public string StatusMessage
        {
            get => _statusMessage;
            set
            {
                if (_statusMessage == value) return;
                _statusMessage = value;
                // This and the hardware signal properties use NotifyPropertyChangedOnUI instead of
                // NotifyPropertyChanged.
                NotifyPropertyChangedOnUI();
            }
        }

        private Visibility _hardwareSignalVisibility;

        public Visibility HardwareSignalVisibility
        {
            get => _hardwareSignalVisibility;
            set
            {
                if (_hardwareSignalVisibility == value) return;
                _hardwareSignalVisibility = value;
                NotifyPropertyChangedOnUI();
            }
        }

        private string _hardwareSignalTooltip;
        public string HardwareSignalTooltip
        {
            get => _hardwareSignalTooltip;
            set
            {
                // Unlike the other setters, this one has no equality check and notifies on every
                // assignment.
                _hardwareSignalTooltip = value;
                NotifyPropertyChangedOnUI();
            }
        }

        private bool _signalOnOff;
        public bool SignalOnOff
        {
            get => _signalOnOff;
            set
            {
                if (_signalOnOff == value)
                    return;
                _signalOnOff = value;
                NotifyPropertyChangedOnUI();
            }
        }

        /// <summary>
        /// An empty or null name clears the text. Otherwise the text is built in up to three
        /// stages. Example: name "A", position (1234.5, 0, 2), distance 3 gives "A | X:1,234.50
        /// Y:0.00 Z:2.00 | " plus the localized distance label and ": 3.00 m". The "#,0.00" format
        /// adds group separators and two decimals, and the separators follow the current culture.
        /// </summary>
        public void GraphicViewModel_SceneObjectIsUnderCursor(object sender, Utils.CustomEventArgs.SceneObjectIsUnderCursorEventArgs e)
        {
            if (string.IsNullOrEmpty(e.Name))
            {
                CursorInfo = string.Empty;
            }
            else
            {
                CursorInfo =
                    $"{e.Name} | X:{e.Position.X:#,0.00} Y:{e.Position.Y:#,0.00} Z:{e.Position.Z:#,0.00}";
                // A negative distance means no distance is shown. Light intensity is appended only
                // inside this branch, so it also needs a non-negative distance, UseFakeColors
                // enabled and non-empty intensity text.
                if (e.Distance >= 0)
                {
                    CursorInfo = $"{CursorInfo} | {Resources.Distance}: {e.Distance:#,0.00} m";
                    if (_roomManager.UseFakeColors && !string.IsNullOrEmpty(e.LightIntensity))
                        CursorInfo = $"{CursorInfo} | {e.LightIntensity}";
                }
            }
        }

        /// <summary>
        /// Raises notifications for every setting-backed property at once, without checking which
        /// setting changed.
        /// </summary>
        private void ApplicationSettingChanged(object sender, EventArgs e)
        {
            NotifyPropertiesChangedOnUI(nameof(RotateStep), nameof(TranslateStep), nameof(IsTranslateStepEnabled),
                nameof(IsRotateStepEnabled), nameof(IsOutliningEnabled), nameof(IsBoundingBoxEnabled));
        }
    }
}
