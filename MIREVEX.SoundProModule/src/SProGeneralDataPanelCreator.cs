using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using System;

namespace MIREVEX.SoundProModule
{
    public class SProGeneralDataPanelCreator : AcousticGeneralDataPanelCreator
    {
        protected override string BuildMeasurementValue(BaseModuleDAL dal, bool isStudy, Guid ID, MeasurementIDs measID, object rawValue, ref object dataValue)
        {
            AcousticModuleDAL acousticDB = (AcousticModuleDAL)dal;
            string strMeasValue = string.Empty;
            try
            {
                dataValue = rawValue;

                switch (measID)
                {
                    case MeasurementIDs.AcousticCalibrationStart:
                    case MeasurementIDs.AcousticCalibrationEnd:
                    case MeasurementIDs.PreMeasurementCalibrationStart:
                    case MeasurementIDs.PreMeasurementCalibrationEnd:
                    case MeasurementIDs.AutoCalStart:
                    case MeasurementIDs.AutoCalEnd:
                    case MeasurementIDs.PostMeasurementCalibrationStart:
                    case MeasurementIDs.PostMeasurementCalibrationEnd:
                    case MeasurementIDs.InstrumentUTCOffset:
                        if (rawValue == null || Convert.ToInt32(rawValue) == 0)
                        {
                            strMeasValue = null;
                        }
                        else
                        {
                            dataValue = MIREVEX.CommonClasses.Conversion.ConvertFromUTC(Convert.ToInt32(rawValue));
                            strMeasValue = dataValue.ToString();
                        }
                        break;
                    case MeasurementIDs.Rtime:
                        dataValue = !isStudy ? Convert.ToInt32(rawValue) / 10 : rawValue;
                        dataValue = new TimeSpan(0, 0, Convert.ToInt32(dataValue));
                        strMeasValue = dataValue.ToString();
                        break;
                    default:
                        return AcousticHelper.BuildMeasurementValue(acousticDB, isStudy, ID, measID, rawValue, ref dataValue);
                }
            }
            catch (Exception ex)
            {
            	// 
            	// this is getting called more than once for some reason
            	// each time build code get executed, so let's not log unless we are in debug
            	// 
#if DEBUG
                Console.WriteLine("BuildMeasurementValue error for measurementID " + ((int)(measID)) + " : " + ex.Message);
#endif

                strMeasValue = MIREVEX.Localizer.MIREVEXLocalizer.TranslateString("N/A");
            }
            return strMeasValue;   
        }

        protected override string BuildParameterValue(BaseModuleDAL dal, bool isStudy, Guid ID, ParameterIDs parmID,
            int meterID, object parmValue)
        {
            SLM_DAL slmDAL = (SLM_DAL)dal;
            object value = AcousticHelper.BuildParameterValue(slmDAL, isStudy, ID, parmID, meterID, ref parmValue);
            return value.ToString();
        }
    }
}
