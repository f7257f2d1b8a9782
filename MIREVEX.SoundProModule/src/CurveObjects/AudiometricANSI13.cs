/*
 * Holds nine fixed limit curves over the same 19 third-octave filter centres and tests measured
 * readings against one of them. FindCurve takes the selected curve, or the first curve when none
 * is selected. It walks the readings from the user-data offset in step with the filters and skips
 * every filter whose mask is false. It returns that curve only when every checked reading is at or
 * below its limit, and null when any reading is above it or too few readings follow the offset.
 */
namespace MIREVEX.SoundProModule.CurveObjects
{
    /// <summary>
    /// Audiometric ANSI class.
    /// </summary>
    public class AudiometricANSI13 : CurveBase
    {
        /// <summary>
        /// These hold the same 19 positions, in the same order, as every curve below, so index i
        /// means the same frequency everywhere.
        /// </summary>
        private static readonly double[] _filters;
        private static readonly bool[] _filterMasks;

        /// <summary>
        /// Initializes static members of the <see cref="AudiometricANSI13"/> class.
        /// </summary>
        static AudiometricANSI13()
        {
            _filters = new[] { 125.0, 160, 200, 250, 315, 400, 500, 630, 800, 1000, 1250, 1600, 2000, 2500, 3150, 4000, 5000, 6300, 8000 };
            // Eleven filters are checked; the false positions are exactly where every curve holds
            // 0, so those zeros never act as limits.
            _filterMasks = new[] { true, false, false, true, false, false, true, false, true, true, false, true, true, false, true, true, false, true, true };
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AudiometricANSI13"/> class.
        /// </summary>
        public AudiometricANSI13()
        {
            UserDataStartIndex = 10;

            // Curves within a group differ only at 125 Hz and 250 Hz; the order of these calls
            // gives selection indices 0 to 8.
            AddCurve("Ears not covered 125-8k Hz", new[] { 24.0, 0, 0, 16, 0, 0, 11, 0, 10, 8, 0, 9, 9, 0, 8, 6, 0, 8, 9 });
            AddCurve("Ears not covered 250-8k Hz", new[] { 30.0, 0, 0, 16, 0, 0, 11, 0, 10, 8, 0, 9, 9, 0, 8, 6, 0, 8, 9 });
            AddCurve("Ears not covered 500-8k Hz", new[] { 39.0, 0, 0, 25, 0, 0, 11, 0, 10, 8, 0, 9, 9, 0, 8, 6, 0, 8, 9 });

            AddCurve("Supra-aural phone 125-8k Hz", new[] { 30.0, 0, 0, 20, 0, 0, 16, 0, 19, 21, 0, 25, 29, 0, 33, 32, 0, 32, 32 });
            AddCurve("Supra-aural phone 250-8k Hz", new[] { 34.0, 0, 0, 20, 0, 0, 16, 0, 19, 21, 0, 25, 29, 0, 33, 32, 0, 32, 32 });
            AddCurve("Supra-aural phone 500-8k Hz", new[] { 44.0, 0, 0, 30, 0, 0, 16, 0, 19, 21, 0, 25, 29, 0, 33, 32, 0, 32, 32 });

            AddCurve("Insert phone 125-8k Hz", new[] { 54.0, 0, 0, 48, 0, 0, 45, 0, 44, 42, 0, 43, 44, 0, 46, 45, 0, 48, 51 });
            AddCurve("Insert phone 250-8k Hz", new[] { 62.0, 0, 0, 48, 0, 0, 45, 0, 44, 42, 0, 43, 44, 0, 46, 45, 0, 48, 51 });
            AddCurve("Insert phone 500-8k Hz", new[] { 73.0, 0, 0, 59, 0, 0, 45, 0, 44, 42, 0, 43, 44, 0, 46, 45, 0, 48, 51 });
            
        }

        /// <summary>
        /// Gets the filter masks.
        /// </summary>
        public override bool[] FilterMasks
        {
            // Returns the shared static array itself, so every instance sees the same masks.
            get { return _filterMasks; }
        }

        /// <summary>
        /// Gets the ideal minimum.
        /// </summary>
        public override double IdealMinimum
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the ideal maximum.
        /// </summary>
        public override double IdealMaximum
        {
            get { return 90; }
        }

        /// <summary>
        /// Gets the filters.
        /// </summary>
        public override double[] Filters
        {
            get { return _filters; }
        }

        /// <summary>
        /// Finds the curve.
        /// </summary>
        /// <returns></returns>
        public override Curve FindCurve()
        {
            // An index of -1 falls back to curve 0, "Ears not covered 125-8k Hz".
            int curveIndex = (_evalCurveIndex == -1) ? 0 : _evalCurveIndex;
            Curve curve = _curves[curveIndex];

            // Make sure we have enough data.
            if (_userData.Length - _userDataStartIndex < curve.Values.Length)
                return null;

            // Check to see if we met criteria.
            bool[] thisMasks = FilterMasks;
            // Reading i is taken from offset plus i, and a reading equal to the limit passes. For
            // example, 24 at 125 Hz against curve 0 passes, while 24.5 returns null.
            for (int i = 0; i < curve.Values.Length; i++)
            {
                // Skip if we dont care about filter.
                if (!thisMasks[i])
                    continue;

                // Verify curve value is not smaller than user reading.
                if (_userData[i + _userDataStartIndex] > curve.Values[i])
                    return null;
            }

            // Reached only when all eleven masked-in readings are at or below this curve.
            return curve;
        }
    }
}
