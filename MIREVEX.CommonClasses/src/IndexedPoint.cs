namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// A point of a logged-data chart: its time (X), its current value (Y), the value the instrument
    /// logged (OrigY) and its position among the valid points (-1 for a gap in the data).
    /// </summary>
    public class IndexedPoint
    {
        #region Private Members

        private readonly int _index;

        #endregion

        #region Constructors

        public IndexedPoint(double x, double y, int index)
        {
            X = x;
            Y = y;
            OrigY = y;
            _index = index;
        }

        #endregion

        #region Public Members

        public double X { get; private set; }

        public double Y { get; set; }

        public double OrigY { get; set; }

        /// <summary>
        /// False for a gap in the data, which has no logged sample behind it.
        /// </summary>
        public bool IsValid
        {
            get { return _index >= 0; }
        }

        public bool IsSelected { get; set; }

        /// <summary>
        /// True when the value was changed from the one the instrument logged.
        /// </summary>
        public bool IsEdited
        {
            get { return Y != OrigY; }
        }

        #endregion
    }
}
