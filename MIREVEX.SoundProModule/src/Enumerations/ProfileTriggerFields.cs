/*
 * The fields of a trigger record in a saved profile, in the order SaveProfileTrigger writes them;
 * GetProfileTrigger names its columns with them.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum ProfileTriggerFields
    {
        TriggerID,
        IsRunPause,
        IsLogicHigh,
        Enabled,
        LevelOn,
        LevelOff,
        LevelOnEnabled,
        LevelOffEnabled,
        FilterID,
        QS_ProfileID,
        TriggerTypeID,
        MeterNumber,
        FilterID2,
        CurveOn,
        CurveOff,
        DelayOnSeconds,
        TimedRunSeconds,
        TypeStartStop,
        Windowed
    }
}
