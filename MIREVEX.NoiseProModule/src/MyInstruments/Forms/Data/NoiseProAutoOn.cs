/*
 * Models an instrument's auto-start schedule: a master enable, which run mode applies (by date, by
 * days of the week, or timed), how dates and times are shown, and one options object per run mode.
 * Each class resets itself through a private InternalInitialize that both its constructor and
 * SetDefaults call, so a new object and a reset one hold the same defaults. The top-level
 * SetDefaults also resets the three options objects without replacing them. All three option sets
 * are kept whatever RunMode is chosen, so switching modes does not clear the values of the other
 * modes.
 */
using MIREVEX.NoiseProModule.Communication;

namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
    public class NoiseProAutoOn
    {
        private bool _autoRunEnabled;
        public bool AutoRunEnabled
        {
            get { return _autoRunEnabled; }
            set { _autoRunEnabled = value; }
        }

        private RunModeSetting _runMode;
        public RunModeSetting RunMode
        {
            get { return _runMode; }
            set { _runMode = value; }
        }

        private DateFormatSetting _dateFormat;
        public DateFormatSetting DateFormat
        {
            get { return _dateFormat; }
            set { _dateFormat = value; }
        }

        private bool _time24HourFormat;
        public bool TimeFormat24Hour
        {
            get { return _time24HourFormat; }
            set { _time24HourFormat = value; }
        }

        /// <summary>
        /// Created once here, and InternalInitialize never replaces it; SetDefaults resets the
        /// existing object, so a caller holding this reference sees the reset. If null is assigned
        /// through the setter, the next SetDefaults throws a NullReferenceException.
        /// </summary>
        private DateRunModeOptions _dateRunModeOptions = new DateRunModeOptions();
        public DateRunModeOptions DateRunMode
        {
            get { return _dateRunModeOptions; }
            set { _dateRunModeOptions = value; }
        }

        private DaysOfWeekRunModeOptions _daysOfWeekRunModeOptions = 
            new DaysOfWeekRunModeOptions();
        public DaysOfWeekRunModeOptions DaysOfWeekRunMode
        {
            get { return _daysOfWeekRunModeOptions; }
            set { _daysOfWeekRunModeOptions = value; }
        }
        
        private TimedRunModeOptions _timedRunModeOptions = new TimedRunModeOptions();
        public TimedRunModeOptions TimedRunMode
        {
            get { return _timedRunModeOptions; }
            set { _timedRunModeOptions = value; }
        }
        
        /// <summary>
        /// Field initializers run before this body, so the three option objects already exist when
        /// InternalInitialize calls their SetDefaults.
        /// </summary>
        public NoiseProAutoOn()
        {
            InternalInitialize();
        }

        /// <summary>
        /// Gives the same values the constructor produces, including those of the nested option
        /// sets, and keeps the same option objects.
        /// </summary>
        public void SetDefaults()
        {
            InternalInitialize();
        }

        /// <summary>
        /// Top-level defaults are auto-run off, Date mode, month/day/year dates and
        /// TimeFormat24Hour false.
        /// </summary>
        private void InternalInitialize()
        {
            AutoRunEnabled = false;
            RunMode = RunModeSetting.Date;
            DateFormat = DateFormatSetting.MonthDayYear;
            TimeFormat24Hour = false;
            
            // The order of these three calls does not matter, because each one touches only its
            // own object.
            DateRunMode.SetDefaults();
            DaysOfWeekRunMode.SetDefaults();
            TimedRunMode.SetDefaults();
        }
    }
    
    /// <summary>
    /// Date-mode settings: four independent auto-run slots, each with an enable flag, a start time,
    /// a start month/day and a duration. Slots are separate numbered properties rather than an
    /// array, so code that walks them has to name each of the four.
    /// </summary>
    public class DateRunModeOptions
    {
        private bool _autoRun1Enabled;
        public bool AutoRun1Enabled
        {
            get { return _autoRun1Enabled; }
            set { _autoRun1Enabled = value; }
        }
        
        private bool _autoRun2Enabled;
        public bool AutoRun2Enabled
        {
            get { return _autoRun2Enabled; }
            set { _autoRun2Enabled = value; }
        }
        
        private bool _autoRun3Enabled;
        public bool AutoRun3Enabled
        {
            get { return _autoRun3Enabled; }
            set { _autoRun3Enabled = value; }
        }
        
        private bool _autoRun4Enabled;
        public bool AutoRun4Enabled
        {
            get { return _autoRun4Enabled; }
            set { _autoRun4Enabled = value; }
        }
        
        /// <summary>
        /// These construction values do not last, because InternalInitialize calls Set on every
        /// time and date object right after.
        /// </summary>
        private HourMinuteSecond _autoRun1StartTime = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun1StartTime
        {
            get { return _autoRun1StartTime; }
            set { _autoRun1StartTime = value; }
        }
        
        private HourMinuteSecond _autoRun2StartTime = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun2StartTime
        {
            get { return _autoRun2StartTime; }
            set { _autoRun2StartTime = value; }
        }
        
        private HourMinuteSecond _autoRun3StartTime = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun3StartTime
        {
            get { return _autoRun3StartTime; }
            set { _autoRun3StartTime = value; }
        }
        
        private HourMinuteSecond _autoRun4StartTime = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun4StartTime
        {
            get { return _autoRun4StartTime; }
            set { _autoRun4StartTime = value; }
        }
        
        private MonthDay _autoRun1MonthDay = new MonthDay(1, 1);
        public MonthDay AutoRun1StartDate
        {
            get { return _autoRun1MonthDay; }
            set { _autoRun1MonthDay = value; }
        }

        private MonthDay _autoRun2MonthDay = new MonthDay(1, 1);
        public MonthDay AutoRun2StartDate
        {
            get { return _autoRun2MonthDay; }
            set { _autoRun2MonthDay = value; }
        }

        private MonthDay _autoRun3MonthDay = new MonthDay(1, 1);
        public MonthDay AutoRun3StartDate
        {
            get { return _autoRun3MonthDay; }
            set { _autoRun3MonthDay = value; }
        }
        
        private MonthDay _autoRun4MonthDay = new MonthDay(1, 1);
        public MonthDay AutoRun4StartDate
        {
            get { return _autoRun4MonthDay; }
            set { _autoRun4MonthDay = value; }
        }
        
        private HourMinuteSecond _autoRun1Duration = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun1Duration
        {
            get { return _autoRun1Duration; }
            set { _autoRun1Duration = value; }
        }
        
        private HourMinuteSecond _autoRun2Duration = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun2Duration
        {
            get { return _autoRun2Duration; }
            set { _autoRun2Duration = value; }
        }

        private HourMinuteSecond _autoRun3Duration = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun3Duration
        {
            get { return _autoRun3Duration; }
            set { _autoRun3Duration = value; }
        }

        private HourMinuteSecond _autoRun4Duration = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun4Duration
        {
            get { return _autoRun4Duration; }
            set { _autoRun4Duration = value; }
        }
        
        
        public DateRunModeOptions()
        {
            InternalInitialize();
        }
    
        public void SetDefaults()
        {
            InternalInitialize();
        }
        
        /// <summary>
        /// Every slot gets the same defaults: disabled, start time Set(8, 0), start date (1, 1) and
        /// duration Set(8, 0, 0). Start times use the two-argument Set; durations pass seconds as
        /// well.
        /// </summary>
        private void InternalInitialize()
        {
            AutoRun1Enabled = false;
            AutoRun2Enabled = false;
            AutoRun3Enabled = false;
            AutoRun4Enabled = false;
        
            AutoRun1StartTime.Set(8, 0);
            AutoRun2StartTime.Set(8, 0);
            AutoRun3StartTime.Set(8, 0);
            AutoRun4StartTime.Set(8, 0);
        
            AutoRun1StartDate.Set(1, 1);
            AutoRun2StartDate.Set(1, 1);
            AutoRun3StartDate.Set(1, 1);
            AutoRun4StartDate.Set(1, 1);
            
            AutoRun1Duration.Set(8, 0, 0);
            AutoRun2Duration.Set(8, 0, 0);
            AutoRun3Duration.Set(8, 0, 0);
            AutoRun4Duration.Set(8, 0, 0);
        }
    }
    
    /// <summary>
    /// Days-of-week settings: two auto-run slots, each with an enable flag, a start time and a
    /// duration. Both slots share one WeekDays value, which combines WeekDayFlags bits.
    /// </summary>
    public class DaysOfWeekRunModeOptions
    {
        private bool _autoRun1Enabled;
        public bool AutoRun1Enabled
        {
            get { return _autoRun1Enabled; }
            set { _autoRun1Enabled = value; }
        }
        
        private bool _autoRun2Enabled;
        public bool AutoRun2Enabled
        {
            get { return _autoRun2Enabled; }
            set { _autoRun2Enabled = value; }
        }
        
        private HourMinuteSecond _autoRun1StartTime = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun1StartTime
        {
            get { return _autoRun1StartTime; }
            set { _autoRun1StartTime = value; }
        }

        private HourMinuteSecond _autoRun2StartTime = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun2StartTime
        {
            get { return _autoRun2StartTime; }
            set { _autoRun2StartTime = value; }
        }
        
        private HourMinuteSecond _autoRun1Duration = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun1Duration
        {
            get { return _autoRun1Duration; }
            set { _autoRun1Duration = value; }
        }
        
        private HourMinuteSecond _autoRun2Duration = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun2Duration
        {
            get { return _autoRun2Duration; }
            set { _autoRun2Duration = value; }
        }
        
        private WeekDayFlags _weekDayFlags;
        public WeekDayFlags WeekDays
        {
            get { return _weekDayFlags; }
            set { _weekDayFlags = value; }
        }
        
        public DaysOfWeekRunModeOptions()
        {
            InternalInitialize();
        }
        
        public void SetDefaults()
        {
            InternalInitialize();
        }
        
        private void InternalInitialize()
        {
            AutoRun1Enabled = false;
            AutoRun2Enabled = false;
            
            AutoRun1StartTime.Set(8, 0);
            AutoRun2StartTime.Set(8, 0);
            
            // Defaults to Monday through Friday OR-ed into one flags value, with no other day bits
            // set.
            WeekDays = WeekDayFlags.Monday | WeekDayFlags.Tuesday | WeekDayFlags.Wednesday |
            WeekDayFlags.Thursday | WeekDayFlags.Friday;
            
            AutoRun1Duration.Set(8, 0, 0);
            AutoRun2Duration.Set(8, 0, 0);
        }
    }
    
    /// <summary>
    /// Timed mode has a single slot with only an enable flag and a duration. It has no start time
    /// or start date of its own.
    /// </summary>
    public class TimedRunModeOptions
    {
        private bool _autoRun1Enabled;
        public bool AutoRun1Enabled
        {
            get { return _autoRun1Enabled; }
            set { _autoRun1Enabled = value; }
        }

        private HourMinuteSecond _autoRun1Duration = new HourMinuteSecond(0, 0, 0);
        public HourMinuteSecond AutoRun1Duration
        {
            get { return _autoRun1Duration; }
            set { _autoRun1Duration = value; }
        }

        public TimedRunModeOptions()
        {
            InternalInitialize();
        }

        public void SetDefaults()
        {
            InternalInitialize();
        }

        /// <summary>
        /// Defaults to disabled with Set(8, 0, 0), the same duration the slots of the other modes
        /// get.
        /// </summary>
        private void InternalInitialize()
        {
            AutoRun1Enabled = false;
            AutoRun1Duration.Set(8, 0, 0);
        }
    }
    
}
