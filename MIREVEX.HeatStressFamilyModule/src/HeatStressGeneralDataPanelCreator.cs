/*
 * The general data panel of the heat-stress instruments: the session and study summaries and the
 * session parameters of the heat tables, each meter being a sensor bar of the instrument.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseModule;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.HeatStressFamilyModule
{
    /// <summary>
    /// Every override except GetMeasurementText casts the DAL to HeatStressModuleDAL, so this
    /// creator works only with the heat-stress DALs; any other DAL type throws
    /// InvalidCastException.
    /// </summary>
    public class HeatStressGeneralDataPanelCreator : GeneralDataPanelCreator
    {
        protected override string MeterColumnText
        {
            get { return "Meter"; }
        }

        protected override List<MeasurementInfo> GetMeasurements(BaseModuleDAL dal, bool isSession, Guid ID)
        {
            return ((HeatStressModuleDAL)dal).GetMeasurements(isSession, ID);
        }

        protected override List<ParameterInfo> GetSessionParameters(BaseModuleDAL dal, Guid sessionID)
        {
            return ((HeatStressModuleDAL)dal).GetSessionParameters(sessionID);
        }

        protected override string GetMeasurementText(BaseModuleDAL dal, bool isSession, Guid ID, MeasurementIDs measID, FilterIDs filterID)
        {
            // The base DAL's method is called directly, with no cast.
            return dal.GetMeasurementText(isSession, ID, measID, filterID);
        }

        protected override string GetMeterName(BaseModuleDAL dal, int meterID)
        {
            return ((HeatStressModuleDAL)dal).GetNameOfMeter(meterID);
        }

        protected override object GetSessionMeasurementValue(BaseModuleDAL dal, Guid ID, MeasurementIDs measID, int meterID, FilterIDs filterID)
        {
            // The filter is dropped, and the meter and measurement are passed to the DAL in the
            // order ID, meter, measurement.
            return ((HeatStressModuleDAL)dal).GetSessionMeasurementValue(ID, meterID, measID);
        }

        protected override object GetStudyMeasurementValue(BaseModuleDAL dal, Guid ID, MeasurementIDs measID, int meterID, FilterIDs filterID)
        {
            return ((HeatStressModuleDAL)dal).GetStudyMeasurementValue(ID, meterID, measID);
        }

        protected override string BuildMeasurementValue(BaseModuleDAL dal, bool isStudy, Guid ID, MeasurementIDs measID, object rawValue, ref object dataValue)
        {
            // Formatting goes through the same HeatStressHelper methods that TaltaTiaDAL uses, so
            // the panel and the DAL produce matching text and units.
            return HeatStressHelper.BuildMeasurementValue((HeatStressModuleDAL)dal, isStudy, ID, measID, rawValue, ref dataValue);
        }

        protected override string BuildParameterValue(BaseModuleDAL dal, bool isStudy, Guid ID, ParameterIDs parmID, int meterID, object parmValue)
        {
            // The study flag, ID and meter are passed on unchanged.
            return HeatStressHelper.BuildParameterValue((HeatStressModuleDAL)dal, isStudy, ID, parmID, meterID, parmValue);
        }
    }
}
