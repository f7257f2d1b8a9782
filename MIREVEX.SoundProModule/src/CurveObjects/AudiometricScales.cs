/*
 * Defines two audiometric background-noise limit scales as CurveBase subclasses. Each one supplies
 * a fixed list of band frequencies, a 0–90 value range and one or more built-in limit curves. Each
 * constructor sets UserDataStartIndex and then registers its curves with AddCurve. Every curve's
 * level array lines up index for index with its class's Filters array, so OSHA curves carry five
 * levels and ANSI curves carry seven.
 */
using System.Linq;
using MIREVEX.BaseModule;
using MIREVEX.Localizer;

namespace MIREVEX.SoundProModule.CurveObjects
{
    public class AudiometricOSHA11 : CurveBase  
    {
        #region Private variables 
        /// <summary>
        /// Band centre frequencies in Hz. The array is static, so every instance returns this same
        /// array object from Filters.
        /// </summary>
        static readonly double[] _filters = new []{ 500d, 1000, 2000, 4000, 8000 };
        #endregion

        #region Construction

        /// <summary>
        /// Here UserDataStartIndex equals the band count, 5. The ANSI scale uses 3 out of its 7
        /// bands.
        /// </summary>
        public AudiometricOSHA11()
        {
            // The index of the first user-defined data point. Changing this will control 
            // where new curves will be started, i.e. this can separate the portion of the 
            // curve that the user will override.
            UserDataStartIndex = 5;

            // Throughout these scales, the label is not translated because it comes directly 
            // from the standards and the name of the standard cannot be changed anyway.
            AddCurve("OSHA 1910.95 App D", new [] { 40d, 40d, 47d, 57d, 62d }, true, CurveType.OSHA11);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// The bounds 0 and 90 enclose every built-in OSHA level, the highest of which is 62 at
        /// 8000 Hz.
        /// </summary>
        public override double IdealMinimum { get { return 0; } }
        public override double IdealMaximum { get { return 90d; } }
        public override double[] Filters { get { return _filters; } }

        #endregion
    }


    public class AudiometricANSI11 : CurveBase
    {
        #region Private variables
        /// <summary>
        /// The seven bands run from 125 Hz to 8000 Hz. Curve values at index i belong to
        /// _filters[i], so 13 in the first ANSI curve is the 1000 Hz limit.
        /// </summary>
        static readonly double[] _filters = new[] { 125d, 250d, 500d, 1000, 2000, 4000, 8000 };
        #endregion

        #region Construction 

        public AudiometricANSI11()
        {
            // The index of the first user-defined data point. Changing this will control 
            // where new curves will be started, i.e. this can separate the portion of the 
            // curve that the user will override.
            UserDataStartIndex = 3;

            // Unlike the OSHA label, these labels go through MIREVEX.Localizer.TranslateString. The
            // three variants for each transducer share the 1000–8000 Hz levels and differ only
            // below that. For example, uncovered ears give 29 at 125 Hz in the 125-8k curve, 35 in
            // the 250-8k curve and 44 in the 500-8k curve.
            AddCurve(MIREVEXLocalizer.TranslateString("Ears not covered 125-8k Hz"), new[] { 29d, 21 ,16 ,13, 14, 11, 14 }, true, CurveType.ANSI11);
            AddCurve(MIREVEXLocalizer.TranslateString("Ears not covered 250-8k Hz"), new[] { 35d, 21, 16, 13, 14, 11, 14 }, true, CurveType.ANSI12);
            AddCurve(MIREVEXLocalizer.TranslateString("Ears not covered 500-8k Hz"), new[] { 44d, 30, 16, 13, 14, 11, 14 }, true, CurveType.ANSI13);
            AddCurve(MIREVEXLocalizer.TranslateString("Supra-aural phone 125-8k Hz"), new[] { 35d, 25, 21, 26, 34, 37, 37 }, true, CurveType.ANSI14);
            AddCurve(MIREVEXLocalizer.TranslateString("Supra-aural phone 250-8k Hz"), new[] { 39d, 25, 21, 26, 34, 37, 37 }, true, CurveType.ANSI15);
            AddCurve(MIREVEXLocalizer.TranslateString("Supra-aural phone 500-8k Hz"), new[] { 49d, 35, 21, 26, 34, 37, 37 }, true, CurveType.ANSI16);
            // The insert-phone curves give the highest levels on this scale; 78 at 125 Hz is still
            // inside IdealMaximum of 90.
            AddCurve(MIREVEXLocalizer.TranslateString("Insert phone 125-8k Hz"), new[] { 59d, 53, 50, 47, 49, 50, 56 }, true, CurveType.ANSI17);
            AddCurve(MIREVEXLocalizer.TranslateString("Insert phone 250-8k Hz"), new[] { 67d, 53, 50, 47, 49, 50, 56 }, true, CurveType.ANSI18);
            AddCurve(MIREVEXLocalizer.TranslateString("Insert phone 500-8k Hz"), new[] { 78d, 64, 50, 47, 49, 50, 56 }, true, CurveType.ANSI19);
        }

        #endregion

        #region Public properties

        public override double IdealMinimum { get { return 0; } }
        public override double IdealMaximum { get { return 90; } }
        public override double[] Filters { get { return _filters; } }

        #endregion
    }
}
