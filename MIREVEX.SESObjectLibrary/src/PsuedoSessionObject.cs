namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// A session put together by a parser from its studies (it is not stored in the file): study count,
    /// summed run time in samples, start and stop. The times are kept as ticks so that the class can be
    /// filled by marshalling, as the parsers' GetEmptyStructure does.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class PsuedoSessionObject
    {
        #region Public fields
        public int StudyCount;
        public int RunTimeTicks;
        #endregion

        #region Private fields
        private long _startTime;
        private long _stopTime;
        #endregion

        #region Properties
        public DateTime StartTime
        {
            get { return new DateTime(_startTime); }
            set { _startTime = value.Ticks; }
        }

        public DateTime StopTime
        {
            get { return new DateTime(_stopTime); }
            set { _stopTime = value.Ticks; }
        }
        #endregion
    }
}
