/*
 * Holds the logging options for an instrument: which measurements to record, the logging interval,
 * two ceiling-exceedance limits and a projected time. Three numeric setters enforce ranges, and
 * the interval setter accepts only a fixed list of seconds, throwing on anything else. The
 * constructor and SetDefaults both go through InternalInitialize, which writes every field through
 * its property, so the defaults themselves must pass those checks.
 */
using System;



namespace MIREVEX.NoiseProModule.MyInstruments.Forms.Data
{
	public class NoiseProLogData
	{
		#region Private Member Variables
		private int _loggingInterval;
		private bool _logLPeak;
		private bool _logDosimeter1Lavg;
		private bool _logDosimeter2Lavg;
		private bool _logDosimeter3Lavg;
		private bool _logDosimeter4Lavg;
		private bool _logSlowLmax;
		private bool _logFastLmax;
		private bool _logSlowLmin;
		private bool _logFastLmin;
		private bool _logSlowCeilingExceedance;
		private int _slowCeilingLimitDb;
		private bool _logFastCeilingExceedance;
		private int _fastCeilingLimitDb;
		private int _projectedTimeHours;
		#endregion

		#region Public Properties
        
		/// <summary>
		/// Accepts 1 to 18 inclusive; 0 or 19 throws ArgumentOutOfRangeException and leaves the
		/// stored value unchanged.
		/// </summary>
		public int ProjectedTimeHours
		{
			get{return _projectedTimeHours;}
			set
			{
				if(value < 1 || value > 18) throw new ArgumentOutOfRangeException("ProjectedTimeHours",value,"ProjectedTimeHours must be between [1-18] inclusive.");
                _projectedTimeHours = value;
			}
		}

		/// <summary>
		/// The value is in seconds; 120, for example, is not in the list, so it throws
		/// ArgumentException and the previous interval is kept.
		/// </summary>
		public int LoggingIntervalSeconds
		{
			get{return _loggingInterval;}
			set
			{
				switch(value)
				{
					case 1:
					case 5:
					case 10:
					case 15:
					case 30:
					case 60:
					case 300:
					case 600:
					case 900:
					case 1800:
                    case 3600:
						// Listed values fall through to the assignment below; the list runs from 1
						// second up to 3600, which is one hour.
						break;
					default:
						throw new ArgumentException("Logging interval must have a value of one of the following (1, 5, 10, 15, 30, 60, 300, 600, 900, 1800, 3600)");
				}
				_loggingInterval = value;
			}
		}

		public bool LogLPeak 
		{
			get{return _logLPeak;}
			set{_logLPeak = value;}
		} 

		public bool LogDosimeter1Lavg
		{
			get{return _logDosimeter1Lavg;}
			set{_logDosimeter1Lavg = value;}
		}

		public bool LogDosimeter2Lavg
		{
			get{return _logDosimeter2Lavg;}
			set{_logDosimeter2Lavg = value;}
		}

		public bool LogDosimeter3Lavg
		{
			get{return _logDosimeter3Lavg;}
			set{_logDosimeter3Lavg = value;}
		}

		public bool LogDosimeter4Lavg
		{
			get{return _logDosimeter4Lavg;}
			set{_logDosimeter4Lavg = value;}
		}

		public bool LogSlowLmax
		{
			get{return _logSlowLmax;}
			set{_logSlowLmax = value;}
		}

		public bool LogFastLmax
		{
			get{return _logFastLmax;}
			set{_logFastLmax = value;}
		}

		public bool LogSlowLmin
		{
			get{return _logSlowLmin;}
			set{_logSlowLmin = value;}
		}
		
		public bool LogFastLmin
		{
			get{return _logFastLmin;}
			set{_logFastLmin = value;}
		}

		public bool LogSlowCeilingExceedance
		{
			get{return _logSlowCeilingExceedance;}
			set{_logSlowCeilingExceedance = value;}
		}

		/// <summary>
		/// Range is 40 to 140 dB inclusive; the check runs before the assignment, so a rejected
		/// value leaves the old limit in place.
		/// </summary>
		public int SlowCeilingLimitDb
		{
			get{return _slowCeilingLimitDb;}
			set
			{
				if(value < 40 || value > 140) throw new ArgumentOutOfRangeException("SlowCeilingLimitDb",value,"SlowCeilingLimitDb must be between [40-140] inclusive.");
				_slowCeilingLimitDb = value;
			}
		}

		public bool LogFastCeilingExceedance
		{
			get{return _logFastCeilingExceedance;}
			set{_logFastCeilingExceedance = value;}
		}

		/// <summary>
		/// Same 40 to 140 range as the slow limit; the default of 140 sits exactly on the upper
		/// bound.
		/// </summary>
		public int FastCeilingLimitDb
		{
			get{return _fastCeilingLimitDb;}
			set
			{
				if(value < 40 || value > 140) throw new ArgumentOutOfRangeException("FastCeilingLimitDb",value,"FastCeilingLimitDb must be between [40-140] inclusive.");
				_fastCeilingLimitDb = value;
			}
		}
		#endregion

		#region Methods
		public NoiseProLogData()
		{
			InternalInitialize();
		}

		/// <summary>
		/// Resets this object in place, unlike NoiseProConfiguration.SetDefaults, which swaps in
		/// new objects.
		/// </summary>
		public void SetDefaults()
		{
			InternalInitialize();
		}

		/// <summary>
		/// Each default goes through its checking setter: 115 and 140 dB fall within 40 to 140, 60
		/// seconds is in the allowed list, and 8 hours is within 1 to 18.
		/// </summary>
		private void InternalInitialize()
		{
			LogDosimeter1Lavg				= true;
			LogDosimeter2Lavg				= false;
			LogDosimeter3Lavg				= false;
			LogDosimeter4Lavg				= false;
			LogSlowCeilingExceedance		= false;
			SlowCeilingLimitDb				= 115;
			LogFastCeilingExceedance		= false;
			FastCeilingLimitDb				= 140;
			LogFastLmax						= false;
			LogFastLmin						= false;
			LogSlowLmax						= false;
			LogSlowLmin						= false;
			LogLPeak						= true;
			LoggingIntervalSeconds			= 60;
			ProjectedTimeHours				= 8;
		}
		#endregion
	}
}
