/*
 * Plain data holders for the base module: a log-data descriptor with a power-of-ten scale,
 * measurement and parameter identifiers tied to a meter, a calibrator identity, and rebuild state.
 * In the measurement and parameter holders, Meter = -1 marks a system-level entry, and their
 * ToString prints "System" for it; any other index is printed one-based.
 */
using System;
using System.Collections.Generic;
using System.Xml.XPath;
using MIREVEX.BaseDAL;
using Enumerations = MIREVEX.BaseDAL.Enumerations;

namespace MIREVEX.BaseModule
{
    #region LoggedDataStorage classe
    public class LoggedDataStorage
    {
        public int QS_LogMeasurementID;
        public int SampleCount;
        public int ScaleExponent;
        public int Digits;
        public int LogDataType;
        public LogDataStream Stream;

        public double ScaleFactor
        {
            // Ten raised to ScaleExponent, so an exponent of -2 gives 0.01 and 3 gives 1000; the
            // exponent is not range-checked.
            get { return Math.Pow(10, ScaleExponent); }
        }
    }
    #endregion

    #region MeasurementInfo classe
    public class MeasurementInfo
    {
        public Enumerations.MeasurementIDs ID;
        public Enumerations.FilterIDs Filter;
        /// <summary>
        /// Example: Meter 0 prints as "1" in ToString, and the default -1 prints as "System".
        /// </summary>
        public int Meter = -1;

        public override string ToString()
        {
            // A Filter of NotSpecified adds an empty string, so only the trailing space follows
            // the meter text.
            return String.Format("{0} ({1}): {2} {3}", ID, (int)ID, Meter == -1 ? "System" : (Meter + 1).ToString(), Filter == Enumerations.FilterIDs.NotSpecified ? string.Empty : Filter.ToString());
        }
    }
    #endregion

    #region ParameterInfo classe
    public class ParameterInfo
    {
        public Enumerations.ParameterIDs ID;
        public object Value;
        public int Meter = -1;

        public override string ToString()
        {
            // Value is formatted as-is; a null Value leaves that slot empty.
            return String.Format("{0} ({1}): {2} {3}", ID, (int)ID, Meter == -1 ? "System" : (Meter + 1).ToString(), Value);
        }
    }
    #endregion

    #region CalibratorInfo classe
    public class CalibratorInfo
    {
        public string SerialNumber = String.Empty;
        public string ModelName = String.Empty;

        public override string ToString()
        {
            return SerialNumber + " " + ModelName;
        }
    }
    #endregion

    #region RebuildStorage Class
    public class RebuildStorage
    {
        public string Template = string.Empty;
        public Dictionary<int, List<KeyValuePair<int, int>>> EditedLogData = new Dictionary<int, List<KeyValuePair<int, int>>>();
        public Dictionary<string, List<RebuildRecordStorage>> Values = new Dictionary<string, List<RebuildRecordStorage>>();
    }
    #endregion
}
