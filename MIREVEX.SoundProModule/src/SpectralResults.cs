/*
 * Holds one spectral reading, a log value from one filter at one timestamp with a tick count, and
 * defines the default order used when results are sorted.
 */
using MIREVEX.BaseDAL.Enumerations;
using System;

namespace MIREVEX.SoundProModule
{
    public class SpectralResults : IComparable<SpectralResults>
    {
        public DateTime Timestamp;
        public double LogValue;
        public int TickCount;
        public FilterIDs FilterID;
        public double Coordinate
        {
            get;
            set;
        }

        public SpectralResults() : this(DateTime.MinValue, 0.0, 0, default(FilterIDs))
        {
        }

        public SpectralResults(DateTime timestamp, double logValue, int tickCount, FilterIDs filterID)
        {
            this.Timestamp = timestamp;
            this.LogValue = logValue;
            this.TickCount = tickCount;
            this.FilterID = filterID;
        }

        /// <summary>
        /// copy constructor
        /// </summary>
        /// <param name="other"></param>
        public SpectralResults(SpectralResults other)
        {
            // Copies the four measurement fields; Coordinate is not copied and starts at zero.
            this.Timestamp = other.Timestamp;
            this.LogValue = other.LogValue;
            this.TickCount = other.TickCount;
            this.FilterID = other.FilterID;
        }

        /// <summary>
        /// Produces the general date and time, the log value to one decimal, the tick count and the
        /// filter, separated by colons.
        /// </summary>
        public override string ToString()
        {
            string strMe = string.Format("{0} : {1}: {2}: {3}",
            this.Timestamp.ToString("G"), this.LogValue.ToString("f01"), this.TickCount, this.FilterID);
            return strMe;
        }



        /// <summary>
        /// The date comparison is negated, so newer timestamps come first; equal timestamps then go
        /// by FilterID ascending, with the enum difference reduced to -1, 0 or 1. Example: two
        /// results at the same time with filters 3 and 5 put 3 before 5, and any later result comes
        /// before both.
        /// </summary>
        public int CompareTo(SpectralResults other)
        {
        	// 
        	// required default for most recent on top
        	// 
            int result = -DateTime.Compare(this.Timestamp, other.Timestamp);
            if (result == 0)
            {
                int checkVal = this.FilterID - other.FilterID;
                result = checkVal > 0 ? 1 : checkVal < 0 ? -1 : 0;
            }
            return result;
        }
    }
}
