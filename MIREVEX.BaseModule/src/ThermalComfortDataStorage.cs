/*
 * Holds the inputs of a thermal comfort calculation: which of three sensor bars are enabled and
 * which one is selected, plus the Clothing, MetabolicRate, ExternalWork, DryBulb, RelativeHumidity
 * and AirFlow values.
 */
using System;

namespace MIREVEX.BaseModule
{
	public class ThermalComfortDataStorage
	{
		public Boolean SensorBar1Enabled { get; set; }
		public Boolean SensorBar2Enabled { get; set; }
		public Boolean SensorBar3Enabled { get; set; }
		public Int32 SelectedSensorBar { get; set; }
		public double Clothing { get; set; }
		public double MetabolicRate { get; set; }
		public double ExternalWork { get; set; }
		public double DryBulb { get; set; }
		public double RelativeHumidity { get; set; }
		public double AirFlow { get; set; }

		public ThermalComfortDataStorage()
		{
			// A new instance enables only the first sensor bar, selects index 0, sets
			// MetabolicRate to 0.80 and leaves every other value at zero.
			SensorBar1Enabled = true;
			SensorBar2Enabled = false;
			SensorBar3Enabled = false;
			SelectedSensorBar = 0;
			Clothing = 0;
			MetabolicRate = 0.80;
			ExternalWork = 0;
			DryBulb = 0;
			RelativeHumidity = 0;
			AirFlow = 0;
		}
	}
}
