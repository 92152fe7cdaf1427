/*
 * Wraps an action in a task that is created unstarted and tagged with a type whose display name
 * comes from a fixed table. Start runs the task and then raises Finished from a continuation.
 * State starts as "Idle" and is changed only by callers.
 */
using AlbeDor.CommonEntities.Enums;
using AlbeDor.UI.Strings;
using System.Threading.Tasks;

namespace AlbeDor.CommonEntities
{
    public class BackgroundTask
    {
        private readonly Dictionary<BackgroundTaskType, string> _taskNames = new()
        {
            {BackgroundTaskType.Render, "Render"},
            {BackgroundTaskType.AutoSave, Resources.BackgroundTasks_AutoSaveTaskName},
            {BackgroundTaskType.Baking, Resources.BackgroundTasks_BakingTaskName}
        };
        private readonly Task _task;
        public readonly BackgroundTaskType TaskType;

        public BackgroundTask(BackgroundTaskType type, Action action)
        {
            if (action is null)
                throw new ArgumentNullException(nameof(action));
            // Only types listed in _taskNames can be built, so Name is always set from that table.
            if (!_taskNames.ContainsKey(type))
                throw new ArgumentException(nameof(type));

            _task = new Task(action);
            Name = _taskNames[type];
            State = "Idle";
            TaskType = type;
        }

        public int Id => _task.Id;
        public string Name { get; private set; }
        public string State { get; set; }

        public event EventHandler Finished;

        public void Start()
        {
            if (_task is null)
                return;

            // A Task can be started only once, so a second Start call throws from the runtime.
            _task.Start();
 
            // The continuation runs however the task ends, so Finished fires even when the action
            // throws. The task it returns is discarded.
            _ = _task.ContinueWith(result =>
            {
                Finished?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
