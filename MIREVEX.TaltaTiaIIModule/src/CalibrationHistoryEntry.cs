/*
 * One calibration of a TaltaTia II as the calibration history panel shows it.
 */
using System;

namespace MIREVEX.TaltaTiaIIModule
{
    public class CalibrationHistoryEntry
    {
        public int CalibrationHistoryID { get; set; }
        public DateTime CalibrationDate { get; set; }
        public bool IsVerification { get; set; }
        /// <summary>
        /// The calibration temperature, in degrees Centigrade.
        /// </summary>
        public double Temperature { get; set; }
        public string CalibratorSerialNumber { get; set; }
    }
}
