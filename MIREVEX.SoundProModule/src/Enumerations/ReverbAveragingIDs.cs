/*
 * Reverberation averaging choices, numbered from 1, so a default 0 value matches no member.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum ReverbAveragingIDs: int
    {
        Measurement         = 1,
        Ensemble            = 2
    }
}
