/*
 * Holds the noise rating curves NR-0 to NR-130, nine points each, matched in order to the octave
 * bands from 31.5 Hz to 8 kHz. Each band's level is a + b * NR with the band's published
 * coefficients. Data is rated with the base FindCurve, which returns the first (lowest) curve the
 * data fits under.
 */
namespace MIREVEX.SoundProModule.CurveObjects
{
    public class NR : CurveBase
    {
        private static readonly double[] _filters;
        private static readonly double[] _a = { 55.4, 35.5, 22.0, 12.0, 4.8, 0.0, -3.5, -6.1, -8.0 };
        private static readonly double[] _b = { 0.681, 0.790, 0.870, 0.930, 0.974, 1.000, 1.015, 1.025, 1.030 };

        static NR()
        {
            _filters = new double[] { 31.5, 63, 125, 250, 500, 1000, 2000, 4000, 8000 };
        }

        public NR()
        {
            // Start index 1 lines up measured value 1 with the 31.5 Hz point.
            UserDataStartIndex = 1;
            for (int rating = 0; rating <= 130; rating++)
            {
                double[] values = new double[_a.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    values[i] = System.Math.Round(_a[i] + _b[i] * rating, 1);
                }
                AddCurve("NR-" + rating, values, rating % 10 == 0, rating);
            }
        }

        public override double IdealMinimum
        {
            get { return 0; }
        }

        public override double IdealMaximum
        {
            get { return 140; }
        }

        public override double[] Filters
        {
            get { return _filters; }
        }
    }
}
