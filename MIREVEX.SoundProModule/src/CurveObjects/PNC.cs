/*
 * Holds the preferred noise criterion curves PNC-15 to PNC-65, nine points each, matched in order
 * to the octave bands from 31.5 Hz to 8 kHz. The published curves come in steps of five; the
 * curves between them are interpolated band by band. Data is rated with the base FindCurve, which
 * returns the first (lowest) curve the data fits under.
 */
namespace MIREVEX.SoundProModule.CurveObjects
{
    public class PNC : CurveBase
    {
        private static readonly double[] _filters;

        /// <summary>
        /// PNC-15, PNC-20 ... PNC-65: the band levels in dB from 31.5 Hz to 8 kHz.
        /// </summary>
        private static readonly double[][] _steps =
        {
            new double[] { 58, 43, 35, 28, 21, 15, 10, 8, 8 },
            new double[] { 59, 46, 39, 32, 26, 20, 15, 13, 13 },
            new double[] { 60, 49, 43, 37, 31, 25, 20, 18, 18 },
            new double[] { 61, 52, 46, 41, 35, 30, 25, 23, 23 },
            new double[] { 62, 55, 50, 45, 40, 35, 30, 28, 28 },
            new double[] { 64, 59, 54, 50, 45, 40, 36, 33, 33 },
            new double[] { 67, 63, 58, 54, 50, 45, 41, 38, 38 },
            new double[] { 70, 66, 62, 58, 54, 50, 46, 43, 43 },
            new double[] { 73, 70, 66, 62, 59, 55, 51, 48, 48 },
            new double[] { 76, 73, 69, 66, 63, 59, 56, 53, 53 },
            new double[] { 79, 76, 73, 70, 67, 64, 61, 58, 58 }
        };

        static PNC()
        {
            _filters = new double[] { 31.5, 63, 125, 250, 500, 1000, 2000, 4000, 8000 };
        }

        public PNC()
        {
            // Start index 1 lines up measured value 1 with the 31.5 Hz point.
            UserDataStartIndex = 1;
            for (int rating = 15; rating <= 65; rating++)
            {
                int step = (rating - 15) / 5;
                double part = ((rating - 15) % 5) / 5.0;
                double[] low = _steps[step];
                double[] high = _steps[part > 0 ? step + 1 : step];
                double[] values = new double[low.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = System.Math.Round(low[i] + (high[i] - low[i]) * part, 1);
                }
                AddCurve("PNC-" + rating, values, rating % 5 == 0, rating);
            }
        }

        public override double IdealMinimum
        {
            get { return 0; }
        }

        public override double IdealMaximum
        {
            get { return 90; }
        }

        public override double[] Filters
        {
            get { return _filters; }
        }
    }
}
