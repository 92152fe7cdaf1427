/*
 * Keeps the currently running background tasks in a concurrent dictionary keyed by task Id, and
 * refuses to start a task whose type is already registered. StartTask subscribes to the task's
 * Finished event, adds it, raises TaskStarted and only then calls Start. When the task finishes,
 * the handler unsubscribes, removes it and raises TaskFinished.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using AlbeDor.CommonEntities;
using AlbeDor.CommonEntities.Enums;
using AlbeDor.CommonEntities.Interfaces;

namespace AlbeDor.Model.BackgroundTasks
{
    public class BackgroundTaskManager : IBackgroundTaskManager
    {
        public event EventHandler<BackgroundTaskType> TaskStarted;
        public event EventHandler<BackgroundTask> TaskFinished;

        public void CancelTask(int taskId)
        {
        }

        /// <summary>
        /// Linear scan over the registered tasks that returns the first one of the given type, or
        /// null if none matches.
        /// </summary>
        public BackgroundTask GetTask(BackgroundTaskType type)
        {
            foreach (var item in _allTasks.Values)
            {
                if (item.TaskType == type)
                    return item;
            }
            return null;
        }
        public IEnumerable<BackgroundTask> AllTasks => _allTasks.Values;

        readonly ConcurrentDictionary<int, BackgroundTask> _allTasks = 
        new ConcurrentDictionary<int, BackgroundTask>();


        public int StartTask(BackgroundTask task)
        {
            // Returns -1 when a task of this type is already registered, so the new task is never
            // started.
            if(GetTask(task.TaskType) != null)
            {
                return -1;
            }

            // Subscribing before Start means a task that finishes at once is still removed and
            // reported.
            task.Finished += OnBgtFinished;
            // TryAdd fails on a duplicate Id; the task is then not started and -1 is returned.
            if (_allTasks.TryAdd(task.Id, task))
            {
                TaskStarted?.Invoke(this, task.TaskType);
                task.Start();
                return task.Id;
            }
            return -1;
        }

        private void OnBgtFinished(object sender, EventArgs task)
        {
            BackgroundTask bgTask = (BackgroundTask)sender;
            bgTask.Finished -= OnBgtFinished;
            _allTasks.Remove(bgTask.Id, out _);
            TaskFinished?.Invoke(this, (BackgroundTask)sender);
        }

    }
}
