/*
 * Backs a dialog that manages the ordered list of schedule file names kept in SchedulerSettings.
 * Each name is wrapped in a ScheduleItem, which renames the file on disk and updates the settings
 * when its Value is edited. The Up, Down and Remove commands are enabled according to
 * SelectedItem, and the SelectedItem setter refreshes them. Deactivate writes the list order back
 * to ScheduleFiles. Adding a file asks for a name, registers it in the settings, makes it the
 * current schedule file, and rebuilds the list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Collections.ObjectModel;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using DevExpress.Mvvm;
using DevExpress.Mvvm.Xpf;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Global;
using AlbeDor.Model.LT;
using Resources = AlbeDor.UI.Strings.Resources;
using AlbeDor.Model.Settings;

namespace AlbeDor.ViewModel.DialogWindows
{
    public class SchedulerListDialogVM : BaseDialogViewModel
    {
        private readonly SchedulerSettings _schedulerSettings;
        private readonly ScheduleManager _scheduleManager;
        private readonly ISettingsService _settingsService;
        private readonly string _directoryPath;
        private readonly IInteractionService _interactionService;
        private ObservableCollection<ScheduleItem> _listItems;
        private ScheduleItem _selectedItem;

        public SchedulerListDialogVM(List<string> listItems, string directoryPath, SchedulerSettings schedulerSettings, ScheduleManager scheduleManager, IInteractionService interactionService, ISettingsService settingsService)
        {
            _schedulerSettings = schedulerSettings;
            _interactionService = interactionService;
            _scheduleManager = scheduleManager;
            _settingsService = settingsService;
            // Every item shares the same folder and settings object, so renames and the
            // current-file check all go through that one object.
            ListItems = new ObservableCollection<ScheduleItem>(listItems.Select(x => new ScheduleItem(directoryPath, x, schedulerSettings)));
            _directoryPath = directoryPath;

            UpCommand = new Command(OnUpCommand, CanUpCommand);
            DownCommand = new Command(OnDownCommand, CanDownCommand);
            RemoveCommand = new Command(OnRemoveCommand, CanRemoveCommand);
            AddCommand = new Command(CreateNewFile);
        }

        public ObservableCollection<ScheduleItem> ListItems
        {
            get => _listItems;
            set
            {
                _listItems = value;
                NotifyPropertyChanged(nameof(ListItems));
            }
        }

        public ScheduleItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                if (_selectedItem != value)
                {
                    _selectedItem = value;
                    NotifyPropertyChangedOnUI(nameof(SelectedItem));
                    // CanExecute depends on the selected item and its index, so all three commands
                    // are re-queried whenever the selection changes.
                    UpCommand.OnCanExecuteChanged();
                    DownCommand.OnCanExecuteChanged();
                    RemoveCommand.OnCanExecuteChanged();
                }
            }
        }

        public Command AddCommand { get; }
        public Command RemoveCommand { get; }
        public Command UpCommand { get; }
        public Command DownCommand { get; }
        public ICommand<RowClickArgs> RowDoubleClickCommand { get; }

        private void OnUpCommand()
        {
            ScheduleItem temp = SelectedItem;
            int sourceIndex = ListItems.IndexOf(SelectedItem);
            // An index of -1 (item not found) or 0 (already at the top) means there is nothing to
            // do.
            if (sourceIndex <= 0) return;
            sourceIndex--;
            // Example: an item at index 3 is removed and reinserted at index 2. It is set as
            // SelectedItem again so it stays selected; the setter notifies only if the selection
            // changed during the move.
            ListItems.Remove(SelectedItem);
            ListItems.Insert(sourceIndex, temp);
            SelectedItem = temp;
        }

        private bool CanUpCommand(object sender)
        {
            return SelectedItem != null && ListItems.IndexOf(SelectedItem) > 0;
        }

        private void OnDownCommand()
        {
            var movedItem = SelectedItem;
            int sourceIndex = ListItems.IndexOf(SelectedItem);
            // Example: in a list of 4, an item at index 1 is removed, leaving 3 items, and is
            // inserted at index 2, directly after its old neighbour.
            if (sourceIndex >= ListItems.Count - 1) return;
            sourceIndex++;
            ListItems.Remove(SelectedItem);
            ListItems.Insert(sourceIndex, movedItem);
            SelectedItem = movedItem;
        }

        private bool CanDownCommand(object sender)
        {
            return SelectedItem != null && ListItems.IndexOf(SelectedItem) < ListItems.Count - 1;
        }

        private void OnRemoveCommand()
        {
            var result = _interactionService.ShowWarningBox(Resources.DeleteFileConfirmation, Resources.ApplicationName, MessageWindowButtons.YesNo);
            if (result == MessageWindowResult.Yes)
            {
                string filePath = Path.Combine(_directoryPath, SelectedItem.Value);
                try
                {
                    // The list entry is removed only if File.Delete returns without throwing.
                    // File.Delete does not throw for a file that does not exist, so a missing file
                    // is still removed from the list.
                    File.Delete(filePath);
                    ListItems.Remove(SelectedItem);
                }
                catch (Exception e)
                {
                    _interactionService.ShowErrorBox(e.ToString(), Resources.ApplicationName);
                }
            }
        }

        private bool CanRemoveCommand(object sender)
        {
            // The current schedule file cannot be removed, and neither can the last remaining
            // file.
            return SelectedItem != null && !SelectedItem.IsCurrentScheduleItem && ListItems.Count > 1;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            // The dialog's final order, including moves and removals, becomes the stored
            // ScheduleFiles list only when the dialog is deactivated.
            _schedulerSettings.ScheduleFiles.Value = ListItems.Select(x => x.Value).ToList();
        }

        private void CreateNewFile()
        {
            var fileName = _interactionService.ShowRenameDialog(string.Empty, Resources.FileName);
            if (string.IsNullOrEmpty(fileName)) return;

            // Example: "day" becomes "day.lcsked", "day.txt" becomes "day.txt.lcsked", and
            // "Day.LCSKED" is kept as typed because the extension check ignores case.
            if (!Path.HasExtension(fileName) || !Path.GetExtension(fileName).Equals(".lcsked", StringComparison.InvariantCultureIgnoreCase))
                fileName += ".lcsked";

            if (!LCFileManager.IsFileNameValid(fileName))
            {
                _interactionService.ShowErrorBox(Resources.IncorectFileName, Resources.FileName);
                return;
            }

            // The duplicate check looks in the folder of the current schedule file.
            if (File.Exists(Path.Combine(Path.GetDirectoryName(_scheduleManager.GetCurrentFilePath()), fileName)))
            {
                _interactionService.ShowErrorBox(Resources.FileAlreadyExists, Resources.FileName);
                return;
            }

            // The settings object is fetched again from the service and cast. The new name is
            // added to that object's ScheduleFiles.
            var schedulerSettings = (SchedulerSettings)_settingsService.GetSettings(SettingsType.Scheduler );

            schedulerSettings.ScheduleFiles.Value.Add(fileName);

            _scheduleManager.ChangeSchedulerFile(fileName);

            ListItems = new ObservableCollection<ScheduleItem>(schedulerSettings.ScheduleFiles.Value.Select(x => new ScheduleItem(LCFileManager.GetScheduleFolderPath(_scheduleManager.GetProjectPath()), x, schedulerSettings)));
            // First throws if no item's name equals SchedulerFile.Value exactly; this comparison
            // is ordinal and case-sensitive.
            SelectedItem = ListItems.Where(f => f.Value == schedulerSettings.SchedulerFile.Value).First();
        }

        private void OnSchedulerSettingsChanged(object sender, EventArgs e)
        {
            var schedulerSettings = (SchedulerSettings)_settingsService.GetSettings(SettingsType.Scheduler);
            ListItems = new ObservableCollection<ScheduleItem>(schedulerSettings.ScheduleFiles.Value.Select(x => new ScheduleItem(LCFileManager.GetScheduleFolderPath(_scheduleManager.GetProjectPath()), x, schedulerSettings)));
            SelectedItem = ListItems.Where(f => f.Value == schedulerSettings.SchedulerFile.Value).First();
        }

        /// <summary>
        /// One schedule file name in the list. It knows the folder and settings it belongs to so
        /// that a rename can move the file and update the stored names.
        /// </summary>
        public class ScheduleItem : Notifier
        {
            private string _value;
            private readonly string _directoryPath;
            private readonly SchedulerSettings _schedulerSettings;
            private bool _isCurrentScheduleItem;

            public ScheduleItem(string directoryPath, string value, SchedulerSettings schedulerSettings)
            {
                _directoryPath = directoryPath;
                _schedulerSettings = schedulerSettings;
                _value = value;
                // Computed once, with a case-insensitive comparison, so it does not follow later
                // changes to SchedulerFile.
                IsCurrentScheduleItem = _schedulerSettings.SchedulerFile.Value.Equals(_value, StringComparison.InvariantCultureIgnoreCase);
            }

            public bool IsCurrentScheduleItem
            {
                get => _isCurrentScheduleItem;
                private set
                {
                    _isCurrentScheduleItem = value;
                    NotifyPropertyChanged("IsCurrentScheduleItem");
                }
            }

            public string Value
            {
                get => _value;
                set
                {
                    if (value == null) throw new ArgumentNullException(nameof(value));
                    if (_value == value) return;

                    // The same extension rule as CreateNewFile applies: ".lcsked" is appended
                    // unless it is already the extension.
                    if (!Path.HasExtension(value) || !Path.GetExtension(value).Equals(".lcsked", StringComparison.InvariantCultureIgnoreCase))
                        value += ".lcsked";
                    // An invalid name, or a name whose file already exists, is ignored without any
                    // message, and the old Value stays.
                    if (!LCFileManager.IsFileNameValid(value)) return;
                    if (File.Exists(Path.Combine(_directoryPath, value))) return;

                    string sourceFileName = Path.Combine(_directoryPath, _value);
                    // The file is moved only if it exists on disk, but the settings below are
                    // renamed either way.
                    if (File.Exists(sourceFileName))
                    {
                        File.Move(sourceFileName, Path.Combine(_directoryPath, value));
                    }
                    // If the renamed file is the current schedule file, the current-file setting
                    // follows the new name.
                    if (_schedulerSettings.SchedulerFile.Value.Equals(_value, StringComparison.InvariantCultureIgnoreCase))
                    {
                        _schedulerSettings.SchedulerFile.Value = value;
                    }

                    // IndexOf is exact and case-sensitive, so the old name must appear in
                    // ScheduleFiles spelled exactly as in _value.
                    var index = _schedulerSettings.ScheduleFiles.Value.IndexOf(_value);
                    _schedulerSettings.ScheduleFiles.Value[index] = value;
                    _value = value;
                    NotifyPropertyChanged("Value");
                }
            }
        }
    }
}
