/*
 * Declares colour scheme choices, a click handler signature, and a contract for accumulating
 * timestamped, filtered values into one combined spectral result.
 */
using System;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// Unnumbered members count up from zero, so GRAYSCALE is 2.
    /// </summary>
    public enum COLOR_SCHEME : int
    {
        RAINBOW = 0,
        COLOR_PEAKS,
        GRAYSCALE,
        BLACK_BODY,
        UV
    };

    public delegate void CustomClickEvent(object sender, EventArgs e);

    public interface ISpectralDataCombiner
    {
        //called to clear
        void Clear();

        //called to add a value
        bool Accumlate(DateTime timestamp, double value, int tickCount, BaseDAL.Enumerations.FilterIDs filterID);

        //called to get the combined value
        SpectralResults GetValue();

        //how many times have I averaged
        int SamplesPerPoint { get; }
    }
}
