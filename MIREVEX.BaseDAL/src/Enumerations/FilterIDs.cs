/*
 * Numbers the filter choices a measurement can carry: zero for not specified, negative values for
 * meter, curve, external I/O, timed and slow entries, 1 for OFF, then bands, broadband A weighting
 * and an illuminant.
 */
using MIREVEX.Localizer;

namespace MIREVEX.BaseDAL.Enumerations
{
    /// <summary>
    /// Filter IDs
    /// </summary>
    public enum FilterIDs
    {
        #region Constants

        /// <summary>
        /// Filter ID is not relevant or not yet specified.
        /// </summary>
        NotSpecified = 0,

        /// <summary>
        /// Negative IDs run from -1 down to -6 and never overlap the positive band range.
        /// </summary>
        Meter1 = -1,

        Meter2 = -2,

        Curve= -3,

        ExternalIO = -4,

        Timed = -5,

        Slow = -6,

        OFF = 1,

        /// <summary>
        /// Hz12_5 through Hz20000 take the contiguous values 2 to 34, so Hz1000 is 21.
        /// </summary>
        Hz12_5 = 2,

        Hz16,

        Hz20,

        Hz25,

        Hz31_5,

        Hz40,

        Hz50,

        Hz63,

        Hz80,

        Hz100,

        Hz125,

        Hz160,

        Hz200,

        Hz250,

        Hz315,

        Hz400,

        Hz500,

        Hz630,

        Hz800,

        Hz1000,

        Hz1250,

        Hz1600,

        Hz2000,

        Hz2500,

        Hz3150,

        Hz4000,

        Hz5000,

        Hz6300,

        Hz8000,

        Hz10000,

        Hz12500,

        Hz16000,

        Hz20000,

        /// <summary>
        /// Hz_8 to Hz10 come after Hz20000 with values 35 to 46, so the numeric order differs from
        /// the order of the frequencies in the names.
        /// </summary>
        Hz_8,

        Hz1,

        Hz1_3,

        Hz1_6,

        Hz2,

        Hz2_5,

        Hz3_1,

        Hz4,

        Hz5,

        Hz6_3,

        Hz8,

        Hz10,

        /// <summary>
        /// A-weighted broadband.
        /// </summary>
        A_Weighting,

        /// <summary>
        /// Illuminant A.
        /// </summary>
        ILLUM_A
        #endregion
    }
}
