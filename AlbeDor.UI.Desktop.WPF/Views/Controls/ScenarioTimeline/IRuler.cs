namespace AlbeDor.UI.Desktop.WPF.Views.Controls.ScenarioTimeline
{
    /// <summary>
    /// The time ruler as the rows, the move and drag managers and the playback marker see it: the
    /// visible span in milliseconds and the mapping between times and screen x.
    /// </summary>
    interface IRuler
    {
        int Height { get; }

        long From { get; }
        long To { get; }

        double GetScreenX(long time);
        long GetTimeFromX(double x);

        /// <summary>
        /// Brings a time onto a value the ruler accepts.
        /// </summary>
        long ValidateTime(long time);

        string GetStringTime(long time);
    }
}
