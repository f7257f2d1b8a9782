/*
 * The general data panel of the acoustic family: its measurements, parameters and their values come from the
 * acoustic DAL, meters are shown 1-based. Each module shows the values its own way (BuildMeasurementValue,
 * BuildParameterValue).
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;

namespace MIREVEX.AcousticFamilyModule
{
    public abstract class AcousticGeneralDataPanelCreator : GeneralDataPanelCreator
    {
        protected override string MeterColumnText
        {
            get { return "Meter"; }
        }

        protected override List<MeasurementInfo> GetMeasurements(BaseModuleDAL dal, bool isSession, Guid ID)
        {
            return ((AcousticModuleDAL)dal).GetMeasurements(isSession, ID);
        }

        protected override List<ParameterInfo> GetSessionParameters(BaseModuleDAL dal, Guid sessionID)
        {
            return ((AcousticModuleDAL)dal).GetSessionParameters(sessionID);
        }

        protected override string GetMeasurementText(BaseModuleDAL dal, bool isSession, Guid ID, MeasurementIDs measID, FilterIDs filterID)
        {
            return dal.GetMeasurementText(isSession, ID, measID, filterID);
        }

        /// <summary>
        /// Meter 0 shows as "1"; a session-wide value (no meter) shows no meter.
        /// </summary>
        protected override string GetMeterName(BaseModuleDAL dal, int meterID)
        {
            return (meterID >= 0) ? (meterID + 1).ToString() : string.Empty;
        }

        protected override object GetSessionMeasurementValue(BaseModuleDAL dal, Guid ID, MeasurementIDs measID, int meterID, FilterIDs filterID)
        {
            return ((AcousticModuleDAL)dal).GetSessionMeasurementValue(ID, measID, meterID, filterID);
        }

        protected override object GetStudyMeasurementValue(BaseModuleDAL dal, Guid ID, MeasurementIDs measID, int meterID, FilterIDs filterID)
        {
            return ((AcousticModuleDAL)dal).GetStudyMeasurementValue(ID, measID, meterID, filterID);
        }
    }
}
