/*
 * The general data panel of the noise family's dosimeters (NoisePro, Edge): their measurements and parameters show
 * as the acoustic family keeps them, levels in dB and times as time spans.
 */
using System;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;

namespace MIREVEX.NoiseFamilyModule
{
    public class NoiseGeneralDataPanelCreator : AcousticGeneralDataPanelCreator
    {
        protected override string BuildMeasurementValue(BaseModuleDAL dal, bool isStudy, Guid ID, MeasurementIDs measID, object rawValue, ref object dataValue)
        {
            return AcousticHelper.BuildMeasurementValue((AcousticModuleDAL)dal, isStudy, ID, measID, rawValue, ref dataValue);
        }

        protected override string BuildParameterValue(BaseModuleDAL dal, bool isStudy, Guid ID, ParameterIDs parmID, int meterID, object parmValue)
        {
            return AcousticHelper.BuildParameterValue((AcousticModuleDAL)dal, isStudy, ID, parmID, meterID, ref parmValue);
        }
    }
}
