/*
 * Adapts the shared calibration history table to this meter's data. TableColumnDefinition chooses
 * the columns, and LoadCalibrationHistory returns one string array per record: the record ID
 * first, then the formatted cells. FormatColumn is overridden so the calibrator level is scaled
 * before display, while every other column keeps the base formatting. A change to a record's
 * calibrator serial number goes back through UpdateCalibrationRecord. Both data methods cast the
 * data layer to AcousticModuleDAL, so they need that type.
 */
using System;
using System.Collections.Generic;

using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL;

namespace MIREVEX.SoundProModule
{
    /// <summary>
    /// SProCalibrationHistoryPanelCreator
    /// </summary>
    public class SProCalibrationHistoryPanelCreator : CalibrationHistoryCreator
    {
        /// <summary>
        /// FormatColumn
        /// </summary>
        /// <param name="col"></param>
        /// <param name="val"></param>
        /// <returns></returns>
        protected override string FormatColumn(CalibrationHistoryCreator.CalibrationHistoryColumn col, object val)
        {
            string retStr;
            switch (col)
            {
                case CalibrationHistoryCreator.CalibrationHistoryColumn.CalibratorLevel:
                    // Calibrator levels are stored in tenths, so 940 shows as "94.0" with one
                    // decimal.
                    retStr = String.Format("{0:0.0}", Convert.ToDouble(val) / 10.0);
                    break;

                default:
                    // Every other column uses the base class formatting.
                    retStr = base.FormatColumn(col, val);
                    break;
            }

            return retStr;
        }

        /// <summary>
        /// Override this method to easily select which columns you want in the table and the order
        /// </summary>
        protected override CalibrationHistoryCreator.CalibrationHistoryColumn[] TableColumnDefinition
        {
            get
            {
                // A new array is returned on each read, so callers cannot change the definition by
                // editing the result.
                return new MIREVEX.BaseModule.CalibrationHistoryCreator.CalibrationHistoryColumn[]
                    {
                        MIREVEX.BaseModule.CalibrationHistoryCreator.CalibrationHistoryColumn.Date,
                        MIREVEX.BaseModule.CalibrationHistoryCreator.CalibrationHistoryColumn.CalibrationType,
                        MIREVEX.BaseModule.CalibrationHistoryCreator.CalibrationHistoryColumn.CalibratorLevel,
                        MIREVEX.BaseModule.CalibrationHistoryCreator.CalibrationHistoryColumn.CalibratorSerialNumber,
                        MIREVEX.BaseModule.CalibrationHistoryCreator.CalibrationHistoryColumn.CertificationDate
                    };
            }
        }

        /// <summary>
        /// Load the calibration history using the given Data Access Layer and Selection
        /// </summary>
        /// <param name="dal">The application's Data Access Layer</param>
        /// <param name="sel">A Selection describing the current selection</param>
        /// <returns>The calibration history as a trimmed down array of strings</returns>
        protected override List<string[]> LoadCalibrationHistory(BaseModuleDAL dal, Selection sel)
        {
            // The cast throws InvalidCastException for any other data layer, so this creator works
            // only with an AcousticModuleDAL.
            AcousticModuleDAL specificDAL = (AcousticModuleDAL)dal;

            Guid sessionID = sel.ID;
            // A study's history is stored under its session, so the parent session ID is looked up
            // first.
            if (sel.IsStudy)
                sessionID = dal.LoadSessionIDFromStudyID(sel.ID);

            List<CalibrationHistoryEntry> entries = specificDAL.GetCalibrationHistory(sessionID);
            List<string[]> retVal = new List<string[]>();
            string[] values;
            foreach (CalibrationHistoryEntry entry in entries)
            {
                // The record ID comes first, unformatted, ahead of the five formatted cells.
                values = new string[]
                {
                    entry.CalibrationHistoryID.ToString(),
                    FormatColumn(CalibrationHistoryCreator.CalibrationHistoryColumn.Date, entry.Date),
                    FormatColumn(CalibrationHistoryCreator.CalibrationHistoryColumn.CalibrationType, entry.IsVerification),
                    FormatColumn(CalibrationHistoryCreator.CalibrationHistoryColumn.CalibratorLevel, entry.CalibratorLevel),
                    FormatColumn(CalibrationHistoryCreator.CalibrationHistoryColumn.CalibratorSerialNumber, entry.CalibratorSerialNumber),
                    FormatColumn(CalibrationHistoryCreator.CalibrationHistoryColumn.CertificationDate, entry.CertificationDate)
                };
                
                retVal.Add(values);
            }

            return retVal;
        }

        /// <summary>
        /// UpdateCalibrationRecord
        /// </summary>
        /// <param name="dal"></param>
        /// <param name="calibrationHistoryID"></param>
        /// <param name="calibratorDeviceSerialNumber"></param>
        protected override void UpdateCalibrationRecord(BaseModuleDAL dal, int calibrationHistoryID, string calibratorDeviceSerialNumber)
        {
            AcousticModuleDAL specificDAL = (AcousticModuleDAL)dal;

            // The record ID and the new serial number go straight to the acoustic data layer.
            specificDAL.UpdateCalibrationHistoryRecord(calibrationHistoryID, calibratorDeviceSerialNumber);
        }
    }
}
