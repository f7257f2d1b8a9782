/*
 * A time of the monitor's memory: year since 2000, month, day, hour, minute and second, a byte each.
 * A time never set (month or day 0) reads as DateTime.MinValue.
 */
using System;
using System.Runtime.InteropServices;

namespace MIREVEX.GalviRen
{
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HSTime
    {
        public byte Year;
        public byte Month;
        public byte Day;
        public byte Hour;
        public byte Minute;
        public byte Second;

        public DateTime Value
        {
            get
            {
                if (Month == 0 || Day == 0)
                {
                    return DateTime.MinValue;
                }
                return new DateTime(2000 + Year, Month, Day, Hour, Minute, Second);
            }
        }
    }
}
