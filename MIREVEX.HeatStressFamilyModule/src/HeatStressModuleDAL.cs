/*
 * Reads heat-stress session, study and logged-measurement tables held in memory and turns matching
 * rows into single values, lists and nested roster maps keyed by name, meter and filter. Every
 * query casts the shared _tables field to HeatStressTables, so MakeDataSet, or anything else that
 * stores that type in _tables, must run before any of them. Study IDs are mapped to sessions
 * through the inherited LoadSessionIDFromStudyID, and sessions to their studies through
 * LoadStudyIDList. Value formatting, unit conversion and meter naming are left to derived classes
 * through virtual methods that throw here, so the roster and panel builders fail unless a subclass
 * overrides them.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DMS.DataTables;

using MIREVEX.BaseDAL;
using Enumerations = MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.RosterEntries;

namespace MIREVEX.HeatStressFamilyModule
{
    /// <summary>
    /// Cannot be created directly; a derived class supplies BuildParameterValue,
    /// BuildMeasurementValue, ConvertUnits and GetNameOfMeter, which the loaders below call.
    /// </summary>
    public abstract class HeatStressModuleDAL : BaseModuleDAL
    {
        /// <summary>
        /// Integer and double forms of the same divisor of 10, kept in step; being protected, they
        /// are visible only to this class and derived classes.
        /// </summary>
        protected const int DEFAULT_VALUE_DIVISOR = 10;
        protected const double DEFAULT_VALUE_DIVISOR_DOUBLE = 10.0;

        public HeatStressModuleDAL() : base()
        {
        }

        public override string FamilyCategoryName
        {
            get
            {
                return HeatStressModule.HeatStressRosterGroupName;
            }
        }

        public override string FamilyType
        {
            get
            {
                return MIREVEX.CommonClasses.Enumerations.FamilyTypes.HeatStress.ToString();
            }
        }

        /// <summary>
        /// LoadSessionParameterInfo calls this once per parameter row; the base version throws
        /// NotImplementedException, so that method fails unless a derived class overrides this.
        /// </summary>
        protected virtual string BuildParameterValue(bool isStudy, Guid ID, Enumerations.ParameterIDs parameterID, int meterNumber, object rawValue)
        {
            throw new NotImplementedException("Base method BuildParameterValue called");
        }
        /// <summary>
        /// Both measurement roster loaders call this; whatever an override leaves in dataValue, or
        /// null if it is left untouched, becomes the entry's RawValue. The base version throws.
        /// </summary>
        protected virtual string BuildMeasurementValue(bool isStudy, Guid ID, Enumerations.MeasurementIDs measurementID, object rawValue, ref object dataValue)
        {
            throw new NotImplementedException("Base method BuildMeasurementValue called");
        }
        /// <summary>
        /// LoadLogMeasurents passes each unit text through this after GetMeasurementUnitsText; the
        /// base version throws.
        /// </summary>
        protected virtual string ConvertUnits(Enumerations.MeasurementIDs measID, string units)
        {
            throw new NotImplementedException("Base method ConvertUnits called");
        }
        /// <summary>
        /// LoadLogMeasurents calls this for every distinct panel entry, so it must be overridden
        /// for that method to work.
        /// </summary>
        public virtual string GetNameOfMeter(int meterID)
        {
            throw new NotImplementedException("Get Name of meter not implemented");
        }

        /// <summary>
        /// Returns the stored value of one parameter, or null when no row matches. A study ID is
        /// first mapped to its session, because parameter rows are keyed by session.
        /// </summary>
        public object GetParameterValue(bool isSession, int meterID, Guid ID, int parameterID)
        {
            HeatStressTables heatStressTables = (HeatStressTables)_tables;

            Guid sessionID = ID;
            if (!isSession)
            {
                sessionID = LoadSessionIDFromStudyID(ID);
            }
            object parameterValue = null;

            // Matches on session, parameter and meter (a meterID of -1 matches any meter); if
            // several rows still match, the first row in table order is returned.
            List<object> values = heatStressTables.tblSessionHeatParameters
                                          .Where( parm => parm.QS_SessionID == sessionID &&
                                                          parm.ParameterID == parameterID &&
                                                          (meterID == -1 || parm.MeterNumber == meterID))
                                          .Select(parm => parm.ParameterValue)
                                          .ToList<object>();
            if (values.Count() > 0)
            {
                parameterValue = values[0];
            }
            return parameterValue;
        }

        /// <summary>
        /// Like GetParameterValue, but can also translate the stored code
        /// through a lookup table whose first column holds the code and whose second column holds
        /// the value returned.
        /// </summary>
        public override object GetSessionParameter(Guid sessionID, Enumerations.ParameterIDs parameterID, int meterNumber,
                                                  string lookupTable)
        {
            HeatStressTables heatStressTables = (HeatStressTables)_tables;
            object parameterValue = null;

            IEnumerable<object> values = heatStressTables.tblSessionHeatParameters
                                          .Where(parm => parm.QS_SessionID == sessionID && 
                                                          parm.ParameterID == (int)parameterID &&
                                                          parm.MeterNumber == meterNumber)
                                          .Select(parm => parm.ParameterValue);
            if (values.Count() > 0)
            {
                parameterValue = values.First();
            }
            // Example: a stored value of "3" converts to 3, and the first lookup row whose first
            // column equals 3 supplies its second column. With no matching row, the untranslated
            // value is returned. An empty lookupTable skips translation.
            if (parameterValue != null && lookupTable != String.Empty)
            {
                // Convert.ToInt32 throws FormatException or OverflowException if the stored value
                // is not an integer in range.
                int valueToLookup = Convert.ToInt32(parameterValue);
                DMSDataTable lookupDataTable = _tables.Tables[lookupTable];
                string searchColumnName = lookupDataTable.Columns[0].ColumnName;
                string returnedValueColumnName = lookupDataTable.Columns[1].ColumnName;

                foreach(DMSDataRow row in lookupDataTable.Rows)
                {
                    // Equals on the boxed cell compares type as well as value, so a cell holding
                    // another numeric type, such as a long, never matches the int.
                    if (row[searchColumnName].Equals(valueToLookup))
                    {
                        parameterValue =  row[returnedValueColumnName];
                        break;
                    }
                }

            }
            return parameterValue;
        }

        /// <summary>
        /// Meter numbers come from the summary table, so a meter with parameters but no summary
        /// rows is not listed. Distinct keeps first-seen order, and an unknown session yields an
        /// empty list.
        /// </summary>
        public override List<int> GetSessionAvailableMeters(Guid sessionID, string lookUpTable)
        {
            HeatStressTables heatStressTables = (HeatStressTables)_tables;
            List<int> result = new List<int>();

            var meters = heatStressTables.tblSessionHeatSummary.Where(parm => parm.QS_SessionID == sessionID)
                                        .Select(parm => parm.MeterNumber)
                                        .Distinct();
            foreach (var m in meters)
            {
                result.Add(m);
            }

            return result;
        }

        /// <summary>
        /// Replaces _tables with a fresh, empty HeatStressTables. Every other query here casts
        /// _tables to that type, so this must be called first; calling it again drops this DAL's
        /// reference to any earlier tables.
        /// </summary>
        public override DMSDataSet MakeDataSet()
        {
            _tables = new HeatStressTables();
            return _tables;
        }

        /// <summary>
        /// Produces one entry per summary row for a session or study, in table order. Rows are not
        /// merged, so each measurement and meter pair appears as often as it is stored.
        /// </summary>
        public List<MeasurementInfo> GetMeasurements(bool isSession, Guid ID)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;
            List<MeasurementInfo> result;

            if (isSession)
            {
                result = hsTables.tblSessionHeatSummary.Where(sas => sas.QS_SessionID == ID)
                                                      .Select(sas => new MeasurementInfo()
                                                      {
                                                          ID = (Enumerations.MeasurementIDs)sas.MeasurementID,
                                                          Meter = sas.MeterNumber
                                                      }).ToList();

            }

            else
            {
                result = hsTables.tblStudyHeatSummary.Where(sas => sas.QS_StudyID == ID)
                                                     .Select(sas => new MeasurementInfo()
                                                     {
                                                         ID = (Enumerations.MeasurementIDs)sas.MeasurementID,
                                                         Meter = sas.MeterNumber
                                                     }).ToList();
            }
            return result;
        }

        /// <summary>
        /// Single throws InvalidOperationException when no summary row, or more than one, matches
        /// session, meter and measurement, so callers must ask only for a pair that exists exactly
        /// once.
        /// </summary>
        public object GetSessionMeasurementValue(Guid sessionID, int meterID, Enumerations.MeasurementIDs measurementID)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;

            object value = hsTables.tblSessionHeatSummary.Where(meas => meas.QS_SessionID == sessionID && 
                                                                       meas.MeterNumber == meterID &&
                                                                       meas.MeasurementID == (int)measurementID)
                                                       .Select(meas => meas.SummaryValue).Single();
            return value;
        }

        /// <summary>
        /// Same lookup on the study summary table, with the same exactly-one-row requirement.
        /// </summary>
        public object GetStudyMeasurementValue(Guid studyID, int meterID, Enumerations.MeasurementIDs measurementID)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;

            object value = hsTables.tblStudyHeatSummary.Where(meas => meas.QS_StudyID == studyID && 
                                                                     meas.MeterNumber == meterID && 
                                                                     meas.MeasurementID == (int)measurementID)
                                                       .Select(meas => meas.SummaryValue).Single();
            return value;
        }

        /// <summary>
        /// Lists every parameter row of the session except UserDefinedField22, keeping each meter's
        /// row as a separate entry.
        /// </summary>
        public List<ParameterInfo> GetSessionParameters(Guid ID)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;

            return hsTables.tblSessionHeatParameters.Where(parm => parm.QS_SessionID == ID &&
                                                                   parm.ParameterID != (int)Enumerations.ParameterIDs.UserDefinedField22)
                                                   .Select(parm => new ParameterInfo()
                                                   {
                                                       ID =  (Enumerations.ParameterIDs)parm.ParameterID,
                                                       Meter = parm.MeterNumber,
                                                       Value = parm.ParameterValue
                                                   }).ToList<ParameterInfo>();
        }

        /// <summary>
        /// Joins logged-data rows to their log measurement rows so the study filter can apply, then
        /// takes the largest SampleCount among the requested IDs. Example: counts of 120 and 300
        /// give 300. No match gives 0, which also keeps Max from throwing on an empty sequence.
        /// </summary>
        protected override int LoadStudyMaxLogPoints(Guid studyID, HashSet<int> logMeasIDList)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;
            int result = 0;

            var resultList = hsTables.tblLoggedData.Join(hsTables.tblLoggedHeatMeasurements,
                                                  ld => ld.QS_LogMeasurementID,
                                                  logInfo => logInfo.QS_LogMeasurementID,
                                                  (ld, logInfo) => new { ld, logInfo }
                                       ).Where(s => logMeasIDList.Contains(s.ld.QS_LogMeasurementID) && s.logInfo.QS_StudyID == studyID)
                                       .Select(s => s.ld.SampleCount);
            if (resultList.Count() > 0)
            {
                result = resultList.Max();
            }

            return result;
        }

        /// <summary>
        /// Returns the study that owns a log measurement, or Guid.Empty when none is found. Because
        /// of the join, a log measurement with no logged-data row also yields Guid.Empty.
        /// </summary>
        public override Guid LoadStudyIDFromLogMeasurementID(int logMeasurementID)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;
            Guid result = Guid.Empty;

            var resultList = hsTables.tblLoggedData.Join(hsTables.tblLoggedHeatMeasurements,
                                          ld => ld.QS_LogMeasurementID,
                                          logInfo => logInfo.QS_LogMeasurementID,
                                          (ld, logInfo) => new { ld, logInfo }
                                       ).Where(s => s.ld.QS_LogMeasurementID == logMeasurementID)
                                       .Select(s => s.logInfo.QS_StudyID);
            if (resultList.Count() > 0)
            {
                result = resultList.First();
            }

            return result;
        }
        

        /// <summary>
        /// Builds a map from parameter name to meter number to roster entry for one session.
        /// Example: rows for one parameter on meters 1 and 2 produce one outer key holding two
        /// inner entries.
        /// </summary>
        public Dictionary<string, Dictionary<int, RosterEntryStorage>> LoadSessionParameterInfo(Guid sessionID)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;
            Dictionary<string, Dictionary<int, RosterEntryStorage>> rosterStorageMap = new Dictionary<string, Dictionary<int, RosterEntryStorage>>();

            var resultList = hsTables.tblSessionHeatParameters.Where(sap => sap.QS_SessionID == sessionID);
            foreach (var parm in resultList)
            {
                Enumerations.ParameterIDs parameterID = (Enumerations.ParameterIDs)parm.ParameterID;
                int meterNumber = parm.MeterNumber;
                object parameterValue = parm.ParameterValue;
                // The key is the enum member name; a parameter ID with no enum member becomes its
                // number as text.
                string inKey = ( parameterID).ToString();

                string unitsText = GetParameterUnitsText(parameterID);

                // Runs for every row; with the base version this throws and ends the load.
                string measEntry = BuildParameterValue(false, sessionID, parameterID, meterNumber, parameterValue);

                Dictionary<int, RosterEntryStorage> nameMap = null;
                // TryGetValue leaves nameMap null when the key is absent, which triggers creating
                // and registering the inner map.
                rosterStorageMap.TryGetValue(inKey, out nameMap);
                if (nameMap == null)
                {
                    nameMap = new Dictionary<int, RosterEntryStorage>();
                    rosterStorageMap.Add(inKey, nameMap);
                }
                // Dictionary.Add throws ArgumentException if the session holds two rows for the
                // same parameter and meter. FilterID is always the invalid-filter marker here.
                nameMap.Add(meterNumber, new RosterEntryStorage()
                    {
                        Name = inKey,
                        MeterID = meterNumber,
                        FilterID = QBaseModule.INVALID_FILTER_ID,
                        RawValue = parameterValue,
                        Units = unitsText
                    });
            }

            return rosterStorageMap;
        }

        /// <summary>
        /// Same shape as the parameter map, with a third level keyed by filter. Every row is given
        /// INVALID_FILTER_ID, so each innermost map holds exactly one entry.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>>> LoadSessionMeasurementInfo(Guid sessionID)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;
            Dictionary<string, Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>>> rosterStorageMap = new Dictionary<string, Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>>>();

            var resultList = hsTables.tblSessionHeatSummary.Where(sas => sas.QS_SessionID == sessionID);
            foreach (var meas in resultList)
            {
                Enumerations.MeasurementIDs measurementID = (Enumerations.MeasurementIDs)meas.MeasurementID;
                int meter = meas.MeterNumber;
                Enumerations.FilterIDs filterID = QBaseModule.INVALID_FILTER_ID;
                object summaryValueObj = meas.SummaryValue;
                string inKey = (measurementID).ToString(); ;
                string unitsText = GetMeasurementUnitsText(measurementID);

                object dataValue = null;
                // isStudy is false here; the value the override writes into dataValue becomes
                // RawValue below.
                string measEntry = BuildMeasurementValue(false, sessionID, measurementID, summaryValueObj, ref dataValue);

                Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>> meterInfo = null;
                rosterStorageMap.TryGetValue(inKey, out meterInfo);
                if (meterInfo == null)
                {
                    meterInfo = new Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>>();
                    rosterStorageMap.Add(inKey, meterInfo);
                }

                Dictionary<Enumerations.FilterIDs, RosterEntryStorage> measInfo = null;
                meterInfo.TryGetValue(meter, out measInfo);
                if (measInfo == null)
                {
                    measInfo = new Dictionary<Enumerations.FilterIDs, RosterEntryStorage>();
                    meterInfo.Add(meter, measInfo);
                }

                // Because the filter key never varies, a repeated measurement and meter pair in
                // the session summary makes this Add throw ArgumentException.
                measInfo.Add(filterID, new RosterEntryStorage()
                    {
                        Name = inKey,
                        MeterID = meter,
                        FilterID = filterID,
                        RawValue = dataValue,
                        Units = unitsText
                    });
            }

            return rosterStorageMap;
        }

        /// <summary>
        /// Mirrors LoadSessionMeasurementInfo over the study summary table, calling
        /// BuildMeasurementValue with isStudy true.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>>> LoadStudyMeasurementInfo(Guid studyID)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;
            Dictionary<string, Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>>> rosterStorageMap = new Dictionary<string, Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>>>();

            var resultList = hsTables.tblStudyHeatSummary.Where(sas => sas.QS_StudyID == studyID);
            foreach (var meas in resultList)
            {
                Enumerations.MeasurementIDs measurementID = (Enumerations.MeasurementIDs)meas.MeasurementID;
                int meter = meas.MeterNumber;
                Enumerations.FilterIDs filterID = QBaseModule.INVALID_FILTER_ID;
                object summaryValueObj = meas.SummaryValue;
                string inKey = (measurementID).ToString(); ;
                string unitsText = GetMeasurementUnitsText(measurementID);

                object dataValue = null;
                string measEntry = BuildMeasurementValue(true, studyID, measurementID, summaryValueObj, ref dataValue);

                Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>> meterInfo = null;
                rosterStorageMap.TryGetValue(inKey, out meterInfo);
                if (meterInfo == null)
                {
                    meterInfo = new Dictionary<int, Dictionary<Enumerations.FilterIDs, RosterEntryStorage>>();
                    rosterStorageMap.Add(inKey, meterInfo);
                }

                Dictionary<Enumerations.FilterIDs, RosterEntryStorage> measInfo = null;
                meterInfo.TryGetValue(meter, out measInfo);
                if (measInfo == null)
                {
                    measInfo = new Dictionary<Enumerations.FilterIDs, RosterEntryStorage>();
                    meterInfo.Add(meter, measInfo);
                }

                // RawValue is the dataValue produced by the override, and is null if the override
                // left it unset.
                measInfo.Add(filterID, new RosterEntryStorage()
                    {
                        Name = inKey,
                        MeterID = meter,
                        FilterID = filterID,
                        RawValue = dataValue as object,
                        Units = unitsText
                    });
            }

            return rosterStorageMap;
        }

        /// <summary>
        /// Returns logged sample sets for one panel entry. For a study selection, the entry's own
        /// log measurement is loaded. For a session, every study in it is searched for log
        /// measurements with the entry's measurement and meter, so one result can hold data from
        /// several studies.
        /// </summary>
        public List<LoggedDataStorage> LoadLoggedData(Selection sel, LDStorageEntry logEntry)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;
            List<LoggedDataStorage> ldList;

            if (sel.IsStudy)
            {
                LoggedDataStorage ldDataList = LoadLoggedDataEntry(logEntry);
                ldList = new List<LoggedDataStorage>();
                ldList.Add(ldDataList);
            }

            else
            {
                var studyList = LoadStudyIDList(sel.ID);
                var logMeasIDList = hsTables.tblLoggedHeatMeasurements
                                             .Where(lam => studyList.Contains(lam.QS_StudyID) &&
                                                           lam.MeasurementID == (int)logEntry.MeasID &&
                                                           lam.MeterNumber == logEntry.Meter)
                                             .Select(lam => lam.QS_LogMeasurementID).ToList();

                // The set drops duplicate IDs before the inherited set-based overload loads them.
                HashSet<int> idSet = new HashSet<int>(logMeasIDList);
                ldList = LoadLoggedData(idSet);
            }
            return ldList;
        }

        /// <summary>
        /// A session selection expands to its studies through LoadStudyIDList, while a study
        /// selection is used alone; the HashSet removes repeated log measurement IDs.
        /// </summary>
        public HashSet<int> LoadLogMeasurentIdList(Selection sel)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;

            HashSet<int> logMeasIDList = new HashSet<int>();

            var id = sel.ID;
            List<Guid> studyList;

            if (sel.IsSession)
            {
                studyList = LoadStudyIDList(sel.ID);
            }
            else
            {
                studyList = new List<Guid>();
                studyList.Add(sel.ID);
            }

            var idList = hsTables.tblLoggedHeatMeasurements
                .Where(s => studyList.Contains(s.QS_StudyID)).Select(s => s.QS_LogMeasurementID)
                .ToList();

            foreach (var i in idList)
            {
                logMeasIDList.Add(i);
            }

            return logMeasIDList;
        }

        /// <summary>
        /// Builds the list of loggable measurements for a selection, one panel entry per distinct
        /// measurement, filter and meter combination across all involved studies.
        /// </summary>
        public List<BasePanelEntry> LoadLogMeasurents(Selection sel)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;

            List<Guid> studyList;

            if (sel.IsSession)
            {
                studyList = LoadStudyIDList(sel.ID);
            }
            else
            {
                studyList = new List<Guid>();
                studyList.Add(sel.ID);
            }

            var idList = hsTables.tblLoggedHeatMeasurements
                .Where(s => studyList.Contains(s.QS_StudyID));


            List<BasePanelEntry> result = new List<BasePanelEntry>();

            HashSet<string> resultKeySet = new HashSet<string>();

            foreach (var ln in idList)
            {
                int logMeasID = ln.QS_LogMeasurementID;
                Enumerations.MeasurementIDs measID = (Enumerations.MeasurementIDs)ln.MeasurementID;
                int meterID = ln.MeterNumber;
                Enumerations.FilterIDs filterID = QBaseModule.INVALID_FILTER_ID;
                MeasurementStorage measurementEntry = new MeasurementStorage(measID, filterID, meterID);

                // Entries are deduplicated on the MeasurementStorage text built from measurement,
                // filter and meter. A later row with the same text adds nothing, so only the first
                // row's LogMeasID is kept.
                if (!resultKeySet.Contains(measurementEntry.ToString()))
                {
                    // Entries start disabled. GetNameOfMeter must be overridden, or this throws.
                    LDStorageEntry ldEntry = new LDStorageEntry(meterID,
                                                                GetNameOfMeter(meterID),
                                                                filterID,
                                                                String.Empty)
                    {
                        WasEnabled = false,
                        IsEnabled = false
                    };

                    ldEntry.LogMeasID = logMeasID;
                    ldEntry.MeasID = measID;
                    ldEntry.Units = GetMeasurementUnitsText(measID);
                    // Units are first looked up, then passed through the derived ConvertUnits,
                    // whose result replaces the text.
                    ldEntry.Units = ConvertUnits(measID, ldEntry.Units);

                    ldEntry.Name = GetMeasurementText(sel.IsSession, sel.ID, measID, filterID);
                    // A meter name of "--" leaves the category blank; any other meter name becomes
                    // the category.
                    ldEntry.Category = ((ldEntry.MeterName == "--") ? String.Empty : ldEntry.MeterName);

                    result.Add(ldEntry);

                    resultKeySet.Add(measurementEntry.ToString());
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the first matching log measurement ID in table order, or -1 when the study has
        /// none for that measurement and meter.
        /// </summary>
        public int GetLoggedMeasurementID(Enumerations.MeasurementIDs measID, Guid studyID, int meterNumber)
        {
            HeatStressTables hsTables = (HeatStressTables)_tables;

            var resultList = hsTables.tblLoggedHeatMeasurements
                                       .Where(hd => hd.MeasurementID == (int)measID &&
                                                        hd.QS_StudyID == studyID &&
                                                        hd.MeterNumber == meterNumber)
                                        .Select(hd => hd.QS_LogMeasurementID);
            int value = -1;
            if (resultList.Count() > 0)
            {
                value = resultList.ElementAt<int>(0);
            }

            return value;
        }
    }
}
