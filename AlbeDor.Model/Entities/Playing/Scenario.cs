using AlbeDor.CommonEntities.Attributes;
using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlbeDor.Model.Entities.Playing
{
    /// <summary>
    /// Root of the scenario tree. Its tasks play side by side from its start; where they cover the
    /// same lamp, the later task in the list wins. The scenario lasts as long as its longest task.
    /// </summary>
    public class Scenario : PlayingEntityWithRaster
    {
        public event EventHandler ScenarioTasksChanged;

        private readonly List<ScenarioTask> _scenarioTasks = new();

        [SaveLoad]
        private int[] _savedTasks { get; set; } = [];

        public Scenario()
        {
            UseParentRaster = false;
        }

        public IReadOnlyList<ScenarioTask> ScenarioTasks => _scenarioTasks;

        /// <summary>
        /// The name schedules and the remote control show.
        /// </summary>
        public string ScenarioDispName => DisplayName;

        public override long TotalTicks => _scenarioTasks.Count == 0 ? 0 : _scenarioTasks.Max(x => x.TotalTicks);

        #region Tasks
        public void AddRange(IEnumerable<ScenarioTask> tasks)
        {
            foreach (var task in tasks)
            {
                AddTask(_scenarioTasks.Count, task);
            }
            OnScenarioTasksChanged();
        }

        public void Remove(ScenarioTask task)
        {
            RemoveRange([task]);
        }

        public void RemoveRange(IEnumerable<ScenarioTask> tasks)
        {
            foreach (var task in tasks)
            {
                if (task != null && _scenarioTasks.Remove(task))
                {
                    task.TotalTicksChanged -= OnTaskTotalTicksChanged;
                }
            }
            OnScenarioTasksChanged();
        }

        /// <summary>
        /// Puts tasks back at their positions, the lowest position first, so that removed tasks
        /// return to where they were.
        /// </summary>
        public void InsertRange(Dictionary<int, ScenarioTask> indexToTask)
        {
            foreach (var (index, task) in indexToTask.OrderBy(x => x.Key))
            {
                AddTask(index, task);
            }
            OnScenarioTasksChanged();
        }

        /// <summary>
        /// Position of a task in the scenario, -1 when none has the id.
        /// </summary>
        public int GetCollectionIndex(int id)
        {
            return _scenarioTasks.FindIndex(x => x.Id == id);
        }

        /// <summary>
        /// Everything the scenario holds: tasks, units, tracks, effects and transitions.
        /// </summary>
        public List<LCObject> GetScenarioObjects()
        {
            return GetAllChildren<LCObject>();
        }

        public override List<T> GetAllChildren<T>()
        {
            return _scenarioTasks.SelectMany(x => x.GetAllLCObjects<T>()).ToList();
        }

        private void AddTask(int index, ScenarioTask task)
        {
            if (task == null || _scenarioTasks.Contains(task)) return;
            _scenarioTasks.Insert(Math.Clamp(index, 0, _scenarioTasks.Count), task);
            task.Parent = this;
            task.TotalTicksChanged += OnTaskTotalTicksChanged;
        }

        private void OnScenarioTasksChanged()
        {
            ScenarioTasksChanged?.Invoke(this, EventArgs.Empty);
            RaiseTotalTicksChanged();
        }

        private void OnTaskTotalTicksChanged(object sender, EventArgs e)
        {
            RaiseTotalTicksChanged();
        }
        #endregion

        #region Frames
        public override bool TryGetFrame(long tick, out ScenarioFrame frame, bool calculateDefaultImage, float riseOrFadeLevel)
        {
            frame = null;
            var level = riseOrFadeLevel * GetLevelByRiseAndFade(tick);
            foreach (var task in _scenarioTasks)
            {
                if (!TryGetChildFrame(task, tick, out var taskFrame, calculateDefaultImage, level))
                {
                    continue;
                }
                if (frame == null)
                {
                    frame = taskFrame;
                }
                else if (frame.LampColorsMap != null && taskFrame.LampColorsMap != null)
                {
                    foreach (var (lampId, colors) in taskFrame.LampColorsMap)
                    {
                        frame.LampColorsMap[lampId] = colors;
                    }
                }
                else
                {
                    frame = taskFrame;
                }
            }
            return frame != null;
        }
        #endregion

        #region Clone, SaveLoad
        public override LCObject Clone(BaseLCObjectsManager lcObjectsManager, LCObject parent)
        {
            var clone = new Scenario
            {
                Id = lcObjectsManager.GetNewCurrentId(),
                Name = Name,
                Parent = parent as IPlayingEntity,
            };
            CopyRasterParams(clone);
            clone.AddRange(_scenarioTasks.Select(x => (ScenarioTask)x.Clone(lcObjectsManager, clone)).ToList());
            return clone;
        }

        public override void Save(string projectFolderPath)
        {
            base.Save(projectFolderPath);
            _savedTasks = _scenarioTasks.Select(x => x.Id).ToArray();
        }

        /// <summary>
        /// Puts the saved tasks back in their order; ids with no loaded task are dropped.
        /// </summary>
        public override void Load(List<ISaveLoad> primitives, int indexInPrimitives, string projectFolderPath)
        {
            base.Load(primitives, indexInPrimitives, projectFolderPath);
            var tasksById = primitives.OfType<ScenarioTask>().GroupBy(x => x.Id).ToDictionary(x => x.Key, x => x.First());
            AddRange(_savedTasks.Where(tasksById.ContainsKey).Select(x => tasksById[x]).ToList());
        }
        #endregion
    }
}
