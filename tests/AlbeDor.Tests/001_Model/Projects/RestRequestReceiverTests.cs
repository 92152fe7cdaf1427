using System.Net;
using System.Net.Sockets;
using AlbeDor.CommonEntities;
using AlbeDor.Core.Services.VersionControlEx;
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
    private static readonly HttpClient Client = new();
    private readonly RestRequestReceiver _receiver;
    private readonly string _address;

    public RestRequestReceiverTests()
    {
        var settings = new RESTSettings();
        settings.Port.Value = FreePort();
        var scheduleManager = new ScheduleManager(new SettingsService { ApplicationSettingsPath = TestFolders.NewFolder() },
            new JsonSerializationManager(), new ScenarioManager(new VersionControlManager(), null));
        _receiver = new RestRequestReceiver(ServiceDouble.Create<IProjectManager>(), scheduleManager)
        {
            IpAddress = settings.IpAddress.Value,
            Port = settings.Port.Value,
        };
        _receiver.Start();
        _address = $"http://{settings.IpAddress.Value}:{settings.Port.Value}";
    }

    public void Dispose() => _receiver.Stop();

    private static int FreePort()
    {
        using var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    [Fact]
    public async Task StartRequest_RaisesTheStartEvent()
    {
        var started = new TaskCompletionSource();
        _receiver.StartRequestReceived += () => started.TrySetResult();

        var answer = JObject.Parse(await Client.GetStringAsync(_address + "/start"));

        Assert.True((bool)answer["success"]!);
        await started.Task.WaitAsync(TimeSpan.FromSeconds(5));
    }

    [Theory]
    [InlineData("/group/1/switch/1", "no such group")]
    [InlineData("/group/1/dimming/full", "wrong request url")]
    public async Task BadRequests_AreAnsweredWithAnError_AndRaiseNothing(string path, string error)
    {
        var raised = false;
        _receiver.SwitchScheduleReceived += (_, _) => raised = true;
        _receiver.SetDimmingLevelReceived += (_, _) => raised = true;
        _receiver.SetEnabledReceived += (_, _) => raised = true;

        var answer = JObject.Parse(await Client.GetStringAsync(_address + path));

        Assert.False((bool)answer["success"]!);
        Assert.Equal(error, (string)answer["error"]!);
        Assert.False(raised);
    }
}
