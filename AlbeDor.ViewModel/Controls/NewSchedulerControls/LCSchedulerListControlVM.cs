/*
 * Holds the ordered list of schedules and manages selection, renaming, moving, removal, creation
 * and which schedule is marked current. After every move or removal each row's Index is renumbered
 * to match its position in ListItems. A new schedule is not inserted into the list here; it is
 * handed to NewScheduleAddedToGroup subscribers. Deletions and moves are likewise reported through
 * events after the local list changes. ListItems is a plain List, so in-place changes raise no
 * collection notifications; only reassigning it notifies.
 */
using DevExpress.Mvvm;
using DevExpress.Mvvm.Xpf;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Settings;
using AlbeDor.UI.Strings;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.ViewModel.Controls.NewSchedulerControls
{
    public class LCSchedulerListControlVM : Notifier
    {
        #region Events

        public event Action<LCScheduleVM> SelectedItemChanged;

        /// <summary> Событие добавления нового сценария в группу </summary>
        public event Action<LCScheduleVM> NewScheduleAddedToGroup;
        /// <summary> Событие удаления сценария из группы </summary>
        public event Action<LCScheduleVM> ScheduleDeletedFromGroup;
        /// <summary> Событие перемещения сценария в группе </summary>
        public event Action<int, int> ScheduleMovedInGroup;
        /// <summary>
        /// Raised only by ChangePlayingItem, and only when a different schedule has become current.
        /// </summary>
        public event Action CurrentItemChanged;
        #endregion

        private readonly ScheduleManager _scheduleManager;
        private readonly IInteractionService _interactionService;
        private readonly ISettingsService _settingsService;
        private readonly ApplicationSettings _appSettings;

        public LCSchedulerListControlVM(
            ScheduleManager scheduleManager,
            IInteractionService interactionService,
            ISettingsService settingsService)
        {
            _interactionService = interactionService;
            _scheduleManager = scheduleManager;
            _settingsService = settingsService;
            _appSettings = (ApplicationSettings)_settingsService.GetSettings(SettingsType.Application);

            ListItems = new List<LCScheduleVM>();

            UpCommand = new Command(OnUpCommand, CanUpCommand);
            DownCommand = new Command(OnDownCommand, CanDownCommand);
            RemoveCommand = new Command(OnRemoveCommand, CanRemoveCommand);
            AddCommand = new Command(CreateNewLCSchedule);

            RenameCommand = new Command(OnRenameCmd, CanRenameCmd);
        }

        /// <summary>
        /// Read from settings on every access, with no change notification of its own.
        /// </summary>
        public bool IsScheduleLock
        {
            get
            {
                return _appSettings.IsScheduleLock;
            }
        }

        /// <summary>
        /// Reassigning this property is the only action that notifies bindings. Remove and Insert
        /// on the list change it silently.
        /// </summary>
        public List<LCScheduleVM> ListItems
        {
            get => _listItems;
            set
            {
                _listItems = value;
                NotifyPropertyChanged(nameof(ListItems));
            }
        }


        #region Playing/Selected Items
        public LCScheduleVM PlayingItem
        {
            get
            {
                // The first row flagged IsCurrent, or null.
                return ListItems.FirstOrDefault(f => f.IsCurrent);
            }
        }
        public LCScheduleVM SelectedItem
        {
            get => _selectedItem;
            set
            {
                // Null is ignored, so the selection cannot be cleared through this setter. Each
                // valid assignment clears IsSelected on all rows, marks the new one, and refreshes
                // the commands' can-execute state.
                if (value != null)
                {
                    _selectedItem = value;
                    UpCommand.OnCanExecuteChanged();
                    DownCommand.OnCanExecuteChanged();
                    RemoveCommand.OnCanExecuteChanged();
                    RenameCommand.OnCanExecuteChanged();
                    foreach (var row in ListItems)
                    {
                        row.IsSelected = false;
                    }
                    _selectedItem.IsSelected = true;
                    SelectedItemChanged?.Invoke(SelectedItem);
                    NotifyPropertyChanged(nameof(SelectedItem));
                }
            }
        }
        #endregion

        #region Commands
        public Command AddCommand { get; }

        public Command RemoveCommand { get; }

        public Command UpCommand { get; }

        public Command DownCommand { get; }

        public Command RenameCommand { get; }

        public ICommand<RowClickArgs> RowDoubleClickCommand { get; }
        #endregion

        /// <summary> Условия при которых можно переименовать группу расписаний </summary>
        public bool CanRenameCmd(object sender)
        {
            return SelectedItem != null;
        }

        public void OnRenameCmd()
        {
            // Renaming is blocked while the scheduler runs or the schedule is locked. An empty or
            // whitespace name cancels, and an identical name (case-sensitive) changes nothing.
            if (!_scheduleManager.IsSchedulerRunning && !_appSettings.IsScheduleLock)
            {
                if (SelectedItem != null)
                {
                    var newName = _interactionService.ShowRenameDialog(SelectedItem.Model.Name, Resources.Window_Rename);
                    if (!string.IsNullOrWhiteSpace(newName))
                    {
                        if (!newName.Equals(SelectedItem.Model.Name))
                            SelectedItem.Name = newName;
                    }
                }
            }
        }

        #region Перемещение вверх/вниз


        private void OnUpCommand()
        {
            // Example: rows A, B, C with C selected at 2. The new index is 1, C is removed and
            // reinserted to give A, C, B, and then all rows are renumbered.
            LCScheduleVM row = SelectedItem;
            var index = ListItems.IndexOf(SelectedItem);
            index--;
            if (index < 0)
            {
                return;
            }
            SelectedItem.Index = index;
            ListItems.Remove(SelectedItem);
            ListItems.Insert(index, row);

            for (int i = 0; i < ListItems.Count; i++)
            {
                ListItems[i].Index = i;
            }

            // Reassigning the same row re-runs the setter so the Up and Down commands re-evaluate
            // for the new position.
            SelectedItem = row;

            // The arguments are old position, then new position: (2, 1) in the example above.
            ScheduleMovedInGroup?.Invoke(index + 1, index);
        }

        private bool CanUpCommand(object sender)
        {
            if (SelectedItem == null)
            {
                return false;
            }
            var index = ListItems.IndexOf(SelectedItem);
            return index > 0;
        }

        private void OnDownCommand()
        {
            LCScheduleVM row = SelectedItem;
            var index = ListItems.IndexOf(SelectedItem);
            // Mirrors OnUpCommand but reports (old, new) before reselecting the row; moving the
            // last row returns early.
            index++;
            if (index > ListItems.Count - 1)
            {
                return;
            }

            ListItems.Remove(row);
            ListItems.Insert(index, row);
            for (int i = 0; i < ListItems.Count; i++)
            {
                ListItems[i].Index = i;
            }
            ScheduleMovedInGroup?.Invoke(index - 1, index);
            SelectedItem = row;
        }

        private bool CanDownCommand(object sender)
        {
            if (SelectedItem == null)
            {
                return false;
            }
            var index = ListItems.IndexOf(SelectedItem);
            // Enabled only when the selected row is not the last one.
            return index < ListItems.Count - 1;
        }
        #endregion

        #region Удаление
        /// <summary>
        /// Метод, реализующий удаление выбранного 
        /// </summary>
        private void OnRemoveCommand()
        {
            // Nothing changes unless the user answers Yes. Any exception during removal is shown
            // as an error box with its full text.
            var result = _interactionService.ShowWarningBox(Resources.RemoveConfirmation,
                Resources.ApplicationName,
                MessageWindowButtons.YesNo);

            if (result == MessageWindowResult.Yes)
            {
                try
                {
                    var removed = SelectedItem;
                    var removedIndex = ListItems.IndexOf(SelectedItem);
                    ListItems.Remove(SelectedItem);
                    // The rows after the removed one shift down, so renumbering keeps Index equal
                    // to position.
                    for (int i = 0; i < ListItems.Count; i++)
                    {
                        ListItems[i].Index = i;
                    }
                    // The selection moves to the neighbouring row before listeners receive the
                    // deleted schedule, so a list they rebuild keeps that row selected.
                    SelectedItem = ListItems.ElementAtOrDefault(Math.Min(removedIndex, ListItems.Count - 1));
                    ScheduleDeletedFromGroup?.Invoke(removed);
                }
                catch (Exception ex)
                {
                    _interactionService.ShowErrorBox(ex.ToString(), Resources.ApplicationName);
                }
            }
        }

        private bool CanRemoveCommand(object sender)
        {            
            // The current schedule cannot be deleted, and at least two rows are needed, so this
            // command never empties the list. Example: with 3 rows, removing the one at index 2
            // leaves 2 rows, and selection moves to Math.Min(2, 1) = 1.
            return SelectedItem != PlayingItem && ListItems.Count > 1;
        }
        #endregion

        #region Добавить
        /// <summary>
        /// Метод, выполняющий создание нового расписания.
        /// </summary>
        private void CreateNewLCSchedule()
        {
            // An empty or cancelled name aborts creation.
            var name = _interactionService.ShowRenameDialog(string.Empty, Resources.New);
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            // Uses the highest existing Index plus one, so ListItems must not be empty here; Max
            // over an empty sequence throws.
            var index = ListItems.Max(m => m.Index) + 1;
            var item = new LCScheduleVM(new LCSchedule(_scheduleManager.GetNewCurrentId(), 0, name, index, false))
            {
                IsSelected = true,
            };
            // Other rows lose their selection flag, but SelectedItem is not updated to the new
            // item.
            foreach (var item1 in ListItems)
            {
                item1.IsSelected = false;
            }

            NewScheduleAddedToGroup?.Invoke(item);
        }
        #endregion

        #region Play/Stop logic        
        public bool ChangePlayingItem(int index)
        {
            // The range check uses the list count, but rows are matched below by their Index
            // value, which stays equal to position because of the renumbering.
            if (index < 0 || index > ListItems.Count - 1)
            {
                return false;
            }
            var changed = false;
            foreach (var item in ListItems)
            { 
                // Every other row loses IsCurrent. If the target row was already current, changed
                // stays false even though others may have been cleared.
                if (item.Index == index)
                {
                    if (!item.IsCurrent)
                    {
                        item.IsCurrent = true;                        
                        changed = true;
                    }
                }
                else
                {
                    item.IsCurrent = false;
                }  
            }


            // Example: rows 0 to 2 with row 1 current. Calling with 2 makes row 2 current, clears
            // row 1 and returns true with notifications; calling with 2 again returns false
            // silently.
            if (changed)
            {
                NotifyPropertyChanged(nameof(PlayingItem));
                CurrentItemChanged?.Invoke();
            }

            return changed;
        }
        #endregion

        #region Fields

        private List<LCScheduleVM> _listItems;
        private LCScheduleVM _selectedItem;
        #endregion
    }
}
