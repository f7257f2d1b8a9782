/*
 * Noise curve rating methods, numbered from 1; a default 0 matches no member.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum SoundCurveMethodIDs : int
    {
        Tangency            = 1,
        ANSI_S12_2          = 2,
    }
}
