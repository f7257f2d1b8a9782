/*
 * A time of day or a duration in hours, minutes and seconds, changed in place through Set.
 */
namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    public class HourMinuteSecond
    {
        private int _hour;
        private int _minute;
        private int _second;

        public int Hour
        {
            get { return _hour; }
        }

        public int Minute
        {
            get { return _minute; }
        }

        public int Second
        {
            get { return _second; }
        }

        public uint TotalSeconds
        {
            get { return (uint)(_hour * 3600 + _minute * 60 + _second); }
        }

        public HourMinuteSecond(int hour, int minute, int second)
        {
            Set(hour, minute, second);
        }

        public void Set(int hour, int minute)
        {
            Set(hour, minute, 0);
        }

        public void Set(int hour, int minute, int second)
        {
            _hour = hour;
            _minute = minute;
            _second = second;
        }

        /// <summary>
        /// Splits a number of seconds into hours, minutes and seconds.
        /// </summary>
        public void Set(uint totalSeconds)
        {
            Set((int)(totalSeconds / 3600), (int)(totalSeconds % 3600 / 60), (int)(totalSeconds % 60));
        }
    }
}
