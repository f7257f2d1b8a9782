/*
 * The NoisePro model a configuration is meant for (kept in saved profiles by number).
 */
namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    public enum NoiseProModelType
    {
        NoiseProSE,
        NoiseProDL,
        NoiseProDLX,
        NoiseProDLX_1
    }
}
