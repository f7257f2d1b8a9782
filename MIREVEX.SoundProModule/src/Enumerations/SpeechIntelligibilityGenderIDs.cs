/*
 * Gender choices for speech intelligibility settings, numbered from 1, with Other as 3.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum SpeechIntelligibilityGenderIDs : int
    {
        Male                = 1,
        Female              = 2,
        Other               = 3
    }
}
