/*
 * Selects meter one or two, with MeterNone as the zero default for no selection.
 */
namespace MIREVEX.SoundProModule.Setup
{
    public enum SoundProMeter : int
    {
        MeterNone = 0,

        Meter1    = 1,
        Meter2    = 2
    }
}
