/*
 * Noise curve modes, with Off as an explicit member at 3 rather than 0.
 */
namespace MIREVEX.SoundProModule.Enumerations
{
    public enum SoundCurveModeIDs : int
    {
        Survey              = 1,
        Evaluation          = 2,
        Off                 = 3
    }
}
