/*
 * Defines the setting codes, message kinds, flag bits and fixed-layout records used when
 * exchanging data with the instrument. Each struct is sequential with Pack=1, so fields sit in
 * declaration order with no padding and the marshalled size is the sum of the field sizes;
 * reordering, inserting or removing a field shifts every later byte.
 */
using System;
using System.Runtime.InteropServices;

namespace MIREVEX.NoiseProModule.Communication
{
	/// <summary>
	/// Each member is a single bit, so values can be ORed into one mask, e.g.
	/// Dosimeter1LAvg|SlowLMax gives 0x0101; bits 0x0010 to 0x0080 have no member.
	/// </summary>
	public enum DataPacketLoggingFlags
	{
		Dosimeter1LAvg = 0x0001,
		Dosimeter2LAvg = 0x0002,
		Dosimeter3LAvg = 0x0004,
		Dosimeter4LAvg = 0x0008,
		SlowLMax = 0x0100,
		FastLMax = 0x0200, 
		SlowLMin = 0x0400,
		FastLMin = 0x0800,
		LPeak = 0x1000,
		SlowCeilingCount = 0x2000,
		FastCeilingCount = 0x4000
	}

	public enum DateFormatSetting
	{
		DayMonthYear = 0,
		MonthDayYear
	}

	/// <summary>
	/// Numbering starts at 1, so default(RunModeSetting), which is 0, matches no named member;
	/// BacklightSetting below follows the same rule.
	/// </summary>
	public enum RunModeSetting
	{
		Date = 1,
		DaysOfWeek ,
		TimedRun
	}

	public enum BacklightSetting
	{
		Off = 1,
		Auto,
		Key
	}

	/// <summary>
	/// Numbering differs from LanguageType: this one starts at 0 and puts Italian before German, so
	/// a plain cast between the two only lands right for German, e.g. Italian is 3 here and 5
	/// there.
	/// </summary>
	public enum LanguageFlag	//used by setup structure
	{
		English = 0,
		Frensh,
		Spanish,
		Italian,
		German
	}
	public enum LanguageType
	{
		English = 1,
		French,
		Spanish,
		German,
		Italian
	}

	[StructLayoutAttribute(LayoutKind.Sequential, Pack=1)]
	public struct DateAlarm
	{
		public byte status;
		public byte minute;
		public byte hour;
		public byte day;
		public byte month;
		public Word24 alarmSeconds;
	}

	/// <summary>
	/// One bit per day from Sunday at 0x01 to Saturday at 0x40, e.g. Monday|Friday is 0x22; 0x80
	/// has no member.
	/// </summary>
	[Flags]
	public enum WeekDayFlags
	{
	    Sunday = 0x01,
	    Monday = 0x02,
	    Tuesday = 0x04,
	    Wednesday = 0x08,
	    Thursday = 0x10,
		Friday = 0x20,
		Saturday = 0x40
	}

	/// <summary>
	/// Values are implicit and run from Null = 0 to RequestSetup = 19, so inserting a member in the
	/// middle renumbers every later message kind.
	/// </summary>
	public enum NoiseProMessageType
	{
	   Null = 0,
	   BroadcastId ,      
	   QueryTime ,
	   QueryDate ,
	   QuerySerialNumber ,
	   SetTime ,
	   SetDate ,
	   SetDateTime ,
	   SetDayOfWeekAlarm ,
	   SetDateAlarm ,
	   KeepQuiet ,
	   WakeUp ,
	   SetRecertTime ,
	   TurnOffUnit ,
	   ClearUnitData ,
	   SendStatus ,
	   TransmitData ,
	   TransmitSetup ,
	   TransmitAlarms ,
	   RequestSetup
	}

	public enum MessageSize
	{
		Alarm = 52,
		Setup = 407
	}

	[StructLayoutAttribute(LayoutKind.Sequential, Pack=1)]
	public struct CommSettings
	{
		public byte BaudRate;
		public byte Mode;
		public byte FlowControl;
		public byte unused1;
		public byte unused2;
		public byte unused3;
	}

	public enum DosimeterSetting
	{
		OSHA_HC = 0,
		OSHA_PEL,
		MSHA_HC,
		MSHA_PEL,
		ACGIH,
		User_1,
		User_2,
		User_3,
		User_4,
		Disabled
	}

	[StructLayoutAttribute(LayoutKind.Sequential, Pack=1)]
	public struct MeterSetup
	{
		public byte meter0;
		public byte meter1;
		public byte meter2;
		public byte meter3;
	}

	/// <summary>
	/// Occupies 16 bytes: one Flag byte, three 4-byte UnusedBlock4 blocks and three more single
	/// bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct FRAM_RUN_FLAG
	{
    public byte Flag;
    public UnusedBlock4 unused1;
    public UnusedBlock4 unused2;
    public UnusedBlock4 unused3;
    public byte unused4;
    public byte unused5;
    public byte unused6;
	}

	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct UnusedBlock4
	{
		public byte unused1;
		public byte unused2;
		public byte unused3;
		public byte unused4;
	}

	/// <summary>
	/// Occupies 55 bytes: thirteen 4-byte blocks followed by three single bytes.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack=1)]
	public struct CalScratch
	{
		public UnusedBlock4 unused1;
		public UnusedBlock4 unused2;
		public UnusedBlock4 unused3;
		public UnusedBlock4 unused4;
		public UnusedBlock4 unused5;
		public UnusedBlock4 unused6;
		public UnusedBlock4 unused7;
		public UnusedBlock4 unused8;
		public UnusedBlock4 unused9;
		public UnusedBlock4 unused10;
		public UnusedBlock4 unused11;
		public UnusedBlock4 unused12;
		public UnusedBlock4 unused13;
		public byte unused14;
		public byte unused15;
		public byte unused16;
	}

}
