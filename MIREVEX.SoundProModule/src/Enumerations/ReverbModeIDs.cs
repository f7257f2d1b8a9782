/*
 * Reverberation modes (SLM, single octave or third octave), numbered from 1.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum ReverbModeIDs : int
    {
        SLM                 = 1,
        SingleOctave        = 2,
        ThirdOctave         = 3
    }

}
