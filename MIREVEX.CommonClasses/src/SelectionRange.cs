using System;
using System.Globalization;
using System.Xml;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// A range on a chart's horizontal axis, from Start to End (e.g. a calculation window). A range being drawn to take
    /// an area out of the others is marked IsRemoving; a range marked for removal has no width.
    /// </summary>
    public class SelectionRange : IComparable<SelectionRange>
    {
        #region Constants

        private const string StartAttributeName = "Start";
        private const string EndAttributeName = "End";

        #endregion

        #region Constructors

        public SelectionRange(double start, double end)
        {
            Start = start;
            End = end;
        }

        public SelectionRange(SelectionRange copyFrom)
            : this(copyFrom.Start, copyFrom.End)
        {
            IsRemoving = copyFrom.IsRemoving;
        }

        #endregion

        #region Properties

        public double Start { get; set; }

        public double End { get; set; }

        public double Width
        {
            get { return End - Start; }
        }

        public bool IsRemoving { get; set; }

        #endregion

        #region Public Members

        /// <summary>
        /// Gives the range no width, so that it is dropped from its list.
        /// </summary>
        public void MarkForRemoval()
        {
            End = Start;
        }

        public int CompareTo(SelectionRange other)
        {
            return Start.CompareTo(other.Start);
        }

        /// <summary>
        /// Writes the range as attributes of the element being written.
        /// </summary>
        public void Serialize(XmlWriter writer)
        {
            writer.WriteAttributeString(StartAttributeName, Start.ToString("R", CultureInfo.InvariantCulture));
            writer.WriteAttributeString(EndAttributeName, End.ToString("R", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Reads a range that Serialize wrote; null when the element holds none.
        /// </summary>
        public static SelectionRange Deserialize(XmlElement element)
        {
            double start, end;
            if (!Double.TryParse(element.GetAttribute(StartAttributeName), NumberStyles.Float, CultureInfo.InvariantCulture, out start) ||
                !Double.TryParse(element.GetAttribute(EndAttributeName), NumberStyles.Float, CultureInfo.InvariantCulture, out end))
            {
                return null;
            }
            return new SelectionRange(start, end);
        }

        #endregion
    }
}
