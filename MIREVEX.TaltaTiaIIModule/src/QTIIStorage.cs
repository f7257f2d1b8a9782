/*
 * What TaltaTiaIIHelper.ParseFile reads from the printed report of a TaltaTia II: the device, the
 * session's times and settings, the calibrations and the sampled records.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.TaltaTiaIIModule
{
    public class QTIIStorage
    {
        public DeviceModelTypes DeviceType { get; set; }
        public string SerialNumber { get; set; }
        public string FirmwareVersion { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime StopDate { get; set; }
        public TimeSpan RunTime { get; set; }
        /// <summary>
        /// The high temperature alarm level, in degrees Centigrade.
        /// </summary>
        public double AlarmLevelSetting { get; set; }
        public double PrintRateSec { get; set; }
        public List<CalibrationStorage> Calibrations { get; private set; }
        public List<DataRecord> Records { get; private set; }

        public QTIIStorage()
        {
            Calibrations = new List<CalibrationStorage>();
            Records = new List<DataRecord>();
        }
    }
}
