using AlbeDor.CommonEntities.Interfaces;
using AlbeDor.Mathematics;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.Settings;
using NLog;
using System.Diagnostics;
using System.Timers;

namespace AlbeDor.Model.Tools
{
    /// <summary>
    /// ScenarioPlayer controlls the timer that proceedes through the slide sequence.
    /// Also calculates instantaneous color of the lamps at any given time based on
    /// the play item and current time.
    ///
    /// The ScenarioPlayer does not sit on the UI thread or run on a separate UI thread.
    /// Instead, it uses a Timer to process each tick on its own thread.  We chose this
    /// approach because all of the critical operations are quick, not blocking, and do not
    /// require interaction with the UI thread other than to raise events.
    /// </summary>
    public class ScenarioPlayer : IScenarioPlayer
    {
        #region private fields

        //this timer calls PlayBackTick which does most of the work to determine color as a 
        //function of time
        private readonly System.Timers.Timer _timer;
        /// <summary>
        /// Set while a frame is computed, so setting ElapsedTicks at that time does not redraw
        /// again.
        /// </summary>
        private volatile bool _isBusy;
        private bool _isInitialized;

        private long _elapsedTicks;
        private long _totalTicks;

        //stopwatch that runs the animation
        private readonly Stopwatch _stopWatch;

        //because we run the loop on the background thread, we need to compute the difference
        //between the current elapsed milliseconds and the previous
        //otherwise we wouls trail the slierght difference where the color wouln be in the cycle.
        private long _prevElapsed = 0;

        private readonly IColorsMap _colorsMap;
        #endregion

        #region public properties


        /// <summary>
        /// events which indicate a value changed that other objects are listening for
        /// </summary>
        public event EventHandler? ElapsedTicksChanged;

        public event EventHandler? IsPlayChanged;

        /// <summary>
        /// flag to determine if we are running the animation
        /// </summary>
        public bool IsPlay => _stopWatch.IsRunning;
        public IPlayingEntity? PlayItem { get; private set; }

        public event EventHandler? InitializeItemChanged;

        /// <summary>
        /// TimeSpan value which represents the showtime offset.  We are proceeding through
        /// the showing based on this value.  we let the user jump to different time offsets using
        /// the user interface, as well as rewinding to restart edits.
        /// </summary>
        public long ElapsedTicks
        {
            // Ticks are milliseconds from the start of the play item.
            get => _elapsedTicks;

            private set
            {
                // Setting the same value raises no events and does not redraw.
                if (_elapsedTicks == value)
                {
                    return;
                }

                _elapsedTicks = value; //total ms since begin showtime
                OnTicksChanged();
                ElapsedTicksChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<ScenarioFrame>? FrameChanged;

        public bool Repeat { get; set; } = false;


        public int InitializeItemId => PlayItem?.Id ?? 0;

        public bool UpdateFrame { get; set; }
        #endregion

        #region c'tors

        public ScenarioPlayer(IColorsMap colorsMap, ISettingsService settingsService)
        {
            var applicationSettings = (ApplicationSettings?)settingsService.GetSettings(CommonEntities.Enums.SettingsType.Application);

            UpdateFrame = true;
            _colorsMap = colorsMap ?? throw new ArgumentNullException(nameof(colorsMap));
            // e.g. 25 fps gives a 40 ms timer interval; without settings it is 40 ms.
            var period = applicationSettings != null ? 1000f / (int)applicationSettings.Fps : 40f;
            _timer = new System.Timers.Timer(period);
            _timer.Elapsed += PlayBackTick;
            _stopWatch = new Stopwatch();
        }

        #endregion

        #region public methods

        public void Initialize(IPlayingEntity? playItem)
        {
            if (PlayItem != null)
            {
                PlayItem.TotalTicksChanged -= OnPlayItemDurationChanged;
            }
            // Silent, so listeners get one InitializeItemChanged event and no IsPlayChanged.
            Pause(true);
            _isInitialized = false;
            PlayItem = playItem;
            // Shows frame 0 of the new item, or switches the lamps off when playItem is null.
            if (_elapsedTicks == 0)
            {
                OnTicksChanged();
            }
            ElapsedTicks = 0;
            if (PlayItem != null)
            {
                UpdateTotalTicks();
                PlayItem.TotalTicksChanged += OnPlayItemDurationChanged;
                _isInitialized = true;
            }
            InitializeItemChanged?.Invoke(this, EventArgs.Empty);
        }

        public void Start()
        {
            if (!_isInitialized)
            {
                return;
            }
            if (IsPlay)
            {
                //if the animation is running, then skip
                //the stopwatch management since we don't want to restart
                return;
            }
            // Restarts from the beginning when the position is at or past the end.
            if (_elapsedTicks >= _totalTicks)
            {
                Rewind(0);
            }
            _prevElapsed = 0;
            _timer.Start();
            // The stopwatch only measures time since Start; the position is carried by
            // _elapsedTicks.
            _stopWatch.Restart(); //stop and restart the stopwatch to reset elapsed time
            IsPlayChanged?.Invoke(this, EventArgs.Empty);
        }

        public void ResetColors()
        {
            _colorsMap.LampColorsToDefault();
        }

        public void SwitchOffLamps()
        {
            _colorsMap.SwitchOffAllLampsOnScreen();
        }

        public void Stop(bool switchOffLamps = true)
        {
            if (IsPlay)
            {
                Pause();
                if (switchOffLamps)
                {
                    SwitchOffLamps();
                }
            }
        }
        public void Pause(bool silent = false)
        {
            if (!IsPlay)
            {
                return;
            }
            _timer.Stop();
            _stopWatch.Stop();
            // Keeps the next Start from subtracting stale stopwatch time.
            _prevElapsed = 0;
            if (!silent)
            {
                IsPlayChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public void Rewind(long tick)
        {
            //move to the given point in time, clamped to the play item's duration,
            //but keep playing if currently running
            ElapsedTicks = LCMath.Clamped(tick, 0, _totalTicks);
        }
        private void OnTicksChanged()
        {
            if (_isBusy)
            {
                return;
            }
            ShowLastFrame();
        }

        public void ShowLastFrame()
        {
            // Frame changes are only raised to listeners when UpdateFrame is set; lamps are
            // updated either way.
            if (TryGetFrame(_elapsedTicks, UpdateFrame, out var frame))
            {
                UpdateColorMap(frame!);
                if (UpdateFrame)
                {
                    FrameChanged?.Invoke(this, frame!);
                }
            }
            else
            {
                // No frame, including when there is no play item, turns all lamps off.
                _colorsMap.SwitchOffAllLampsOnScreen();
            }
        }

        public void UpdateColorMap(ScenarioFrame frame)
        {
            _colorsMap.SetColors(frame.LampColorsMap, clear: false);
            _colorsMap.Refresh();
        }

        public void CloseCurrent()
        {
            Stop();
            if (PlayItem != null)
            {
                PlayItem.TotalTicksChanged -= OnPlayItemDurationChanged;
                PlayItem = null;
            }
        }
        #endregion

        /// <summary>
        /// Any exception from the play item is logged and reported as no frame.
        /// </summary>
        private bool TryGetFrame(long tick, bool calcDefaultImage, out ScenarioFrame? frame)
        {
            frame = null;
            var hasFrame = false;
            _isBusy = true;
            try
            {
                if (PlayItem != null)
                {
                    //if the play item is an effect, then calculate default image for transition frames
                    calcDefaultImage = calcDefaultImage && (PlayItem is Entities.Playing.Effects.Effect || PlayItem is Entities.Playing.Transition);
                    hasFrame = PlayItem.TryGetFrame(tick, out frame, calcDefaultImage, 1f);
                }
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message);
            }
            finally
            {
                _isBusy = false;
            }
            return hasFrame;
        }
        /// <summary>
        /// Timer callback that advances the elapsed ticks by the stopwatch time passed
        /// since the previous tick. At the end of the play item it either rewinds
        /// (when Repeat is set) or stops.
        /// </summary>
        private void PlayBackTick(object? sender, ElapsedEventArgs eventArgs)
        {
            var elapsed = _stopWatch.ElapsedMilliseconds;
            // Adds only the stopwatch time since the last tick, so Rewind during play moves the
            // position and playing goes on from there.
            var newElapsedTicks = _elapsedTicks + elapsed - _prevElapsed;
            _prevElapsed = elapsed;

            // The end is only passed when the position goes beyond _totalTicks; landing on it
            // exactly plays the last frame.
            if (newElapsedTicks > _totalTicks)
            {
                if (Repeat)
                {
                    Rewind(0);
                    // Restarted with _prevElapsed so the next tick counts from frame 0.
                    _stopWatch.Restart();
                    _prevElapsed = 0;
                }
                else
                {
                    // Shows the last frame before stopping; Stop also switches the lamps off.
                    ElapsedTicks = _totalTicks;
                    Stop();
                }
            }
            else
            {
                ElapsedTicks = newElapsedTicks; // time offset
            }
        }

        private void OnPlayItemDurationChanged(object? sender, EventArgs e)
        {
            UpdateTotalTicks();
        }

        private void UpdateTotalTicks()
        {
            // Only called while PlayItem is set, from Initialize or the item's own duration event.
            _totalTicks = PlayItem!.TotalTicks;
        }
        private static readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();
    }
}
