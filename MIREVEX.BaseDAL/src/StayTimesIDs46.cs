using MIREVEX.Localizer;

/// <summary>
/// Stay time options
/// </summary>
public enum StayTimesIDs46
{
    Disabled = 0,

    ACGIH = 1,

    NavyPHEL = 2,

    Marine = 3,

    EPRI = 4
}
