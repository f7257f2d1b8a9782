/*
 * Keeps a single 33-band third-octave reference curve, either all zeros or built from meter
 * integers given in tenths of a dB. FindCurve returns that curve only when no user value lies
 * above it. It accepts either all 33 bands or 11 values compared with every third band.
 */
using System;

namespace MIREVEX.SoundProModule.CurveObjects
{
    /// <summary>
    /// Meter Preference Curve Object that handles all the information for a given Meter Preference Curve.
    /// </summary>
    public class Captured : CurveBase
    {
        private const int DATA_LENGTH = 33;
        /// <summary>
        /// 11 values times a stride of 3 cover the 33 bands.
        /// </summary>
        private const int ONE_THIRD_DATA_LENGTH = 11;

        private static readonly double[] _filters = new double[]
        {
            12.5, 16, 20, 25, 31.5, 40, 50, 63, 80, 100,
            125, 160, 200, 250, 315, 400, 500,
            630, 800, 1000, 1250, 1600, 2000, 2500, 3150,
            4000, 5000, 6300, 8000, 10000, 12500, 16000, 20000
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="Captured"/> class with default data.
        /// </summary>
        public Captured()
        {
            UserDataStartIndex = 0;
            AddCurve("Meter Default", new double[DATA_LENGTH], true, 0);
        }

        public Captured(int[] data)
        {
            UserDataStartIndex = 0;

            // With any other length, no curve is added.
            if(data.Length == DATA_LENGTH)
            {
                double[] dblData = new double[DATA_LENGTH];
                for(int i = 0; i < DATA_LENGTH; ++i)
                {
                    // Integers are tenths of a dB: 653 becomes 65.3.
                    dblData[i] = Convert.ToDouble(data[i]) / 10;
                }

                AddCurve("Captured", dblData, true, 0);
            }
        }

        public override Curve FindCurve()
        {
            if (_curves.Count == 0)
                return null;

            Curve curve = _curves[0];

            if (_userData.Length != ONE_THIRD_DATA_LENGTH && _userData.Length != DATA_LENGTH)
                return null;

            // With 11 values, user value i is compared with curve band 3i. Value 0 maps to 12.5
            // Hz, value 1 to 25 Hz, and value 10 to 12500 Hz. UserDataStartIndex is not used here.
            int multiplier = _userData.Length == ONE_THIRD_DATA_LENGTH ? 3 : 1;

            for (int i = 0, j = 0; i < _userData.Length; i++, j += multiplier)
            {
                // Any single band above the curve rejects it; a value equal to the curve still
                // passes.
                if (_userData[i] > curve.Values[j])
                    return null;
            }

            return curve;
        }

        /// <summary>
        /// Gets the minimum possible dB.
        /// </summary>
        public override double IdealMinimum
        {
            get { return -10; }
        }

        /// <summary>
        /// Gets the maximum possible dB.
        /// </summary>
        public override double IdealMaximum
        {
            get { return 120; }
        }

        /// <summary>
        /// Gets the 1/3rd band octave filters that should be used.
        /// </summary>
        public override double[] Filters
        {
            get { return _filters; }
        }
    }
}
