/*
 * The data access of TaltaTia II session files: the heat tables and the calibrations of the
 * instrument. Values and units are shown as HeatStressHelper shows them; the instrument has one
 * probe, so its meters carry no name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.HeatStressFamilyModule;

namespace MIREVEX.TaltaTiaIIModule
{
    /// <summary>
    /// The calibration methods below cast _tables to TaltaTiaIITables, and MakeDataSet is where
    /// this class stores a set of that type; the remaining overrides pass their work to
    /// HeatStressHelper unchanged.
    /// </summary>
    public class TaltaTiaIIDAL : HeatStressModuleDAL
    {
        public override DMSDataSet MakeDataSet()
        {
            // Keeping the new set in _tables is what lets GetCalibrationHistory and
            // UpdateCalibrationHistoryRecord cast it later; the same instance is returned to the
            // caller.
            _tables = new TaltaTiaIITables();
            return _tables;
        }

        protected override string BuildParameterValue(bool isStudy, Guid ID, ParameterIDs parameterID, int meterNumber, object rawValue)
        {
            // This DAL is handed to the helper along with the caller's arguments, so the helper
            // works against this instance's tables.
            return HeatStressHelper.BuildParameterValue(this, isStudy, ID, parameterID, meterNumber, rawValue);
        }

        protected override string BuildMeasurementValue(bool isStudy, Guid ID, MeasurementIDs measurementID, object rawValue, ref object dataValue)
        {
            return HeatStressHelper.BuildMeasurementValue(this, isStudy, ID, measurementID, rawValue, ref dataValue);
        }

        protected override string ConvertUnits(MeasurementIDs measID, string units)
        {
            return HeatStressHelper.ConvertUnits(measID, units);
        }

        public override string GetNameOfMeter(int meterID)
        {
            // meterID is ignored: every meter number gets the same QBaseModule._naString.
            return QBaseModule._naString;
        }

        /// <summary>
        /// The calibrations of a session, in the order they were made.
        /// </summary>
        public List<CalibrationHistoryEntry> GetCalibrationHistory(Guid sessionID)
        {
            // This cast throws InvalidCastException if _tables holds another kind of set.
            TaltaTiaIITables tables = (TaltaTiaIITables)_tables;
            // Rows are filtered by session and sorted by date ascending; OrderBy is stable, so
            // equal dates keep table order. Each row is copied into a plain entry, and an unknown
            // session yields an empty list.
            return tables.tblQTIICalibrationHistory.Where(cal => cal.QS_SessionID == sessionID)
                                                   .OrderBy(cal => cal.CalibrationDate)
                                                   .Select(cal => new CalibrationHistoryEntry()
                                                   {
                                                       CalibrationHistoryID = cal.CalibrationHistoryID,
                                                       CalibrationDate = cal.CalibrationDate,
                                                       IsVerification = cal.IsVerification,
                                                       Temperature = cal.Temperature,
                                                       CalibratorSerialNumber = cal.CalibratorSerialNumber
                                                   }).ToList();
        }

        /// <summary>
        /// Sets the calibrator of a calibration, here and in the session file.
        /// </summary>
        public void UpdateCalibrationHistoryRecord(int calibrationHistoryID, string calibratorDeviceSerialNumber)
        {
            TaltaTiaIITables tables = (TaltaTiaIITables)_tables;
            TaltaTiaIITables.tblQTIICalibrationHistoryTable history = tables.tblQTIICalibrationHistory;
            // First throws InvalidOperationException when no row has this ID, so nothing reaches
            // the file in that case; otherwise the in-memory row is changed before the file.
            history.First(cal => cal.CalibrationHistoryID == calibrationHistoryID).CalibratorSerialNumber = calibratorDeviceSerialNumber;

            // The test that picks the row in the output file: the ID column must equal
            // calibrationHistoryID.
            List<UpdateRecordTest> typeCheck = new List<UpdateRecordTest>()
            {
                new UpdateRecordTest() { ColName = history.CalibrationHistoryID.ColumnName, Value = calibrationHistoryID }
            };
            // Only the calibrator column is written, in the table named by the history table's
            // TableName, for the row that passes the test above.
            UpdateOutputFile(((DMSDataTable)history).TableName, typeCheck, history.CalibratorSerialNumber.ColumnName, calibratorDeviceSerialNumber);
        }
    }
}
