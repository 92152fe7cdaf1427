using System;
using System.ComponentModel;
using AlbeDor.UI.Strings;

namespace AlbeDor.Model.Enums
{
    /// <summary>
    /// The days a schedule item starts on, one flag per day. No day at all (NONE, SpecifiedDate)
    /// means the item starts on the dates listed in it instead. The parts of the program name the
    /// same values differently, hence the aliases: MON, Mon and Monday are one flag, WorkDays and
    /// Weekdays Monday to Friday, ALL, EveryDay, Everyday and Always the whole week.
    /// </summary>
    [Flags]
    public enum WeekDays
    {
        [Description(nameof(UiStrings.Never))]
        NONE = 0,
        SpecifiedDate = NONE,
        Never = NONE,

        [Description("Mon")]
        MON = 1 << 0,
        [Description("Tue")]
        TUE = 1 << 1,
        [Description("Wed")]
        WED = 1 << 2,
        [Description("Thu")]
        THU = 1 << 3,
        [Description("Fri")]
        FRI = 1 << 4,
        [Description("Sat")]
        SAT = 1 << 5,
        [Description("Sun")]
        SUN = 1 << 6,

        Mon = MON,
        Tue = TUE,
        Wed = WED,
        Thu = THU,
        Fri = FRI,
        Sat = SAT,
        Sun = SUN,

        Monday = MON,
        Tuesday = TUE,
        Wednesday = WED,
        Thursday = THU,
        Friday = FRI,
        Saturday = SAT,
        Sunday = SUN,

        WorkDays = MON | TUE | WED | THU | FRI,
        Weekdays = WorkDays,
        WeekendDays = SAT | SUN,
        Weekend = WeekendDays,

        [Description(nameof(UiStrings.Always))]
        ALL = WorkDays | WeekendDays,
        EveryDay = ALL,
        Everyday = ALL,
        Always = ALL,
    }
}
