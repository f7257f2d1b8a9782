/*
 * A time stamp as the dosimeter stores it, one byte each: year (since 2000), month, day, hour,
 * minute and second.
 */
using System;
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct TimeDate
    {
        public byte year;
        public byte month;
        public byte day;
        public byte hour;
        public byte minute;
        public byte second;

        public DateTime ToDateTime()
        {
            return new DateTime(2000 + year, month, day, hour, minute, second);
        }
    }
}
