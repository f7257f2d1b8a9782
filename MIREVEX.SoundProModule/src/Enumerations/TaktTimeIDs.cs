/*
 * Positions in the Takt time list of the setup panel that switch the meter's Takt maximal
 * interval from its default to 3 or 5 seconds.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum TaktTimeIDs : int
    {
        DisableThreeSeconds = 1,
        DisableFiveSeconds  = 2
    }
}
