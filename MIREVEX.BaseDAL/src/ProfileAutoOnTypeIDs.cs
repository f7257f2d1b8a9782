/// <summary>
/// The auto on type id.
/// </summary>
public enum ProfileAutoOnTypeIDs
{
    Date = 1,

    DayOfWeek,

    TimedRun,

    /// <summary>
    /// LevelTriggered
    /// </summary>
    LevelTriggered
}
