/*
 * StartTask returns an int id that CancelTask takes; GetTask looks a task up by its kind, and
 * events announce starts and finishes.
 */
using AlbeDor.CommonEntities.Enums;
using System;
using System.Collections.Generic;

namespace AlbeDor.CommonEntities.Interfaces;

public interface IBackgroundTaskManager
{
    event EventHandler<BackgroundTaskType> TaskStarted;
    event EventHandler<BackgroundTask> TaskFinished;

    IEnumerable<BackgroundTask> AllTasks { get; }
    int StartTask(BackgroundTask task);
    void CancelTask(int taskId);
    BackgroundTask GetTask(BackgroundTaskType type);
}
