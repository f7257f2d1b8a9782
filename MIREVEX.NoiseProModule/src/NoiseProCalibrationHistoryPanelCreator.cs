/*
 * Shows a NoisePro session's calibration history as a table. LoadCalibrationHistory fetches the
 * records and turns each into a row of strings through FormatColumn, and UpdateCalibrationRecord
 * stores a calibrator serial number against one record. A study selection is first mapped to its
 * session ID, so both kinds of selection read the same per-session history.
 */
using System;
using System.Collections.Generic;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseModule;

namespace MIREVEX.NoiseProModule
{
    public class NoiseProCalibrationHistoryPanelCreator : CalibrationHistoryCreator
    {
        protected override string FormatColumn(CalibrationHistoryColumn col, object val)
        {
            string result;
            switch (col)
            {
                // The level is divided by ten and shown with one decimal, so 943 shows as "94.3".
                // A null value converts to 0 and shows as "0.0".
                case CalibrationHistoryColumn.CalibratorLevel: { result = String.Format("{0:0.0}", Convert.ToDouble(val) / 10.0); break; }
                default: { result = base.FormatColumn(col, val); break; }
            }

            return result;
        }

        protected override CalibrationHistoryColumn[] TableColumnDefinition
        {
            get
            {
                // Index 0 is left at the enum's default value. In the rows built by
                // LoadCalibrationHistory, that position holds the record ID string.
                CalibrationHistoryColumn[] columns = new CalibrationHistoryColumn[5]; // 0 thru 4
                columns[1] = CalibrationHistoryColumn.Action;
                columns[2] = CalibrationHistoryColumn.CalibratorLevel;
                columns[3] = CalibrationHistoryColumn.CalibratorSerialNumber;
                columns[4] = CalibrationHistoryColumn.CertificationDate;
                return columns;
            }
        }

        protected override List<string[]> LoadCalibrationHistory(BaseModuleDAL dal, Selection sel)
        {
            AcousticModuleDAL ad = (AcousticModuleDAL)dal;
            Guid ses = sel.ID;
            if (sel.IsStudy)
            {
                ses = dal.LoadSessionIDFromStudyID(sel.ID);
            }

            List<CalibrationHistoryEntry> list = ad.GetCalibrationHistory(ses);
            List<string[]> result = new List<string[]>();
            
            foreach (CalibrationHistoryEntry entry in list)
            {
                // The first element is the unformatted record ID, followed by the formatted
                // columns in a fixed order.
                string[] data = new string[] { entry.CalibrationHistoryID.ToString(), 
                    FormatColumn(CalibrationHistoryColumn.Date, entry.Date), 
                    FormatColumn(CalibrationHistoryColumn.Action, entry.IsVerification),
                    FormatColumn(CalibrationHistoryColumn.CalibratorLevel, entry.CalibratorLevel),
                    FormatColumn(CalibrationHistoryColumn.CalibratorSerialNumber, entry.CalibratorSerialNumber), 
                    FormatColumn(CalibrationHistoryColumn.CertificationDate, entry.CertificationDate) };

                result.Add(data);
            }

            return result;
        }

        protected override void UpdateCalibrationRecord(BaseModuleDAL dal, int calibrationHistoryID, string calibratorDeviceSerialNumber)
        {
            AcousticModuleDAL ad = (AcousticModuleDAL)dal;
            ad.UpdateCalibrationHistoryRecord(calibrationHistoryID, calibratorDeviceSerialNumber);
        }
    }
}
