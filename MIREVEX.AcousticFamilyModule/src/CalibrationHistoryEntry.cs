/*
 * Holds one calibration or verification record for a measurement session as plain settable
 * properties; nothing here checks, converts or links the values.
 */
using System;

namespace MIREVEX.AcousticFamilyModule
{
    public class CalibrationHistoryEntry
    {
        public DateTime CertificationDate { get; set; }

        public int CalibrationHistoryID { get; set; }

        public Guid QS_SessionID { get; set; }

        public bool IsVerification { get; set; }
        public DateTime Date { get; set; }

        public int MeterNumber { get; set; }

        public int Microphone { get; set; }

        public int Deviation { get; set; }

        public int RangeCeiling { get; set; }

        public int CalibratorFrequency { get; set; }

        public int CalibratorLevel { get; set; }

        public string CalibratorSerialNumber { get; set; }
    }
}
