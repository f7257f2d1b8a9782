/*
 * Shared helpers of the heat-stress family. The instruments store temperatures, humidity and wind
 * speed as whole numbers scaled by a power of ten (FindMeasurementInfo gives the exponent and the
 * digits shown), and the times of the maxima and minima as Conversion.ConvertToUTC gives them.
 * Temperatures are kept in degrees Centigrade and shown in Farenheit when the settings ask for it.
 * GetLogData reads one logged measurement of a sensor bar as time-stamped values in the stored units.
 */
using System;
using System.Collections.Generic;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.CommonClasses;
using MIREVEX.Config;

namespace MIREVEX.HeatStressFamilyModule
{
    public class HeatStressHelper
    {
        #region LogData

        /// <summary>
        /// One logged value and the time it was logged.
        /// </summary>
        public class LogData
        {
            public DateTime TimeStamp { get; set; }
            public double Value { get; set; }
        }

        #endregion

        #region Units

        public static double CentigradeToFarenheit(double centigrade)
        {
            return Conversion.CentigradeToFarenheit(centigrade);
        }

        /// <summary>
        /// Time of a maximum or minimum (stored as seconds since 1970, UTC).
        /// </summary>
        public static bool IsTimeMeasurement(MeasurementIDs measID)
        {
            return measID.ToString().EndsWith("Time");
        }

        private static bool IsHumidity(MeasurementIDs measID)
        {
            return measID.ToString().StartsWith("Humidity");
        }

        private static bool IsWindSpeed(MeasurementIDs measID)
        {
            return measID.ToString().StartsWith("WindSpeed");
        }

        /// <summary>
        /// A temperature (dry, wet bulb, globe, WBGT, heat index, humidex, body temperatures).
        /// </summary>
        public static bool IsTemperature(MeasurementIDs measID)
        {
            return !IsTimeMeasurement(measID) && !IsHumidity(measID) && !IsWindSpeed(measID);
        }

        /// <summary>
        /// The scale exponent (stored value = value * 10^scale) and the digits shown of a measurement of the model.
        /// The humidity of the older models is stored in whole percent, of the others in tenths.
        /// </summary>
        public static void FindMeasurementInfo(DeviceModelTypes modelType, MeasurementIDs measID, ref int scale, ref int digits)
        {
            scale = 2;
            digits = 1;
            if (IsTimeMeasurement(measID))
            {
                scale = 0;
                digits = 0;
            }
            else if (IsHumidity(measID) && modelType != DeviceModelTypes.AlleNia_30 && modelType != DeviceModelTypes.AlleNia_36)
            {
                scale = 3;
            }
        }

        /// <summary>
        /// The units shown for a measurement.
        /// </summary>
        public static string ConvertUnits(MeasurementIDs measID, string units)
        {
            if (IsHumidity(measID))
            {
                return "%";
            }
            if (IsWindSpeed(measID))
            {
                return "m/s";
            }
            if (IsTimeMeasurement(measID))
            {
                return units;
            }
            return ConfigHelper.FarenheitUnitsSelected ? "°F" : "°C";
        }

        /// <summary>
        /// A value in stored units as shown: temperatures in the selected unit.
        /// </summary>
        public static double ConvertLogValue(MeasurementIDs measID, double value)
        {
            if (IsTemperature(measID) && ConfigHelper.FarenheitUnitsSelected)
            {
                value = CentigradeToFarenheit(value);
            }
            return value;
        }

        #endregion

        #region Values

        /// <summary>
        /// The text of a summary value; dataValue gets the value shown (a time, or a number in the units shown).
        /// </summary>
        public static string BuildMeasurementValue(HeatStressModuleDAL dal, bool isStudy, Guid ID, MeasurementIDs measID, object rawValue, ref object dataValue)
        {
            if (DAL.IsNull(rawValue))
            {
                return string.Empty;
            }
            if (IsTimeMeasurement(measID))
            {
                DateTime time = Conversion.ConvertFromUTC(Convert.ToInt32(rawValue));
                dataValue = time;
                return time.ToString();
            }
            int scale = 0;
            int digits = 0;
            FindMeasurementInfo(dal.FindDeviceType(), measID, ref scale, ref digits);
            double value = ConvertLogValue(measID, Convert.ToDouble(rawValue) / Math.Pow(10, scale));
            dataValue = value;
            return value.ToString("F" + digits) + " " + ConvertUnits(measID, string.Empty);
        }

        /// <summary>
        /// The text of a parameter value; temperature parameters are shown in the selected unit.
        /// </summary>
        public static string BuildParameterValue(HeatStressModuleDAL dal, bool isStudy, Guid ID, ParameterIDs parmID, int meterID, object parmValue)
        {
            if (DAL.IsNull(parmValue))
            {
                return string.Empty;
            }
            switch (parmID)
            {
                case ParameterIDs.AlarmLevelSetting:
                    double value = ConvertLogValue(MeasurementIDs.EarTemp, Convert.ToDouble(parmValue));
                    return value.ToString("F1") + " " + ConvertUnits(MeasurementIDs.EarTemp, string.Empty);
                case ParameterIDs.PrintRateSec:
                    return Convert.ToString(parmValue) + " s";
                default:
                    return Convert.ToString(parmValue);
            }
        }

        #endregion

        #region Logged data

        /// <summary>
        /// The logged values of a measurement on a sensor bar (meter) of the selected study, or of the session's first
        /// study; null when it was not logged.
        /// </summary>
        public static List<LogData> GetLogData(HeatStressModuleDAL dal, Selection sel, MeasurementIDs measID, int sensorBar)
        {
            Guid studyID = sel.IsStudy ? sel.ID : dal.GetFirstStudyID(sel.ID);
            int logMeasID = dal.GetLoggedMeasurementID(measID, studyID, sensorBar);
            LoggedDataStorage storage = (logMeasID == -1) ? null : dal.LoadLoggedDataEntry(logMeasID);
            if (storage == null || storage.Stream == null)
            {
                return null;
            }

            DateTime start = dal.FindSessionStartTime(false, studyID);
            List<LogData> result = new List<LogData>();
            LogDataStream stream = storage.Stream;
            stream.Open();
            try
            {
                for (int index = 0; index < stream.RecordCount; index++)
                {
                    LogDataRecord record = stream.ReadLogRecord(index);
                    result.Add(new LogData()
                    {
                        TimeStamp = start.AddMilliseconds(stream.StartTick + record.TickCount),
                        Value = record.EditedLogValue / stream.ScaleFactor
                    });
                }
            }
            finally
            {
                stream.Close();
            }
            return result;
        }

        #endregion
    }
}
