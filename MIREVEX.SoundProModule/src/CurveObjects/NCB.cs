/*
 * Holds the NCB curve family (tags 10 to 65, ten bands from 16 Hz to 8 kHz) and rates a measured
 * spectrum held in base-class user data against it. CalculateSIL averages four user bands into a
 * curve tag. FindCurve uses that tag to pick the matching curve, and LimitCurves and
 * GetNoncomplianceResults use it to pick the rumble curve three tags higher. GetHissCurveID picks
 * a hiss curve from three lower bands. Rumble is judged on curve values 0 to 5 and hiss on values
 * 6 to 9. Every method that reads user data needs at least ten values from UserDataStartIndex
 * onward; with fewer, each returns null.
 */
using System;
using MIREVEX.Localizer;

namespace MIREVEX.SoundProModule.CurveObjects
{
    /// <summary>
    /// NCB Curve Object that handles all the information for a given NCB Curve.
    /// </summary>
    public class NCB : CurveBase
    {
        private static readonly double[] _filters = new double[]
        {
            16, 31.5, 63, 125, 250, 500, 1000, 2000, 4000, 8000
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="NCB"/> class.
        /// </summary>
        public NCB()
        {
            // With a start index of 0, user value i lines up with curve value i and with
            // Filters[i].
            UserDataStartIndex = 0;

            // Curves are added in ascending order with consecutive tags equal to their name
            // numbers, so a curve's index is its tag minus 10. Stepping _evalCurveIndex by 3
            // therefore equals adding 3 to the tag. The third argument is true on every fifth
            // curve (10, 15, ... 65).
            AddCurve("NCB 10", new double[] { 81, 61, 43, 31, 21, 15, 12, 8, 5, 2 }, true, 10);
            AddCurve("NCB 11", new double[] { 81, 61, 43, 32, 22, 16, 13, 9, 6, 3 }, false, 11);
            AddCurve("NCB 12", new double[] { 81, 62, 44, 32, 23, 17, 14, 10, 7, 4 }, false, 12);
            AddCurve("NCB 13", new double[] { 81, 62, 44, 33, 24, 18, 15, 11, 8, 5 }, false, 13);
            AddCurve("NCB 14", new double[] { 81, 62, 44, 34, 25, 19, 16, 12, 9, 6 }, false, 14);
            AddCurve("NCB 15", new double[] { 81, 62, 45, 35, 26, 20, 17, 13, 10, 7 }, true, 15);
            AddCurve("NCB 16", new double[] { 81, 62, 45, 35, 26, 21, 18, 14, 11, 8 }, false, 16);
            AddCurve("NCB 17", new double[] { 81, 63, 46, 36, 27, 22, 19, 15, 12, 9 }, false, 17);
            AddCurve("NCB 18", new double[] { 81, 63, 47, 37, 28, 23, 20, 16, 13, 10 }, false, 18);
            AddCurve("NCB 19", new double[] { 81, 63, 47, 38, 29, 24, 21, 17, 14, 11 }, false, 19);
            AddCurve("NCB 20", new double[] { 81, 64, 48, 38, 30, 25, 22, 18, 15, 12 }, true, 20);
            AddCurve("NCB 21", new double[] { 81, 64, 48, 39, 31, 26, 23, 19, 16, 13 }, false, 21);
            AddCurve("NCB 22", new double[] { 81, 64, 49, 40, 32, 27, 24, 20, 17, 14 }, false, 22);
            AddCurve("NCB 23", new double[] { 81, 65, 50, 41, 33, 28, 25, 21, 18, 15 }, false, 23);
            AddCurve("NCB 24", new double[] { 81, 65, 50, 42, 34, 29, 26, 22, 19, 16 }, false, 24);
            AddCurve("NCB 25", new double[] { 81, 66, 51, 43, 35, 30, 27, 23, 20, 17 }, true, 25);
            AddCurve("NCB 26", new double[] { 81, 66, 52, 43, 36, 31, 28, 24, 21, 18 }, false, 26);
            AddCurve("NCB 27", new double[] { 81, 67, 52, 44, 37, 32, 29, 25, 22, 19 }, false, 27);
            AddCurve("NCB 28", new double[] { 82, 67, 53, 45, 38, 33, 30, 26, 23, 20 }, false, 28);
            AddCurve("NCB 29", new double[] { 82, 68, 54, 46, 38, 34, 31, 27, 24, 21 }, false, 29);
            AddCurve("NCB 30", new double[] { 82, 68, 54, 47, 39, 35, 32, 28, 25, 22 }, true, 30);
            AddCurve("NCB 31", new double[] { 82, 69, 55, 47, 40, 36, 33, 29, 26, 23 }, false, 31);
            AddCurve("NCB 32", new double[] { 82, 69, 56, 48, 41, 37, 34, 30, 27, 24 }, false, 32);
            AddCurve("NCB 33", new double[] { 83, 70, 57, 49, 42, 38, 35, 31, 28, 25 }, false, 33);
            AddCurve("NCB 34", new double[] { 83, 71, 57, 50, 43, 39, 36, 32, 29, 26 }, false, 34);
            AddCurve("NCB 35", new double[] { 83, 71, 58, 51, 44, 40, 37, 33, 30, 27 }, true, 35);
            AddCurve("NCB 36", new double[] { 83, 72, 59, 51, 45, 41, 38, 34, 31, 28 }, false, 36);
            AddCurve("NCB 37", new double[] { 84, 72, 59, 52, 46, 42, 39, 35, 32, 29 }, false, 37);
            AddCurve("NCB 38", new double[] { 84, 73, 60, 53, 47, 43, 40, 36, 33, 30 }, false, 38);
            AddCurve("NCB 39", new double[] { 84, 73, 61, 54, 48, 44, 41, 37, 34, 31 }, false, 39);
            AddCurve("NCB 40", new double[] { 85, 74, 61, 55, 49, 45, 42, 38, 35, 32 }, true, 40);
            AddCurve("NCB 41", new double[] { 85, 75, 62, 55, 50, 46, 43, 39, 36, 33 }, false, 41);
            AddCurve("NCB 42", new double[] { 86, 75, 63, 56, 50, 47, 44, 40, 37, 34 }, false, 42);
            AddCurve("NCB 43", new double[] { 86, 76, 63, 57, 51, 48, 45, 41, 38, 35 }, false, 43);
            AddCurve("NCB 44", new double[] { 87, 76, 64, 58, 52, 49, 46, 42, 39, 36 }, false, 44);
            AddCurve("NCB 45", new double[] { 87, 77, 65, 59, 53, 50, 47, 43, 40, 37 }, true, 45);
            AddCurve("NCB 46", new double[] { 87, 77, 66, 59, 54, 51, 48, 44, 41, 38 }, false, 46);
            AddCurve("NCB 47", new double[] { 88, 78, 66, 60, 55, 52, 49, 45, 42, 39 }, false, 47);
            AddCurve("NCB 48", new double[] { 88, 79, 67, 61, 56, 53, 50, 46, 43, 40 }, false, 48);
            AddCurve("NCB 49", new double[] { 89, 79, 68, 62, 57, 54, 51, 47, 44, 41 }, false, 49);
            AddCurve("NCB 50", new double[] { 89, 80, 68, 63, 58, 55, 52, 48, 45, 42 }, true, 50);
            AddCurve("NCB 51", new double[] { 90, 80, 69, 63, 59, 56, 53, 49, 46, 43 }, false, 51);
            AddCurve("NCB 52", new double[] { 90, 81, 70, 64, 60, 57, 54, 50, 47, 44 }, false, 52);
            AddCurve("NCB 53", new double[] { 91, 81, 70, 65, 61, 58, 55, 51, 48, 45 }, false, 53);
            AddCurve("NCB 54", new double[] { 91, 82, 71, 66, 62, 59, 56, 52, 49, 46 }, false, 54);
            AddCurve("NCB 55", new double[] { 92, 83, 72, 67, 62, 60, 57, 53, 50, 47 }, true, 55);
            AddCurve("NCB 56", new double[] { 92, 83, 72, 68, 63, 61, 58, 54, 51, 48 }, false, 56);
            AddCurve("NCB 57", new double[] { 92, 84, 73, 68, 64, 62, 59, 55, 52, 49 }, false, 57);
            AddCurve("NCB 58", new double[] { 93, 84, 74, 69, 65, 63, 60, 56, 53, 50 }, false, 58);
            AddCurve("NCB 59", new double[] { 93, 85, 75, 70, 66, 64, 61, 57, 54, 51 }, false, 59);
            AddCurve("NCB 60", new double[] { 94, 86, 75, 71, 67, 65, 62, 58, 55, 52 }, true, 60);
            AddCurve("NCB 61", new double[] { 94, 86, 76, 72, 68, 66, 63, 59, 56, 53 }, false, 61);
            AddCurve("NCB 62", new double[] { 95, 87, 77, 72, 69, 67, 64, 60, 57, 54 }, false, 62);
            AddCurve("NCB 63", new double[] { 95, 87, 77, 73, 70, 68, 65, 61, 58, 55 }, false, 63);
            AddCurve("NCB 64", new double[] { 96, 88, 78, 74, 71, 69, 66, 62, 59, 56 }, false, 64);
            AddCurve("NCB 65", new double[] { 96, 88, 79, 75, 72, 70, 67, 63, 60, 57 }, true, 65);
        }

        /// <summary>
        /// Gets the minimum possible dB.
        /// </summary>
        public override double IdealMinimum
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the maximum possible dB.
        /// </summary>
        public override double IdealMaximum
        {
            get { return 100; }
        }

        /// <summary>
        /// Gets the octave band filters that should be used (16 Hz - 8 kHz).
        /// </summary>
        public override double[] Filters
        {
            get { return _filters; }
        }

        /// <summary>
        /// Gets a value indicating if the curve can be forced to tangency.
        /// </summary>
        public override bool CanForceTangency
        {
            get { return true; }
        }

        /// <summary>
        /// Gets a value indicating if the compliancy information is valid.
        /// </summary>
        public override bool ComplianceValid
        {
            // Compliance results count only when tangency is not forced; FindCurve then also
            // defers to the base class.
            get { return !_forceTangency;  }
        }

        /// <summary>
        /// Gets a value indicating if there are limit curves.
        /// </summary>
        public override bool HasLimitCurves
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the limit curves.
        /// </summary>
        public override LimitCurve[] LimitCurves
        {
            get
            {
                // The list is cleared on every read so repeated reads don't pile up rumble and
                // hiss entries.
                _limitCurves.Clear();

                int curveRefNumber = -1;
                try
                {
                    // CalculateSIL throws when fewer than ten user values follow the start index;
                    // the property then returns null.
                    curveRefNumber = CalculateSIL();
                }
                catch
                {
                    return null;
                }

                // Example: a computed tag of 32 gives a rumble tag of 35, whose first six values
                // are 83, 71, 58, 51, 44, 40.
                int rumbleCurveTag = curveRefNumber + 3;

                Curve rumbleCurve = null;

                // With an evaluation curve selected, rumble is the curve three positions after it.
                // If fewer than three curves follow it (evaluation tag above 62), none is found
                // and the fallback below applies.
                if(_evalCurveIndex > -1)
                {
                    if(_evalCurveIndex + 3 < _curves.Count)
                    {
                        rumbleCurve = _curves[_evalCurveIndex + 3];
                    }
                }
                else
                {
                    foreach (Curve curve in _curves)
                    {
                        if (Convert.ToInt32(curve.Tag) == rumbleCurveTag)
                        {
                            rumbleCurve = curve;
                            break;
                        }
                    }
                }

                if (rumbleCurve == null)
                {
                    // Fallback: the highest curve, NCB 65, raised by 3 on its first six values,
                    // giving 99, 91, 82, 78, 75, 73.
                    rumbleCurve = _curves[_curves.Count - 1];
                    AddLimitCurve("rumble", new double[] { rumbleCurve.Values[0] + 3, rumbleCurve.Values[1] + 3, rumbleCurve.Values[2] + 3, rumbleCurve.Values[3] + 3, rumbleCurve.Values[4] + 3, rumbleCurve.Values[5] + 3 }, 0);
                }
                else
                {
                    // The rumble limit covers curve values 0 to 5, the 16 Hz to 500 Hz positions
                    // of Filters, starting at offset 0.
                    AddLimitCurve("rumble", new double[] { rumbleCurve.Values[0], rumbleCurve.Values[1], rumbleCurve.Values[2], rumbleCurve.Values[3], rumbleCurve.Values[4], rumbleCurve.Values[5] }, 0);
                }
                
                int hissCurveTag = -1;
                try
                {      
                    hissCurveTag = GetHissCurveID();
                }
                catch
                {
                    return null;
                }

                // The hiss curve is always searched by tag and, unlike rumble, ignores
                // _evalCurveIndex.
                Curve hissCurve = null;
                foreach (Curve curve in _curves)
                {
                    if (Convert.ToInt32(curve.Tag) == hissCurveTag)
                    {
                        hissCurve = curve;
                        break;
                    }
                }

                if (hissCurve == null)
                {
                    // If no curve has the hiss tag, the highest curve is used unchanged, with no
                    // +3 offset.
                    hissCurve = _curves[_curves.Count - 1];
                }

                // Values 6 to 9 cover the 1000 Hz to 8000 Hz positions of Filters, so the limit
                // starts at offset 6.
                AddLimitCurve("hiss", new double[] { hissCurve.Values[6], hissCurve.Values[7], hissCurve.Values[8], hissCurve.Values[9] }, 6);

                return base.LimitCurves;
            }
        }

        /// <summary>
        /// Finds the curve that pertains to the data.
        /// </summary>
        /// <remarks>
        /// Maps all the given dbs to a particular curve. 
        /// </remarks>
        /// <returns>
        /// The curve that is best represented by the set of decibels measured.
        /// </returns>
        public override Curve FindCurve()
        {
            // When tangency is forced, the base class chooses the curve and the SIL tag is not
            // used.
            if (_forceTangency)
            {
                return base.FindCurve();
            }

            int calculated = -1;
            try
            {
                calculated = CalculateSIL();
            }
            catch
            {
                return null;
            }

            // With an evaluation curve selected, it is returned only if its tag is at least the
            // computed tag; otherwise the result is null.
            if (_evalCurveIndex > -1)
            {
                Curve evalCurve = _curves[_evalCurveIndex];
                if (Convert.ToInt32(evalCurve.Tag) >= calculated)
                    return evalCurve;
            }
            else
            {
                // Without an evaluation curve, the curve whose tag equals the computed tag is
                // returned. A tag below 10 returns the first curve, NCB 10. Example: tag 7 gives
                // NCB 10, tag 40 gives NCB 40, tag 70 gives null.
                for (int i = 0; i < _curves.Count; i++)
                {
                    Curve testCurve = _curves[i];
                    if (Convert.ToInt32(testCurve.Tag) == calculated)
                        return testCurve;
                    else if (i == 0 && Convert.ToInt32(testCurve.Tag) > calculated)
                        return testCurve;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the compliancy results.
        /// </summary>
        /// <returns>
        /// An array of the noncompliance results (if any).
        /// </returns>
        public override string[] GetNoncomplianceResults()
        {
            var results = new System.Collections.Generic.List<string>();

            int maxCurveTag = -1;
            try
            {
                maxCurveTag = CalculateSIL();
            }
            catch
            {
                return null;
            }
            // The rumble curve is found the same way as in LimitCurves, but without the fallback,
            // so a missing curve here reports Fail.
            int rumbleCurveTag = maxCurveTag + 3;

            Curve rumbleCurve = null;

            if(_evalCurveIndex > -1)
            {
                if(_evalCurveIndex + 3 < _curves.Count)
                {
                    rumbleCurve = _curves[_evalCurveIndex + 3];
                }  
            }
            else
            {
                foreach (Curve curve in _curves)
                {
                    if (Convert.ToInt32(curve.Tag) == rumbleCurveTag)
                    {
                        rumbleCurve = curve;
                        break;
                    }
                }
            }
            
            string rumblePass = MIREVEXLocalizer.TranslateString("Rumble") + ": ";
            if (rumbleCurve != null)
            {
            
                int i = _userDataStartIndex;
                int j = 0;
        
                // The loop stops at the first user band above the curve. Reaching the end (i
                // equals start + 6) means all six bands were at or below it, which is a pass; an
                // equal value passes.
                for(; i < _userDataStartIndex + 6; i++)
                {
                    if(_userData[i] > rumbleCurve.Values[j])
                        break;
        
                    j += 1;
                }
        
                rumblePass += MIREVEXLocalizer.TranslateString(i >= _userDataStartIndex + 6 ? "Pass" : "Fail");
            }
            else
            {
                rumblePass += MIREVEXLocalizer.TranslateString("Fail");
            }
            results.Add(rumblePass);

            // This call needs no try because CalculateSIL above already returned null for the same
            // short-data case that makes it throw.
            int hissCurveTag = GetHissCurveID();

            Curve hissCurve = null;
            foreach (Curve curve in _curves)
            {
                if(Convert.ToInt32(curve.Tag) == hissCurveTag)
                {
                    hissCurve = curve;
                    break;
                }
            }

            string hissMsg = MIREVEXLocalizer.TranslateString("Hiss") + ": ";
            if (hissCurve != null)
            {
                int i = _userDataStartIndex + 6;
                int j = 6;
        
                // The same pass test as rumble, over user bands 6 to 9 against curve values 6 to
                // 9.
                for(; i < _userDataStartIndex + 10; i++)
                {
                    if(_userData[i] > hissCurve.Values[j])
                        break;
        
                    j += 1;
                }
        
                hissMsg += MIREVEXLocalizer.TranslateString(i >= _userDataStartIndex + 10 ? "Pass" : "Fail");
            }
            else
            {
                hissMsg += MIREVEXLocalizer.TranslateString("Fail");
            }
            results.Add(hissMsg);

            return results.ToArray();
        }

        private int GetHissCurveID()
        {
            // This is the same length rule as CalculateSIL: ten values must follow the start
            // index.
            if (_userData.Length - _userDataStartIndex < Filters.Length)
            {
                throw new Exception("Invalid data length");
            }

            Curve highest = _curves[_curves.Count - 1];
            int highestTag = (int)highest.Tag;

            // Each of the three variables starts at the highest tag (65) and keeps it when no
            // curve reaches the user level in its band: indexes 4, 5 and 6 are the 250, 500 and
            // 1000 Hz positions of Filters.
            int _250 = highestTag;
            int _500 = highestTag;
            int _1k = highestTag;

            for (int i = 0; i < _curves.Count; i++)
            {
                Curve curve = _curves[i];

                // Curves run from low to high tags, and a variable changes only while it still
                // holds the highest tag. So each band takes the first, lowest curve whose value is
                // at least the measured level.
                if (curve.Values[4] >= _userData[_userDataStartIndex + 4] && _250 == highestTag)
                {
                    _250 = (int)curve.Tag;
                }

                if (curve.Values[5] >= _userData[_userDataStartIndex + 5] && _500 == highestTag)
                {
                    _500 = (int)curve.Tag;
                }

                if (curve.Values[6] >= _userData[_userDataStartIndex + 6] && _1k == highestTag)
                {
                    _1k = (int)curve.Tag;
                }
            }

            // The sum is divided as a decimal. Tags 30, 31 and 33 give 94 / 3 = 31.33, which the
            // rounding that follows turns into 31.
            decimal average = (_250 + _500 + _1k) / 3m;
            int result = Convert.ToInt32(Math.Round(average, 1));

            return result;
        }

        private int CalculateSIL()
        {
            if (_userData.Length - _userDataStartIndex < Filters.Length)

            {
                throw new Exception("Invalid data length");
            }

            // The four user values at indexes 5 to 8 (the 500 Hz to 4000 Hz positions of Filters)
            // are averaged. Convert.ToInt32 rounds halves to even: 40, 35, 30 and 25 average 32.5,
            // which becomes 32.
            int result = Convert.ToInt32(Math.Round((_userData[_userDataStartIndex + 5] +
                                _userData[_userDataStartIndex + 6] +
                                _userData[_userDataStartIndex + 7] +
                                _userData[_userDataStartIndex + 8]) / 4d, 1));

            return result;
        }
    }
}
