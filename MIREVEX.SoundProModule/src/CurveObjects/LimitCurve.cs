/*
 * Curve with an integer Offset fixed at construction; the base constructor leaves Show true and
 * Tag null.
 */

namespace MIREVEX.SoundProModule.CurveObjects
{
    public class LimitCurve : Curve
    {
        /// <summary>
        /// Gets the Octave Filter index offset
        /// </summary>
        public int Offset { get; private set; }

        public LimitCurve(string name, double[] values, int offset)
            : base(name, values)
        {
            Offset = offset;
        }
    }
}
