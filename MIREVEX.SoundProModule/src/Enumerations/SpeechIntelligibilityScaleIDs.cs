/*
 * Scales for reporting speech intelligibility, numbered from 1; a default 0 matches none.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum SpeechIntelligibilityScaleIDs : int
    {
        CIS = 1,
        STI = 2,
    }
}
