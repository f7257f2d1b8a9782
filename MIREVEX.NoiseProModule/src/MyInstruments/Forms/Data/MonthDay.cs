/*
 * A day of the year (month and day), changed in place through Set.
 */
namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    public class MonthDay
    {
        private int _month;
        private int _day;

        public int Month
        {
            get { return _month; }
        }

        public int Day
        {
            get { return _day; }
        }

        public MonthDay(int month, int day)
        {
            Set(month, day);
        }

        public void Set(int month, int day)
        {
            _month = month;
            _day = day;
        }
    }
}
