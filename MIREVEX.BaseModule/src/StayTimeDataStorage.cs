/*
 * Holds the choices of a stay-time view: sensor bars, which calculation methods are shown and
 * chosen, the measurement, worker condition and clothing. It is a plain property bag. The
 * constructor gives every property its starting value, and no member here checks or links the
 * values.
 */
using System.Collections.Generic;

using MIREVEX.BaseDAL;
using Enumerations = MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule
{
	public class StayTimeDataStorage
	{
		/// <summary>
		/// The calculation methods; Calculation picks one of them, and each has a matching …Visible
		/// flag.
		/// </summary>
		public enum StayCalculation
		{
			Navy,
			ACGIH,
			MarineFlag,
			EPRI,
			ISO
		}


        public bool SensorBar1Enabled { get; set; }
        public bool SensorBar2Enabled { get; set; }
        public bool SensorBar3Enabled { get; set; }
        /// <summary>
        /// A zero-based index. It starts at 0, with only SensorBar1Enabled true.
        /// </summary>
        public int SelectedSensorBar { get; set; }

        public bool NavyPHELVisible { get; set; }
        public bool ACGIHVisible { get; set; }
        public bool MarineFlagVisible { get; set; }
        public bool EPRIVisible { get; set; }
        public bool ISOVisible { get; set; }
        public StayCalculation Calculation { get; set; }

	    public Enumerations.MeasurementIDs SelectedMeasurement { get; set; }

		public bool WorkerConditionEnabled { get; set; }
        public int SelectedWorkerCondition { get; set; }
		public double ClothingFactor { get; set; }
        public bool ClothingTypeEnabled { get; set; }
        public List<string> ClothingTypeList { get; set; }
        public int SelectedClothingType { get; set; }

		public StayTimeDataStorage()
		{
		    this.SensorBar1Enabled = true;
		    this.SensorBar2Enabled = false;
		    this.SensorBar3Enabled = false;
		    this.SelectedSensorBar = 0;
		    // Every method but ISO starts visible, and the chosen Calculation (Navy) is among the
		    // visible ones.
		    this.NavyPHELVisible = true;
		    this.ACGIHVisible = true;
		    this.MarineFlagVisible = true;
		    this.EPRIVisible = true;
		    this.ISOVisible = false;
		    this.Calculation = StayCalculation.Navy;
		    this.WorkerConditionEnabled = false;
		    this.SelectedMeasurement = Enumerations.MeasurementIDs.WBGTIn;
		    this.SelectedWorkerCondition = 0;
		    // The factor starts at 0, with clothing types switched off.
		    this.ClothingFactor = 0;
		    this.ClothingTypeEnabled = false;
		    // The list starts empty, not null, so callers may add to it at once.
		    this.ClothingTypeList = new List<string>();
		    // The index starts at -1, which points at no item of the empty ClothingTypeList.
		    this.SelectedClothingType = -1;
		}
	}
}
