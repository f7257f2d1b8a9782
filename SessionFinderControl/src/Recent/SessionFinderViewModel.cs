/*
 * Enums for filtering recent sessions: which timestamp gives a session's age, and which age window
 * to apply.
 */
using System.Windows;

using MIREVEX.CommonClasses;
using MIREVEX.BaseDAL;
using MIREVEX.Localizer;
using MIREVEX.ModuleManager;
using BralaNex.Diagnostics;

namespace SessionFinderControl.Recent
{
    public enum AgeFields
    {
        FileCreationTime = 0,
        StartTime
    }

    public enum AgeFilters
    {
        LessThan1HourOld = 0,
        LessThan1DayOld,
        LessThan1WeekOld,
        LessThan1MonthOld,
        LessThan1YearOld,
        All
    }
}
