namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// A run that a setup starts on chosen days of the week (DayOfWeekValues bits in DayOfWeek): the
    /// time it starts, kept as a packed date, and for how many seconds.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SetupDayOfWeekAlarm
    {
        #region Public fields
        public Word16 DayOfWeek;
        public SPDatePacked Time;
        public Word32 RunTimeSeconds;
        #endregion

        #region Properties
        public DateTime Value
        {
            get { return Time.ValueLittleEndian; }
            set { Time.ValueLittleEndian = value; }
        }
        #endregion
    }
}
