using MIREVEX.Localizer;

/// <summary>
/// Stay time options
/// </summary>
public enum StayTimesIDs36
{
    Disabled = 0,

    ACGIH = 1,

    NavyPHEL = 2,

    EPRI = 3
}
