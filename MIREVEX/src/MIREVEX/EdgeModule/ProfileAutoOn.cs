/*
 * Stores one auto-on schedule entry as plain get/set properties over private fields, with no
 * validation or logic between them. The nested WeekDayValues enum gives one bit per day, from
 * Sunday 0x01 to Saturday 0x40, so days combine by OR; for example, Monday | Friday is 0x22, which
 * the int WeekDays can hold.
 */
namespace MIREVEX.EdgeModule
{
    using System;

    public class ProfileAutoOn
    {
        private int _autoOnID;
        private bool _enabled;
        private DateTime _startDate;
        private int _duration;
        private int _weekDays;
        private int _profileID;
        private int _index;
        private int _autoOnTypeID;

        /// <summary>
        /// Default ctor
        /// </summary>
        public ProfileAutoOn()
        {
            // Every numeric field starts at 0 and Enabled starts at false.
            this._autoOnID = 0;
            this._enabled = false;
            // Unlike the other fields, the start date defaults to the local time at construction
            // instead of a zero value, so two new instances can differ.
            this._startDate = DateTime.Now;
            this._duration = 0;
            this._weekDays = 0;
            this._profileID = 0;
            this._index = 0;
            this._autoOnTypeID = 0;
        }

        public int AutoOnID
        {
            get { return this._autoOnID; }
            set { this._autoOnID = value; }
        }

        public bool Enabled
        {
            get { return this._enabled; }
            set { this._enabled = value; }
        }

        public DateTime StartDate
        {
            get { return this._startDate; }
            set { this._startDate = value; }
        }

        public int Duration
        {
            get { return this._duration; }
            set { this._duration = value; }
        }

        public int WeekDays
        {
            get { return this._weekDays; }
            set { this._weekDays = value; }
        }

        public int ProfileID
        {
            get { return this._profileID; }
            set { this._profileID = value; }
        }

        public int Index
        {
            get { return this._index; }
            set { this._index = value; }
        }

        public int AutoOnTypeID
        {
            get { return this._autoOnTypeID; }
            set { this._autoOnTypeID = value; }
        }

        /// <summary>
        /// Each value is a distinct bit, so any set of days fits in 0x00 to 0x7F; all seven days
        /// ORed together give 0x7F.
        /// </summary>
        public enum WeekDayValues
        {
            Sunday      = 0x01,
            Monday      = 0x02,
            Tuesday     = 0x04,
            Wednesday   = 0x08,
            Thursday    = 0x10,
            Friday      = 0x20,
            Saturday    = 0x40
        }
    }
}
