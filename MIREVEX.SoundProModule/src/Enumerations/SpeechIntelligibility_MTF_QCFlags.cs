/*
 * Quality flags with one bit per named case, so any set of failures packs into one int.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum SpeechIntelligibility_MTF_QCFlags : int
    {
        /// <summary>
        /// Bits 0 to 6 cover each band once, and bits 7 to 13 cover them again with larger w
        /// values; Bad_125Hz_w1Hz | Bad_125Hz_w5Hz is 0x81.
        /// </summary>
        Bad_125Hz_w1Hz      = (1 << 0),
        Bad_250Hz_w1Hz      = (1 << 1),
        Bad_500Hz_w0_63Hz   = (1 << 2),
        Bad_1000Hz_w2Hz     = (1 << 3),
        Bad_2000Hz_w1_25Hz  = (1 << 4),
        Bad_4000Hz_w0_8Hz   = (1 << 5),
        Bad_8000Hz_w2_5Hz   = (1 << 6),
        Bad_125Hz_w5Hz      = (1 << 7),
        Bad_250Hz_w5Hz      = (1 << 8),
        Bad_500Hz_w3_151Hz  = (1 << 9),
        Bad_1000Hz_w10Hz    = (1 << 10),
        Bad_2000Hz_w6_25Hz  = (1 << 11),
        Bad_4000Hz_w4Hz     = (1 << 12),
        Bad_8000Hz_w12_5Hz  = (1 << 13),
    }
}
