/*
 * Feature codes held in a long, one bit each, so a meter's features combine into one mask.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum FeatureCodesIDs : long
    {
        /// <summary>
        /// For example, Octave_1_3 | Logging gives 0x06.
        /// </summary>
        Octave_1_1          = 0x00000001,
        Octave_1_3          = 0x00000002,
        Logging             = 0x00000004,
        Type1               = 0x00000008,
        DigitalPreamp       = 0x00000010,
        SpeechIntelligibility = 0x00000020,
        Reverb              = 0x00000040,
        FFT                 = 0x00000080,
        SoundCurves         = 0x00000100,
    }
}
