/*
 * Starts a real HTTP receiver for each test at the address from the default REST settings, calls
 * it with an HttpClient, and checks the JSON answers. xUnit creates the class for each test, so
 * every test gets its own receiver, and Dispose stops it afterwards. Status answers come from a
 * real ScheduleManager whose settings path is a fresh temporary folder. The project manager is a
 * service double. Commands the receiver accepts are seen through the events it raises.
 */
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using AlbeDor.CommonEntities;
using AlbeDor.Core.Services.VersionControlEx;
using AlbeDor.Model.Entities.Base;
using AlbeDor.Model.Entities.Playing;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.Enums;
using AlbeDor.Model.LT;
using AlbeDor.Model.RestApi;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Model.Settings;
using AlbeDor.Serialization;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AlbeDor.Tests.Model.Projects;

/// <summary>
/// The remote control's HTTP receiver, at the address and port of its settings (127.0.0.1 by
/// default, a free port here).
/// </summary>
public class RestRequestReceiverTests : IDisposable
{
    /// <summary>
    /// One static client serves every test, since each request carries its full URL.
    /// </summary>
    private static readonly HttpClient Client = new();
    private readonly RestRequestReceiver _receiver;
    private readonly ScheduleManager _scheduleManager;
    private readonly string _address;

    public RestRequestReceiverTests()
    {
        var settings = new RESTSettings();
        // Each test class instance asks for its own free port, so receivers started by different
        // tests do not clash.
        settings.Port.Value = FreePort();
        _scheduleManager = new ScheduleManager(new SettingsService { ApplicationSettingsPath = TestFolders.NewFolder() },
            new JsonSerializationManager(), new ScenarioManager(new VersionControlManager(), null));
        _receiver = new RestRequestReceiver(ServiceDouble.Create<IProjectManager>(), _scheduleManager)
        {
            IpAddress = settings.IpAddress.Value,
            Port = settings.Port.Value,
        };
        // The address and port are set by the initializer above before Start, and the receiver
        // then listens until Dispose stops it.
        _receiver.Start();
        _address = $"http://{settings.IpAddress.Value}:{settings.Port.Value}";
    }

    public void Dispose() => _receiver.Stop();

    private static int FreePort()
    {
        // Port 0 lets the operating system choose a free port. The listener is disposed on return,
        // which releases the port for the receiver.
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    [Fact]
    public async Task StartRequest_RaisesTheStartEvent()
    {
        // The event can arrive on another thread, so it completes a task that the test awaits with
        // a timeout. TrySetResult also tolerates being called twice.
        var started = new TaskCompletionSource();
        _receiver.StartRequestReceived += () => started.TrySetResult();

        var answer = JObject.Parse(await Client.GetStringAsync(_address + "/start"));

        Assert.True((bool)answer["success"]!);
        // WaitAsync throws if the event has not come within five seconds, which fails the test.
        await started.Task.WaitAsync(TimeSpan.FromSeconds(5));
    }

    [Fact]
    public async Task Status_NamesTheRunningAndTheNextScenario_WithTheirStartsOnThe24HourClock()
    {
        var group = new LCScheduleGroup(_scheduleManager.GetNewCurrentId(), 0, "Facade", 80, 0, true, "front");
        var schedule = new LCSchedule(_scheduleManager.GetNewCurrentId(), group.Id, "Daily", 0, true);
        foreach (var (name, start) in new[] { ("Day", new TimeSpan(13, 30, 0)), ("Night", new TimeSpan(22, 0, 0)) })
        {
            // Two tasks run every weekday, Day at 13:30 and Night at 22:00, both dated today.
            schedule.ScheduleItems.Add(new LCScheduleItem { Id = _scheduleManager.GetNewCurrentId(), Scenario = new Scenario { Name = name }, SelectedWeekDays = WeekDays.ALL, SpecifiedDateTime = DateTime.Today + start });
        }
        group.Schedules.Add(schedule);
        // PrepareSchedulesToAddOrSaveLoad turns the group into the objects that AddObjects
        // registers, and the status answer is built from what the manager then holds.
        _scheduleManager.AddObjects(_scheduleManager.PrepareSchedulesToAddOrSaveLoad([group]).Cast<LCObject>().ToArray());
        // Sorted as the scheduler room sorts it on its tick, on Tuesday 7 May 2030 at 19:35.
        schedule.SortItems((_, _) => TimeSpan.Zero, new DateTime(2030, 5, 7, 19, 35, 0));

        var answer = JObject.Parse(await Client.GetStringAsync(_address + "/status"));

        var status = answer["groups"]![0]!;
        // At the sort time of 19:35, Day (13:30) has started and Night (22:00) comes next. Both
        // starts are reported on 07.05.2030, the date given to SortItems, not today's date.
        Assert.Equal(("Day", "13:30:00 07.05.2030", "Night", "22:00:00 07.05.2030"),
            ((string)status["current_scenario"]!, (string)status["current_scenario_start"]!, (string)status["next_scenario"]!, (string)status["next_scenario_start"]!));
        // The time field is the server's local time in HH:mm:ss dd.MM.yyyy format, so it must fall
        // within the minute before this check.
        Assert.InRange(DateTime.ParseExact((string)answer["time"]!, "HH:mm:ss dd.MM.yyyy", CultureInfo.InvariantCulture), DateTime.Now.AddMinutes(-1), DateTime.Now);
    }

    [Fact]
    public async Task Status_OfATaskWhoseScenarioWasNotFound_IsAnsweredWithItsStart()
    {
        var group = new LCScheduleGroup(_scheduleManager.GetNewCurrentId(), 0, "Facade", 80, 0, true, "front");
        var schedule = new LCSchedule(_scheduleManager.GetNewCurrentId(), group.Id, "Daily", 0, true);
        // A null scenario stands for a task whose scenario could not be found, and its start must
        // still be reported.
        schedule.ScheduleItems.Add(new LCScheduleItem { Id = _scheduleManager.GetNewCurrentId(), Scenario = null, SelectedWeekDays = WeekDays.ALL, SpecifiedDateTime = DateTime.Today + new TimeSpan(13, 30, 0) });
        group.Schedules.Add(schedule);
        _scheduleManager.AddObjects(_scheduleManager.PrepareSchedulesToAddOrSaveLoad([group]).Cast<LCObject>().ToArray());
        schedule.SortItems((_, _) => TimeSpan.Zero, new DateTime(2030, 5, 7, 19, 35, 0));

        var answer = JObject.Parse(await Client.GetStringAsync(_address + "/status"));

        Assert.Equal("13:30:00 07.05.2030", (string)answer["groups"]![0]!["current_scenario_start"]!);
    }

    /// <summary>
    /// Group 1 does not exist because nothing was loaded, and the dimming path ends in "full". Each
    /// request gets success false with its own error text.
    /// </summary>
    [Theory]
    [InlineData("/group/1/switch/1", "no such group")]
    [InlineData("/group/1/dimming/full", "wrong request url")]
    public async Task BadRequests_AreAnsweredWithAnError_AndRaiseNothing(string path, string error)
    {
        // The flag is set by any of the three command events, and a rejected request must raise
        // none of them.
        var raised = false;
        _receiver.SwitchScheduleReceived += (_, _) => raised = true;
        _receiver.SetDimmingLevelReceived += (_, _) => raised = true;
        _receiver.SetEnabledReceived += (_, _) => raised = true;

        // GetStringAsync throws on a non-success status, so the error comes back in a body sent
        // with a success status.
        var answer = JObject.Parse(await Client.GetStringAsync(_address + path));

        Assert.False((bool)answer["success"]!);
        Assert.Equal(error, (string)answer["error"]!);
        Assert.False(raised);
    }
}
