/*
 * Names the codes used to configure and read a heat-stress monitor: wake schedules, heat index
 * type, display language and units, logging interval, sensor bar and reading identifiers, and
 * memory status bits. Several members carry a Description with display text and, for some, a
 * second value.
 */
using System;
using System.Windows.Markup;
using ALLELIN.LibraryExtension;

namespace MIREVEX.GalviRen.Communication
{
	#region enums

	#region WakeMode

	public enum WakeMode
	{
		Date = 1,
		DayOfWeek = 2,
		TimedRun = 3
	}

	#endregion

	#region IndexType

	public enum IndexType
	{
		Humidex = 0,
		HeatIndex = 1
	}

	#endregion

	#region LanguageDisplayed

	public enum LanguageDisplayed
	{
		[Description("English")]
		English = 0,
		[Description("Español")]
		Spanish = 1,
		[Description("Français")]
		French = 2,
		[Description("Italiano")]
		Italian = 3,
		[Description("Deutsch")]
		German = 4,
	}

	#endregion

	#region LoggingInterval

	public enum LoggingInterval
	{
		/// <summary>
		/// Each enum value is a position from 0 to 6, not a length; the minutes sit in the
		/// Description, so Min_5 is 2 but means 5 minutes.
		/// </summary>
		[Description("1 Minute", 1)]
		Min_1 = 0, 
		[Description("2 Minutes", 2)]
		Min_2 = 1, 
		[Description("5 Minutes", 5)]
		Min_5 = 2, 
		[Description("10 Minutes", 10)]
		Min_10 = 3, 
		[Description("15 Minutes", 15)]
		Min_15 = 4, 
		[Description("30 Minutes", 30)]
		Min_30 = 5, 
		[Description("60 Minutes", 60)]
		Min_60 = 6
	}

	#endregion

	#region SensorBarTempID

	public enum SensorBarTempID
	{
		Wet = 0x0,
		Dry = 0x1,
		Globe = 0x2,
		WBGTin = 0x3,
		WBGTout = 0x4,
		WBGTcustom = 0x5,
		Humidity = 0x6,
		HeatIndex = 0x7,
		WindSpeed = 0x8
	}

	#endregion

	#region SensorBarID

	public enum SensorBarID
	{
		Bar1 = 0x0,
		Bar2 = 0x1,
		Bar3 = 0x2,
		ISOAvg = 0x3
	}

	#endregion

	#region DisplayUnit

	public enum DisplayUnit
	{
		/// <summary>
		/// The second Description argument is the unit's single letter.
		/// </summary>
		[Description("Fahrenheit", 'F')]
		Fahrenheit = 0x0,
		[Description("Celsius", 'C')]
		Celsius = 0x1
	}

	#endregion

	#region StatusByte1

	[Flags]
	public enum StatusByte1 : byte
	{
		LogMemoryPage1 = 0x1,
		TailPointerPage1 = 0x2,
		OutOfMemory = 0x4,
		FirstSession = 0x8,
		TooManySessions = 0x10
	}

	#endregion

	#endregion
}
