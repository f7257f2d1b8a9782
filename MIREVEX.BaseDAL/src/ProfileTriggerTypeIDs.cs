/// <summary>
/// Trigger kinds numbered 1 to 9, so the default value 0 matches no member.
/// </summary>
public enum ProfileTriggerTypeIDs
{
    Level = 1,

    ExternalInput,

    ExternalOutputRunPause,

    ExternalOutputLevel1,

    ExternalOutputLevel2,

    OverallTWA,

    IntervalLavg,

    Curve,

    Delay
}
