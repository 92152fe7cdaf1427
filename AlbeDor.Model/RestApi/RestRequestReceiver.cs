/*
 * Serves a small HTTP control interface: Start opens an HttpListener on IpAddress and Port, and
 * each GET request is routed by its raw URL either to one of the five events or to a JSON status
 * report. The status report is built from the schedule manager and the current project. Receive
 * arms one asynchronous accept at a time, and ListenerCallback re-arms it in its finally block, so
 * requests are handled one after another while the listener is listening. CheckRequest parses and
 * bounds the URL numbers before any parameterised event is raised.
 */
using AlbeDor.Model.Entities;
using AlbeDor.Model.Entities.Schedule;
using AlbeDor.Model.LT;
using AlbeDor.Model.Services.ProjectManager;
using AlbeDor.Mathematics;
using Newtonsoft.Json.Linq;
using NLog;
using System.Linq;
using System.Net;
using System.Text;

namespace AlbeDor.Model.RestApi;

public class RestRequestReceiver
{
    /// <summary>
    /// Null until Start runs, and Receive, ListenerCallback and Stop dereference it unchecked, so
    /// Start must be called first.
    /// </summary>
    private HttpListener? _listener;

    /// <summary>
    /// All events are raised on the thread that runs the listener callback, not on the caller of
    /// Start.
    /// </summary>
    public event Action? StartRequestReceived;
    public event Action? StopRequestReceived;
    /// <summary>
    /// Arguments are the 1-based group number and the 1-based schedule number, both already checked
    /// against the schedule manager.
    /// </summary>
    public event Action<int, int>? SwitchScheduleReceived;
    /// <summary>
    /// Arguments are the 1-based group number and the level after Clamped(0, 100).
    /// </summary>
    public event Action<int, int>? SetDimmingLevelReceived;
    /// <summary>
    /// Arguments are the 1-based group number and the raw second URL number; only the group is
    /// range-checked.
    /// </summary>
    public event Action<int, int>? SetEnabledReceived;

    public string IpAddress { get; set; }
    public bool IsListening { get; set; } = false;
    public int Port { get; set; } = 0;

    private readonly IProjectManager _projectManager;
    private readonly ScheduleManager _scheduleManager;


    public RestRequestReceiver( IProjectManager projectManager,
                                ScheduleManager scheduleManager)
    {
        _projectManager = projectManager;
        _scheduleManager = scheduleManager;
    }

    /// <summary>
    /// Begins a single asynchronous wait for the next request, and ListenerCallback runs when it
    /// arrives.
    /// </summary>
    private void Receive()
    {
        _listener!.BeginGetContext(ListenerCallback, _listener);
    }

    private void ListenerCallback(IAsyncResult ar)
    {
        // After Stop this returns before the finally block, so Receive is not called again and the
        // accept loop ends.
        if (_listener!.IsListening == false)
            return;

        try
        {
            HttpListenerContext context = _listener.EndGetContext(ar);
            HttpListenerRequest request = context.Request;

            if (request.RawUrl == null)
                return;

            // Non-GET requests get no reply written, but the finally block still re-arms the
            // listener.
            if (request.HttpMethod != "GET")
                return;

            using (HttpListenerResponse response = context.Response)
            {
                response.Headers.Set("Content-Type", "text/plain; charset=utf-8");
                // This is the reply for start, stop and successful commands; the branches below
                // replace it with an error object or with the status object.
                var answer = new JObject { ["success"] = true };

                // Branches are tried in this order, so a URL ending in /start or /stop wins over
                // any segment it also contains, and an unmatched URL gets the status report.
                if (request.RawUrl.EndsWith("/start"))
                    StartRequestReceived?.Invoke();
                else if (request.RawUrl.EndsWith("/stop"))
                    StopRequestReceived?.Invoke();
                else if (request.RawUrl.Contains("/enabled/"))
                {
                    // On failure, param.Item3 holds the error object from CheckRequest, and it
                    // becomes the reply.
                    if (CheckRequest(request.RawUrl, out var param))
                        SetEnabledReceived?.Invoke(param.group, param.scheduleId);
                    else
                        answer = param.Item3;
                }
                else if (request.RawUrl.Contains("/switch/"))
                {
                    if (CheckRequest(request.RawUrl, out var param))
                    {
                        // URL numbers are 1-based, so URL group 2 is the group with Index 1, and
                        // schedule 3 is valid only if that group has at least 3 schedules.
                        var group = _scheduleManager.GetScheduleGroups()
                            .FirstOrDefault(g => g.Index + 1 == param.group);

                        if (group == null ||
                            param.scheduleId < 1 || param.scheduleId > group.Schedules.Count)
                        {
                            answer = new JObject
                            {
                                ["success"] = false,
                                ["error"] = $"no such schedule in group"
                            };
                        }
                        else
                        {
                            SwitchScheduleReceived?.Invoke(param.group, param.scheduleId);
                        }
                    }
                    else
                        answer = param.Item3;
                }
                else if (request.RawUrl.Contains("/dimming/"))
                {
                    if (CheckRequest(request.RawUrl, out var param))
                    {
                        // Here the second URL number is the dimming level, so /x/1/dimming/150
                        // reaches the event after Clamped(0, 100).
                        param.scheduleId = param.scheduleId.Clamped(0, 100);

                        SetDimmingLevelReceived?.Invoke(param.group, param.scheduleId);
                    }
                    else
                       answer = param.Item3;
                }
                else
                {
                    // The status object replaces the success object entirely, so this reply has no
                    // success key.
                    answer = new JObject()
                    {
                        ["running"] = _scheduleManager.IsSchedulerRunning,
                        ["time"] = DateTime.Now.ToString("HH:mm:ss dd.MM.yyyy"),
                        ["project_name"] = _projectManager.CurrentProject?.Name ?? string.Empty
                    };

                    var groupsArray = new JArray();
                    foreach (LCScheduleGroup group in _scheduleManager.GetScheduleGroups())
                    {
                        var groupObj = new JObject
                        {
                            ["id"] = group.Index + 1,
                            ["name"] = group.Name,
                            ["description"] = group.Description,
                            ["enabled"] = group.IsEnabled,
                            ["dimming"] = group.DimmingLevel
                        };

                        var schedulesArray = new JArray();
                        foreach (LCSchedule schedule in group.Schedules)
                        {
                            var schedObj = new JObject
                            {
                                ["id"] = schedule.Index + 1,
                                ["name"] = schedule.Name
                            };

                            // These keys are written only for a schedule flagged current. If
                            // several are flagged, the last one overwrites them, and a group with
                            // none lacks the keys.
                            if (schedule.IsCurrent == true)
                            {
                                groupObj["current_schedule_id"] = schedule.Index + 1;
                                groupObj["current_scenario"] = schedule.CurrentScheduleItem?.Scenario?.ScenarioDispName;
                                groupObj["current_scenario_start"] = schedule.CurrentScheduleItem?.RealStartTime.ToString("HH:mm:ss dd.MM.yyyy");
                                groupObj["next_scenario"] = schedule.NextScheduleItem?.Scenario?.ScenarioDispName;
                                // The next task's coming start is its NextStartTime only when it is the current task too.
                                groupObj["next_scenario_start"] = (schedule.NextScheduleItem == schedule.CurrentScheduleItem ? schedule.NextScheduleItem?.NextStartTime : schedule.NextScheduleItem?.RealStartTime)?.ToString("HH:mm:ss dd.MM.yyyy");
                            }

                            schedulesArray.Add(schedObj);
                        }

                        groupObj["schedules"] = schedulesArray;
                        groupsArray.Add(groupObj);
                    }

                    answer["groups"] = groupsArray;
                }

                // ContentLength64 is set from the UTF-8 byte count rather than the string length.
                string answerMessage = answer.ToString();
                byte[] buffer = Encoding.UTF8.GetBytes(answerMessage);
                response.ContentLength64 = buffer.Length;
                Stream st = response.OutputStream;
                st.Write(buffer, 0, buffer.Length);
                st.Close();
            }
        }
        catch (HttpListenerException e)
        {
            // Only HttpListenerException is caught, but finally still runs for any exception.
            NLog.LogManager.GetCurrentClassLogger().Error(e.Message);
        }
        finally
        {
            // Re-arms after every request, including early returns, so the next request is
            // accepted.
            this.Receive();
        }
    }

    /// <summary>
    /// Splitting on '/' must yield exactly five parts, the leading empty one included. For example,
    /// /api/3/switch/2 gives "", api, 3, switch and 2, so group is 3 and scheduleId is 2. Parts 1
    /// and 3 are not checked.
    /// </summary>
    private bool CheckRequest(string url, out (int group, int scheduleId, JObject jObject) param)
    {
        param = (0, 0, new JObject());

        var urlItems = url.Split('/');
        if (urlItems.Count() != 5 ||
            int.TryParse(urlItems[2], out param.group) == false ||
            int.TryParse(urlItems[4], out param.scheduleId) == false)
        {
            param.jObject = new JObject
            {
                ["success"] = false,
                ["error"] = "wrong request url"
            };

            return false;
        }

        // The group must lie in 1 to the number of schedule groups; zero or negative values fail
        // here.
        if (param.group < 1 || param.group > _scheduleManager.GetScheduleGroups().Count)
        {
            param.jObject = new JObject
            {
                ["success"] = false,
                ["error"] = $"no such group"
            };

            return false;
        }

        return true;
    }

    public void Start()
    {
        try
        {
            _listener = new HttpListener();
            // HttpListener prefixes must end with '/'.
            string url = $"http://{IpAddress}:{Port}/";
            _listener.Prefixes.Add(url);
            _listener.Start();
            Receive();
        }
        catch (Exception ex)
        {
            // Failures are only logged. _listener stays assigned even if Start threw, so a later
            // Stop finds an object that is not listening.
            LogManager.GetCurrentClassLogger().Error(ex.Message);
            return;
        }
    }

    public void Stop()
    {
        // Calling Stop on a listener that is not listening does nothing.
        if (_listener!.IsListening)
            _listener.Stop();
    }
}
