/*
 * The auto-run setup as the dosimeter stores it (52 bytes, MessageSize.Alarm): a byte of flags
 * (bit 0 12-hour clock, bit 1 auto-run on), the run mode (RunModeSetting), four dated runs, two
 * days-of-week runs and the timed run (status 1 = on, length in seconds).
 */
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
    [StructLayoutAttribute(LayoutKind.Sequential, Pack = 1)]
    public struct Alarm
    {
        public byte flags;
        public byte runMode;
        public DateAlarm alarm1;
        public DateAlarm alarm2;
        public DateAlarm alarm3;
        public DateAlarm alarm4;
        public DayOfWeekAlarm dowAlarm1;
        public DayOfWeekAlarm dowAlarm2;
        public byte timedRun;
        public Word24 runTimeSeconds;

        public bool Is12HourFormat
        {
            get { return (flags & 0x01) != 0; }
            set { flags = value ? (byte)(flags | 0x01) : (byte)(flags & ~0x01); }
        }

        public bool AutoRunEnabled
        {
            get { return (flags & 0x02) != 0; }
            set { flags = value ? (byte)(flags | 0x02) : (byte)(flags & ~0x02); }
        }

        public RunModeSetting RunMode
        {
            get { return (RunModeSetting)runMode; }
            set { runMode = (byte)value; }
        }
    }
}
