/*
 * Connects one playing model to a scenario player that can serve other models, for a playback
 * view. The constructor stops the player, hooks model and player events and tries to render the
 * frame at tick 0. The player's InitializeItemId tells which item it has loaded, and this view
 * model follows the player's play and tick events only while that id is its model's and it is
 * enabled. Seeking or starting play loads this model into the player when needed, then rewinds to
 * ElapsedTicks. Dispose unhooks every handler.
 */
using AlbeDor.ViewModel.Controls;
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using AlbeDor.Model.Tools;
using System;

namespace AlbeDor.ViewModel.Base
{
    public class ScenarioPlayerVM : Notifier, IDisposable
    {
        /// <summary>
        /// Raised only through the IsPlay setter, not when the player's own play state is copied
        /// in.
        /// </summary>
        public event Action<bool> IsPlayChanged;
        
        private readonly IScenarioPlayer _scenarioPlayer;
        private bool _enabled = true;
        private IPlayingEntity _model;
        /// <summary>
        /// True while handlers are attached to the player's IsPlayChanged and ElapsedTicksChanged;
        /// prevents attaching them twice.
        /// </summary>
        private bool _isSubscribe;
        private long _elapsedTicks;
        private bool _isPlay;

        public ScenarioPlayerVM(IPlayingEntity model, IScenarioPlayer scenarioPlayer)
        {
            _model = model;
            _elapsedTicks = 0L;
            _scenarioPlayer = scenarioPlayer;
            // Constructing this view model stops whatever the player was doing.
            _scenarioPlayer.Stop(true);
            _model.UpdateRequested += ModelOnUpdateRequested;
            _model.TotalTicksChanged += OnTotalTicksChanged;
            _scenarioPlayer.InitializeItemChanged += OnPlayingIdsChanged;
            _scenarioPlayer.FrameChanged += OnFrameChanged;
            // Sets CustomImageVM before any playback, if the model can give a frame for tick 0.
            Update();
        }

        public bool Repeat
        {
            get => _scenarioPlayer.Repeat;
            set
            {
                _scenarioPlayer.Repeat = value;
                NotifyPropertyChanged();
            }
        }

        public long TotalTicks => _model.TotalTicks;

        public CustomImageVM CustomImageVM { get; private set; }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                // Any assignment resets, even of the same value. A non-zero tick here seeks to 0,
                // which loads and subscribes; the UnSubscribe below detaches again.
                ElapsedTicks = 0;
                IsPlay = false;
                UnSubscribe();
                // Uses the dispatcher-aware variant because the notification may be queued if set
                // off the UI thread.
                NotifyPropertyChangedOnUI();
            }
        }

        public long ElapsedTicks
        {
            get => _elapsedTicks;
            set
            {
                // Only a changed value seeks. The setter raises no PropertyChanged itself.
                if (_elapsedTicks != value)
                {
                    _elapsedTicks = value;
                    InitScenarioManager();
                }
            }
        }

        public bool IsPlay
        {
            get => _isPlay;
            set
            {
                // A model with no ticks can never play; the flag is forced false without any event
                // or notification.
                if (_model.TotalTicks == 0)
                {
                    _isPlay = false;
                    return;
                }

                if (_isPlay != value)
                {
                    _isPlay = value;
                    IsPlayChanged?.Invoke(_isPlay);

                    // Starting loads this model if needed and rewinds to ElapsedTicks before
                    // Start; stopping only pauses.
                    if (_isPlay)
                    {
                        InitScenarioManager();
                        _scenarioPlayer.Start();
                    }
                    else
                    {
                        _scenarioPlayer.Pause(false);
                    }

                    NotifyPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Renders the frame at the current tick straight from the model, without playback: the
        /// frame goes to the player's color map and a new CustomImageVM. If no frame is returned
        /// nothing changes.
        /// </summary>
        public void Update()
        {
            if (_model.TryGetFrame(_elapsedTicks, out ScenarioFrame scenarioFrame, true, 1f))
            {
                _scenarioPlayer.UpdateColorMap(scenarioFrame);
                OnCalculateFrame(scenarioFrame);
            }
        }

        private void ModelOnUpdateRequested(object sender, EventArgs e)
        {
            Update();
        }

        public void Dispose()
        {
            _model.UpdateRequested -= ModelOnUpdateRequested;
            _model.TotalTicksChanged -= OnTotalTicksChanged;
            _scenarioPlayer.InitializeItemChanged -= OnPlayingIdsChanged;
            _scenarioPlayer.FrameChanged -= OnFrameChanged;
            // UnSubscribe also sets IsPlay false, pausing the player if this view model was
            // playing it.
            UnSubscribe();
        }

        private void Subscribe()
        {
            if (_isSubscribe)
            {
                return;
            }
            _scenarioPlayer.IsPlayChanged += OnIsPlayChanged;
            _scenarioPlayer.ElapsedTicksChanged += OnElapsedTicksChanged;
            _isSubscribe = true;
        }

        public void UnSubscribe()
        {
            if (!_isSubscribe)
            {
                return;
            }
            // Cleared through the setter before detaching, so the player is paused and
            // IsPlayChanged raised while still attached.
            IsPlay = false;
            _scenarioPlayer.IsPlayChanged -= OnIsPlayChanged;
            _scenarioPlayer.ElapsedTicksChanged -= OnElapsedTicksChanged;
            _isSubscribe = false;
        }

        /// <summary>
        /// Frames pushed by the player; a null frame is ignored and the last image stays.
        /// </summary>
        private void OnFrameChanged(object sender, ScenarioFrame scenarioFrame)
        {
            if (scenarioFrame != null)
            {
                OnCalculateFrame(scenarioFrame);
            }
        }

        private void OnCalculateFrame(ScenarioFrame frame)
        {
            // Each frame replaces the image view model with a new one.
            CustomImageVM = new CustomImageVM(frame);
            NotifyPropertyChanged(nameof(CustomImageVM));
        }

        /// <summary>
        /// Runs when the player loads an item: follow it only if it is this model and playback is
        /// enabled.
        /// </summary>
        private void OnPlayingIdsChanged(object sender, EventArgs e)
        {
            if (IsScenarioManagerItemIsModel() && Enabled)
            {
                Subscribe();
            }
            else
            {
                UnSubscribe();
                // Reset explicitly because UnSubscribe returns early, leaving IsPlay untouched,
                // when no handlers were attached.
                _isPlay = false;
                NotifyPropertyChanged(nameof(IsPlay));
            }
        }

        private bool IsScenarioManagerItemIsModel()
        {
            return _scenarioPlayer.InitializeItemId == _model.Id;
        }

        /// <summary>
        /// Writes the field, not the ElapsedTicks setter, which would rewind the player again.
        /// </summary>
        private void OnElapsedTicksChanged(object sender, EventArgs e)
        {
            _elapsedTicks = _scenarioPlayer.ElapsedTicks;
            NotifyPropertyChanged(nameof(ElapsedTicks));
        }

        private void OnTotalTicksChanged(object sender, EventArgs e)
        {
            NotifyPropertyChanged(nameof(TotalTicks));
        }

        /// <summary>
        /// Writes the field, so the player is neither started nor paused and IsPlayChanged is not
        /// raised.
        /// </summary>
        private void OnIsPlayChanged(object sender, EventArgs e)
        {
            _isPlay = _scenarioPlayer.IsPlay;
            NotifyPropertyChanged(nameof(IsPlay));
        }

        /// <summary>
        /// Example: with model B loaded and ElapsedTicks 500 on model A's view model, the player is
        /// stopped, initialized with A, subscribed to and rewound to 500; if A was already loaded,
        /// only the subscribe and rewind happen.
        /// </summary>
        private void InitScenarioManager()
        {
            if (!IsScenarioManagerItemIsModel())
            {
                _scenarioPlayer.Stop(true);
                _scenarioPlayer.Initialize(_model);
            }
            Subscribe();
            _scenarioPlayer.Rewind(_elapsedTicks);
        }

    }
}
