/*
 * Defines flags marking which sensor bars and extra readings a monitor reports; bits 3 to 5 have
 * no name here.
 */
using System;
using System.Windows.Markup;


namespace MIREVEX.GalviRen
{
	#region enums

	#region SensorbarStatus

	[Flags]
	public enum SensorBarStatus
	{
		SensorBar1 = 0x1 << 0,
		SensorBar2 = 0x1 << 1,
		SensorBar3 = 0x1 << 2,
		HeatIndex = 0x1 << 6,
		WindSensor = 0x1 << 7
	}

	#endregion
	#endregion
}
