using System;
using System.Xml.Serialization;

namespace Daldevel.RemoteDesktopManager.Business
{
    public enum TimeBasedConnectionUsageDays
    {
        Inherited,
        DontUseTimeRestriction,
        AllDays,
        WeekDays,
        Weekend
    }

    public enum TimeBasedConnectionUsageHours
    {
        Inherited,
        AllDay,
        Custom
    }

    /// <summary>
    /// When an entry may be used: on which days and, with custom hours, from the start time of
    /// day to the end time of day (a window past midnight when the end comes first).
    /// </summary>
    public class TimeBasedUsageSettings
    {
        public TimeBasedConnectionUsageDays TimeBasedUsageDays { get; set; }

        public DateTime TimeBasedUsageEndTime { get; set; }

        public TimeBasedConnectionUsageHours TimeBasedUsageHours { get; set; }

        public DateTime TimeBasedUsageStartTime { get; set; }
    }

    /// <summary>
    /// The security settings of an entry.
    /// </summary>
    public class ConnectionSecurity
    {
        public TimeBasedUsageSettings TimeBasedUsage { get; set; } = new TimeBasedUsageSettings();

        [XmlIgnore]
        public TimeBasedConnectionUsageDays TimeBasedUsageDays => this.TimeBasedUsage.TimeBasedUsageDays;

        /// <summary>
        /// A copy of the entry's own usage window.
        /// </summary>
        public TimeBasedUsageSettings TimeBasedUsageSetting()
        {
            TimeBasedUsageSettings own = this.TimeBasedUsage;
            return new TimeBasedUsageSettings { TimeBasedUsageDays = own.TimeBasedUsageDays, TimeBasedUsageHours = own.TimeBasedUsageHours, TimeBasedUsageStartTime = own.TimeBasedUsageStartTime, TimeBasedUsageEndTime = own.TimeBasedUsageEndTime };
        }
    }

    /// <summary>
    /// The settings that the data source applies to all its entries.
    /// </summary>
    public class SystemSettings
    {
        public bool EnableConnectionAfterExpiration { get; set; }

        /// <summary>
        /// The time zone whose clock the usage windows follow.
        /// </summary>
        public string UsageTimeZoneId { get; set; } = TimeZoneInfo.Local.Id;

        public TimeZoneInfo TimeBasedUsageSetting()
        {
            return TimeZoneInfo.FindSystemTimeZoneById(this.UsageTimeZoneId);
        }
    }

    public static class UsageWindow
    {
        /// <summary>
        /// Whether the window is open at the time, read on the clock of the time zone (of this
        /// machine when offline). Without a day rule it is always open.
        /// </summary>
        public static bool IsCurrentlyAvailable(TimeBasedUsageSettings settings, TimeZoneInfo timeZone, DateTime utcNow, bool offline)
        {
            DateTime now = TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind(utcNow, DateTimeKind.Utc), offline ? TimeZoneInfo.Local : timeZone);
            bool weekend = now.DayOfWeek == DayOfWeek.Saturday || now.DayOfWeek == DayOfWeek.Sunday;
            switch (settings.TimeBasedUsageDays)
            {
                case TimeBasedConnectionUsageDays.WeekDays when weekend:
                case TimeBasedConnectionUsageDays.Weekend when !weekend:
                    return false;
                case TimeBasedConnectionUsageDays.Inherited:
                case TimeBasedConnectionUsageDays.DontUseTimeRestriction:
                    return true;
            }

            if (settings.TimeBasedUsageHours != TimeBasedConnectionUsageHours.Custom)
            {
                return true;
            }

            TimeSpan start = settings.TimeBasedUsageStartTime.TimeOfDay;
            TimeSpan end = settings.TimeBasedUsageEndTime.TimeOfDay;
            TimeSpan time = now.TimeOfDay;
            return start <= end ? time >= start && time < end : time >= start || time < end;
        }
    }
}
