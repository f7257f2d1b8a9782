/*
 * Data access for the SoundPro sessions: the acoustic queries of AcousticModuleDAL over a
 * SoundProTables data set, plus what the SoundPro panels ask for. Band results are the summary
 * rows and logged measurements whose filter is one of the 1/1- or 1/3-octave bands (FilterIDs
 * Hz12_5 to Hz20000); levels are stored in tenths of a dB. Reverberation results come from the
 * studies' decay curves (tblReverbDecayCurve) and their summary values; a study's captured sound
 * curve from tblStudySoundCurve. A session selection covers all its studies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DMS.DataTables;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.SoundProModule.Enumerations;

namespace MIREVEX.SoundProModule
{
    public class SLM_DAL : AcousticModuleDAL
    {
        #region Constants

        /// <summary>
        /// The eleven octave bands, 16 Hz to 16 kHz.
        /// </summary>
        private static readonly FilterIDs[] OctaveBands =
        {
            FilterIDs.Hz16, FilterIDs.Hz31_5, FilterIDs.Hz63, FilterIDs.Hz125, FilterIDs.Hz250, FilterIDs.Hz500,
            FilterIDs.Hz1000, FilterIDs.Hz2000, FilterIDs.Hz4000, FilterIDs.Hz8000, FilterIDs.Hz16000
        };

        /// <summary>
        /// Logged and summary levels are in tenths of a dB; T60 in hundredths of a second.
        /// </summary>
        private const double LevelScale = 10.0;
        private const double T60Scale = 100.0;

        private const string ReverbDecayCurveTableName = "tblReverbDecayCurve";

        #endregion

        public override DMSDataSet MakeDataSet()
        {
            _tables = new SoundProTables();
            return _tables;
        }

        public override string FamilyType
        {
            get { return MIREVEX.CommonClasses.Enumerations.FamilyTypes.Sound.ToString(); }
        }

        #region Bands

        private static bool IsBand(int filterID)
        {
            return filterID >= (int)FilterIDs.Hz12_5 && filterID <= (int)FilterIDs.Hz20000;
        }

        /// <summary>
        /// The third-octave bands when the detection filters are included, otherwise the octaves.
        /// </summary>
        private static IEnumerable<FilterIDs> Bands(bool includeDetectionFilter)
        {
            return includeDetectionFilter
                ? Enumerable.Range((int)FilterIDs.Hz12_5, FilterIDs.Hz20000 - FilterIDs.Hz12_5 + 1).Select(f => (FilterIDs)f)
                : OctaveBands;
        }

        private Guid SessionOf(bool isSession, Guid ID)
        {
            return isSession ? ID : LoadSessionIDFromStudyID(ID);
        }

        private List<Guid> StudiesOf(bool isSession, Guid ID)
        {
            return isSession ? LoadStudyIDList(ID) : new List<Guid> { ID };
        }

        /// <summary>
        /// The session's bandwidth parameter (BandwidthIDs), 0 when none is stored.
        /// </summary>
        public int GetBandwidthID(bool isSession, Guid ID)
        {
            object value = GetSessionParameter(SessionOf(isSession, ID), ParameterIDs.BandwidthID, 0, string.Empty);
            return value == null ? 0 : Convert.ToInt32(value);
        }

        public int GetFilterCount(bool includeDetectionFilter)
        {
            return Bands(includeDetectionFilter).Count();
        }

        public List<SpectralFilterNames> GetFilterNames(bool includeDetectionFilter)
        {
            return GetFilterNames(includeDetectionFilter, 1.0, 0.0);
        }

        /// <summary>
        /// The bands with their names, placed at coordOffset, coordOffset + coordIncrement, ...
        /// </summary>
        public List<SpectralFilterNames> GetFilterNames(bool includeDetectionFilter, double coordIncrement, double coordOffset)
        {
            List<SpectralFilterNames> names = new List<SpectralFilterNames>();
            foreach (FilterIDs filter in Bands(includeDetectionFilter))
            {
                names.Add(new SpectralFilterNames(GetFilterName(filter), filter) { Coordinate = coordOffset + names.Count * coordIncrement });
            }
            return names;
        }

        #endregion

        #region Filter summary

        /// <summary>
        /// (filter, measurement, value) of the selection's band summary rows.
        /// </summary>
        private IEnumerable<Tuple<int, int, int>> BandSummaries(bool isSession, Guid ID)
        {
            AcousticTables ad = (AcousticTables)_tables;
            if (isSession)
            {
                return from s in ad.tblSessionAcousticSummary
                       where s.QS_SessionID == ID && IsBand(s.FilterID)
                       select Tuple.Create(s.FilterID, s.MeasurementID, s.SummaryValue);
            }
            return from s in ad.tblStudyAcousticSummary
                   where s.QS_StudyID == ID && IsBand(s.FilterID)
                   select Tuple.Create(s.FilterID, s.MeasurementID, Convert.ToInt32(s.SummaryValue));
        }

        /// <summary>
        /// One FilterSummaryEntry for each measurement of measurementFilter that has band results.
        /// </summary>
        public List<BasePanelEntry> GetSummaryMeasurementNamesWithFilters(bool isSession, Guid ID, MeasurementIDs[] measurementFilter)
        {
            HashSet<int> present = new HashSet<int>(BandSummaries(isSession, ID).Select(s => s.Item2));
            return measurementFilter.Where(m => present.Contains((int)m))
                .Select(m => (BasePanelEntry)new FilterSummaryEntry(m, GetMeasurementText(isSession, ID, m, FilterIDs.NotSpecified)))
                .ToList();
        }

        /// <summary>
        /// The measurement's band levels in dB, by band, placed at 0, 1, 2 ...
        /// </summary>
        public List<FilterSummaryResult> GetFilterSummaryDataWithFilterID(bool isSession, Guid ID, MeasurementIDs measurementID)
        {
            List<FilterSummaryResult> results = new List<FilterSummaryResult>();
            foreach (var summary in BandSummaries(isSession, ID).Where(s => s.Item2 == (int)measurementID).OrderBy(s => s.Item1))
            {
                results.Add(new FilterSummaryResult
                {
                    FilterID = (FilterIDs)summary.Item1,
                    Label = GetFilterName((FilterIDs)summary.Item1),
                    Value = summary.Item3 / LevelScale,
                    Coordinate = results.Count
                });
            }
            return results;
        }

        #endregion

        #region Logged spectra

        /// <summary>
        /// The logged measurements of the selection's studies that are logged in every band: one
        /// SpectralChartEntry each.
        /// </summary>
        public List<BasePanelEntry> GetLoggedAcousticFullSpectralMeasurementIDs(bool isSession, Guid ID, bool includeDetectionFilter)
        {
            AcousticTables ad = (AcousticTables)_tables;
            List<Guid> studies = StudiesOf(isSession, ID);
            HashSet<int> bands = new HashSet<int>(Bands(includeDetectionFilter).Select(f => (int)f));
            var measurements = from lm in ad.tblLoggedAcousticMeasurements
                               where studies.Contains(lm.QS_StudyID) && bands.Contains(lm.FilterID)
                               group lm.FilterID by lm.MeasurementID into g
                               where g.Distinct().Count() == bands.Count
                               orderby g.Key
                               select (MeasurementIDs)g.Key;
            return measurements.Select(m => (BasePanelEntry)new SpectralChartEntry(m, GetMeasurementText(isSession, ID, m, FilterIDs.NotSpecified), false)).ToList();
        }

        public SpectralResultSet GetLoggedAcousticFullSpectralData(bool isSession, Guid ID, MeasurementIDs measurementID)
        {
            return GetLoggedAcousticFullSpectralData(isSession, ID, measurementID, int.MaxValue);
        }

        /// <summary>
        /// Every band's logged levels of the measurement in dB, with their times (the session start
        /// plus the sample's ticks of 0.1 s). Of a long log only every n-th time is kept, so that
        /// at most maxPoints times remain.
        /// </summary>
        public SpectralResultSet GetLoggedAcousticFullSpectralData(bool isSession, Guid ID, MeasurementIDs measurementID, int maxPoints)
        {
            AcousticTables ad = (AcousticTables)_tables;
            List<Guid> studies = StudiesOf(isSession, ID);
            DateTime sessionStart = FindSessionStartTime(isSession, ID);
            SpectralResultSet resultSet = new SpectralResultSet { Results = new List<SpectralResults>(), MinDb = double.MaxValue, MaxDb = double.MinValue };

            var logged = (from lm in ad.tblLoggedAcousticMeasurements
                          where studies.Contains(lm.QS_StudyID) && lm.MeasurementID == (int)measurementID && IsBand(lm.FilterID)
                          select new { lm.QS_LogMeasurementID, lm.FilterID }).ToList();
            foreach (var measurement in logged)
            {
                LoggedDataStorage storage = LoadLoggedDataEntry(measurement.QS_LogMeasurementID);
                if (storage == null)
                {
                    continue;
                }
                using (LogDataStream stream = storage.Stream)
                {
                    stream.Open();
                    int step = Math.Max(1, (stream.RecordCount + maxPoints - 1) / Math.Max(1, maxPoints));
                    for (int i = 0; i < stream.RecordCount; i += step)
                    {
                        LogDataRecord record = stream.ReadLogRecord(i);
                        int ticks = stream.StartTick + record.TickCount;
                        double level = record.EditedLogValue / LevelScale;
                        resultSet.Results.Add(new SpectralResults(sessionStart.AddSeconds(ticks / 10.0), level, ticks, (FilterIDs)measurement.FilterID));
                        resultSet.MinDb = Math.Min(resultSet.MinDb, level);
                        resultSet.MaxDb = Math.Max(resultSet.MaxDb, level);
                    }
                }
            }
            return resultSet;
        }

        #endregion

        #region Reverberation

        public int ReverbDecayCurveCount()
        {
            return ((SoundProTables)_tables).tblReverbDecayCurve.Count();
        }

        /// <summary>
        /// The session's reverberation band mode; third octaves when none is stored.
        /// </summary>
        public ReverbModeIDs GetReverbModeID(bool isSession, Guid ID)
        {
            object value = GetSessionParameter(SessionOf(isSession, ID), ParameterIDs.ReverbModeID, 0, string.Empty);
            return value == null ? ReverbModeIDs.ThirdOctave : (ReverbModeIDs)Convert.ToInt32(value);
        }

        private IEnumerable<SoundProTables.tblReverbDecayCurveRow> DecayCurves(IEnumerable<Guid> studies)
        {
            return ((SoundProTables)_tables).tblReverbDecayCurve.Where(c => studies.Contains(c.QS_StudyID));
        }

        /// <summary>
        /// The bands with decay curves in the selection, in band order.
        /// </summary>
        public List<ReverbFilterEntry> GetReverbFilters(bool isSession, Guid ID)
        {
            List<ReverbFilterEntry> filters = new List<ReverbFilterEntry>();
            foreach (int filterID in DecayCurves(StudiesOf(isSession, ID)).Select(c => c.FilterID).Distinct().OrderBy(f => f))
            {
                filters.Add(new ReverbFilterEntry { FilterID = (FilterIDs)filterID, FilterName = GetFilterName((FilterIDs)filterID), Index = filters.Count });
            }
            return filters;
        }

        /// <summary>
        /// The session's studies with a decay curve in the band, and whether each is in use.
        /// </summary>
        public List<ReverbStudy> GetReverbStudyList(Guid sessionID, FilterIDs filterID)
        {
            return DecayCurves(LoadStudyIDList(sessionID)).Where(c => c.FilterID == (int)filterID)
                .Select(c => new ReverbStudy { StudyID = c.QS_StudyID, StudyName = GetStudyName(c.QS_StudyID), EditedInUse = c.EditedInUse })
                .ToList();
        }

        /// <summary>
        /// Takes a study's decay curve in the band into the session's averages or out of them, in
        /// memory and in the session file.
        /// </summary>
        public void SetReverbStudyInUse(Guid studyID, FilterIDs filterID, bool inUse)
        {
            foreach (SoundProTables.tblReverbDecayCurveRow row in DecayCurves(new[] { studyID }).Where(c => c.FilterID == (int)filterID).ToList())
            {
                row.EditedInUse = inUse;
            }
            List<UpdateRecordTest> tests = new List<UpdateRecordTest>
            {
                new UpdateRecordTest { ColName = "QS_StudyID", Value = studyID },
                new UpdateRecordTest { ColName = "FilterID", Value = (int)filterID }
            };
            UpdateOutputFile(ReverbDecayCurveTableName, tests, "EditedInUse", inUse);
        }

        /// <summary>
        /// The stored decay curves of the band; only those in use when onlyShowInUse.
        /// </summary>
        public List<ReverbCurveData> GetReverbCurveData(bool isSession, Guid ID, FilterIDs filterID, bool onlyShowInUse)
        {
            return DecayCurves(StudiesOf(isSession, ID))
                .Where(c => c.FilterID == (int)filterID && (!onlyShowInUse || c.EditedInUse))
                .Select(c => new ReverbCurveData
                {
                    StudyID = c.QS_StudyID,
                    StudyName = GetStudyName(c.QS_StudyID),
                    InUse = c.EditedInUse,
                    FilterName = GetFilterName(filterID),
                    SamplingFreq = c.SamplingFreq,
                    Curve = c.Curve
                })
                .ToList();
        }

        /// <summary>
        /// The studies' measure levels, T60 and correlation of each band, in band order, with
        /// whether the band's decay curve is in use; only those in use when showInUse.
        /// </summary>
        public List<ReverbData> GetReverbData(bool isSession, Guid ID, bool showInUse)
        {
            AcousticTables ad = (AcousticTables)_tables;
            List<Guid> studies = StudiesOf(isSession, ID);
            int[] measurements = { (int)MeasurementIDs.ReverbMeasure, (int)MeasurementIDs.ReverbT60, (int)MeasurementIDs.ReverbRValue };
            var curves = DecayCurves(studies).ToList();
            List<ReverbData> data = new List<ReverbData>();
            foreach (var s in ad.tblStudyAcousticSummary.Where(s => studies.Contains(s.QS_StudyID) && measurements.Contains(s.MeasurementID)).OrderBy(s => s.FilterID))
            {
                var curve = curves.FirstOrDefault(c => c.QS_StudyID == s.QS_StudyID && c.FilterID == s.FilterID);
                bool inUse = curve == null || curve.EditedInUse;
                if (showInUse && !inUse)
                {
                    continue;
                }
                data.Add(new ReverbData
                {
                    StudyID = s.QS_StudyID,
                    FilterID = (FilterIDs)s.FilterID,
                    FilterName = GetFilterName((FilterIDs)s.FilterID),
                    MeasurementID = (MeasurementIDs)s.MeasurementID,
                    SummaryValue = Convert.ToInt32(s.SummaryValue),
                    InUse = inUse
                });
            }
            return data;
        }

        /// <summary>
        /// A study's T60 of each band in seconds, in band order, placed at coordOffset,
        /// coordOffset + coordIncrement, ...
        /// </summary>
        public List<ReverbTimeFilterSummary> GetReverbTimeFilterSummary(Guid studyID, double coordIncrement, double coordOffset)
        {
            List<ReverbTimeFilterSummary> summary = new List<ReverbTimeFilterSummary>();
            foreach (ReverbData data in GetReverbData(false, studyID, false).Where(d => d.MeasurementID == MeasurementIDs.ReverbT60))
            {
                summary.Add(new ReverbTimeFilterSummary
                {
                    FilterID = data.FilterID,
                    FilterName = data.FilterName,
                    SummaryValue = (int)data.SummaryValue / T60Scale,
                    Coordinate = coordOffset + summary.Count * coordIncrement
                });
            }
            return summary;
        }

        #endregion

        /// <summary>
        /// The curve the study captured: 33 levels of two bytes each, low byte first; null when
        /// the study captured none.
        /// </summary>
        public byte[] GetStudySoundCurve(Guid studyID)
        {
            return ((SoundProTables)_tables).tblStudySoundCurve.Where(c => c.QS_StudyID == studyID).Select(c => c.Data).FirstOrDefault();
        }
    }
}
