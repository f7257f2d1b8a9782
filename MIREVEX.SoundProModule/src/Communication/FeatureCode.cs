/*
 * Meter feature codes, each a single bit, so several combine into one mask.
 */
namespace MIREVEX.SoundProModule.Communication
{
    public enum FeatureCode : int
    {
        SingleOctave    = 0x01,
        ThirdOctave     = 0x02,
        DataLogging     = 0x04,
        TypeOne         = 0x08
    }
}
