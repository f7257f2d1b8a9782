/*
 * Answers the acoustic module's queries by running LINQ over the AcousticTables data set held in
 * the inherited _tables field, which MakeDataSet or SetTables must fill before any query runs.
 * Session and study selections share most methods: session paths read the tblSession* tables,
 * study paths read the tblStudy* tables, and lookups keyed by study but stored per session convert
 * IDs through base-class helpers. Raw rows are reshaped into display-ready structures such as
 * exceedance and statistics lists, nested roster dictionaries, what-if snapshots and calibration
 * history. One method writes a calibrator serial number both to the in-memory row and, through
 * UpdateOutputFile, to the output file.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using DMS.DataTables;

using MIREVEX.BaseDAL;
using MIREVEX.Localizer;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.RosterEntries;

namespace MIREVEX.AcousticFamilyModule
{
    /// <summary>
    /// Every query begins by casting _tables to AcousticTables, so the data set must come from
    /// MakeDataSet or SetTables; any other data set type makes the cast throw.
    /// </summary>
    public abstract class AcousticModuleDAL : BaseModuleDAL
    {

        /// <summary>
        /// Sets the upper bound of the meter loop in CombinedDataRule, which covers meters -1
        /// through MAXMETERS - 1.
        /// </summary>
        private const int MAXMETERS = 4;
        public const double VALUE_FACTOR_DOUBLE_TWO_DIGIT_ROUND = 1000d;

        /// <summary>
        /// GetWhatIfSnapshotData divides these parameters by the caller's Divisor; it passes every
        /// other what-if parameter through unchanged.
        /// </summary>
        static readonly List<ParameterIDs> ScaledParameters = new List<ParameterIDs>(new ParameterIDs[]
        {
            ParameterIDs.CriterionTime,
            ParameterIDs.ProjectedDose
        });

        #region Family Overrides
        /// <summary>
        /// Returns the acoustic roster group name defined on AcousticModule.
        /// </summary>
        public override string FamilyCategoryName
        {
            get { return AcousticModule.AcousticRosterGroupName; }
        }
        #endregion


        #region Lookups
        /// <summary>
        /// For UserDefinedField10 to 13 the text comes from the study measurement table. Every
        /// other ID, and any user field with no row or a null value, falls through to the base
        /// lookup.
        /// </summary>
        public override string GetMeasurementText(bool isSession, Guid id, MeasurementIDs measurementID, FilterIDs filterID)
        {
            AcousticTables ad = (AcousticTables)_tables;
            string retval = null;

            if (measurementID == MeasurementIDs.UserDefinedField10 ||
                measurementID == MeasurementIDs.UserDefinedField11 ||
                measurementID == MeasurementIDs.UserDefinedField12 ||
                measurementID == MeasurementIDs.UserDefinedField13)
            {
                // User fields are stored per study, so a session ID is first mapped to its first
                // study.
                Guid studyID = isSession ? GetFirstStudyID(id) : id;
                var tmpMeas = from meas in ad.tblStudyAcousticMeasurements
                              where meas.QS_StudyID == studyID
                              && meas.MeasurementID == (int)measurementID
                              select meas.MeasurementValue;
                // Count() and then First() each run the deferred query, so the table is scanned
                // twice when a match exists.
                if (tmpMeas.Count() > 0)
                {
                    retval = (string)tmpMeas.First();
                }
            }
            // A null here covers both a non-user field and a user field that was not found, so the
            // base implementation decides in either case.
            if (retval == null)
            {
                retval = base.GetMeasurementText(isSession, id, measurementID, filterID);
            }

            return retval;
        }

        /// <summary>
        /// Unlike GetMeasurementText, only user fields 10 and 11 are handled specially, and a
        /// missing row gives string.Empty rather than falling back to the base lookup.
        /// </summary>
        public string GetLogMeasurementText(bool isSession, Guid id, MeasurementIDs measurementID, FilterIDs filterID)
        {
            AcousticTables ad = (AcousticTables)_tables;
            string retVal = string.Empty;

            if (measurementID == MeasurementIDs.UserDefinedField10 || measurementID == MeasurementIDs.UserDefinedField11)
            { // special handling for user defined fields
                Guid studyID = isSession ? GetFirstStudyID(id) : id;
                var tmpMeas = from meas in ad.tblStudyAcousticMeasurements
                              where meas.QS_StudyID == studyID
                              && meas.MeasurementID == (int)measurementID
                              select meas.MeasurementValue;
                if (tmpMeas.Count() > 0)
                {
                    retVal = (string)tmpMeas.First();
                }
            }
            else
            {
                retVal = base.GetMeasurementText(isSession, id, measurementID, filterID);
            }

            return retVal;
        }

        /// <summary>
        /// A meterNumber of -1 matches the parameter on any meter and takes the first row found;
        /// any other value restricts the search to that meter. When lookupTable is non-empty, the
        /// stored value is read as an integer ID and replaced by the matching text from that table.
        /// </summary>
        public override object GetSessionParameter(Guid sessionID, ParameterIDs parameterID, int meterNumber, string lookupTable)
        {
            AcousticTables ad = (AcousticTables)_tables;
            object val = null;

            if (meterNumber == -1)
            {
                var tmpParm = from parm in ad.tblSessionAcousticParameters
                              where parm.QS_SessionID == sessionID
                              && parm.ParameterID == (int)parameterID
                              select parm.ParameterValue;
                if (tmpParm.Count() > 0)
                {
                    val = tmpParm.First();
                }
            }
            else
            {
                var tmpParm = from parm in ad.tblSessionAcousticParameters
                              where parm.QS_SessionID == sessionID
                              && parm.ParameterID == (int)parameterID
                              && parm.MeterNumber == meterNumber
                              select parm.ParameterValue;
                if (tmpParm.Count() > 0)
                {
                    val = tmpParm.First();
                }
            }
            // Translation is skipped when no value was found or when the caller passes
            // string.Empty as the table name.
            if (val != null && lookupTable != string.Empty)
            { 
                // translate from id to value
                int valID = Convert.ToInt32(val);
                // The lookup table is assumed to hold the ID in column 0 and the display value in
                // column 1. If no row matches, the untranslated value is returned unchanged.
                DMSDataTable tbl = _tables.Tables[lookupTable];
                string colName1 = tbl.Columns[0].ColumnName;
                string colName2 = tbl.Columns[1].ColumnName;
                foreach (DMSDataRow row in tbl.Rows)
                {
                    // The cell is compared as a boxed object, so Equals succeeds only when the
                    // stored value is an Int32 equal to valID.
                    if (row[colName1].Equals(valID))
                    {
                        val = row[colName2];
                        break;
                    }
                }
            }
            return val;
        }

        /// <summary>
        /// Returns every distinct meter number that has parameters for the session, in order of
        /// first appearance. The session-level entry -1 is included if present. The lookUpTable
        /// argument takes no part in the query.
        /// </summary>
        public override List<int> GetSessionAvailableMeters(Guid sessionID, string lookUpTable)
        {
            AcousticTables ad = (AcousticTables)_tables;
            List<int> meterList = new List<int>();

            var tmpMeterList = (from parm in ad.tblSessionAcousticParameters
                                where parm.QS_SessionID == sessionID
                                select parm.MeterNumber).Distinct();
            foreach (int meterNumber in tmpMeterList)
            {
                meterList.Add(meterNumber);
            }

            return meterList;
        }
        #endregion

        #region Table Constructs
        /// <summary>
        /// Replaces _tables with a fresh, empty AcousticTables instance. Every method that reads
        /// data depends on _tables having been set this way or through SetTables.
        /// </summary>
        public override DMSDataSet MakeDataSet()
        {
            _tables = new AcousticTables();
            return _tables;
        }

        /// <summary>
        /// Lets a derived class share an existing, already loaded AcousticTables instance instead
        /// of creating a new one.
        /// </summary>
        protected void SetTables(AcousticTables tables)
        {
            _tables = tables;
        }
        #endregion

        #region Special Queries

        /// <summary>
        /// Counts every exceedance row across all sessions in the loaded table. No session filter
        /// is applied, and the same holds for the two statistics counters below.
        /// </summary>
        public int GetExceedanceCount()
        {
            AcousticTables ad = (AcousticTables)_tables;
            var exceedCount = from se in ad.tblSessionExceedance select se;
            int count = exceedCount.Count();

            return count;
        }

        public int GetSessionStatisticsCount()
        {
            AcousticTables ad = (AcousticTables)_tables;
            var sessionStats = from ss in ad.tblSessionStatistics select ss;
            int count = sessionStats.Count();

            return count;
        }

        public int GetStudyStatisticsCount()
        {
            AcousticTables ad = (AcousticTables)_tables;
            var studyStats = from ss in ad.tblStudyStatistics select ss;
            int count = studyStats.Count();

            return count;
        }

        /// <summary>
        /// Formats the raw summary as value times scale followed by units, using default double
        /// formatting. For example, 850 with scale 0.5 and units "x" gives "425x". A null or DBNull
        /// value returns nullValue unchanged.
        /// </summary>
        public string GetSummaryValue(bool isSession, Guid ID, MeasurementIDs measurement, FilterIDs filterID, double scale, string units, string nullValue)
        {
            object measValue = GetSummaryValue(isSession, ID, measurement, filterID);
            string retval = nullValue;

            if (!DAL.IsNull(measValue))
            {
                retval = String.Format("{0}{1}", Convert.ToDouble(measValue) * scale, units);
            }

            return retval;
        }

        /// <summary>
        /// Single() requires exactly one summary row for the ID, measurement and filter; it throws
        /// when there is none or more than one. Callers that may miss should use
        /// GetSummaryValueByMeter instead.
        /// </summary>
        public object GetSummaryValue(bool isSession, Guid ID, MeasurementIDs measurement, FilterIDs filterID)
        {
            AcousticTables ad = (AcousticTables)_tables;
            object retval = null;

            if (isSession)
            {
                retval = (from s in ad.tblSessionAcousticSummary
                          where s.QS_SessionID == ID &&
                                s.MeasurementID == (int)measurement &&
                                s.FilterID == (int)filterID
                              select s.SummaryValue).Single();
            }
            else // is Study
            {
                retval = (from s in ad.tblStudyAcousticSummary
                          where s.QS_StudyID == ID &&
                                s.MeasurementID == (int)measurement &&
                                s.FilterID == (int)filterID
                          select s.SummaryValue).Single();
            }

            return retval;
        }

        /// <summary>
        /// Matches on meter rather than filter and returns the first hit, or null when none exists,
        /// so unlike GetSummaryValue it never throws on a missing or repeated row.
        /// </summary>
        public object GetSummaryValueByMeter(bool isSession, Guid ID, MeasurementIDs measurement, int meterID)
        {
            AcousticTables ad = (AcousticTables)_tables;
            object retval = null;

            if (isSession)
            {
                // Session summary values are collected as int here and boxed on return, while the
                // study branch keeps them as object.
                List<int> retList = (from s in ad.tblSessionAcousticSummary
                                     where s.QS_SessionID == ID &&
                                           s.MeasurementID == (int)measurement &&
                                           s.MeterNumber == meterID
                                     select s.SummaryValue).ToList();
                if (retList.Count > 0)
                    retval = retList[0];
            }
            else
            {
                List<object> retList = (from s in ad.tblStudyAcousticSummary
                                        where s.QS_StudyID == ID &&
                                              s.MeasurementID == (int)measurement &&
                                              s.MeterNumber == meterID
                                        select s.SummaryValue).ToList();
                if (retList.Count > 0)
                    retval = retList[0];
            }
            return retval;
        }

        /// <summary>
        /// Inner-joins logged data to the acoustic log measurements so that only log IDs both in
        /// the caller's set and owned by the study count. It returns the largest SampleCount among
        /// them, or 0 when none match.
        /// </summary>
        protected override int LoadStudyMaxLogPoints(Guid studyID, HashSet<int> logMeasIDList)
        {
            AcousticTables ad = (AcousticTables)_tables;
            int retval = 0;

            var logInfos = from ld in ad.tblLoggedData
                           join logInfo in ad.tblLoggedAcousticMeasurements on
                            ld.QS_LogMeasurementID equals logInfo.QS_LogMeasurementID
                           where logMeasIDList.Contains(ld.QS_LogMeasurementID) && logInfo.QS_StudyID == studyID
                           select ld.SampleCount;
            if (logInfos.Count() > 0)
                retval = logInfos.Max();

            return retval;
        }

        /// <summary>
        /// Both a logged-data row and an acoustic log measurement row must exist for the ID.
        /// Without both, the result is Guid.Empty.
        /// </summary>
        public override Guid LoadStudyIDFromLogMeasurementID(int logMeasurementID)
        {
            AcousticTables ad = (AcousticTables)_tables;
            Guid retval = Guid.Empty;

            var schedData = from ld in ad.tblLoggedData
                            join logMeas in ad.tblLoggedAcousticMeasurements on
                            ld.QS_LogMeasurementID equals logMeas.QS_LogMeasurementID
                            where ld.QS_LogMeasurementID == logMeasurementID
                            select logMeas.QS_StudyID;
            if (schedData.Count() > 0)
                retval = schedData.First();

            return retval;
        }

        /// <summary>
        /// Rows are sorted by dB, highest first, and stored dB values are divided by 10 (for
        /// example 853 becomes 85.3). A responseID of 0 takes every response for the session and
        /// inverts the percent as 101 minus the stored value, so 10 becomes 91. Any other ID keeps
        /// the stored percent and filters to that response.
        /// </summary>
        public List<ExceedanceTableInfo> GetExceedanceStorage(Guid sessionID, int responseID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            List<ExceedanceTableInfo> storage;
            if (responseID == 0) // undefined
            {
                var tmp = from se in ad.tblSessionExceedance
                          where se.QS_SessionID == sessionID
                          orderby se.dBValue descending
                          select new ExceedanceTableInfo()
                          {
                              Percent = 101 - se.PercentValue,
                              DBValue = se.dBValue / 10d
                          };
                storage = tmp.ToList();
            }
            else
            {
                var tmp = from se in ad.tblSessionExceedance
                          where se.QS_SessionID == sessionID && se.ResponseID == responseID
                          orderby se.dBValue descending
                          select new ExceedanceTableInfo()
                          {
                              Percent = se.PercentValue,
                              DBValue = se.dBValue / 10d
                          };
                storage = tmp.ToList();
            }

            return storage;
        }

        /// <summary>
        /// Rows with a percent of 0 or less are dropped, and the rest are sorted by ascending dB.
        /// Unlike the exceedance list, the dB values are kept unscaled.
        /// </summary>
        public List<StatsTableInfo> MakeStatisticsTable(bool isSession, Guid ID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            List<StatsTableInfo> storage;
            if (isSession)
            {
                var tmp = from stat in ad.tblSessionStatistics
                          where stat.QS_SessionID == ID && stat.PercentValue > 0
                          orderby stat.dBValue ascending
                          select new StatsTableInfo()
                          {
                              Percent = stat.PercentValue,
                              DBValue = stat.dBValue
                          };
                storage = tmp.ToList();
            }
            else
            {
                var tmp = from stat in ad.tblStudyStatistics
                          where stat.QS_StudyID == ID && stat.PercentValue > 0
                          orderby stat.dBValue ascending
                          select new StatsTableInfo()
                          {
                              Percent = stat.PercentValue,
                              DBValue = stat.dBValue
                          };
                storage = tmp.ToList();
            }

            return storage;
        }

        /// <summary>
        /// In the session branch only rows for the given response are kept. The study branch uses
        /// the same filter as MakeStatisticsTable.
        /// </summary>
        public List<StatsTableInfo> MakeStatisticsTableByResponse(bool isSession, Guid ID, int responseID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            List<StatsTableInfo> storage;
            if (isSession)
            {
                var tmp = from stat in ad.tblSessionStatistics
                          where stat.QS_SessionID == ID && 
                                stat.ResponseID == responseID &&
                                stat.PercentValue > 0
                          orderby stat.dBValue ascending
                          select new StatsTableInfo()
                          {
                              Percent = stat.PercentValue,
                              DBValue = stat.dBValue
                          };
                storage = tmp.ToList();
            }
            else
            {
                var tmp = from stat in ad.tblStudyStatistics
                          where stat.QS_StudyID == ID && stat.PercentValue > 0
                          orderby stat.dBValue ascending
                          select new StatsTableInfo()
                          {
                              Percent = stat.PercentValue,
                              DBValue = stat.dBValue
                          };
                storage = tmp.ToList();
            }

            return storage;
        }

        /// <summary>
        /// Produces the percent values from dB ceiling-to-ceiling and sets baseValue through ref.
        /// The first pass only finds the lowest and highest dB with a positive percent; the second
        /// pass reads every row in that widened range for the chosen response. An empty first pass
        /// returns an empty array and leaves baseValue unchanged.
        /// </summary>
        public UInt32[] BuildStatisticsList(Selection sel, int responseID, ref int baseValue)
        {
            AcousticTables ad = (AcousticTables)_tables;

            int firstValue = 0, lastValue = 0;

            List<StatsTableInfo> tmpList;
            if (sel.IsSession)
            {
                var tmp = from stat in ad.tblSessionStatistics
                          where stat.QS_SessionID == sel.ID && stat.PercentValue > 0
                          orderby stat.dBValue ascending
                          select new StatsTableInfo()
                          {
                              Percent = stat.PercentValue,
                              DBValue = stat.dBValue
                          };
                tmpList = tmp.ToList();
            }
            else
            {
                var tmp = from stat in ad.tblStudyStatistics
                          where stat.QS_StudyID == sel.ID && stat.PercentValue > 0
                          orderby stat.dBValue ascending
                          select new StatsTableInfo()
                          {
                              Percent = stat.PercentValue,
                              DBValue = stat.dBValue
                          };
                tmpList = tmp.ToList();
            }

            List<UInt32> retList = new List<UInt32>();

            if (tmpList.Count > 0)
            { // rounded down to the nearest 10
                // The low end is floored to a multiple of 100 and the high end is raised to the
                // next multiple. For example, low 853 gives 800, and high 917 gives 900 plus 100,
                // or 1000. A high of exactly 900 stays 900 because its remainder is 0.
                firstValue = tmpList[0].DBValue;
                int remainder = firstValue % 100;
                firstValue = firstValue - remainder;
                lastValue = tmpList[tmpList.Count - 1].DBValue;
                remainder = lastValue % 100;
                lastValue = lastValue - remainder;
                if (remainder > 0)
                {
                    lastValue += 100;
                }

                // This pass includes rows with a percent of 0, since only the dB range and
                // response filter it, so every step within the range contributes a value to the
                // array.
                if (sel.IsSession)
                {
                    var tmp = from stat in ad.tblSessionStatistics
                              where stat.QS_SessionID == sel.ID && stat.ResponseID == responseID &&
                              stat.dBValue >= firstValue && stat.dBValue <= lastValue
                              orderby stat.dBValue ascending
                              select new StatsTableInfo()
                              {
                                  Percent = stat.PercentValue,
                                  DBValue = stat.dBValue
                              };
                    tmpList = tmp.ToList();
                }
                else
                {
                    var tmp = from stat in ad.tblStudyStatistics
                              where stat.QS_StudyID == sel.ID &&
                              stat.dBValue >= firstValue && stat.dBValue <= lastValue
                              orderby stat.dBValue ascending
                              select new StatsTableInfo()
                              {
                                  Percent = stat.PercentValue,
                                  DBValue = stat.dBValue
                              };
                    tmpList = tmp.ToList();
                }
                if (tmpList.Count > 0)
                {
                    // Integer division, so a first dB of 800 gives a baseValue of 80. Each
                    // following array element belongs to the next stored dB row in ascending
                    // order.
                    baseValue = tmpList[0].DBValue / 10;
                    foreach (StatsTableInfo info in tmpList)
                    {
                        int val = info.Percent;
                        // Convert.ToUInt32 throws OverflowException for a negative percent, which
                        // this pass does not filter out.
                        retList.Add(Convert.ToUInt32(val));
                    }
                }
            }

            return retList.ToArray();
        }

        /// <summary>
        /// Response 0 is excluded here before deduplication, so only defined responses reach
        /// BuildResponseList.
        /// </summary>
        public List<BasePanelEntry> BuildExceedanceResponseList(Guid ID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            var list = from ex in ad.tblSessionExceedance
                       where ex.QS_SessionID == ID && ex.ResponseID > 0
                       select ex.ResponseID;
            List<int> responses = (from r in list select r).Distinct().ToList();
            return BuildResponseList(responses);
        }

        /// <summary>
        /// Response 0 is not filtered in the query; BuildResponseList skips it instead.
        /// </summary>
        public List<BasePanelEntry> BuildStatisticsSessionResponseList(Guid ID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            var list = from ex in ad.tblSessionStatistics
                       where ex.QS_SessionID == ID
                       select ex.ResponseID;
            List<int> responses = (from r in list select r).Distinct().ToList();
            return BuildResponseList(responses);
        }

        public List<BasePanelEntry> BuildStatisticsStudyResponseList(Guid ID)
        {
            return null;
        }

        /// <summary>
        /// Maps the Fast, Slow and Impulse IDs to localized names; any other value, including 0,
        /// becomes the localized "Unknown".
        /// </summary>
        public static string ResponseToText(int responseID)
        {
            switch (responseID)
            {
                case (int)ResponseIDs.Fast:
                    return MIREVEXLocalizer.TranslateString("Fast");

                case (int)ResponseIDs.Slow:
                    return MIREVEXLocalizer.TranslateString("Slow");

                case (int)ResponseIDs.Impulse:
                    return MIREVEXLocalizer.TranslateString("Impulse");

                default:
                    return MIREVEXLocalizer.TranslateString("Unknown");
            }
        }

        /// <summary>
        /// Scans the tblWeighting lookup rows in order and returns the first name whose WeightingID
        /// matches. When nothing matches, the result is "N/A".
        /// </summary>
        public string WeightingToText(int weightingID)
        {
            AcousticTables ad = (AcousticTables)_tables;
            string retVal = "N/A";

            foreach (DMSDataRow row in _tables.Tables["tblWeighting"].Rows)
            {
                // The direct (int) cast requires the WeightingID cell to hold an Int32; any other
                // stored type throws InvalidCastException.
                int id = (int)row["WeightingID"];
                if (id == weightingID)
                {
                    retVal = (string)row["WeightingName"];
                    break;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Parameters are stored per session, so a study ID is first mapped to its session. A
        /// meterID of -1 matches the parameter on any meter. The first match is returned, or null
        /// when none exists.
        /// </summary>
        public object GetParameterValue(bool isSession, int meterID, Guid ID, int parameterID)
        {
            AcousticTables ad = (AcousticTables)_tables;
            Guid sessionID = ID;
            if (!isSession)
            {
                sessionID = LoadSessionIDFromStudyID(ID);
            }
            object retVal = null;

            List<object> paramList;
            if (meterID != -1)
            {
                paramList = (from parm in ad.tblSessionAcousticParameters
                             where parm.QS_SessionID == sessionID && parm.MeterNumber == meterID 
                             && parm.ParameterID == parameterID
                             select parm.ParameterValue).ToList();
            }
            else
            {
                paramList = (from parm in ad.tblSessionAcousticParameters
                             where parm.QS_SessionID == sessionID
                             && parm.ParameterID == parameterID
                             select parm.ParameterValue).ToList();
            }
            if (paramList.Count() > 0)
            {
                retVal = paramList[0];
            }

            return retVal;
        }

        /// <summary>
        /// A session selection expands to all of its studies. The HashSet then drops repeated log
        /// measurement IDs.
        /// </summary>
        public HashSet<int> LoadLogMeasurentIdList(MIREVEX.BaseDAL.Selection sel)
        {
            AcousticTables ad = (AcousticTables)_tables;

            HashSet<int> idList = new HashSet<int>();

            Guid id = sel.ID;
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

            List<int> measIDList = (from s in ad.tblLoggedAcousticMeasurements
                                    where studyList.Contains(s.QS_StudyID)
                                    select s.QS_LogMeasurementID).ToList();
            foreach (int measID in measIDList)
            {
                idList.Add(measID);
            }

            return idList;
        }

        /// <summary>
        /// Builds one panel entry per distinct measurement, filter and meter combination found in
        /// the selected studies. When several log measurements share a combination, the entry keeps
        /// the first one's LogMeasID. Entries start disabled, and each name gets the 1-based meter
        /// number appended when one applies.
        /// </summary>
        public List<BasePanelEntry> LoadLogMeasurents(MIREVEX.BaseDAL.Selection sel)
        {
            AcousticTables ad = (AcousticTables)_tables;

            Guid id = sel.ID;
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

            var studyMeasurements = from s in ad.tblLoggedAcousticMeasurements
                                    where studyList.Contains(s.QS_StudyID)
                                    select s;

            List<BasePanelEntry> logMeasList = new List<BasePanelEntry>();
            HashSet<string> measCombos = new HashSet<string>();
            foreach (var tmpMeas in studyMeasurements)
            {
                int logMeasID = tmpMeas.QS_LogMeasurementID;
                MeasurementIDs measID = (MeasurementIDs)tmpMeas.MeasurementID;
                int meter = tmpMeas.MeterNumber;
                FilterIDs filterID = (FilterIDs)tmpMeas.FilterID;
                MeasurementStorage measStor = new MeasurementStorage(measID, filterID, meter);
                // Duplicates are detected by the string form of MeasurementStorage, so two
                // combinations count as equal exactly when their ToString output matches.
                if (!measCombos.Contains((measStor).ToString()))
                {
                    // Meters are shown 1-based, so meter 0 displays as "1". A negative meter, or a
                    // negative filter ID on the next line, gives an empty label.
                    string meterStr = (meter >= 0) ? (meter + 1).ToString() : string.Empty;
                    string filterStr = ((int)filterID >= 0) ? GetExtendedFilterName(filterID) : string.Empty;
                    LDStorageEntry parmEntry = new LDStorageEntry(meter, meterStr, filterID, filterStr)
                    {
                        WasEnabled = false,
                        IsEnabled = false,
                        LogMeasID = logMeasID,
                        MeasID = measID,
                        Units = GetMeasurementUnitsText(measID)
                    };
                    parmEntry.Name = GetMeasurementText(sel.IsSession, sel.ID, measID, filterID);
                    if (!string.IsNullOrEmpty(parmEntry.MeterName))
                    {
                        parmEntry.Name += "-" + parmEntry.MeterName;
                    }
                    logMeasList.Add(parmEntry);
                    measCombos.Add((measStor).ToString());
                }
            }

            return logMeasList;
        }

        /// <summary>
        /// Collects every log measurement ID in the selection's studies that matches the entry's
        /// measurement, meter and filter. The samples are then loaded through the set-based
        /// LoadLoggedData overload. A session selection covers all of its studies.
        /// </summary>
        public List<LoggedDataStorage> LoadLoggedData(MIREVEX.BaseDAL.Selection sel, LDStorageEntry logEntry)
        {
            AcousticTables ad = (AcousticTables)_tables;
            List<LoggedDataStorage> ldListStor;

            List<Guid> studyList = (sel.IsStudy) ? new List<Guid> { sel.ID } : LoadStudyIDList(sel.ID);
            var ldList = from lam in ad.tblLoggedAcousticMeasurements
                         where studyList.Contains(lam.QS_StudyID)
                         && lam.MeasurementID == (int)logEntry.MeasID
                         && lam.MeterNumber == logEntry.Meter
                         && lam.FilterID == (int)logEntry.Filter
                         select lam.QS_LogMeasurementID;
            List<int> ldIDs = ldList.ToList();
            HashSet<int> idSet = new HashSet<int>(ldIDs);

            ldListStor = LoadLoggedData(idSet);

            return ldListStor;
        }

        /// <summary>
        /// Builds a what-if snapshot for one meter: summaries of the what-if measurements, what-if
        /// parameters from the session, and the list of meters. Divisor scales the summary values
        /// and the parameters in ScaledParameters. For example, a summary of 853 with a divisor of
        /// 10 gives a RawValue of 85.3 and an OrigValue of "85.3" followed by a space and the
        /// units.
        /// </summary>
        public WhatIfDataStorage GetWhatIfSnapshotData(Selection sel, int Meter, double Divisor)
        {
            AcousticTables ad = (AcousticTables)_tables;
            WhatIfDataStorage data = new WhatIfDataStorage();

            List<WhatIfSnapshotSummary> sumData = new List<WhatIfSnapshotSummary>();
            List<WhatIfSnapshotParameter> parmData = new List<WhatIfSnapshotParameter>();

            // Summaries come from the session or study table according to the selection, sorted by
            // measurement ID. NewValue starts as "--" in every row.
            if (sel.IsSession)
            {
                var sesSummaries = from sas in ad.tblSessionAcousticSummary
                                   where sas.QS_SessionID == sel.ID && WhatIfMeasurements.Contains(sas.MeasurementID) && sas.MeterNumber == Meter
                                   orderby sas.MeasurementID
                                   select new WhatIfSnapshotSummary()
                                   {
                                       MeasurementID = (MeasurementIDs)sas.MeasurementID,
                                       Description = GetMeasurementText(sel.IsSession, sel.ID, (MeasurementIDs)sas.MeasurementID, (FilterIDs)0),
                                       RawValue = Convert.ToDouble(sas.SummaryValue) / Divisor,
                                       OrigValue = string.Format("{0:0.0}", Convert.ToDouble(sas.SummaryValue) / Divisor) + " " + GetMeasurementUnitsText((MeasurementIDs)sas.MeasurementID),
                                       NewValue = "--"
                                   };
                sumData = sesSummaries.ToList();
            }
            else
            {
                var studySummaries = from sas in ad.tblStudyAcousticSummary
                                   where sas.QS_StudyID == sel.ID && WhatIfMeasurements.Contains(sas.MeasurementID) && sas.MeterNumber == Meter
                                   orderby sas.MeasurementID
                                   select new WhatIfSnapshotSummary()
                                   {
                                       MeasurementID = (MeasurementIDs)sas.MeasurementID,
                                       Description = GetMeasurementText(sel.IsSession, sel.ID, (MeasurementIDs)sas.MeasurementID, (FilterIDs)0),
                                       RawValue = Convert.ToDouble(sas.SummaryValue) / Divisor,
                                       OrigValue = string.Format("{0:0.0}", Convert.ToDouble(sas.SummaryValue) / Divisor) + " " + GetMeasurementUnitsText((MeasurementIDs)sas.MeasurementID),
                                       NewValue = "--"
                                   };
                sumData = studySummaries.ToList();
            }
            data.Summary = sumData;

            // Parameters exist only at session level, so a study selection is mapped to its
            // session before the parameter query and the meter list.
            Guid parmID = sel.ID;
            if (sel.IsStudy)
            {
                parmID = LoadSessionIDFromStudyID(sel.ID);
            }

            // Parameters are taken both for the chosen meter and for the session-wide entry -1.
            // The join to tblParameters supplies each display name and drops parameters missing
            // from that table.
            var parmList = from sap in ad.tblSessionAcousticParameters
                           join parm in ad.tblParameters on sap.ParameterID equals parm.ParameterID
                           where sap.QS_SessionID == parmID && WhatIfParameters.Contains(sap.ParameterID)
                           && (sap.MeterNumber == Meter || sap.MeterNumber == -1)
                           select new WhatIfSnapshotParameter()
                           {
                               ParameterID = (ParameterIDs)sap.ParameterID,
                               ParameterName = parm.ParameterName,
                               ParameterValue = ScaledParameters.Contains((ParameterIDs)sap.ParameterID) ?
                                                    Convert.ToDouble(sap.ParameterValue) / Divisor : Convert.ToDouble(sap.ParameterValue)
                           };

            parmData = parmList.ToList();
            data.Parameters = parmData;

            data.DosimeterList = LoadDosimeterList(parmID);

            return data;
        }

        /// <summary>
        /// Session-wide rows (meter -1) are excluded, and meters are returned 1-based and distinct;
        /// stored meters 0 and 1 come back as 1 and 2.
        /// </summary>
        public List<int> LoadDosimeterList(Guid sessionID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            var meterList = (from sap in ad.tblSessionAcousticParameters
                             where sap.QS_SessionID == sessionID && sap.MeterNumber != -1
                             select sap.MeterNumber + 1).Distinct();

            return meterList.ToList();
        }

        private static readonly List<int> WhatIfMeasurements = new List<int>(new int[]
        {
            (int)MeasurementIDs.Dose,
            (int)MeasurementIDs.Pdose,
            (int)MeasurementIDs.Dose8,
            (int)MeasurementIDs.Lavg,
            (int)MeasurementIDs.ProjectedTWA,
            (int)MeasurementIDs.SEL,
            (int)MeasurementIDs.TWA,
        });

        private static readonly List<int> WhatIfParameters = new List<int>(new int[]
        {
            (int)ParameterIDs.CriterionTime,
            (int)ParameterIDs.ProjectionTime,
            (int)ParameterIDs.ProjectedDose8Hours,
            (int)ParameterIDs.ProjectedDose,
            (int)ParameterIDs.ProjectedTWA8Hours,
            (int)ParameterIDs.ProjectedTWA,
        });

        /// <summary>
        /// Reads the ProjectionTime parameter as hours and converts it to seconds, so 8
        /// becomes 28800. Single() throws unless exactly one row exists for that session and meter.
        /// </summary>
        public double ProjectedTimeSeconds(Guid sessionID, int meter)
        {
            AcousticTables ad = (AcousticTables)_tables;

            double projTimeHrs = (from sap in ad.tblSessionAcousticParameters
                                  where sap.QS_SessionID == sessionID
                                  && sap.ParameterID == (int)ParameterIDs.ProjectionTime
                                  && sap.MeterNumber == meter
                                  select Convert.ToDouble(sap.ParameterValue)).Single();

            return (projTimeHrs * 3600);
        }

        /// <summary>
        /// No meter filter is applied, so Single() throws if more than one meter stores a CountRate
        /// for the session, and also if none does.
        /// </summary>
        public double GetCountRate(Guid sessionID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            double projTimeSec = (from sap in ad.tblSessionAcousticParameters
                                  where sap.QS_SessionID == sessionID
                                  && sap.ParameterID == (int)ParameterIDs.CountRate
                                  select Convert.ToDouble(sap.ParameterValue)).Single();

            return projTimeSec;
        }

        /// <summary>
        /// Same as the overload above but restricted to one meter, so exactly one row must exist
        /// for that session and meter.
        /// </summary>
        public double GetCountRate(Guid sessionID, int meterID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            double projTimeSec = (from sap in ad.tblSessionAcousticParameters
                                  where sap.QS_SessionID == sessionID
                                  && sap.ParameterID == (int)ParameterIDs.CountRate
                                  && sap.MeterNumber == meterID
                                  select Convert.ToDouble(sap.ParameterValue)).Single();

            return projTimeSec;
        }

        /// <summary>
        /// Lists each measurement, meter and filter combination present in the summary table for
        /// the session or study, without their values.
        /// </summary>
        public List<MeasurementInfo> GetMeasurements(bool isSession, Guid ID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            List<MeasurementInfo> measList;
            if (isSession)
            {
                var tmp = from sas in ad.tblSessionAcousticSummary
                          where sas.QS_SessionID == ID
                          select new MeasurementInfo()
                          {
                              ID = (MeasurementIDs)sas.MeasurementID,
                              Meter = sas.MeterNumber,
                              Filter = (FilterIDs)sas.FilterID
                          };
                measList = tmp.ToList();
            }
            else
            {
                var tmp = from sas in ad.tblStudyAcousticSummary
                          where sas.QS_StudyID == ID
                          select new MeasurementInfo()
                          {
                              ID = (MeasurementIDs)sas.MeasurementID,
                              Meter = sas.MeterNumber,
                              Filter = (FilterIDs)sas.FilterID
                          };
                measList = tmp.ToList();
            }

            return measList;
        }

        /// <summary>
        /// Single() throws unless exactly one summary row matches all four keys. The value then
        /// passes through ProcessAnyManualUpdatedValues, which may replace it.
        /// </summary>
        public object GetSessionMeasurementValue(Guid sessionID, MeasurementIDs measurementID, int meter, FilterIDs filter)
        {
            AcousticTables ad = (AcousticTables)_tables;

            object measValue = (from meas in ad.tblSessionAcousticSummary
                                where meas.QS_SessionID == sessionID
                                && meas.MeterNumber == meter
                                && meas.FilterID == (int)filter
                                && meas.MeasurementID == (int)measurementID
                                select meas.SummaryValue).Single();
            measValue = ProcessAnyManualUpdatedValues(sessionID, measurementID, measValue, meter, filter);

            return measValue;
        }

        /// <summary>
        /// The meter arrives as object and is unboxed with (int), so the caller must pass a boxed
        /// Int32. Unlike the session version, no manual-update replacement is applied.
        /// </summary>
        public object GetStudyMeasurementValue(Guid ID, MeasurementIDs measurementID, object meter, FilterIDs filter)
        {
            AcousticTables ad = (AcousticTables)_tables;

            object measValue = (from meas in ad.tblStudyAcousticSummary
                                where meas.QS_StudyID == ID
                                && meas.MeterNumber == (int)meter
                                && meas.FilterID == (int)filter
                                && meas.MeasurementID == (int)measurementID
                                select meas.SummaryValue).Single();

            return measValue;
        }

        /// <summary>
        /// Returns every parameter of the session except UserDefinedField22, with its meter and raw
        /// stored value.
        /// </summary>
        public List<ParameterInfo> GetSessionParameters(Guid sessionID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            var tmp = from parm in ad.tblSessionAcousticParameters
                      where parm.QS_SessionID == sessionID &&
                            parm.ParameterID != (int)ParameterIDs.UserDefinedField22
                      select new ParameterInfo()
                      {
                          ID = (ParameterIDs)parm.ParameterID,
                          Meter = parm.MeterNumber,
                          Value = parm.ParameterValue
                      };
            List<ParameterInfo> parmList = tmp.ToList();

            return parmList;
        }

        /// <summary>
        /// Groups the session's parameters first by parameter name and then by meter number. Each
        /// entry carries the raw value as BuildParameterValue leaves it through its ref argument,
        /// together with the parameter units. A repeated parameter and meter pair makes
        /// Dictionary.Add throw ArgumentException.
        /// </summary>
        public Dictionary<string, Dictionary<int, RosterEntryStorage>> LoadSessionParameterInfo(Guid sessionID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            Dictionary<string, Dictionary<int, RosterEntryStorage>> dict = new Dictionary<string, Dictionary<int, RosterEntryStorage>>();

            var parms = from parm in ad.tblSessionAcousticParameters
                        where parm.QS_SessionID == sessionID
                        select parm;

            foreach (var parm in parms)
            {
                ParameterIDs measID = (ParameterIDs)parm.ParameterID;
                int meter = parm.MeterNumber;
                object value = parm.ParameterValue;
                string measName = measID.ToString();

                string units = GetParameterUnitsText(measID);
                // The value is passed by ref, so the RawValue stored below is whatever
                // BuildParameterValue leaves in value.
                string formatted = AcousticHelper.BuildParameterValue(this, false, sessionID, measID, meter, ref value);
                if (formatted == null)
                {
                    formatted = "--";
                }

                // TryGetValue leaves dictMeter null for a new parameter name, which creates its
                // meter dictionary on first sight.
                Dictionary<int, RosterEntryStorage> dictMeter = null;
                dict.TryGetValue(measName, out dictMeter);
                if (dictMeter == null)
                {
                    dictMeter = new Dictionary<int, RosterEntryStorage>();
                    dict.Add(measName, dictMeter);
                }

                dictMeter.Add(meter, new RosterEntryStorage()
                {
                    Name = measName,
                    MeterID = meter,
                    FilterID = QBaseModule.INVALID_FILTER_ID,
                    RawValue = value,
                    Units = units
                });
            }
            return dict;
        }

        /// <summary>
        /// Returns one dictionary per meter from -1 through MAXMETERS - 1, five in all. Each is
        /// keyed by parameter ID and holds only the parameter IDs listed in ids. A meter with no
        /// matching rows still gets an empty dictionary. A parameter ID repeated within one meter
        /// makes Add throw.
        /// </summary>
        public Dictionary<int, Dictionary<int, object>> CombinedDataRule(Guid sessionID)
        {
            Dictionary<int, Dictionary<int, object>> selectedRecords = new Dictionary<int, Dictionary<int, object>>();
            AcousticTables ad = (AcousticTables)_tables;

            // first build a list of the selected metrics
            int[] ids = { 3, 4, 8, 12, 13, 15, 27, 47 };

            // then build a list of records with the meter values for the selected metrics
            for (int i = -1; i < MAXMETERS; i++)
            {
                var parms = from sap in ad.tblSessionAcousticParameters
                            where sap.QS_SessionID == sessionID
                            && sap.MeterNumber == i
                            && ids.Contains(sap.ParameterID)
                            orderby sap.MeterNumber, sap.ParameterID
                            select sap;

                Dictionary<int, object> measValues = new Dictionary<int, object>();
                foreach (var parm in parms)
                {
                    measValues.Add((int)parm.ParameterID, parm.ParameterValue);
                }
                selectedRecords.Add((int)i, measValues);
            }

            return selectedRecords;
        }

        /// <summary>
        /// Nests the session's summaries by measurement name, then meter, then filter. Each value
        /// first passes through the manual-update replacement, and the formatted output of
        /// BuildMeasurementValue is stored as RawValue. A repeated name, meter and filter
        /// combination makes the innermost Add throw.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> LoadSessionMeasurementInfo(Guid sessionID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> dict = new Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>>();

            var measurements = from sas in ad.tblSessionAcousticSummary
                               where sas.QS_SessionID == sessionID
                               select sas;

            foreach (AcousticTables.tblSessionAcousticSummaryRow measurement in measurements)
            {
                MeasurementIDs measID = (MeasurementIDs)measurement.MeasurementID;
                int meter = measurement.MeterNumber;
                FilterIDs filterID = (FilterIDs)measurement.FilterID;
                object value = measurement.SummaryValue;

                // add any manual updated values
                value = ProcessAnyManualUpdatedValues(sessionID, measID, value, meter, filterID);

                string measName = measID.ToString();
                string units = GetMeasurementUnitsText(measID);
                object formatted = null;
                // false tells the helper the ID is a session. The study version below passes true
                // with the study ID.
                AcousticHelper.BuildMeasurementValue(this, false, sessionID, measID, value, ref formatted);

                Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>> dictMeter = null;
                dict.TryGetValue(measName, out dictMeter);
                if (dictMeter == null)
                {
                    dictMeter = new Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>();
                    dict.Add(measName, dictMeter);
                }

                Dictionary<FilterIDs, RosterEntryStorage> dictFilter = null;
                dictMeter.TryGetValue(meter, out dictFilter);
                if (dictFilter == null)
                {
                    dictFilter = new Dictionary<FilterIDs, RosterEntryStorage>();
                    dictMeter.Add(meter, dictFilter);
                }
                dictFilter.Add(filterID, new RosterEntryStorage()
                {
                    Name = measName,
                    MeterID = meter,
                    FilterID = filterID,
                    RawValue = formatted,
                    Units = units
                });
            }

            return dict;
        }

        /// <summary>
        /// Same nesting and formatting as LoadSessionMeasurementInfo, but over study summaries and
        /// with no manual-update replacement.
        /// </summary>
        public Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> LoadStudyMeasurementInfo(Guid studyID)
        {
            AcousticTables ad = (AcousticTables)_tables;

            Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>> dict = new Dictionary<string, Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>>();

            var measurements = from sas in ad.tblStudyAcousticSummary
                               where sas.QS_StudyID == studyID
                               select sas;

            foreach (var measurement in measurements)
            {
                MeasurementIDs measID = (MeasurementIDs)measurement.MeasurementID;
                int meter = measurement.MeterNumber;
                FilterIDs filterID = (FilterIDs)measurement.FilterID;
                object value = measurement.SummaryValue;

                string measName = measID.ToString();
                string units = GetMeasurementUnitsText(measID);
                object formatted = null;
                AcousticHelper.BuildMeasurementValue(this, true, studyID, measID, value, ref formatted);

                Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>> dictMeter = null;
                dict.TryGetValue(measName, out dictMeter);
                if (dictMeter == null)
                {
                    dictMeter = new Dictionary<int, Dictionary<FilterIDs, RosterEntryStorage>>();
                    dict.Add(measName, dictMeter);
                }

                Dictionary<FilterIDs, RosterEntryStorage> dictFilter = null;
                dictMeter.TryGetValue(meter, out dictFilter);
                if (dictFilter == null)
                {
                    dictFilter = new Dictionary<FilterIDs, RosterEntryStorage>();
                    dictMeter.Add(meter, dictFilter);
                }
                dictFilter.Add(filterID, new RosterEntryStorage()
                {
                    Name = measName,
                    MeterID = meter,
                    FilterID = filterID,
                    RawValue = formatted,
                    Units = units
                });
            }
            return dict;
        }

        /// <summary>
        /// Left-joins each calibration record for the session to devices and certifications by
        /// calibrator serial number, so records without a match survive with a CertificationDate of
        /// DateTime.MinValue. A serial with several device or certification rows produces one entry
        /// per matching combination.
        /// </summary>
        public List<CalibrationHistoryEntry> GetCalibrationHistory(Guid sessionID)
        {
            AcousticTables ad = (AcousticTables)_tables;
            var join = from hist in ad.tblCalibrationHistory
                       where hist.QS_SessionID == sessionID
                       join device in ad.tblDevices on // left join
                            hist.CalibratorSerialNumber equals device.SerialNumber
                            into jDev
                       from dev in jDev.DefaultIfEmpty()
                       join certRow in ad.tblCertifications on // left join
                            hist.CalibratorSerialNumber equals certRow.DeviceSerialNumber
                            into jCert
                       from cert in jCert.DefaultIfEmpty()
                       orderby hist.CalibrationHistoryID, hist.QS_SessionID, hist.IsVerification, hist.Date, hist.MeterNumber, hist.Microphone, hist.Deviation, hist.RangeCeiling, hist.CalibratorSerialNumber, hist.CalibratorFrequency, hist.CalibratorLevel 
                       select new CalibrationHistoryEntry()
                       {
                           CertificationDate = (cert != null) ? cert.CertificationDate : DateTime.MinValue,
                           CalibrationHistoryID = hist.CalibrationHistoryID,
                           QS_SessionID = hist.QS_SessionID,
                           IsVerification = hist.IsVerification, 
                           Date = hist.Date, 
                           MeterNumber = hist.MeterNumber, 
                           Microphone = hist.Microphone, 
                           Deviation = hist.Deviation, 
                           RangeCeiling = hist.RangeCeiling, 
                           CalibratorSerialNumber = hist.CalibratorSerialNumber, 
                           CalibratorFrequency = hist.CalibratorFrequency, 
                           CalibratorLevel = hist.CalibratorLevel
                       };

            List<CalibrationHistoryEntry> calList = new List<CalibrationHistoryEntry>(join);
            if (calList.Count > 0)
            { // make sure there is only one cert date for all the entries
                // Every entry receives the latest certification date found. If some entries
                // matched a certificate and others did not, all of them show the matched date; if
                // none matched, all keep MinValue.
                DateTime certDate = calList.Max(p => p.CertificationDate);
                foreach (CalibrationHistoryEntry entry in calList)
                {
                    entry.CertificationDate = certDate;
                }
            }
            return calList;
        }

        /// <summary>
        /// Changes the calibrator serial number both on the in-memory row and in the output file.
        /// First() throws InvalidOperationException when no row has the given history ID.
        /// </summary>
        public void UpdateCalibrationHistoryRecord(int calibrationHistoryID, string calibratorDeviceSerialNumber)
        {
            AcousticTables ad = (AcousticTables)_tables;

            AcousticTables.tblCalibrationHistoryRow row = (from r in ad.tblCalibrationHistory
                                              where r.CalibrationHistoryID == calibrationHistoryID
                                              select r).First();
            row.CalibratorSerialNumber = calibratorDeviceSerialNumber;

            var calHistTable = ad.tblCalibrationHistory;
            // The single test selects the record to update in the output file by its
            // CalibrationHistoryID column and value.
            List<UpdateRecordTest> typeCheck = new List<UpdateRecordTest>()
            {
                new UpdateRecordTest()
                {
                    ColName = calHistTable.CalibrationHistoryID.ColumnName,
                    Value = calibrationHistoryID
                }
            };
            UpdateOutputFile(((DMSDataTable)calHistTable).TableName, typeCheck, calHistTable.CalibratorSerialNumber.ColumnName, calibratorDeviceSerialNumber);
        }

        #endregion // Special Queries

        #region Private
        /// <summary>
        /// Turns response IDs into panel entries in the order given. Response 0 is skipped, Fast
        /// alone is built with true as the third argument, and any ID other than Fast, Slow or
        /// Impulse throws.
        /// </summary>
        private List<BasePanelEntry> BuildResponseList(List<int> responses)
        {
            List<BasePanelEntry> infoList = new List<BasePanelEntry>();
            foreach (int response in responses)
            {
                if (response == 0) // undefine
                {
                }
                else
                {
                    string name = ResponseToText(response);
                    switch (response)
                    {
                        case (int)ResponseIDs.Fast:
                            infoList.Add(new ResponseStorageData(response, name, true));
                            break;

                        case (int)ResponseIDs.Slow:
                            infoList.Add(new ResponseStorageData(response, name, false));
                            break;

                        case (int)ResponseIDs.Impulse:
                            infoList.Add(new ResponseStorageData(response, name, false));
                            break;

                        default:
                            throw new Exception("Unknown responseID: " + response);
                    }
                }
            }

            return infoList;
        }

        /// <summary>
        /// Only Rtime is replaced, by GetSessionSeconds for the session times 10. Every other
        /// measurement returns the value passed in, and the meter and filter arguments are not
        /// used.
        /// </summary>
        private object ProcessAnyManualUpdatedValues(Guid sessionID, MeasurementIDs measID, object measValue, int meter, FilterIDs filter)
        {
            switch ((MeasurementIDs)measID)
            {
                case MeasurementIDs.Rtime:
                    measValue = GetSessionSeconds(sessionID) * 10;
                    break;
            }
            return measValue;
        }

        #endregion
    }
}
