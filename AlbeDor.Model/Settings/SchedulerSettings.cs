using System.Collections.Generic;
using AlbeDor.CommonEntities.Settings;
using AlbeDor.CommonEntities.UniParams;

namespace AlbeDor.Model.Settings;

/// <summary>
/// Per-project scheduler state, stored inside the project: the schedule files of the project, the
/// one in use, and whether the scheduler was running when last saved (it resumes then).
/// </summary>
public class SchedulerSettings : BaseSetting
{
    public const string DefaultScheduleFile = "Schedule.lcsked";

    public SchedulerSettings()
    {
        Location = SettingsLocation.Project;
        Started = new BoolParam(nameof(Started), nameof(Started));
        SchedulerFile = new StringParam(nameof(SchedulerFile), nameof(SchedulerFile));
        ScheduleFiles = new ListStringParam(nameof(ScheduleFiles), nameof(ScheduleFiles));
        List.AddRange(new UniParam[]
        {
            Started,
            SchedulerFile,
            ScheduleFiles,
        });
        ToDefault();
        SubscriptionChanges();
    }

    public BoolParam Started { get; }
    public StringParam SchedulerFile { get; }
    public ListStringParam ScheduleFiles { get; }

    public override void ToDefault()
    {
        Started.Value = false;
        SchedulerFile.Value = DefaultScheduleFile;
        ScheduleFiles.Value = new List<string> { DefaultScheduleFile };
    }
}
