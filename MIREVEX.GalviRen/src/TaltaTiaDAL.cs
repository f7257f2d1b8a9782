/*
 * The data access of the heat-stress monitors' session files (TaltaTiaTables). Values and units are
 * shown as HeatStressHelper shows them; meters 0 to 2 are the monitor's sensor bars and meter 3 its
 * wind sensor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DMS.DataTables;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.HeatStressFamilyModule;
using MIREVEX.Localizer;

namespace MIREVEX.GalviRen
{
    public class TaltaTiaDAL : HeatStressModuleDAL
    {
        /// <summary>
        /// The meter of the wind sensor.
        /// </summary>
        public const int WindSensorMeter = 3;

        public override DMSDataSet MakeDataSet()
        {
            _tables = new TaltaTiaTables();
            return _tables;
        }

        protected override string BuildParameterValue(bool isStudy, Guid ID, ParameterIDs parameterID, int meterNumber, object rawValue)
        {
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
            if (meterID == WindSensorMeter)
            {
                return MIREVEXLocalizer.TranslateString("Wind Sensor");
            }
            return MIREVEXLocalizer.TranslateString("Sensor Bar") + " " + (meterID + 1);
        }

        /// <summary>
        /// The sensor bars (0 to 2) logged in the selected study, or in the session's first study, in order.
        /// </summary>
        public List<int> GetStudySensorBars(Selection sel)
        {
            HeatStressTables tables = (HeatStressTables)_tables;
            Guid studyID = sel.IsStudy ? sel.ID : GetFirstStudyID(sel.ID);
            return tables.tblLoggedHeatMeasurements.Where(lhm => lhm.QS_StudyID == studyID && lhm.MeterNumber < WindSensorMeter)
                                                   .Select(lhm => lhm.MeterNumber)
                                                   .Distinct()
                                                   .OrderBy(meter => meter)
                                                   .ToList();
        }
    }
}
