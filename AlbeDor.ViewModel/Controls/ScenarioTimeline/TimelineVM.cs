/*
 * Builds the view model for a playback timeline of one playing entity. The constructor picks a
 * line type from the entity's runtime type, and effects and transitions are shown through their
 * parent track's line. A ScenarioPlayerVM holds the play state, and its property changes are
 * re-raised under the same names. Two ranges are kept. _ticks is the span that playback maps onto,
 * and Ruler is the visible span with some margin added. Both are recomputed when the entity's
 * total ticks change or the line's interval changes.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Playing.Effects;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.LT;
using AlbeDor.Model.Tools;
using AlbeDor.Mathematics;
using AlbeDor.ViewModel.Base;
using AlbeDor.ViewModel.Controls.ScenarioTimeline.Lines;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace AlbeDor.ViewModel.Controls.ScenarioTimeline
{
    /// <summary>
    /// Класс, который хранит все таймлайны
    /// </summary>
    public class TimelineVM : Notifier, IDisposable
    {
        private readonly ScenarioPlayerVM _scenarioPlayerVM;
        private readonly TimeLine _timeLine;
        private readonly ObservableCollection<ITimeline> _itemSource;

        private RelayCommand _rewindCommand;
        private RelayCommand _stopCommand;
        /// <summary>
        /// The span that player time maps onto: player tick 0 is _ticks.From on the ruler.
        /// </summary>
        private Range<long> _ticks;
        private long _maxDuration;
        private readonly IPlayingEntity _playItem;
        public ICommand RewindCommand => _rewindCommand ?? (_rewindCommand = new RelayCommand(Rewind));
        public ICommand StopCommand => _stopCommand ?? (_stopCommand = new RelayCommand(Stop));

        public TimelineVM(IScenarioPlayer scenarioPlayer, ScenarioManager scenarioManager, IPlayingEntity playItem)
        {
            _playItem = playItem;
            _playItem.TotalTicksChanged += TotalTicksChanged;
            _scenarioPlayerVM = new ScenarioPlayerVM(playItem, scenarioPlayer);
            _scenarioPlayerVM.PropertyChanged += PlayerPropertyChanged;

            switch (playItem)
            {
                case Scenario scenario:
                    _timeLine = new ScenarioLine(scenario, scenarioManager);
                    // The child lines that are ITimeline are copied into a new collection once,
                    // here. ItemSource is not refreshed later from TimeLineItems.
                    _itemSource = new ObservableCollection<ITimeline>(_timeLine.TimeLineItems.OfType<ITimeline>());
                    break;

                case ScenarioTask task:
                    _timeLine = new TaskLine(task, scenarioManager);
                    _itemSource = new ObservableCollection<ITimeline>(new[] { _timeLine });
                    break;

                case Unit unit:
                    _timeLine = new UnitLine(unit, scenarioManager);
                    _itemSource = new ObservableCollection<ITimeline>(_timeLine.TimeLineItems.OfType<ITimeline>());
                    break;

                case Track track:
                    _timeLine = new TrackLine(track, scenarioManager);
                    _itemSource = new ObservableCollection<ITimeline>(new[] { _timeLine });
                    break;

                // An effect or transition has no line of its own, so the whole parent track is
                // shown, and SetRuler narrows the view to the item.
                case Effect:
                case Transition:
                    var track2 = (playItem.Parent as Track);
                    _timeLine = new TrackLine(track2, scenarioManager);
                    _itemSource = new ObservableCollection<ITimeline>(new[] { _timeLine });
                    break;
            }

            // Adds a 10% margin past the line's end, for example Finish 1000 gives 1100. Integer
            // division drops any remainder.
            MaxDuration = _timeLine.Finish + (_timeLine.Finish / 10);

            _timeLine.IntervalChanged += OnTimeLineIntervalChanged;
            SetRuler();
            SetElapsedTicks(0);
        }

        private void TotalTicksChanged(object sender, EventArgs e)
        {
            SetRuler();
        }

        private void SetRuler()
        {
            // By default the ruler shows 0 to the player's total ticks plus 10%, for example 2000
            // ticks gives 0 to 2200, while _ticks stays 0 to 2000.
            long from = 0, to = _scenarioPlayerVM.TotalTicks;
            _ticks = new Range<long>(from, to);
            if (_playItem is Effect || _playItem is Transition)
            {
                if (_playItem.Parent is Track track)
                {
                    var totalTicks = _playItem.TotalTicks;
                    var startTime = track.GetStartOfPlayItem(_playItem.Id);
                    // For an effect or transition, _ticks covers only its own slot on the track.
                    // With start 1000 and length 400, _ticks is 1000 to 1400, and the ruler runs
                    // from 1000 - 200 = 800 to 1400 + 40 = 1440. A start of 100 would give -100,
                    // which the clamp raises to 0.
                    _ticks = new Range<long>(startTime, startTime + totalTicks);
                    var predictivePlayTimeLine = startTime + totalTicks + (totalTicks / 10);
                    var predictiveZonesStartTimeLine = LCMath.Clamped(startTime - (totalTicks / 2), 0, long.MaxValue);

                    to = predictivePlayTimeLine;
                    from = predictiveZonesStartTimeLine;
                }
            }
            else
                to += to / 10;

            SetRuler(from, to);
        }

        private void OnTimeLineIntervalChanged(object sender, EventArgs e)
        {
            MaxDuration = _timeLine.Finish + (_timeLine.Finish / 10);
            SetRuler();
        }

        #region PlayerProperties
        public long MaxDuration
        {
            get => _maxDuration;
            set
            {
                if (!_maxDuration.Equals(value))
                {
                    _maxDuration = value;
                }

                NotifyPropertyChanged();
            }
        }
        public Range<long> Ruler { get; set; }
        /// <summary>
        /// Shifts player time into ruler time and keeps it inside _ticks. With _ticks 1000 to 1400,
        /// player time 150 shows as 1150, and player time 600 is held at 1400.
        /// </summary>
        public long ElapsedTicks => LCMath.Clamped(_scenarioPlayerVM.ElapsedTicks + _ticks.From, _ticks.From, _ticks.To);
        public bool IsPlay
        {
            get { return _scenarioPlayerVM.IsPlay; }
            set { _scenarioPlayerVM.IsPlay = value; }
        }
        #endregion

        public ObservableCollection<ITimeline> ItemSource
        {
            get => _itemSource;
            set
            {
            }
        }

        public void Dispose()
        {
            _playItem.TotalTicksChanged -= TotalTicksChanged;
            _scenarioPlayerVM.PropertyChanged -= PlayerPropertyChanged;
            _scenarioPlayerVM.Dispose();
            _timeLine?.Dispose();
        }

        private void SetRuler(long min, long max)
        {
            Ruler = new Range<long>(min, max);
            NotifyPropertyChanged(nameof(Ruler));
        }

        private void SetElapsedTicks(long time)
        {
            _scenarioPlayerVM.ElapsedTicks = time;
            NotifyPropertyChanged(nameof(ElapsedTicks));
        }
        private void PlayerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(e.PropertyName);
        }

        #region private methods


        /// <summary>
        /// This is the inverse of ElapsedTicks, and the parameter must be a boxed long for the
        /// unboxing cast. With _ticks 1000 to 1400, a position of 1200 sets the player to 200, and
        /// 1600 is held at 400.
        /// </summary>
        private void Rewind(object obj) => _scenarioPlayerVM.ElapsedTicks = LCMath.Clamped((long)obj - _ticks.From, 0, _ticks.To - _ticks.From);

        private void Stop(object obj) => IsPlay = false;
        #endregion
    }
}
