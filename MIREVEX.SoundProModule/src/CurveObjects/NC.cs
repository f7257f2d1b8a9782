/*
 * Defines 56 integer-rated curves, NC-15 to NC-70, each with eight points matched in order to the
 * octave bands from 63 Hz to 8 kHz. Data is rated with the unchanged base FindCurve. That search
 * returns the first curve the data fits under, so adding the curves from lowest rating to highest
 * is what makes the result the lowest fitting rating.
 */
namespace MIREVEX.SoundProModule.CurveObjects
{
    public class NC : CurveBase
    {
        /// <summary>
        /// A single array, filled once by the static constructor and returned by Filters to every
        /// instance.
        /// </summary>
        private static readonly double[] _filters;

        static NC()
        {
            _filters = new double[] { 63, 125, 250, 500, 1000, 2000, 4000, 8000 };
        }

        public NC()
        {
            // Start index 2 lines up measured value 2 with the 63 Hz point. The array therefore
            // needs at least ten values (2 + 8), or FindCurve returns null.
            UserDataStartIndex = 2;
            // The fourth argument is the integer rating, kept as the curve tag, and only every
            // fifth curve (15, 20 … 70) passes true for show. Example: from index 2, levels 50,
            // 39, 32, 25, 20, 17, 15, 14 exceed NC-15 to NC-18 at 63 Hz, because 50 is above 47,
            // 48, 49 and 49. They fit NC-19 at every band (50, 39, 32, 25, 21, 18, 16, 15), so
            // NC-19 is returned.
            AddCurve("NC-15", new double[] { 47, 36, 29, 22, 17, 14, 12, 11 }, true, 15);
            AddCurve("NC-16", new double[] { 48, 37, 30, 23, 18, 15, 13, 12 }, false, 16);
            AddCurve("NC-17", new double[] { 49, 38, 31, 24, 19, 16, 14, 13 }, false, 17);
            AddCurve("NC-18", new double[] { 49, 38, 31, 24, 20, 17, 15, 14 }, false, 18);
            AddCurve("NC-19", new double[] { 50, 39, 32, 25, 21, 18, 16, 15 }, false, 19);
            AddCurve("NC-20", new double[] { 51, 40, 33, 26, 22, 19, 17, 16 }, true, 20);
            AddCurve("NC-21", new double[] { 52, 41, 34, 27, 23, 20, 18, 17 }, false, 21);
            AddCurve("NC-22", new double[] { 52, 42, 35, 28, 24, 21, 19, 18 }, false, 22);
            AddCurve("NC-23", new double[] { 53, 42, 35, 29, 25, 22, 20, 19 }, false, 23);
            AddCurve("NC-24", new double[] { 53, 43, 36, 30, 26, 23, 21, 20 }, false, 24);
            AddCurve("NC-25", new double[] { 54, 44, 37, 31, 27, 24, 22, 21 }, true, 25);
            AddCurve("NC-26", new double[] { 55, 45, 38, 32, 28, 25, 23, 22 }, false, 26);
            AddCurve("NC-27", new double[] { 55, 46, 39, 33, 29, 26, 24, 23 }, false, 27);
            AddCurve("NC-28", new double[] { 56, 46, 39, 33, 29, 27, 26, 25 }, false, 28);
            AddCurve("NC-29", new double[] { 56, 47, 40, 34, 30, 28, 27, 26 }, false, 29);
            AddCurve("NC-30", new double[] { 57, 48, 41, 35, 31, 29, 28, 27 }, true, 30);
            AddCurve("NC-31", new double[] { 58, 49, 42, 36, 32, 30, 29, 28 }, false, 31);
            AddCurve("NC-32", new double[] { 58, 50, 43, 37, 33, 31, 30, 29 }, false, 32);
            AddCurve("NC-33", new double[] { 59, 50, 43, 38, 34, 32, 31, 30 }, false, 33);
            AddCurve("NC-34", new double[] { 59, 51, 44, 39, 35, 33, 32, 31 }, false, 34);
            AddCurve("NC-35", new double[] { 60, 52, 45, 40, 36, 34, 33, 32 }, true, 35);
            AddCurve("NC-36", new double[] { 61, 53, 46, 41, 37, 35, 34, 33 }, false, 36);
            AddCurve("NC-37", new double[] { 62, 54, 47, 42, 38, 36, 35, 34 }, false, 37);
            AddCurve("NC-38", new double[] { 62, 54, 48, 43, 39, 37, 36, 35 }, false, 38);
            AddCurve("NC-39", new double[] { 63, 55, 49, 44, 40, 38, 37, 36 }, false, 39);
            AddCurve("NC-40", new double[] { 64, 56, 50, 45, 41, 39, 38, 37 }, true, 40);
            AddCurve("NC-41", new double[] { 65, 57, 51, 46, 42, 40, 39, 38 }, false, 41);
            AddCurve("NC-42", new double[] { 65, 58, 52, 47, 43, 41, 40, 39 }, false, 42);
            AddCurve("NC-43", new double[] { 66, 58, 52, 47, 44, 42, 41, 40 }, false, 43);
            AddCurve("NC-44", new double[] { 66, 59, 53, 48, 45, 43, 42, 41 }, false, 44);
            AddCurve("NC-45", new double[] { 67, 60, 54, 49, 46, 44, 43, 42 }, true, 45);
            AddCurve("NC-46", new double[] { 68, 61, 55, 50, 47, 45, 44, 43 }, false, 46);
            AddCurve("NC-47", new double[] { 69, 62, 56, 51, 48, 46, 45, 44 }, false, 47);
            AddCurve("NC-48", new double[] { 69, 62, 56, 52, 49, 47, 46, 45 }, false, 48);
            AddCurve("NC-49", new double[] { 70, 63, 57, 53, 50, 48, 47, 46 }, false, 49);
            AddCurve("NC-50", new double[] { 71, 64, 58, 54, 51, 49, 48, 47 }, true, 50);
            AddCurve("NC-51", new double[] { 72, 65, 59, 55, 52, 50, 49, 48 }, false, 51);
            AddCurve("NC-52", new double[] { 72, 65, 60, 56, 53, 51, 50, 49 }, false, 52);
            AddCurve("NC-53", new double[] { 73, 66, 60, 56, 54, 52, 51, 50 }, false, 53);
            AddCurve("NC-54", new double[] { 73, 66, 61, 57, 55, 53, 52, 51 }, false, 54);
            AddCurve("NC-55", new double[] { 74, 67, 62, 58, 56, 54, 53, 52 }, true, 55);
            AddCurve("NC-56", new double[] { 75, 68, 63, 59, 57, 55, 54, 53 }, false, 56);
            AddCurve("NC-57", new double[] { 75, 69, 64, 60, 58, 56, 55, 54 }, false, 57);
            AddCurve("NC-58", new double[] { 76, 69, 65, 61, 59, 57, 56, 55 }, false, 58);
            AddCurve("NC-59", new double[] { 76, 70, 66, 62, 60, 58, 57, 56 }, false, 59);
            AddCurve("NC-60", new double[] { 77, 71, 67, 63, 61, 59, 58, 57 }, true, 60);
            AddCurve("NC-61", new double[] { 78, 72, 68, 64, 62, 60, 59, 58 }, false, 61);
            AddCurve("NC-62", new double[] { 78, 73, 69, 65, 63, 61, 60, 59 }, false, 62);
            AddCurve("NC-63", new double[] { 79, 73, 69, 66, 64, 62, 61, 60 }, false, 63);
            AddCurve("NC-64", new double[] { 79, 74, 70, 67, 65, 63, 62, 61 }, false, 64);
            AddCurve("NC-65", new double[] { 80, 75, 71, 68, 66, 64, 63, 62 }, true, 65);
            AddCurve("NC-66", new double[] { 81, 76, 72, 69, 67, 65, 64, 63 }, false, 66);
            AddCurve("NC-67", new double[] { 81, 77, 73, 70, 68, 66, 65, 64 }, false, 67);
            AddCurve("NC-68", new double[] { 82, 77, 73, 70, 69, 68, 67, 66 }, false, 68);
            AddCurve("NC-69", new double[] { 82, 78, 74, 71, 70, 69, 68, 67 }, false, 69);
            AddCurve("NC-70", new double[] { 83, 79, 75, 72, 71, 70, 69, 68 }, true, 70);
        }

        /// <summary>
        /// The lower bound repeats the base value of 0.
        /// </summary>
        public override double IdealMinimum
        {
            get
            {
                return 0;
            }
        }

        /// <summary>
        /// The plot range tops out at 90 instead of the base 100, which is above NC-70's highest
        /// point of 83.
        /// </summary>
        public override double IdealMaximum
        {
            get
            {
                return 90;
            }
        }

        /// <summary>
        /// Returns the shared eight-frequency array. Its order matches the point order in every
        /// curve, so point i of a curve belongs to frequency i.
        /// </summary>
        public override double[] Filters
        {
            get { return _filters; }
        }
    }
}
