/*
 * Speech intelligibility methods, numbered 1 to 3; a default 0 matches none.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum SpeechIntelligibilityMethodIDs : int
    {
        STI_PA = 1,
        RASTI = 2,
        STI_FULL = 3,
    }
}
