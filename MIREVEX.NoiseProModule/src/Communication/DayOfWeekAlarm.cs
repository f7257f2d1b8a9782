/*
 * A days-of-week auto-run as the dosimeter stores it: status (1 = on), start hour and minute, the
 * days (WeekDayFlags) and the run length in seconds.
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct DayOfWeekAlarm
    {
        public byte status;
        public byte hour;
        public byte min;
        public byte days;
        public Word24 alarmSeconds;

        public WeekDayFlags DayOfWeek
        {
            get { return (WeekDayFlags)days; }
            set { days = (byte)value; }
        }
    }
}
