/*
 * Supplies the TaltaTia II details for a calibration history table: which columns it shows, how
 * temperatures read, how rows are loaded and how a record's calibrator serial is changed.
 * LoadCalibrationHistory resolves a study to its session, fetches entries through the module's
 * data layer and turns each field into text via FormatColumn. FormatColumn handles Temperature
 * itself and passes every other column to the base formatting. Both data methods cast the given
 * data layer to TaltaTiaIIDAL, so any other type throws InvalidCastException.
 */
using System;
using System.Collections.Generic;
#region using directives for SQL, collections, Generics andbasic system


using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Controls.Primitives;
#endregion

#region using directive for required controls and BaseModule

using MIREVEX.Config;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL;
using MIREVEX.CommonClasses;

#endregion

namespace MIREVEX.TaltaTiaIIModule
{
    public class QTIICalibrationHistoryPanelCreator : CalibrationHistoryCreator
    {
        /// <summary>
        /// Column order here matches the order of the formatted fields that LoadCalibrationHistory
        /// puts after the record ID.
        /// </summary>
        protected override CalibrationHistoryColumn[] TableColumnDefinition
        {
            get
            {
                return new CalibrationHistoryColumn[]
                {
                    CalibrationHistoryColumn.Date,
                    CalibrationHistoryColumn.Action,
                    CalibrationHistoryColumn.Temperature,
                    CalibrationHistoryColumn.CalibratorSerialNumber
                };
            }
        }

        protected override string FormatColumn(CalibrationHistoryColumn col, object val)
        {
            switch (col)
            {
                case CalibrationHistoryColumn.Temperature:
                    {
                        // The stored value is Centigrade and is converted only when Fahrenheit is
                        // selected.
                        double dTemperature = Convert.ToDouble(val);
                        //Convert if needed.
                        if (ConfigHelper.CentigradeUnitsSelected)
                        {
                            //Do nothing; already Centigrade.
                        }
                        else if (ConfigHelper.FarenheitUnitsSelected)
                        {
                            dTemperature = Conversion.CentigradeToFarenheit(dTemperature);
                        }
                        string units = ConfigHelper.CentigradeUnitsSelected ? "°C" : "°F";
                        // One decimal place is kept, so 23.456 in Centigrade mode becomes "23.5
                        // °C".
                        return string.Format("{0:0.0} {1}", dTemperature, units);
                    }
                default:
                    return base.FormatColumn(col, val);
            }
        }

        protected override List<string[]> LoadCalibrationHistory(BaseModuleDAL dal, Selection sel)
        {
            TaltaTiaIIDAL questDAL = (TaltaTiaIIDAL)dal;
            Guid sessionId = sel.ID;
            // A study selection carries a study ID, so it is swapped for its session ID before
            // querying.
            if (sel.IsStudy)
            {
                sessionId = dal.LoadSessionIDFromStudyID(sel.ID);
            }
            List<CalibrationHistoryEntry> entries = questDAL.GetCalibrationHistory(sessionId);
            List<string[]> strData = new List<string[]>();
            foreach (CalibrationHistoryEntry entry in entries)
            {
                // Element 0 holds the record ID and is not a formatted column; the next four
                // follow TableColumnDefinition.
                string[] strArr = new string[] {
                    entry.CalibrationHistoryID.ToString(),
                    FormatColumn(CalibrationHistoryColumn.Date,      entry.CalibrationDate),
                    FormatColumn(CalibrationHistoryColumn.Action,   entry.IsVerification),
                    FormatColumn(CalibrationHistoryColumn.Temperature,      entry.Temperature),
                    FormatColumn(CalibrationHistoryColumn.CalibratorSerialNumber, entry.CalibratorSerialNumber),
                    FormatColumn(CalibrationHistoryColumn.CertificationDate, DateTime.MinValue)
                };
                strData.Add(strArr);
            }
            return strData;
        }

        protected override void UpdateCalibrationRecord(BaseModuleDAL dal, int calibrationHistoryID, string calibratorDeviceSerialNumber)
        {
            TaltaTiaIIDAL questDAL = (TaltaTiaIIDAL)dal;
            // The new serial is passed on unchanged, keyed only by the history record ID.
            questDAL.UpdateCalibrationHistoryRecord(calibrationHistoryID, calibratorDeviceSerialNumber);
        }
    }
}
