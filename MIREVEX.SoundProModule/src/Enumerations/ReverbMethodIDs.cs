/*
 * Reverberation measurement methods, numbered from 1, so a default 0 matches none.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum ReverbMethodIDs : int
    {
        InterruptedNoise    = 1,
        Impulse             = 2
    }
}
