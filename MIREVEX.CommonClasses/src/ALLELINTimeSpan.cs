using System;
using System.Globalization;

namespace MIREVEX.CommonClasses
{
    /// <summary>
    /// A time of day or a duration in whole hours, minutes and seconds. The parts given to the
    /// constructor are normalised, so (0, 0, 3661) is 1:01:01; a duration may pass 24 hours.
    /// Its text form is "h:mm:ss".
    /// </summary>
    public class ALLELINTimeSpan
    {
        private readonly TimeSpan _span;

        public ALLELINTimeSpan(int hours, int minutes, int seconds)
        {
            _span = new TimeSpan(hours, minutes, seconds);
        }

        #region Public Properties

        public int Hours
        {
            get { return (int)_span.TotalHours; }
        }

        public int Minutes
        {
            get { return _span.Minutes; }
        }

        public int Seconds
        {
            get { return _span.Seconds; }
        }

        public double TotalSeconds
        {
            get { return _span.TotalSeconds; }
        }

        public double TotalMinutes
        {
            get { return _span.TotalMinutes; }
        }

        #endregion

        #region Public Methods

        public override string ToString()
        {
            return String.Format(CultureInfo.InvariantCulture, "{0}:{1:00}:{2:00}", Hours, Minutes, Seconds);
        }

        /// <summary>
        /// Reads the "h:mm:ss" text that ToString writes; false (and null) for any other text.
        /// </summary>
        public static bool TryParse(string text, out ALLELINTimeSpan span)
        {
            span = null;
            if (text == null)
                return false;

            string[] parts = text.Split(':');
            int hours, minutes, seconds;
            if (parts.Length != 3
                || !Int32.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out hours)
                || !Int32.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out minutes)
                || !Int32.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out seconds))
                return false;

            span = new ALLELINTimeSpan(hours, minutes, seconds);
            return true;
        }

        #endregion
    }
}
