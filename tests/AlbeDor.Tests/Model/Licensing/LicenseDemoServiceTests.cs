using System.Reflection;
using AlbeDor.Model.Licensing;
using Xunit;
using Timer = System.Timers.Timer;

namespace AlbeDor.Tests.Model.Licensing;

/// <summary>
/// The one-hour demo without a licence key; the test sets its one-shot timer to a millisecond
/// instead of waiting the hour.
/// </summary>
public class LicenseDemoServiceTests
{
    [Fact]
    public async Task StartAfterTheDemoEnded_RaisesExpiryAgainAndDoesNotRestart()
    {
        var demo = new LicenseDemoService();
        var expiries = 0;
        var ended = new TaskCompletionSource();
        demo.DemoModeExpired += () => { expiries++; ended.TrySetResult(); };
        demo.StartDemoMode();
        var timer = (Timer)typeof(LicenseDemoService).GetField("_demoTimer", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(demo)!;
        timer.Interval = 1;
        await ended.Task.WaitAsync(TimeSpan.FromSeconds(5));

        demo.StartDemoMode();

        Assert.Equal(2, expiries);
        Assert.True(demo.IsDemoFinished);
        Assert.False(demo.IsDemoStarted);
        Assert.Same(timer, typeof(LicenseDemoService).GetField("_demoTimer", BindingFlags.Instance | BindingFlags.NonPublic)!.GetValue(demo));
    }
}
