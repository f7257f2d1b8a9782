/*
 * Noise and audiometric curve types, numbered 1 to 9 in sequence; a default 0 value matches none
 * of them.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum SoundCurveTypeIDs : int
    {
        NC                  = 1,
        PNC                 = 2,
        NCB                 = 3,
        NR                  = 4,
        RC                  = 5,
        Capture             = 6,
        AudiometricANSI     = 7,
        AudiometricOSHA     = 8,
        AudiometricANSI13   = 9
    }

}
