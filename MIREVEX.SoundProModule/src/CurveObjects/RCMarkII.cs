/*
 * Rates a nine-band measurement from 16 Hz to 4 kHz by the mean of its 500, 1000 and 2000 Hz
 * levels rather than by curve fitting, then judges its spectral balance against the chosen curve.
 * GetNoncomplianceResults and LimitCurves each start from the EvalCurve choice, the found curve,
 * or the last curve as a fallback. Each then computes three group deviations (low, mid and high,
 * three bands each) from the measured-minus-curve differences. The output is a text rating with a
 * balance tag and a quality index, plus three shifted limit segments for plotting.
 */
using System;
using System.Linq;

namespace MIREVEX.SoundProModule.CurveObjects
{
    public class RCMarkII : CurveBase
    {
        private static readonly double[] _filters;

        static RCMarkII()
        {
            _filters = new double[] { 16, 31.5, 63, 125, 250, 500, 1000, 2000, 4000 };
        }

        public RCMarkII()
        {
            // Start index 0 maps measured values 0–8 straight onto the nine bands, so at least
            // nine values are needed.
            UserDataStartIndex = 0;
            // Each curve is the first curve raised by its rating minus 25 at every band. Its 1000
            // Hz point equals the rating, and its tag holds the rating that FindCurve compares
            // with the rounded band mean.
            AddCurve("RC 25", new double[] { 50, 50, 45, 40, 35, 30, 25, 20, 15 }, true, 25);
            AddCurve("RC 26", new double[] { 51, 51, 46, 41, 36, 31, 26, 21, 16 }, false, 26);
            AddCurve("RC 27", new double[] { 52, 52, 47, 42, 37, 32, 27, 22, 17 }, false, 27);
            AddCurve("RC 28", new double[] { 53, 53, 48, 43, 38, 33, 28, 23, 18 }, false, 28);
            AddCurve("RC 29", new double[] { 54, 54, 49, 44, 39, 34, 29, 24, 19 }, false, 29);
            AddCurve("RC 30", new double[] { 55, 55, 50, 45, 40, 35, 30, 25, 20 }, true, 30);
            AddCurve("RC 31", new double[] { 56, 56, 51, 46, 41, 36, 31, 26, 21 }, false, 31);
            AddCurve("RC 32", new double[] { 57, 57, 52, 47, 42, 37, 32, 27, 22 }, false, 32);
            AddCurve("RC 33", new double[] { 58, 58, 53, 48, 43, 38, 33, 28, 23 }, false, 33);
            AddCurve("RC 34", new double[] { 59, 59, 54, 49, 44, 39, 34, 29, 24 }, false, 34);
            AddCurve("RC 35", new double[] { 60, 60, 55, 50, 45, 40, 35, 30, 25 }, true, 35);
            AddCurve("RC 36", new double[] { 61, 61, 56, 51, 46, 41, 36, 31, 26 }, false, 36);
            AddCurve("RC 37", new double[] { 62, 62, 57, 52, 47, 42, 37, 32, 27 }, false, 37);
            AddCurve("RC 38", new double[] { 63, 63, 58, 53, 48, 43, 38, 33, 28 }, false, 38);
            AddCurve("RC 39", new double[] { 64, 64, 59, 54, 49, 44, 39, 34, 29 }, false, 39);
            AddCurve("RC 40", new double[] { 65, 65, 60, 55, 50, 45, 40, 35, 30 }, true, 40);
            AddCurve("RC 41", new double[] { 66, 66, 61, 56, 51, 46, 41, 36, 31 }, false, 41);
            AddCurve("RC 42", new double[] { 67, 67, 62, 57, 52, 47, 42, 37, 32 }, false, 42);
            AddCurve("RC 43", new double[] { 68, 68, 63, 58, 53, 48, 43, 38, 33 }, false, 43);
            AddCurve("RC 44", new double[] { 69, 69, 64, 59, 54, 49, 44, 39, 34 }, false, 44);
            AddCurve("RC 45", new double[] { 70, 70, 65, 60, 55, 50, 45, 40, 35 }, true, 45);
            AddCurve("RC 46", new double[] { 71, 71, 66, 61, 56, 51, 46, 41, 36 }, false, 46);
            AddCurve("RC 47", new double[] { 72, 72, 67, 62, 57, 52, 47, 42, 37 }, false, 47);
            AddCurve("RC 48", new double[] { 73, 73, 68, 63, 58, 53, 48, 43, 38 }, false, 48);
            AddCurve("RC 49", new double[] { 74, 74, 69, 64, 59, 54, 49, 44, 39 }, false, 49);
            AddCurve("RC 50", new double[] { 75, 75, 70, 65, 60, 55, 50, 45, 40 }, true, 50);
        }

        public override double IdealMinimum
        {
            get
            {
                return 0;
            }
        }

        public override double IdealMaximum
        {
            get
            {
                return 90;
            }
        }

        public override double[] Filters
        {
            get { return _filters; }
        }

        /// <summary>
        /// Finds and returns the curve whose rating matches the PSIL of the userData.
        /// </summary>
        /// <returns></returns>
        public override Curve FindCurve()
        {
            int psil;

            try
            {
                // CalculatePSIL throws on short data, and any exception here turns into a null
                // result.
                psil = CalculatePSIL();
            }
            catch
            {
                return null;
            }

            // Returns the curve whose tag equals the mean, or the first curve (RC 25) when the
            // mean is below that curve's tag. A mean above 50 finds nothing and gives null.
            // Example: 500, 1000 and 2000 Hz at 40, 35 and 31 average 35.33, which becomes 35 and
            // selects RC 35. EvalCurve is not consulted here.
            for (int i = 0; i < _curves.Count; i++)
            {
                Curve curve = _curves[i];
                if (Convert.ToInt32(curve.Tag) == psil)
                {
                    return curve;
                }
                else if (i == 0 && Convert.ToInt32(curve.Tag) > psil)
                {
                    return curve;
                }
            }

            return null;
        }

        public override string[] GetNoncomplianceResults()
        {
            Curve curve;
            string nonCompMessg = string.Empty;
            // With a fixed EvalCurve, the message gets no curve name and starts directly with the
            // bracketed tag. Otherwise the found curve's name leads. If no curve is found, RC 50
            // supplies the deviations and no name is added.
            if (_evalCurveIndex > -1)
            {
                curve = _curves[_evalCurveIndex];
            }
            else
            {
                curve = FindCurve();
                if (curve != null)
                {
                    nonCompMessg = curve.Name;
                }
                else
                {
                    curve = _curves[_curves.Count - 1];
                }
            }

            // Needs nine values from the start index. LF covers 16, 31.5 and 63 Hz, MF covers 125,
            // 250 and 500 Hz, and HF covers 1000, 2000 and 4000 Hz. Each is the energy average of
            // measured minus curve level.
            double LF = CalculateSpectralDeviation(_userData[_userDataStartIndex] - curve.Values[0], _userData[_userDataStartIndex + 1] - curve.Values[1], _userData[_userDataStartIndex + 2] - curve.Values[2]);
            double MF = CalculateSpectralDeviation(_userData[_userDataStartIndex + 3] - curve.Values[3], _userData[_userDataStartIndex + 4] - curve.Values[4], _userData[_userDataStartIndex + 5] - curve.Values[5]);
            double HF = CalculateSpectralDeviation(_userData[_userDataStartIndex + 6] - curve.Values[6], _userData[_userDataStartIndex + 7] - curve.Values[7], _userData[_userDataStartIndex + 8] - curve.Values[8]);

            double QAI = CalculateQAI(LF, MF, HF);

            // A spread of 5 or less is tagged N. In that case, and when LF is the largest
            // deviation, a 16 or 31.5 Hz level above 75 adds LFVA; otherwise a level above 65 adds
            // LFVB. Example: RC 35 with a spread of 3 and a 31.5 Hz level of 70 gives "RC
            // 35(N,LFVB)".
            if (QAI <= 5)
            {
                nonCompMessg += "(N";
                if (_userData[_userDataStartIndex] > 75 || _userData[_userDataStartIndex + 1] > 75)
                {
                    nonCompMessg += ",LFVA";
                }
                else if (_userData[_userDataStartIndex] > 65 || _userData[_userDataStartIndex + 1] > 65)
                {
                    nonCompMessg += ",LFVB";
                }
                nonCompMessg += ")";
            }
            else if (LF > MF && LF > HF)
            {
                if (_userData[_userDataStartIndex] > 75 || _userData[_userDataStartIndex + 1] > 75)
                {
                    nonCompMessg += "(LFVA)";
                }
                else if (_userData[_userDataStartIndex] > 65 || _userData[_userDataStartIndex + 1] > 65)
                {
                    nonCompMessg += "(LFVB)";
                }
                else
                {
                    nonCompMessg += "(LF)";
                }
            }
            else if (MF > LF && MF > HF)
            {
                nonCompMessg += "(MF)";
            }
            else
            {
                nonCompMessg += "(HF)";
            }
            
            return new string[] { nonCompMessg,
                                  string.Format("QAI = {0:0.0}", QAI)};
        }

        public override bool ComplianceValid
        {
            get { return true; }
        }

        public override bool DrawLinesAsCurve
        {
            get { return false; }
        }

        public override bool HasLimitCurves
        {
            get
            {
                return true;
            }
        }

        public override LimitCurve[] LimitCurves
        {
            get
            {
                // The list is cleared on every read. Without this, each read would append three
                // more segments.
                _limitCurves.Clear();
                Curve cv = (_evalCurveIndex > -1)
                    ? _curves[_evalCurveIndex]
                    : FindCurve();

                if (cv == null)
                {
                    cv = _curves[_curves.Count - 1];
                }

                double LF = CalculateSpectralDeviation(_userData[_userDataStartIndex] - cv.Values[0], _userData[_userDataStartIndex + 1] - cv.Values[1], _userData[_userDataStartIndex + 2] - cv.Values[2]);
                double MF = CalculateSpectralDeviation(_userData[_userDataStartIndex + 3] - cv.Values[3], _userData[_userDataStartIndex + 4] - cv.Values[4], _userData[_userDataStartIndex + 5] - cv.Values[5]);
                double HF = CalculateSpectralDeviation(_userData[_userDataStartIndex + 6] - cv.Values[6], _userData[_userDataStartIndex + 7] - cv.Values[7], _userData[_userDataStartIndex + 8] - cv.Values[8]);

                // Each segment is the curve's three group points raised by that group's deviation.
                // Offset 0, 3 or 6 is the band index where the segment starts, and the name
                // carries the deviation in fixed-point form.
                AddLimitCurve("LF " + LF.ToString("F"),
                    new double[] { cv.Values[0] + LF, cv.Values[1] + LF, cv.Values[2] + LF }, 0);

                AddLimitCurve("MF " + MF.ToString("F"),
                    new double[] { cv.Values[3] + MF, cv.Values[4] + MF, cv.Values[5] + MF }, 3);

                AddLimitCurve("HF " + HF.ToString("F"),
                    new double[] { cv.Values[6] + HF, cv.Values[7] + HF, cv.Values[8] + HF }, 6);

                return base.LimitCurves;
            }
        }

        /// <summary>
        /// Calculate the PSIL from the 500, 1000 and 2000 Hz bands.
        /// </summary>
        /// <returns>Returns an int value representing the PSIL.</returns>
        private int CalculatePSIL()
        {
            // Fewer than nine values from the start index throws, and FindCurve turns that into
            // null.
            if (_userData.Length - _userDataStartIndex < Filters.Length)
            {
                throw new Exception("Invalid data length");
            }
            // Averages indexes 5, 6 and 7 (500, 1000 and 2000 Hz) and rounds the result to one
            // decimal. Convert.ToInt32 then rounds to the nearest integer, sending halves to the
            // even one. So 35, 34 and 34.5 average 34.5 and give 34, while a mean of 35.5 would
            // give 36.
            int psil = Convert.ToInt32(Math.Round((_userData[_userDataStartIndex + 5] + _userData[_userDataStartIndex + 6] + _userData[_userDataStartIndex + 7]) / 3, 1));

            return psil;
        }

        private double CalculateSpectralDeviation(double val1, double val2, double val3)
        {
            // Converts each dB difference to energy, averages the three and converts back.
            // Differences of 3, 0 and -3 give (1.995 + 1 + 0.501) / 3 = 1.165, and 10·log10 of
            // that is about 0.66 dB. Three equal differences return that same value.
            double et = (Math.Pow(10, val1 / 10) +
                         Math.Pow(10, val2 / 10) +
                         Math.Pow(10, val3 / 10));

            return 10 * Math.Log10(et / 3);
        }

        private double CalculateQAI(double LF, double MF, double HF)
        {
            double minValue = 0;
            double maxValue = 0;

            if (LF <= MF && LF <= HF)
            {
                minValue =  LF;
            }
            else if (MF <= LF && MF <= HF)
            {
                minValue =  MF;
            }
            else
            {
                minValue =  HF;
            }

            if (LF >= MF && LF >= HF)
            {
                maxValue = LF;
            }
            else if (MF >= LF && MF >= HF)
            {
                maxValue = MF;
            }
            else
            {
                maxValue = HF;
            }

            // The result is the spread between the largest and smallest deviation; LF 4, MF 1 and
            // HF -2 give 6.
            return maxValue - minValue;
            
        }
    }
}
