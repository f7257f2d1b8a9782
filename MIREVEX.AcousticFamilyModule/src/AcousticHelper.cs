/*
 * Turns the acoustic family's stored values into the values and texts that the roster and the panels show. The
 * family keeps its numeric summary values in tenths (levels in tenths of a dB, times in tenths of a second);
 * a parameter that has a lookup table (ID in its first column, text in its second) shows the text for its ID.
 */
using System;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.AcousticFamilyModule
{
    public static class AcousticHelper
    {
        private const double ValueFactor = 10d;

        /// <summary>
        /// Sets value to the parameter's value to show (the lookup table's text for an ID) and returns it as text
        /// with its units; null when the parameter has no value.
        /// </summary>
        public static string BuildParameterValue(AcousticModuleDAL dal, bool isStudy, Guid ID, ParameterIDs parameterID, int meter, ref object value)
        {
            if (DAL.IsNull(value))
            {
                return null;
            }

            string lookupTable = dal.GetParameterLookupTable(parameterID);
            if (!string.IsNullOrEmpty(lookupTable))
            {
                object[] lookupRow = dal.GenericTableSearch(lookupTable, 0, Convert.ToInt32(value));
                if (lookupRow != null && lookupRow.Length > 1)
                {
                    value = lookupRow[1];
                }
            }
            return AppendUnits(value.ToString(), dal.GetParameterUnitsText(parameterID));
        }

        /// <summary>
        /// Sets dataValue to the measurement's value (a number in its units, a time span for seconds, text as
        /// stored) and returns it as text with its units; null when the measurement has no value.
        /// </summary>
        public static string BuildMeasurementValue(AcousticModuleDAL dal, bool isStudy, Guid ID, MeasurementIDs measurementID, object rawValue, ref object dataValue)
        {
            dataValue = null;
            if (DAL.IsNull(rawValue))
            {
                return null;
            }

            if (rawValue is string || rawValue is DateTime)
            {
                dataValue = rawValue;
                return rawValue.ToString();
            }

            double number = Convert.ToDouble(rawValue) / ValueFactor;
            if (dal.GetMeasurementUnitsID(measurementID) == UnitIDs.Seconds)
            {
                dataValue = TimeSpan.FromSeconds(Math.Round(number));
                return dataValue.ToString();
            }
            dataValue = number;
            return AppendUnits(string.Format("{0:0.0}", number), dal.GetMeasurementUnitsText(measurementID));
        }

        private static string AppendUnits(string text, string units)
        {
            return string.IsNullOrEmpty(units) ? text : text + " " + units;
        }
    }
}
