/*
 * Reads the logged data of a session or study for the log-data chart and table panels. A logged sample's time is
 * the session's start plus (the stream's StartTick + the sample's TickCount) log ticks, each log tick being `scale`
 * units of the chart's time axis (DateTime ticks / 1e10, TimeChartPanel.ConvertDateTimeToDouble); its value is the
 * (edited) logged value divided by the stream's ScaleFactor. Samples outside the chosen start and stop times are
 * left out; a data combiner makes one point of several samples.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.DataCombiners;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.CommonClasses.DynamicListView;
using MIREVEX.Localizer;

namespace MIREVEX.BaseModule
{
    public static class LogDataHelper
    {
        /// <summary>
        /// Converts a logged value into the value the chart draws.
        /// </summary>
        public delegate double ConvertLogValueDelegate(BaseModuleDAL dal, Guid sessionID, MeasurementIDs measID, double logValue);

        #region Public Members

        /// <summary>
        /// The sample count entry of a panel: the most samples that one of the measurements logged, over the
        /// selection's start and stop times.
        /// </summary>
        public static SampleCountPanelEntry MakeSampleRatePanelEntry(BaseModuleDAL dal, Selection sel, HashSet<int> logMeasurementIDs)
        {
            List<LoggedDataStorage> streams = dal.LoadLoggedData(logMeasurementIDs);
            int logCount = streams.Count > 0 ? streams.Max(s => s.SampleCount) : 0;
            return new SampleCountPanelEntry(MIREVEXLocalizer.TranslateString("Samples"), BasePanelEntry.SamplesCategoryName, logCount,
                                             dal.FindStartTime(sel.IsSession, sel.ID), dal.FindStopTime(sel.IsSession, sel.ID));
        }

        /// <summary>
        /// Sets the sample count entry's count to the most samples that one of the shown measurements has.
        /// </summary>
        public static void UpdateSampleCountEntry(ILogDataPresenter presenter, BaseModuleDAL dal, Selection sel, double startTime, double scale,
                                                  List<LDStorageEntry> entries, SampleCountPanelEntry entry)
        {
            int logCount = 0;
            foreach (LDStorageEntry ldStor in entries)
            {
                List<LoggedDataStorage> streams = presenter.LoadLoggedData(dal, sel, ldStor) ?? new List<LoggedDataStorage>();
                logCount = Math.Max(logCount, streams.Where(s => s != null && s.Stream != null).Sum(s => s.Stream.RecordCount));
            }
            if (logCount > 0 && logCount != entry.LogCount)
            {
                entry.LogCount = logCount;
            }
        }

        /// <summary>
        /// Appends the samples of one stream to a series.
        /// </summary>
        /// <param name="presenter">The panel creator.</param>
        /// <param name="dal">The session's data.</param>
        /// <param name="sessionID">The session.</param>
        /// <param name="measID">The measurement logged.</param>
        /// <param name="stream">The stream of samples.</param>
        /// <param name="startTime">The session's start (chart time units).</param>
        /// <param name="startLocalTime">The time of the series' last point before this stream.</param>
        /// <param name="values">The series, appended to.</param>
        /// <param name="minValue">The least value of the series.</param>
        /// <param name="maxValue">The greatest value of the series.</param>
        /// <param name="firstSectionTime">True when the stream starts a section: points of several samples start anew.</param>
        /// <param name="addStartTime">True when the stream follows another: a gap separates it from the one before.</param>
        /// <param name="scale">Chart time units per log tick.</param>
        /// <param name="convert">Converts the logged values (null: as logged).</param>
        /// <param name="combiner">Makes one point of several samples (null: one point a sample).</param>
        /// <param name="startFilter">The first time shown.</param>
        /// <param name="stopFilter">The last time shown.</param>
        public static void AppendDataFromStream(ILogDataPresenter presenter, BaseModuleDAL dal, Guid sessionID, MeasurementIDs measID,
                                                LogDataStream stream, double startTime, double startLocalTime, List<SampledLogData> values,
                                                ref double minValue, ref double maxValue, bool firstSectionTime, bool addStartTime,
                                                double scale, ConvertLogValueDelegate convert, IDataCombiner combiner,
                                                DateTime startFilter, DateTime stopFilter)
        {
            if (addStartTime)
            {
                values.Add(new SampledLogData(startLocalTime, double.NaN));
            }
            if (combiner != null && firstSectionTime)
            {
                combiner.Clear();
            }

            double first = TimeChartPanel.ConvertDateTimeToDouble(startFilter);
            double last = TimeChartPanel.ConvertDateTimeToDouble(stopFilter);
            foreach (SampledLogData sample in ReadSamples(stream, startTime, scale))
            {
                if (sample.TimeStamp < first || sample.TimeStamp > last)
                {
                    continue;
                }
                double value = convert != null ? convert(dal, sessionID, measID, sample.Value) : sample.Value;
                SampledLogData point = new SampledLogData(sample.TimeStamp, value, sample.Flag);
                if (combiner != null)
                {
                    if (!combiner.Accumlate(value, sample.TimeStamp, sample.Flag))
                    {
                        continue;
                    }
                    SampledLogData combined = combiner.GetValue();
                    point = new SampledLogData(combined.TimeStamp, combined.Value, combined.Flag);
                    combiner.Clear();
                }
                if (!double.IsNaN(point.Value))
                {
                    minValue = Math.Min(minValue, point.Value);
                    maxValue = Math.Max(maxValue, point.Value);
                }
                values.Add(point);
            }
        }

        /// <summary>
        /// The logged data of the measurements as a table: the time of each sample, then one column a measurement that
        /// has data (its value at that time, or empty).
        /// </summary>
        /// <param name="presenter">The panel creator, which loads the streams and shows the values.</param>
        /// <param name="dal">The session's data.</param>
        /// <param name="sel">The session or study.</param>
        /// <param name="scale">Chart time units per log tick.</param>
        /// <param name="entries">The measurements, in column order.</param>
        /// <param name="significantDigits">Filled with each measurement's significant digits, or -1 where it has no data
        /// (and no column).</param>
        /// <param name="combiners">The data combiner of each measurement (none: one row a sample).</param>
        /// <param name="startFilter">The first time shown.</param>
        /// <param name="stopFilter">The last time shown.</param>
        /// <param name="postProcessValues">True to show the values as the presenter shows them (PostProcessLogValue),
        /// false for the values themselves.</param>
        public static DataMatrix LoadTableData(ILogDataPresenter presenter, BaseModuleDAL dal, Selection sel, double scale,
                                               List<LDStorageEntry> entries, List<int> significantDigits,
                                               Dictionary<MeasurementIDs, IDataCombiner> combiners,
                                               DateTime startFilter, DateTime stopFilter, bool postProcessValues)
        {
            Guid sessionID = sel.IsSession ? sel.ID : dal.LoadSessionIDFromStudyID(sel.ID);
            double startTime = TimeChartPanel.ConvertDateTimeToDouble(dal.FindSessionStartTime(sel.IsSession, sel.ID));

            DataMatrix table = new DataMatrix();
            table.Columns.Add(new MatrixColumn { Name = MIREVEXLocalizer.TranslateString("Date/Time") });
            SortedDictionary<double, List<object>> rows = new SortedDictionary<double, List<object>>();
            significantDigits.Clear();

            foreach (LDStorageEntry ldStor in entries)
            {
                List<LoggedDataStorage> streams = (presenter.LoadLoggedData(dal, sel, ldStor) ?? new List<LoggedDataStorage>())
                                                  .Where(s => s != null && s.Stream != null).ToList();
                IDataCombiner combiner = null;
                combiners.TryGetValue(ldStor.MeasID, out combiner);

                List<SampledLogData> values = new List<SampledLogData>();
                double min = double.MaxValue, max = double.MinValue;
                foreach (LoggedDataStorage streamData in streams)
                {
                    AppendDataFromStream(presenter, dal, sessionID, ldStor.MeasID, streamData.Stream, startTime, startTime, values,
                                         ref min, ref max, true, false, scale, null, combiner, startFilter, stopFilter);
                }
                if (values.Count == 0)
                {
                    significantDigits.Add(-1);
                    continue;
                }

                significantDigits.Add(streams[0].Digits);
                table.Columns.Add(new MatrixColumn { Name = MIREVEXLocalizer.TranslateString(ldStor.Name) });
                int column = table.Columns.Count - 1;
                foreach (SampledLogData sample in values)
                {
                    List<object> row;
                    if (!rows.TryGetValue(sample.TimeStamp, out row))
                    {
                        row = new List<object> { TimeChartPanel.ConvertDoubleToDateTime(sample.TimeStamp) };
                        rows.Add(sample.TimeStamp, row);
                    }
                    while (row.Count <= column)
                    {
                        row.Add(null);
                    }
                    row[column] = postProcessValues ? presenter.PostProcessLogValue(dal, sessionID, ldStor.MeasID, sample.Value) : sample.Value;
                }
            }

            foreach (List<object> row in rows.Values)
            {
                while (row.Count < table.Columns.Count)
                {
                    row.Add(null);
                }
                table.Rows.Add(row);
            }
            return table;
        }

        #endregion

        #region Private Members

        /// <summary>
        /// The samples of a stream, in order: time in chart units, value as logged (edited) over the stream's scale factor.
        /// </summary>
        private static IEnumerable<SampledLogData> ReadSamples(LogDataStream stream, double startTime, double scale)
        {
            bool wasOpen = stream.IsOpen;
            if (!wasOpen)
            {
                stream.Open();
            }
            try
            {
                for (int index = 0; index < stream.RecordCount; index++)
                {
                    LogDataRecord record = stream.ReadLogRecord(index);
                    double time = startTime + (stream.StartTick + record.TickCount) * scale;
                    yield return new SampledLogData(time, record.EditedLogValue / stream.ScaleFactor, (DataLoggingFlags)record.Flags);
                }
            }
            finally
            {
                if (!wasOpen)
                {
                    stream.Close();
                }
            }
        }

        #endregion
    }
}
