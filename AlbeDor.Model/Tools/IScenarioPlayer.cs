/*
 * Declares the player contract: Initialize takes a playing entity or null, Start, Pause, Stop and
 * Rewind drive playback, and events report changes of elapsed ticks, play state, the initialized
 * item and each frame.
 */
using AlbeDor.Model.Base;
using AlbeDor.Model.Interfaces;
using System;

namespace AlbeDor.Model.Tools
{
    /// <summary>
    /// Plays one playing entity in time and shows its frames on the lamps.
    /// </summary>
    public interface IScenarioPlayer
    {
        event EventHandler? ElapsedTicksChanged;
        event EventHandler? IsPlayChanged;
        event EventHandler? InitializeItemChanged;
        event EventHandler<ScenarioFrame>? FrameChanged;

        bool IsPlay { get; }
        IPlayingEntity? PlayItem { get; }
        long ElapsedTicks { get; }
        bool Repeat { get; set; }
        int InitializeItemId { get; }
        bool UpdateFrame { get; set; }

        void Initialize(IPlayingEntity? playItem);
        void Start();
        void ResetColors();
        void SwitchOffLamps();
        /// <summary>
        /// switchOffLamps defaults to true, so a caller that omits it asks for the lamps to be
        /// switched off on stop.
        /// </summary>
        void Stop(bool switchOffLamps = true);
        void Pause(bool silent = false);
        void Rewind(long tick);
        void ShowLastFrame();
        void UpdateColorMap(ScenarioFrame frame);
        void CloseCurrent();
    }
}
