using System;
using System.Collections.ObjectModel;
using System.Windows;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.ViewModel.Base;

namespace AlbeDor.ViewModel.BackgroundTasks
{
    /// <summary>
    /// The running background tasks for the status bar: the list follows the task manager's
    /// started and finished events, and IsBusy is true while the list is not empty.
    /// </summary>
    public class BackgroundTasksVM : Notifier
    {
        private readonly IBackgroundTaskManager _backgroundTaskManager;

        public BackgroundTasksVM(IBackgroundTaskManager backgroundTaskManager)
        {
            _backgroundTaskManager = backgroundTaskManager ?? throw new ArgumentNullException(nameof(backgroundTaskManager));
            Tasks = new ObservableCollection<BackgroundTask>(_backgroundTaskManager.AllTasks);
            _backgroundTaskManager.TaskStarted += OnTaskStarted;
            _backgroundTaskManager.TaskFinished += OnTaskFinished;
        }

        public ObservableCollection<BackgroundTask> Tasks { get; }

        public bool IsBusy => Tasks.Count > 0;

        private void OnTaskStarted(object sender, BackgroundTaskType type)
        {
            var task = _backgroundTaskManager.GetTask(type);
            if (task != null)
                OnUI(() =>
                {
                    if (!Tasks.Contains(task))
                        Tasks.Add(task);
                });
        }

        private void OnTaskFinished(object sender, BackgroundTask task)
        {
            OnUI(() => Tasks.Remove(task));
        }

        /// <summary>
        /// The manager raises its events on the thread that started or ran the task; the list is
        /// bound to the view, so it changes on the UI thread.
        /// </summary>
        private void OnUI(Action action)
        {
            var dispatcher = Application.Current?.Dispatcher;
            if (dispatcher == null || dispatcher.CheckAccess())
                Change(action);
            else
                dispatcher.BeginInvoke(new Action(() => Change(action)));
        }

        private void Change(Action action)
        {
            action();
            NotifyPropertyChanged(nameof(IsBusy));
        }
    }
}
