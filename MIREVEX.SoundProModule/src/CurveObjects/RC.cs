/*
 * Holds the room-criterion curve family RC 20 to RC 55 and rates a measured ten-band spectrum
 * against it. The measured spectrum's mid-band average picks a curve. That curve then yields the
 * rumble and hiss limit lines, and the fixed RVa and RVb lines are added beside them.
 * GetNoncomplianceResults applies the same choice and checks the measured spectrum against each
 * line. The curve is either the one set through _evalCurveIndex or the one FindCurve matches. If
 * neither gives a curve, the last curve, RC 55, is used.
 */
using System;

namespace MIREVEX.SoundProModule.CurveObjects
{
    public class RC : CurveBase
    {
        #region Class variables
        /// <summary>
        /// Band centre frequencies in Hz, shared by every instance. Index n here lines up with
        /// index n of each curve's values and of the measured data read from UserDataStartIndex.
        /// </summary>
        private static readonly double[] _filters;
        #endregion
        #region Constructors
        static RC()
        {
            _filters = new double[] {16, 31.5, 63.0, 125.0, 250.0, 500.0, 1000.0, 2000.0, 4000.0, 8000.0 };
        }

        /// <summary>
        /// Each curve has ten levels in dB, one per entry of _filters. Each step up raises every
        /// band by 1 dB. From RC 46 the 16 Hz band stays at 75, from RC 50 the 31.5 Hz band does
        /// too, and at RC 55 the 63 Hz band reaches 75. The third argument is true only for every
        /// fifth curve. The fourth argument equals the number in the curve's name.
        /// </summary>
        public RC()
        {
            this.UserDataStartIndex = 0;
            this.AddCurve("RC 20", new double[] { 50.0, 45.0, 40.0, 35.0, 30.0, 25.0, 20.0, 15.0, 10.0, 5.0 }, true, 20);
            this.AddCurve("RC 21", new double[] { 51.0, 46.0, 41.0, 36.0, 31.0, 26.0, 21.0, 16.0, 11.0, 6.0 }, false, 21);
            this.AddCurve("RC 22", new double[] { 52.0, 47.0, 42.0, 37.0, 32.0, 27.0, 22.0, 17.0, 12.0, 7.0 }, false, 22);
            this.AddCurve("RC 23", new double[] { 53.0, 48.0, 43.0, 38.0, 33.0, 28.0, 23.0, 18.0, 13.0, 8.0 }, false, 23);
            this.AddCurve("RC 24", new double[] { 54.0, 49.0, 44.0, 39.0, 34.0, 29.0, 24.0, 19.0, 14.0, 9.0 }, false, 24);
            this.AddCurve("RC 25", new double[] { 55.0, 50.0, 45.0, 40.0, 35.0, 30.0, 25.0, 20.0, 15.0, 10.0 }, true, 25);
            this.AddCurve("RC 26", new double[] { 56.0, 51.0, 46.0, 41.0, 36.0, 31.0, 26.0, 21.0, 16.0, 11.0 }, false, 26);
            this.AddCurve("RC 27", new double[] { 57.0, 52.0, 47.0, 42.0, 37.0, 32.0, 27.0, 22.0, 17.0, 12.0 }, false, 27);
            this.AddCurve("RC 28", new double[] { 58.0, 53.0, 48.0, 43.0, 38.0, 33.0, 28.0, 23.0, 18.0, 13.0 }, false, 28);
            this.AddCurve("RC 29", new double[] { 59.0, 54.0, 49.0, 44.0, 39.0, 34.0, 29.0, 24.0, 19.0, 14.0 }, false, 29);
            this.AddCurve("RC 30", new double[] { 60.0, 55.0, 50.0, 45.0, 40.0, 35.0, 30.0, 25.0, 20.0, 15.0 }, true, 30);
            this.AddCurve("RC 31", new double[] { 61.0, 56.0, 51.0, 46.0, 41.0, 36.0, 31.0, 26.0, 21.0, 16.0 }, false, 31);
            this.AddCurve("RC 32", new double[] { 62.0, 57.0, 52.0, 47.0, 42.0, 37.0, 32.0, 27.0, 22.0, 17.0 }, false, 32);
            this.AddCurve("RC 33", new double[] { 63.0, 58.0, 53.0, 48.0, 43.0, 38.0, 33.0, 28.0, 23.0, 18.0 }, false, 33);
            this.AddCurve("RC 34", new double[] { 64.0, 59.0, 54.0, 49.0, 44.0, 39.0, 34.0, 29.0, 24.0, 19.0 }, false, 34);
            this.AddCurve("RC 35", new double[] { 65.0, 60.0, 55.0, 50.0, 45.0, 40.0, 35.0, 30.0, 25.0, 20.0 }, true, 35);
            this.AddCurve("RC 36", new double[] { 66.0, 61.0, 56.0, 51.0, 46.0, 41.0, 36.0, 31.0, 26.0, 21.0 }, false, 36);
            this.AddCurve("RC 37", new double[] { 67.0, 62.0, 57.0, 52.0, 47.0, 42.0, 37.0, 32.0, 27.0, 22.0 }, false, 37);
            this.AddCurve("RC 38", new double[] { 68.0, 63.0, 58.0, 53.0, 48.0, 43.0, 38.0, 33.0, 28.0, 23.0 }, false, 38);
            this.AddCurve("RC 39", new double[] { 69.0, 64.0, 59.0, 54.0, 49.0, 44.0, 39.0, 34.0, 29.0, 24.0 }, false, 39);
            this.AddCurve("RC 40", new double[] { 70.0, 65.0, 60.0, 55.0, 50.0, 45.0, 40.0, 35.0, 30.0, 25.0 }, true, 40);
            this.AddCurve("RC 41", new double[] { 71.0, 66.0, 61.0, 56.0, 51.0, 46.0, 41.0, 36.0, 31.0, 26.0 }, false, 41);
            this.AddCurve("RC 42", new double[] { 72.0, 67.0, 62.0, 57.0, 52.0, 47.0, 42.0, 37.0, 32.0, 27.0 }, false, 42);
            this.AddCurve("RC 43", new double[] { 73.0, 68.0, 63.0, 58.0, 53.0, 48.0, 43.0, 38.0, 33.0, 28.0 }, false, 43);
            this.AddCurve("RC 44", new double[] { 74.0, 69.0, 64.0, 59.0, 54.0, 49.0, 44.0, 39.0, 34.0, 29.0 }, false, 44);
            this.AddCurve("RC 45", new double[] { 75.0, 70.0, 65.0, 60.0, 55.0, 50.0, 45.0, 40.0, 35.0, 30.0 }, true, 45);
            this.AddCurve("RC 46", new double[] { 75.0, 71.0, 66.0, 61.0, 56.0, 51.0, 46.0, 41.0, 36.0, 31.0 }, false, 46);
            this.AddCurve("RC 47", new double[] { 75.0, 72.0, 67.0, 62.0, 57.0, 52.0, 47.0, 42.0, 37.0, 32.0 }, false, 47);
            this.AddCurve("RC 48", new double[] { 75.0, 73.0, 68.0, 63.0, 58.0, 53.0, 48.0, 43.0, 38.0, 33.0 }, false, 48);
            this.AddCurve("RC 49", new double[] { 75.0, 74.0, 69.0, 64.0, 59.0, 54.0, 49.0, 44.0, 39.0, 34.0 }, false, 49);
            this.AddCurve("RC 50", new double[] { 75.0, 75.0, 70.0, 65.0, 60.0, 55.0, 50.0, 45.0, 40.0, 35.0 }, true, 50);
            this.AddCurve("RC 51", new double[] { 75.0, 75.0, 71.0, 66.0, 61.0, 56.0, 51.0, 46.0, 41.0, 36.0 }, false, 51);
            this.AddCurve("RC 52", new double[] { 75.0, 75.0, 72.0, 67.0, 62.0, 57.0, 52.0, 47.0, 42.0, 37.0 }, false, 52);
            this.AddCurve("RC 53", new double[] { 75.0, 75.0, 73.0, 68.0, 63.0, 58.0, 53.0, 48.0, 43.0, 38.0 }, false, 53);
            this.AddCurve("RC 54", new double[] { 75.0, 75.0, 74.0, 69.0, 64.0, 59.0, 54.0, 49.0, 44.0, 39.0 }, false, 54);
            this.AddCurve("RC 55", new double[] { 75.0, 75.0, 75.0, 70.0, 65.0, 60.0, 55.0, 50.0, 45.0, 40.0 }, true, 55);
        }
        #endregion
        #region Public properties
        /// <summary>
        /// Fixed level range of 0 to 90 reported for this curve type.
        /// </summary>
        public override double IdealMinimum
        {
            get
            {
                return 0.0;
            }
        }
        public override double IdealMaximum
        {
            get
            {
                return 90.0;
            }
        }
        public override double[] Filters
        {
            get
            {
                return _filters;
            }
        }
        public override bool ComplianceValid
        {
            get
            {
                return true;
            }
        }
        public override bool DrawLinesAsCurve
        {
            get
            {
                return false;
            }
        }
        public override bool HasLimitCurves
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// The list is cleared on every read, so repeated reads rebuild it instead of adding to it.
        /// Example for RC 30: rumble is 65, 60, 55, 50, 45, 40 over 16 to 500 Hz, and hiss is 33,
        /// 28, 23, 18 over 1000 to 8000 Hz.
        /// </summary>
        public override LimitCurve[] LimitCurves
        {
            get
            {
                this._limitCurves.Clear();
                Curve limitFor;

                if (this._evalCurveIndex > -1)
                {
                    limitFor = this._curves[this._evalCurveIndex];
                }
                else
                {
                    limitFor = this.FindCurve();
                }

                if (limitFor == null)
                {
                    limitFor = this._curves[this._curves.Count - 1];
                }

                // Rumble covers bands 0 to 5 at the curve plus 5 dB, starting at band index 0.
                // Hiss covers bands 6 to 9 at the curve plus 3 dB, starting at band index 6. These
                // offsets must match the thresholds in GetNoncomplianceResults.
                this.AddLimitCurve("rumble", new double[] { limitFor.Values[0] + 5.0, limitFor.Values[1] + 5.0, limitFor.Values[2] + 5.0, limitFor.Values[3] + 5.0, limitFor.Values[4] + 5.0, limitFor.Values[5] + 5.0 }, 0);
                this.AddLimitCurve("hiss", new double[] { limitFor.Values[6] + 3.0, limitFor.Values[7] + 3.0, limitFor.Values[8] + 3.0, limitFor.Values[9] + 3.0 }, 6);

                //rv lines
                this.AddLimitCurve("rva", new double[] { 75, 75, 80 }, 0);
                // Both vibration lines cover only the first three bands: 16, 31.5 and 63 Hz.
                this.AddLimitCurve("rvb", new double[] { 65, 65, 70 }, 0);

                return base.LimitCurves;
            }
        }
        #endregion
        #region Public methods
        /// <summary>
        /// Returns the curve whose Tag converts to the rounded mid-band average. If the first
        /// curve's Tag is already above that average, the first curve is returned. Example: an LMF
        /// of 18 returns RC 20. An LMF of 60 matches nothing and returns null, so callers fall back
        /// to RC 55. Null is also returned when CalculateLMF throws on data that is too short.
        /// </summary>
        public override Curve FindCurve()
        {
            int lmf = -1;
            try
            {
                lmf = this.CalculateLMF();
            }
            catch
            {
                return null;
            }

            for (int x = 0; x < this._curves.Count; x++)
            {
                Curve c = this._curves[x];
                // The match is exact, so only whole-number LMF values between the lowest and
                // highest Tag select a curve other than the first.
                if (Convert.ToInt32(c.Tag) == lmf)
                {
                    return c;
                }
                else
                {
                    if (x == 0 && Convert.ToInt32(c.Tag) > lmf)
                    {
                        return c;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a single string of tags, each ending in CRLF, in the order (H), (R), (RVa),
        /// (RVb). It returns "(N)" alone when no line is exceeded. A level equal to a limit does
        /// not count as a violation.
        /// </summary>
        public override string[] GetNoncomplianceResults()
        {
            Curve limitFor;
            if (this._evalCurveIndex > -1)
            {
                limitFor = this._curves[this._evalCurveIndex];
            }
            else
            {
                limitFor = this.FindCurve();
            }

            if (limitFor == null)
            {
                limitFor = this._curves[this._curves.Count - 1];
            }


            string violations = string.Empty;
            bool rumbleViolated = false;
            // Each loop stops at the first band that exceeds its limit. x walks the measured data
            // from the start offset while y walks the curve's own band index.
            for (int x = this._userDataStartIndex, y=0; x < (this._userDataStartIndex + 6); x++, y++)
            {
                if (this._userData[x] > (limitFor.Values[y] + 5))
                {
                    rumbleViolated = true;
                    break;
                }
            }

            bool hissViolated = false;
            for (int x = this._userDataStartIndex + 6, y=6; x < (this._userDataStartIndex + 10); x++, y++)
            {
                if (this._userData[x] > (limitFor.Values[y] + 3))
                {
                    hissViolated = true;
                    break;
                }
            }

            // The RVb thresholds of 65, 65 and 70 are all below the RVa thresholds of 75, 75 and
            // 80, so any RVa violation also sets RVb. Example: a 63 Hz level of 72 exceeds 70 and
            // flags RVb, but it stays under 80 and does not flag RVa.
            bool rvAViolated = false;
            if ((this._userData[this._userDataStartIndex] > 75.0) || (this._userData[this._userDataStartIndex + 1] > 75.0) || (this._userData[this._userDataStartIndex + 2] > 80.0))
            {
                rvAViolated = true;
            }

            bool rvBViolated = false;
            if ((this._userData[this._userDataStartIndex] > 65.0) || (this._userData[this._userDataStartIndex + 1] > 65.0) || (this._userData[this._userDataStartIndex + 2] > 70.0))
            {
                rvBViolated = true;
            }

            if (hissViolated)
                violations = violations + "(H)\r\n";
            if (rumbleViolated)
                violations = violations + "(R)\r\n";
            if (rvAViolated)
                violations = violations + "(RVa)\r\n";
            if (rvBViolated)
                violations = violations + "(RVb)\r\n";

            if (!hissViolated && !rumbleViolated && !rvAViolated && !rvBViolated)
                violations = violations + "(N)\r\n";

            return new string[] { violations };
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Averages the 500, 1000 and 2000 Hz levels (bands 5 to 7), rounds the average to one
        /// decimal, and then converts it to an int. Convert.ToInt32 rounds to the nearest whole
        /// number, and ties go to the even number. Example: 40, 41 and 43 give 41.333, then 41.3,
        /// then 41. The method throws when fewer than Filters.Length values follow the start index.
        /// </summary>
        private int CalculateLMF()
        {
            if ((this._userData.Length - this._userDataStartIndex) < this.Filters.Length)
            {
                throw new Exception("Invalid data length");
            }

            int lmf = Convert.ToInt32(Math.Round((((this._userData[this._userDataStartIndex + 5] + this._userData[this._userDataStartIndex + 6]) + this._userData[this._userDataStartIndex + 7]) / 3.0), 1));
            return lmf;
        }
        #endregion
    }
}
