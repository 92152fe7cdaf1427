/*
 * Builds the timeline row for a scenario, with one TaskLine item per scenario task. The items are
 * rebuilt from scratch whenever the scenario reports that its task list changed. Rise and fade
 * times are read live from the scenario rather than cached. A task-list change, or an interval
 * change in any child line, is passed on as this line's own interval change. Dispose unhooks the
 * scenario events and disposes the task lines that are current at that moment.
 */
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.LT;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Items;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines
{
    public class ScenarioLine : TimeLine
    {
        private readonly Scenario _scenario;
        private List<TaskLine> _tasks;
        public ScenarioLine(Scenario scenario, ScenarioManager scenarioManager) : base(scenario, scenarioManager, scenario.ParentId)
        {
            _scenario = scenario;
            // The item list is built before the events are hooked, so _tasks is never null
            // afterwards and Dispose can walk it without a null check.
            UpdateItemSource(_scenario);

            _scenario.ScenarioTasksChanged += OnScenarioTasksChanged;
            _scenario.RiseTimeChanged += OnRiseTimeChanged;
            _scenario.FadeTimeChanged += OnFadeTimeChanged;
        }

        public override long RiseTime => _scenario.RiseTime;
        public override long FadeTime => _scenario.FadeTime;

        public override void Dispose()
        {
            base.Dispose();
            _scenario.ScenarioTasksChanged -= OnScenarioTasksChanged;
            _scenario.RiseTimeChanged -= OnRiseTimeChanged;
            _scenario.FadeTimeChanged -= OnFadeTimeChanged;

            _tasks.ForEach(a=> a.Dispose());
        }

        private void OnScenarioTasksChanged(object sender, EventArgs e)
        {
            UpdateItemSource(_scenario);
            // The rebuild runs before listeners are notified, so they see the new items and not
            // the disposed ones.
            OnIntervalChanged();
        }

        /// <summary>
        /// Replaces the whole list with new task lines; lines from an earlier build are
        /// unhooked and disposed here.
        /// </summary>
        private void UpdateItemSource(Scenario scenario)
        {
            _tasks?.ForEach(a => { a.IntervalChanged -= NewLine_IntervalChanged; a.Dispose(); });
            _tasks = new List<TaskLine>();

            foreach (var item in scenario.ScenarioTasks)
            {
                TaskLine newLine = new TaskLine(item, ScenarioManager);
                newLine.IntervalChanged += NewLine_IntervalChanged;
                _tasks.Add(newLine);
            }


            // A new collection is assigned rather than the old one being edited, because every
            // TaskLine object is replaced.
            TimeLineItems = new ObservableCollection<Items.ITimelineItem>(_tasks);

        }

        private void NewLine_IntervalChanged(object sender, EventArgs e)
        {
            OnIntervalChanged();
        }
    }
}
