namespace MIREVEX.BaseDAL.Enumerations
{
    public enum BandwidthIDs
    {
        OFF = 1,

        /// <summary>
        /// 1/1 Octave
        /// </summary>
        Octave1_1 = 2,

        /// <summary>
        /// 1/3 Octave
        /// </summary>
        Octave1_3 = 3,

        LevelMeter = 4,

        FFT = 5,

        Speech = 6,

        /// <summary>
        /// Option for SLM208L, which doesn't fit to either Duo or BSWA filter bank
        /// </summary>
        Reverb = 7,
    }
}
