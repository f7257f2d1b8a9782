namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    #endregion

    /// <summary>
    /// A time stamp of a session file record, in the meter's local time, to the second. Stored as the
    /// seconds since 1970-01-01 00:00; zero means that no time was recorded.
    /// </summary>
    public struct SPDate
    {
        #region Constants
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0);
        #endregion

        #region Private fields
        private uint _seconds;
        #endregion

        #region Properties
        /// <summary>
        /// The date that stands for "no time recorded": the start of the count.
        /// </summary>
        public static SPDate Invalid
        {
            get { return new SPDate(); }
        }

        public DateTime Value
        {
            get { return Epoch.AddSeconds(_seconds); }
            set { _seconds = (uint)(value - Epoch).TotalSeconds; }
        }

        internal uint Seconds
        {
            get { return _seconds; }
            set { _seconds = value; }
        }
        #endregion
    }
}
