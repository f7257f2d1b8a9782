/*
 * Tags of the audiometric curves: the OSHA curve of the 1/1-octave scale and the nine ANSI curves
 * (three headphone kinds, each from 125, 250 or 500 Hz).
 */
namespace MIREVEX.SoundProModule.CurveObjects
{
    public enum CurveType
    {
        OSHA11,
        ANSI11,
        ANSI12,
        ANSI13,
        ANSI14,
        ANSI15,
        ANSI16,
        ANSI17,
        ANSI18,
        ANSI19
    }
}
