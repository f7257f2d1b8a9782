/*
 * Named series of values with a visibility flag and an optional tag, set only through
 * constructors. Shorter overloads default Show to true and Tag to null. The array reference is
 * kept as passed, so later changes by the caller show through.
 */

namespace MIREVEX.SoundProModule.CurveObjects
{
    public class Curve
    {
        #region Properties
        public string Name { get; private set; }
        public double[] Values { get; private set; }
        public object Tag { get; private set; }
        public bool Show { get; private set; }
        #endregion

        #region Constructors
        public Curve() : this(string.Empty, new double[] {}, true, null) { }
        public Curve(string name, double[] values) : this(name, values, true, null) { }
        public Curve(string name, double[] values, bool show) : this(name, values, show, null) { }
        public Curve(string name, double[] values, bool show, object tag)
        {
            Name = name;
            Values = values;
            Tag = tag;
            Show = show;
        }
        #endregion
    }
}
