/*
 * Holds plain setup records for sound level meter profiles: named setup values with an untyped
 * payload and a typed collection of them, data-log measurement descriptors, trigger settings,
 * auto-on schedules and sound curve descriptors. The classes have no behaviour beyond storing
 * fields and setting defaults in their constructors. Where ToString is overridden it returns the
 * display name, so anything that formats these objects as text shows that name.
 */
using System;
using System.Collections;
using MIREVEX.BaseDAL;
using MIREVEX.Localizer;
using MIREVEX.BaseModule;
using MIREVEX.SoundProModule.Enumerations;

namespace MIREVEX.SoundProModule.Setup
{
    /// <summary>
    /// All four constructors set every field. They differ only in which of LocaleName, FileFlag,
    /// Value and DatabaseID they take from arguments. Name always starts empty.
    /// </summary>
    public class SoundProSetupValue
    {  
        private int     m_iDatabaseID;
        private int     m_iFileFlag;
        private string  m_strName;
        private string  m_strLocaleName;
        private object  m_objValue;
        private bool    m_bIsDefaultProfile;

        public SoundProSetupValue() 
        {
            m_iDatabaseID       = 0;
            // FileFlag is stored as a plain int. The default is the int value of
            // SetupFileFlags.NOT_SET, and the setter accepts any int.
            m_iFileFlag         = (int)SetupFileFlags.NOT_SET;
            m_strName           = "";
            m_strLocaleName     = "";
            m_objValue          = null;
            m_bIsDefaultProfile = false;
		}

        public SoundProSetupValue(string LocaleName, int FileFlag) 
        {
            m_iDatabaseID       = 0;
            m_iFileFlag         = FileFlag;
            m_strName           = "";
            m_strLocaleName     = LocaleName;
            m_objValue          = null;
            m_bIsDefaultProfile = false;
		}

        /// <summary>
        /// Val is stored as given: a reference-type argument is shared with the caller, and a
        /// value-type argument is boxed.
        /// </summary>
        public SoundProSetupValue(string LocaleName, object Val)
        {
            m_iDatabaseID       = 0;
            m_iFileFlag         = (int)SetupFileFlags.NOT_SET;
            m_strName           = "";
            m_strLocaleName     = LocaleName;
            m_objValue          = Val;
            m_bIsDefaultProfile = false;
        }

        public SoundProSetupValue(string LocaleName, int FileFlag, int DatabaseID) 
        { 
            m_iDatabaseID       = DatabaseID;
            m_iFileFlag         = FileFlag;
            m_strName           = "";
            m_strLocaleName     = LocaleName;
            m_objValue          = null;
            m_bIsDefaultProfile = false;
		}

		/// <summary>
		/// Returns LocaleName, not Name. Objects built with the parameterless constructor therefore
		/// show as an empty string.
		/// </summary>
		public override string ToString()
		{
			return m_strLocaleName;
		}

		public int DatabaseID
		{
			get{return m_iDatabaseID;}
			set{m_iDatabaseID=value;}
		}

		public int FileFlag
		{
			get{return m_iFileFlag;}
			set{m_iFileFlag=value;}
		}

		public string Name
		{
			get{return m_strName;}
			set{m_strName=value;}
		}

		public string LocaleName
		{
			get{return m_strLocaleName;}
			set{m_strLocaleName=value;}
		}

		public object Value
		{
			get{return m_objValue;}
			set{m_objValue=value;}
		}

		public bool IsDefaultProfile
		{
			get{return m_bIsDefaultProfile;}
			set{m_bIsDefaultProfile=value;}
		}
    }

    /// <summary>
    /// Add returns the index the item landed at, as reported by List.Add. The indexer casts back to
    /// SoundProSetupValue, and an index outside 0..Count-1 throws ArgumentOutOfRangeException from
    /// CollectionBase.
    /// </summary>
    public class SoundProSetupValues : CollectionBase
    {
        public int Add(SoundProSetupValue val)
        {
            return List.Add(val);
        }

        public SoundProSetupValue this[int Index] 
        {
				get{return (SoundProSetupValue)List[Index];}
        } 
    }


    /// <summary>
    /// The constructor defaults describe a 0–100 range in "dB" that is neither editable nor logged.
    /// m_iFileFlag is not set there, so it starts at 0.
    /// </summary>
    public class SoundProDataLogMeasurement
    {
		private bool	m_bAllowEdit;
		private int		m_iRangeMin;
		private int		m_iRangeMax;
        private string  m_strUnit;
        private string  m_strName;
        private int     m_iValue;
        private bool    m_bLog;
        private int     m_iFileFlag;
        /// <summary>
        /// Typed as object, so the default 0 is stored boxed and readers must cast it.
        /// </summary>
        private object  m_iDatabaseID;

        public SoundProDataLogMeasurement()    
        {
            m_bAllowEdit = false;
            m_iRangeMin  = 0;
            m_iRangeMax  = 100;
            m_strUnit    = "dB";
            m_strName    = "";
            m_iValue     = 0;
            m_bLog       = false;
            m_iDatabaseID=0;
        }

		public bool AllowEdit
		{
			get{return m_bAllowEdit;}
			set{m_bAllowEdit=value;}
		}

		public int RangeMin
		{
			get{return m_iRangeMin;}
			set{m_iRangeMin=value;}
		}

		public int RangeMax
		{
			get{return m_iRangeMax;}
			set{m_iRangeMax=value;}
		}

		public string Unit
		{
			get{return m_strUnit;}
			set{m_strUnit=value;}
		}

		public string Name
		{
			get{return m_strName;}
			set{m_strName=value;}
		}

		public int Value
		{
			get{return m_iValue;}
			set{m_iValue=value;}
		}

		public bool Log
		{
			get{return m_bLog;}
			set{m_bLog=value;}
		}

		public int FileFlag
		{
			get{return m_iFileFlag;}
			set{m_iFileFlag=value;}
		}

		public object DatabaseID
		{
			get{return m_iDatabaseID;}
			set{m_iDatabaseID=value;}
		}
    }

    /// <summary>
    /// Stores one trigger's settings. A new trigger starts with TriggerTypeID set to
    /// ProfileTriggerTypeIDs.Level and TypeStart true; every other numeric and boolean setting starts
    /// at 0 or false.
    /// </summary>
    public class ProfileTrigger
    {
		private int m_iTriggerID;
		private bool m_bIsRunPause;
		private bool m_bIsLogicHigh;
		private bool m_bEnabled;
		private int m_iLevelOn;
		private int m_iLevelOff;
		private bool m_bLevelOnEnabled;
		private bool m_bLevelOffEnabled;
		private int m_iFilterID;
		private int m_iFilterID2;
		private int m_iProfileID;
		private int m_iTriggerTypeID;
		private int m_iMeterNumber;
		private int m_iCurveOn;
		private int m_iCurveOff;
		private int m_iDelayOnSeconds;
		private int m_iTimedRunSeconds;
		/// <summary>
		/// This field backs the TypeStart property.
		/// </summary>
		private bool m_TypeStartStop;
		private bool m_bWindowed;


		public ProfileTrigger() 
		{
			m_iTriggerID=0;
			m_bIsRunPause=false;
			m_bIsLogicHigh=false;
			m_bEnabled=false;
			m_iLevelOn=0;
			m_iLevelOff=0;
			m_bLevelOnEnabled=false;
			m_bLevelOffEnabled=false;
			m_iFilterID=0;
			m_iFilterID2=0;
			m_iTriggerTypeID=(int)ProfileTriggerTypeIDs.Level;
			m_iMeterNumber=0;
			m_iCurveOn=0;
			m_iCurveOff=0;
			m_iDelayOnSeconds=0;
			m_iTimedRunSeconds=0;
			m_TypeStartStop = true;
			m_bWindowed = false;
		}

		/// <summary>
		/// Copies the source trigger's settings field by field into a new object. All fields are
		/// value types, so the copy and the source share no state afterwards. pt is dereferenced at
		/// once, so a null argument throws NullReferenceException.
		/// </summary>
		public ProfileTrigger(ProfileTrigger pt)
		{
			m_iTriggerID		= pt.m_iTriggerID;
			m_bIsRunPause		= pt.m_bIsRunPause;
			m_bIsLogicHigh		= pt.m_bIsLogicHigh;
			m_bEnabled			= pt.m_bEnabled;
			m_iLevelOn			= pt.m_iLevelOn;
			m_iLevelOff			= pt.m_iLevelOff;
			m_bLevelOnEnabled	= pt.m_bLevelOnEnabled;
			m_bLevelOffEnabled	= pt.m_bLevelOffEnabled;
			m_iFilterID			= pt.m_iFilterID;
			m_iFilterID2		= pt.m_iFilterID2;
			m_iProfileID		= pt.m_iProfileID;
			m_iTriggerTypeID	= pt.m_iTriggerTypeID;
			m_iMeterNumber		= pt.m_iMeterNumber;
			m_iCurveOn			= pt.m_iCurveOn;
			m_iCurveOff			= pt.m_iCurveOff;
			m_iDelayOnSeconds	= pt.m_iDelayOnSeconds;
			m_iTimedRunSeconds	= pt.m_iTimedRunSeconds;
			m_TypeStartStop		= pt.m_TypeStartStop;
			m_bWindowed			= pt.m_bWindowed;
		}

		public int TriggerID
		{
			get{return m_iTriggerID;}
			set{m_iTriggerID=value;}
		}

		public bool IsRunPause
		{
			get{return m_bIsRunPause;}
			set{m_bIsRunPause=value;}
		}

		public bool IsLogicHigh
		{
			get{return m_bIsLogicHigh;}
			set{m_bIsLogicHigh=value;}
		}

		public bool Enabled
		{
			get{return m_bEnabled;}
			set{m_bEnabled=value;}
		}

		public int LevelOn
		{
			get{return m_iLevelOn;}
			set{m_iLevelOn=value;}
		}

		public int LevelOff
		{
			get{return m_iLevelOff;}
			set{m_iLevelOff=value;}
		}

		public bool LevelOnEnabled
		{
			get{return m_bLevelOnEnabled;}
			set{m_bLevelOnEnabled=value;}
		}

		public bool LevelOffEnabled
		{
			get{return m_bLevelOffEnabled;}
			set{m_bLevelOffEnabled=value;}
		}

		public int FilterID
		{
			get{return m_iFilterID;}
			set{m_iFilterID=value;}
		}

		public int FilterID2
		{
			get{return m_iFilterID2;}
			set{m_iFilterID2=value;}
		}

		public int ProfileID
		{
			get{return m_iProfileID;}
			set{m_iProfileID=value;}
		}

		public int TriggerTypeID
		{
			get{return m_iTriggerTypeID;}
			set{m_iTriggerTypeID=value;}
		}

		public int MeterNumber
		{
			get{return m_iMeterNumber;}
			set{m_iMeterNumber=value;}
		}

		public int CurveOn
		{
			get{return m_iCurveOn;}
			set{m_iCurveOn=value;}
		}

		public int CurveOff
		{
			get{return m_iCurveOff;}
			set{m_iCurveOff=value;}
		}

		public int DelayOnSeconds
		{
			get{return m_iDelayOnSeconds;}
			set{m_iDelayOnSeconds=value;}
		}

		public int TimedRunSeconds
		{
			get{return m_iTimedRunSeconds;}
			set{m_iTimedRunSeconds=value;}
		}

		public bool TypeStart
		{
			get{return m_TypeStartStop;}
			set{m_TypeStartStop = value;}
		}

		public bool Windowed
		{
			get{return m_bWindowed;}
			set{m_bWindowed = value;}
		}

    }

    public class ProfileAutoOn
    {
		#region enumerations
		/// <summary>
		/// Each day is a distinct power of two, so several days combine into one WeekDays value
		/// with bitwise OR. For example, Monday|Wednesday|Friday is 2+8+32 = 42. Test one day with
		/// (WeekDays &amp; (int)WeekDayValues.Friday) != 0.
		/// </summary>
		public enum WeekDayValues { Sunday = (int)1, Monday = (int)2, Tuesday = (int)4, Wednesday = (int)8, Thursday = (int)16, Friday = (int)32, Saturday = (int)64,};
		#endregion

        private int m_iAutoOnID;
        private bool m_bEnabled;
        private DateTime m_dtStartDate;
        private int m_iDuration;
        /// <summary>
        /// Holds a bitwise combination of WeekDayValues. The default 0 selects no day.
        /// </summary>
        private int m_iWeekDays;
        private int m_iProfileID;
        private int m_iIndex;
        private int m_iAutoOnTypeID;

        public ProfileAutoOn()
        {
            m_iAutoOnID			=0;
            m_bEnabled          =false;
            // StartDate takes the local clock at construction, so two new instances usually hold
            // different start times.
            m_dtStartDate       =DateTime.Now;
            m_iDuration         =0;
            m_iWeekDays         =0;
            m_iProfileID        =0;
            m_iIndex            =0;
            // The type is stored as the int value of ProfileAutoOnTypeIDs, with Date as the
            // default.
            m_iAutoOnTypeID     =(int)ProfileAutoOnTypeIDs.Date;
        }


        public int AutoOnID
        {
            get{return m_iAutoOnID;}
            set{m_iAutoOnID=value;}
        }

        public bool Enabled
        {
            get{return m_bEnabled;}
            set{m_bEnabled=value;}
        }

        public DateTime StartDate
        {
            get{return m_dtStartDate;}
            set{m_dtStartDate=value;}
        }

        public int Duration
        {
            get{return m_iDuration;}
            set{m_iDuration=value;}
        }

        public int WeekDays
        {
            get{return m_iWeekDays;}
            set{m_iWeekDays=value;}
        }

        public int ProfileID
        {
            get{return m_iProfileID;}
            set{m_iProfileID=value;}
        }

        public int Index
        {
            get{return m_iIndex;}
            set{m_iIndex=value;}
        }

        public int AutoOnTypeID
        {
            get{return m_iAutoOnTypeID;}
            set{m_iAutoOnTypeID=value;}
        }
	}

	/// <summary>
	/// Holds a curve name plus three integers, Base, Increment and Count, all of which start at
	/// zero. ToString returns the name.
	/// </summary>
	public class SoundProSoundCurve
	{
		string _Name;
		int _DatabaseID;
		int _Increment;
		int _Count;
		int _Base;

		public SoundProSoundCurve()
		{
			_Name = "";
			_DatabaseID = 0;
			_Increment = 0;
			_Count = 0;
			_Base = 0;
			
		}


		public string Name
		{
			set {_Name = value;}
			get {return _Name;}
		}

		public int DatabaseID
		{
			set {_DatabaseID = value;}
			get {return _DatabaseID;}
		}

		public int Increment
		{
			set{_Increment = value;}
			get{return _Increment;}
		}

		public int Count
		{
			set{_Count = value;}
			get{return _Count;}
		}

		public int Base
		{
			set{_Base = value;}
			get{return _Base;}
		}
		public override string ToString() 
		{
			return _Name;
		}
	}
}
