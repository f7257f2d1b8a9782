/*
 * Turns the downloaded text report into a QTIIStorage and supplies the naming rules for download
 * files and sessions. ParseFile walks the text with one shared position cursor: FindTextField
 * reads the header fields in a fixed order, calibration lines are read between the calibration
 * heading and the SAMPLED DATA marker, and each later line becomes a DataRecord through fixed
 * column offsets. The report carries clock times only, so every time is placed on the date of the
 * end time passed in. After parsing, CalculateRecordSeconds runs before RecalculateDates: the
 * first spreads samples across each minute by the print rate and rolls past midnight, and the
 * second shifts every date by whole days against the download time.
 */
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using BralaNex.Diagnostics;

namespace MIREVEX.TaltaTiaIIModule
{
    /// <summary>
    /// A helper class to shuffle between storage and parsing the QT2 files.
    /// </summary>
    public class TaltaTiaIIHelper
    {
        #region Enums

        /// <summary>
        /// Selects the unit for ConvertToDoubleTemperature; as an input choice it only applies when
        /// the text does not end in C or F, and as an output choice it decides whether a conversion
        /// happens at all.
        /// </summary>
        private enum TempType
        {
            /// <summary>
            /// Celsius
            /// </summary>
            Centigrade,
            /// <summary>
            /// Farenheit
            /// </summary>
            Farenheit
        }

        #endregion

        #region Constants

        /// <summary>
        /// The excry to look for when listening if at the start of sampled data.
        /// </summary>
        public const string SampledDataKey = "SAMPLED DATA";
        /// <summary>
        /// The key for the serial number.
        /// </summary>
        private const string SerialNumberKey = "Serial Number: ";
        /// <summary>
        /// The key for the software version.
        /// </summary>
        private const string VersionNumberKey = "Software Version Number: ";
        /// <summary>
        /// The key for the start time.
        /// </summary>
        private const string StartTimeKey = "Start Time: ";
        /// <summary>
        /// The key for the end time.
        /// </summary>
        private const string EndTimeKey = "End Time: ";
        /// <summary>
        /// The key for the run time.
        /// </summary>
        private const string RunTimeKey = "Total Run Time: ";
        /// <summary>
        /// The key for the high temperature alarm level.
        /// </summary>
        private const string AlarmLevelSettingKey = "Alarm Level Setting: ";
        /// <summary>
        /// The key for the print rate
        /// </summary>
        private const string PrintRateKey = "Print Rate: ";
        /// <summary>
        /// The key for the start of the calibrations.
        /// </summary>
        private const string CalibrationStartKey = "CAL in degree C  @ Time \n---------------  -------\n";
        /// <summary>
        /// The key for the high temperature.
        /// </summary>
        private const string HighTemperatureKey = "High Temperature: ";
        /// <summary>
        /// The key for the time the high temperature occurred.
        /// </summary>
        private const string AtTimeKey = "At Time: ";
        /// <summary>
        /// The key for the low temperature.
        /// </summary>
        private const string LowTemperatureKey = "Low  Temperature: ";
        /// <summary>
        /// The key indicating that the extended data is an alarm occurrence.
        /// </summary>
        private const string AlarmKey = "Alarm";

        /// <summary>
        /// The expected extension for files to download.
        /// </summary>
        public static readonly string QT2Extension = "QT2";
        /// <summary>
        /// A constant the describes an invalid temperature.
        /// </summary>
        public static readonly double InvalidTemperature = -99.0;
        /// <summary>
        /// The text form of an invalid temperature, used as the default for missing record entries.
        /// </summary>
        private static readonly string InvalidTemperatureText = InvalidTemperature + " oC";
        /// <summary>
        /// The conversion mode of G2 temperatures, either Centigrade (C) or Farenheit (F).
        /// </summary>
        private static readonly TempType ConversionMode = TempType.Centigrade;
        /// <summary>
        /// The default temperature to start with.
        /// </summary>
        private static readonly string DefaultTemperature = "38.0 oC";
        /// <summary>
        /// The position logic for finding sampled data.
        /// </summary>
        private static readonly int[] SampledDataPositions = new int[]
            {
                0, 8, 14, 22, 28, 36, 42, 50
            };
        /// <summary>
        /// The minimum record line, used to ensure we have a valid line.
        /// </summary>
        private static readonly int MinimumRecordLine = SampledDataPositions[1];
        /// <summary>
        /// The trace switch for outputing trace.
        /// </summary>
        private static readonly ExTraceSwitch trace = new ExTraceSwitch("QT2DownloadTraceSwitch", "MIREVEX.TaltaTiaIIModule.TaltaTiaIIHelper Traces.");

        #endregion

        /// <summary>
        /// Determine if this data is valid.  Virtually, we want to
        /// make sure that we see the SAMPLED DATA keyword and that's basically it.
        /// </summary>
        /// <param name="data">A buffer of checked data.</param>
        /// <returns>True if the data is OK and suspected to good.</returns>
        public static bool IsDataValid(string data)
        {
            //Indicates that we have sampled data.
            return data.IndexOf(SampledDataKey) >= 0;
        }
        /// <summary>
        /// Given a base directory and the contents from the download, build up a viable file name.
        /// </summary>
        /// <param name="downloadDirectory">The base directory for downloads.</param>
        /// <param name="data">The buffer.</param>
        /// <returns>The viable name of a file to use.</returns>
        public static string BuildDownloadFileName(String downloadDirectory, string data)
        {
            //The start position for files is at the start of the "file" which means line 1 position 0.
            int pos = 0;
            //Find the serial number - it is used as the main file prefix.
            string filePrefix = FindTextField(data, SerialNumberKey, " ", ref pos, "Unknown");
            // The name is prefix, underscore, yyyyMMdd, underscore, HHmmss and the QT2 extension,
            // so serial 12345 gives 12345_yyyyMMdd_HHmmss.QT2 inside the download directory; the
            // serial is read from the start of the data up to the next space, or is Unknown when
            // the key is absent.
            StringBuilder builder = new StringBuilder();
            //The prefix cannot be empty and it has to be valid in a path.
            if (String.IsNullOrEmpty(filePrefix) || filePrefix.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                // A prefix that is empty or holds a character from Path.GetInvalidPathChars is
                // replaced by the fixed text QT2, so a name can still be built.
                builder.Append("QT2");
                // Written only when the trace switch has error level enabled; at this point the
                // builder holds just the forced prefix.
                ExTrace.WriteLineIf(trace.TraceError, "Invalid characters or length in file path.   Forcing file name prefix: " + builder);
            }
            else
            {
                builder.Append(filePrefix);
            }
            //The file prefix is an underscore away from the serial number.
            builder.Append("_");
            //The date will also compose part of the file name.
            DateTime curTime = DateTime.Now;
            // Zero-padded fields keep every name the same length and sortable by time; the clock
            // is read once, so the date and time parts come from the same instant, and two
            // downloads within the same second get the same name.
            builder.AppendFormat("{0:0000}{1:00}{2:00}_", curTime.Year, curTime.Month, curTime.Day);
            builder.AppendFormat("{0:00}{1:00}{2:00}", curTime.Hour, curTime.Minute, curTime.Second);
            //Add the extension and combine with the download directory.
            builder.AppendFormat(".{0}", QT2Extension);
            return Path.Combine(downloadDirectory, builder.ToString());
        }
        /// <summary>
        /// Get the session name for this data.
        /// </summary>
        /// <param name="stor">Get the name from this information.</param>
        /// <returns>The session name for this data.</returns>
        public static string GetSessionName(QTIIStorage stor)
        {
            // After ParseFile has run, StartDate is the first record's time whenever records
            // exist, so the session name follows the first sample rather than the header start
            // time.
            return GetSessionName(stor.StartDate, stor.SerialNumber);
        }
        /// <summary>
        /// All Heat Stress modules will be same.  The serial number
        /// is followed by an underscore followed by the current time
        /// in yyyymmdd_hhmmss format.  So 123456789_20130706_073048
        /// or the SID followed by the date followed by time.
        /// </summary>
        /// <param name="dt">The origination date and time.</param>
        /// <param name="serialNumber">The serial number.</param>
        /// <returns>The session name.</returns>
        public static string GetSessionName(DateTime dt, string serialNumber)
        {
            // Uses the same prefix_yyyyMMdd_HHmmss layout as BuildDownloadFileName, but with the
            // given time instead of the clock, and adds no directory or extension.
            string sessionName = serialNumber + "_" + string.Format("{0:0000}{1:00}{2:00}_", dt.Year, dt.Month, dt.Day) + string.Format("{0:00}{1:00}{2:00}", dt.Hour, dt.Minute, dt.Second);
            return sessionName;
        }
        /// <summary>
        /// Given a buffer - parse it into the storage information.
        /// </summary>
        /// <param name="endTime">The time of the endTime (used to help adjust to the day record); starting time is also calculated from this.</param>
        /// <param name="data">The contents of data loaded in the file.</param>
        /// <returns>Storage - null if not found.</returns>
        public static QTIIStorage ParseFile(DateTime endTime, string data)
        {
            //Remove the leading text
            data = data.Trim().Replace("\r\n", "\n");
            //It isn't valid, don't chance it.
            if (data.IndexOf(SampledDataKey) < 0)
            {
                // Checked after the trim and the line-ending change, so this test matches
                // IsDataValid; no storage object is built for data without the marker.
                return null;
            }
            //The position marker.
            int pos = 0;
            //Build the default storage object.
            QTIIStorage stor = new QTIIStorage();
            // The device type is fixed; nothing read from the report changes it.
            stor.DeviceType = DeviceModelTypes.AlleNia_II;
            //Find serial number
            stor.SerialNumber = FindTextField(data, SerialNumberKey, " ", ref pos, "Unknown");
            stor.FirmwareVersion = FindTextField(data, VersionNumberKey, " ", ref pos, "Unknown");
            // Start and end times are HH:MM text placed on the date of endTime; RecalculateDates
            // later moves them by whole days.
            stor.StartDate = ConvertTimeToDateTime(endTime, FindTextField(data, StartTimeKey, " ", ref pos, endTime.ToString()));
            stor.StopDate = ConvertTimeToDateTime(endTime, FindTextField(data, EndTimeKey, " ", ref pos, endTime.ToString()));
            // An unparseable run time gives TimeSpan.Zero, because TryParse leaves its output at
            // the default on failure.
            stor.RunTime = ConvertToTimeSpan(FindTextField(data, RunTimeKey, " ", ref pos, endTime.ToString()));
            // Read to the line end so the unit stays in the text; for example 100.4 oF becomes
            // 38.0 in Celsius, and the default 38.0 oC is used when the key is missing.
            stor.AlarmLevelSetting = ConvertToDoubleTemperature(FindTextField(data, AlarmLevelSettingKey, "\n", ref pos, DefaultTemperature), TempType.Centigrade, TaltaTiaIIHelper.ConversionMode);
            // The default text sec. has no number and gives 0 seconds; ConvertToSeconds applies
            // the min. and hour. multipliers.
            stor.PrintRateSec = ConvertToSeconds(FindTextField(data, PrintRateKey, "\n", ref pos, "sec."));
            //Now, we encounter the calibrations.
            int calibrationStart = data.IndexOf(CalibrationStartKey);
            // The calibration block is optional; when its heading is absent, pos stays after the
            // print rate field and reading goes straight on to the alarm search.
            if (calibrationStart > -1)
            {
                // The heading covers both the title line and its dashed underline, so pos lands on
                // the first calibration line.
                pos = calibrationStart + CalibrationStartKey.Length;
                int endCalArea = data.IndexOf(SampledDataKey);
                if (endCalArea > -1)
                {
                    // Stops at the SAMPLED DATA marker or at the first blank line, whichever comes
                    // first; GetLine trims each line, so a line of only spaces also ends the
                    // block.
                    while (pos < endCalArea)
                    {
                        //Get the next calibration line.
                        string line = GetLine(data, ref pos);
                        //We are at the end.
                        if (line.Length == 0)
                        {
                            break;
                        }
                        // Each nonblank line yields one CalibrationStorage, with the value first
                        // and an optional time second.
                        CalibrationStorage cs = LoadCalibration(line, endTime);
                        if (cs != null)
                        {
                            stor.Calibrations.Add(cs);
                        }
                    }
                }
            }
            //At this point, the work starts to get tricky.  We need to iterate across the buffer
            //The remaining contents will look slightly different if there is an alarm or not.
            FindTextField(data, AlarmKey, "\n", ref pos, String.Empty);
            //Skip over the next two lines, they are common ones.
            GetLine(data, ref pos);
            GetLine(data, ref pos);
            //Get into the records from here.
            while (pos < data.Length)
            {
                // Each call consumes exactly one line, so the loop always advances; lines of 8
                // characters or fewer after trimming give null and are dropped, which also skips
                // blank lines.
                DataRecord rec = LoadDataRecord(data, endTime, ref pos);
                //We have a shiny new record to insert.
                if (rec != null)
                {
                    stor.Records.Add(rec);
                }
            }
            //Seconds aren't recorded universally under the print rate, so we need to dither up the
            //returned seconds properly, if they aren't already.
            CalculateRecordSeconds(stor);
            //When do sessions start?  When the downloader begins.  So fix our stop date to be
            //the end time (the day/time the file is downloaded).
            RecalculateDates(stor, endTime);
            //Finally, the overall start and stop time are actually those of the records - so
            //go through and ensure it is done here.
            if (stor.Records.Count > 0)
            {
                // Only reached when records exist, so the header start and end times are replaced
                // by the first and last sample times after both time passes have adjusted them.
                List<DataRecord> recs = stor.Records;
                stor.StartDate = recs[0].EventTime;
                stor.StopDate = recs[recs.Count-1].EventTime;
            }
            return stor;
        }
        /// <summary>
        /// Set the seconds field of the given date time element.
        /// Just makes for easier code.
        /// </summary>
        /// <param name="dt">The datatime being used.</param>
        /// <param name="seconds">The second to set.</param>
        /// <returns>The updated date/time.</returns>
        private static DateTime SetSecondsField(DateTime dt, int seconds)
        {
            // Rebuilt from its parts, so milliseconds and Kind are not carried over; the DateTime
            // constructor rejects seconds outside 0 to 59.
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, seconds);
        }
        /// <summary>
        /// Using the end time, dither all the other times appropriately so the system
        /// doesn't register a sunrise/sunset.
        /// </summary>
        /// <param name="stor">The data storage located.</param>
        /// <param name="endTime">The end time.</param>
        private static void RecalculateDates(QTIIStorage stor, DateTime endTime)
        {
            // With no records nothing moves, not even StartDate, StopDate or the calibration
            // times.
            int countRecords = stor.Records.Count;
            //Shortcircuit - ignore it if there are no records.
            if (countRecords == 0)
            {
                return;
            }
            //The stop date is actually refigured from the down load time minus the '''differential''' between now and stop times.
            DateTime stopDate = stor.StopDate;
            // StopDate is still the header end time on endTime's date here, so the difference is
            // less than one day either way; for example, downloading at 10:00 with an end time of
            // 16:00 gives -0.25 days.
            double daysDifferential = (endTime - stopDate).TotalDays;
            // The session ended at or before the download: an end time later in the day than the
            // download (-0.25) was the day before, so everything moves back one day.
            int days = (int)Math.Floor(daysDifferential);
            //Ok the differential is all positive addition, we this is just a matter of adding stuff as you would expect.
            stor.StopDate = stor.StopDate.AddDays(days);
            stor.StartDate = stor.StartDate.AddDays(days);
            // The same whole-day shift goes to the start and stop dates, every record and every
            // calibration time, so all spacings between them are kept.
            foreach (DataRecord record in stor.Records)
            {
                record.EventTime = record.EventTime.AddDays(days);
            }
            foreach (CalibrationStorage cs in stor.Calibrations)
            {
                cs.CalTime = cs.CalTime.AddDays(days);
            }
        }
        /// <summary>
        /// Load a calibration.
        /// </summary>
        /// <param name="calInfo">The calibration line.</param>
        /// <param name="baseTime">The date the calibration times are placed on.</param>
        /// <returns>A fine calibration record object.  Never null.</returns>
        private static CalibrationStorage LoadCalibration(string calInfo, DateTime baseTime)
        {
            // Starts from the invalid temperature and DateTime.MinValue, so a line with no time
            // token keeps MinValue as its calibration time.
            CalibrationStorage cal = new CalibrationStorage() { CalValue = InvalidTemperature, CalTime = DateTime.MinValue };
            // Empty tokens are dropped, so runs of spaces between columns don't matter; ParseFile
            // only passes nonblank trimmed lines, so toks[0] exists.
            string[] toks = calInfo.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // A bare number with no C or F suffix is taken as Celsius.
            cal.CalValue = ConvertToDoubleTemperature(toks[0], TempType.Centigrade, ConversionMode);
            if (toks.Length > 1)
            {
                // A time such as 10:22 is placed on the date of the end time, as the samples are;
                // RecalculateDates later shifts it by the same whole days as the samples.
                cal.CalTime = ConvertTimeToDateTime(baseTime, toks[1]);
            }
            return cal;
        }
        /// <summary>
        /// Calculate the record seconds.   The devices are all different - some are good
        /// at writing the seconds, others not as well.   So rather than make decisions.  In
        /// this case we add them in via the way of detecting the end (thus should be called last)
        /// and then spread the seconds apart.
        /// </summary>
        /// <param name="stor">To calculate times for.</param>
        private static void CalculateRecordSeconds(QTIIStorage stor)
        {
            // processSec is the print rate in seconds; it sets both the step between samples and
            // the largest gap allowed inside one run.
            double processSec = stor.PrintRateSec;
            int pos = 0;
            int count = stor.Records.Count;
            int moveDays = 0;
            // Each pass handles one run: a group of records that share a minute, followed by
            // records whose adjusted times stay no more than one print step apart.
            while (pos < count)
            {
                int newPos = pos;
                DateTime posTime = stor.Records[newPos].EventTime;
                // The value starts at 60 minus one step and loses one more step for each further
                // record with the same minute, so the group's last record lands on the final slot
                // of the minute; four records at 10:00 with a 15-second rate give 60-15-15-15-15 =
                // 0, and two give 30.
                double seconds = 60.0 - processSec;
                while (++newPos < count)
                {
                    if (stor.Records[newPos].EventTime != posTime)
                    {
                        break;
                    }
                    seconds -= processSec;
                }
                bool first = true;
                // utime starts at MinValue, so the first difference is always large and positive,
                // and first stops that record from ending the run.
                DateTime utime = DateTime.MinValue;
                while (pos < count)
                {
                    DataRecord rec = stor.Records[pos];
                    posTime = rec.EventTime;
                    // Keeps the record's own date, hour and minute, replaces the seconds with the
                    // running slot, then adds the days already rolled over by earlier records.
                    posTime = new DateTime(posTime.Year, posTime.Month, posTime.Day, posTime.Hour, posTime.Minute, Math.Max(0, Math.Min(59, Convert.ToInt32(seconds))));
                    posTime = posTime.AddDays(moveDays);
                    //See if we either lost time (forecast next day) or have to roll over to the next day for this one.
                    double diff = (posTime - utime).TotalSeconds;
                    // A negative gap means the clock went backwards, as from 23:59:45 to 00:00:00;
                    // one day is added, and moveDays keeps that day for every later record.
                    if (diff < 0)
                    {
                        posTime = posTime.AddDays(1);
                        ++moveDays;
                        diff = (posTime - utime).TotalSeconds;
                    }
                    //Not the first and spacing apart is quite possibly too long.
                    if (!first && diff > processSec)
                    {
                        // A gap wider than one step ends the run without touching this record, and
                        // the outer loop restarts here with fresh seconds for the new minute;
                        // 10:00:45 followed by a 10:05 record gives 255 seconds and breaks.
                        break;
                    }
                    first = false;
                    rec.EventTime = posTime;
                    utime = posTime;
                    ++pos;
                    // Advancing one step and wrapping at 60 lets a run cross into the next minute:
                    // after 10:00:45 the slot becomes 0, a following 10:01 record becomes 10:01:00
                    // exactly 15 seconds later, and the run continues.
                    seconds += processSec;
                    if (seconds >= 60)
                    {
                        seconds = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Given the buffer - load up a specific record.
        /// </summary>
        /// <param name="data">The data to peek.</param>
        /// <param name="startTime">The start time of the day.</param>
        /// <param name="pos">The current position in the buffer.</param>
        /// <returns>The next data record.</returns>
        private static DataRecord LoadDataRecord(string data, DateTime startTime, ref int pos)
        {
            //Default means no record.
            DataRecord record = null;
            //Find the end of the nearest trailing line.
            int endPos = data.IndexOf("\n", pos);
            //At the end
            if (endPos == -1)
            {
                // The final line has no newline, so it ends at the buffer end; pos then becomes
                // Length + 1, which ends ParseFile's loop.
                endPos = data.Length;
            }
            //Get the line to parse out.
            string line = data.Substring(pos, endPos - pos).Trim();
            //Transfer forward to the next begin.
            pos = endPos + 1;
            //Null termination ('\0') have been found in some versions.
            int nullTermination = line.LastIndexOf('\0');
            // Only the text after the last '\0' is kept.
            if (nullTermination != -1)
            {
                line = line.Substring(nullTermination + 1).Trim();
            }
            //The line is way too short - its not valid.
            if (line.Length > MinimumRecordLine)
            {
                // MinimumRecordLine is the offset of the first temperature column, 8, so a line
                // needs a character at that offset to become a record.
                record = new DataRecord();
                //Get the time
                record.EventTime = ConvertTimeToDateTime(startTime, FindEntry(line, SampledDataPositions[0], startTime.ToString()));
                //Move through the entries now
                record.EarTemp = ConvertToDoubleTemperature(FindEntry(line, SampledDataPositions[1], InvalidTemperatureText), TempType.Centigrade, ConversionMode);
                // Offsets 22 and 36 hold the mold and oral values; like the ear value at 8, each
                // read stops at the next space, so the value carries no unit and is taken as
                // Celsius, and a column past the line end falls back to the -99 text.
                record.MoldTemp = ConvertToDoubleTemperature(FindEntry(line, SampledDataPositions[3], InvalidTemperatureText), TempType.Centigrade, ConversionMode);
                record.OralTemp = ConvertToDoubleTemperature(FindEntry(line, SampledDataPositions[5], InvalidTemperatureText), TempType.Centigrade, ConversionMode);
                string alarm = FindEntry(line, SampledDataPositions[7], String.Empty);
                // Alarm holds the length of the text found at offset 50 up to the next space, so 0
                // means there is no alarm text.
                record.Alarm = alarm.Length;
            }
            return record;
        }
        /// <summary>
        /// Get a line from the buffer.
        /// </summary>
        /// <param name="data">The buffer.</param>
        /// <param name="pos">The current position inside the string - on exit it is forwarded to the next line.</param>
        /// <returns>The next line.</returns>
        private static string GetLine(string data, ref int pos)
        {
            int endPos = data.IndexOf("\n", pos);
            if (endPos == -1)
            {
                // Without a newline, the line runs to the last character; endPos is then Length -
                // 1 so that the Substring below includes it.
                endPos = data.Length - 1;
            }
            // The newline is included in the substring and removed by Trim, along with any spaces.
            string sub = data.Substring(pos, endPos - pos + 1);
            sub = sub.Trim();
            // pos moves past the newline, so repeated calls walk the buffer one line at a time.
            pos = endPos + 1;
            return sub;
        }
        /// <summary>
        /// Find the the date field between the start pattern and the end pattern.
        /// </summary>
        /// <param name="data">The search buffer.</param>
        /// <param name="startPattern">The start pattern; can be null to use full buffer.</param>
        /// <param name="endPattern">The end pattern, and presumed to always be a line ending.</param>
        /// <param name="pos">The position buffer, if found, it is updated to the end of the field found at the ending pattern.</param>
        /// <param name="defaultValue">When not found, the default value to use for the field.</param>
        /// <returns>THe field found; default if not found.</returns>
        private static string FindTextField(string data, string startPattern, string endPattern, ref int pos, string defaultValue)
        {
            string retValue = defaultValue;
            // With a null start pattern the field begins right at pos, with nothing skipped.
            int start = pos;
            int skip = 0;
            if (startPattern != null)
            {
                // The key is searched for only from pos onward, which is why ParseFile must ask
                // for fields in report order.
                start = data.IndexOf(startPattern, pos);
                skip = startPattern.Length;
            }
            if (start >= 0)
            {
                start += skip;
                //Find the end pattern from the buffer beginning from the start.
                int end = data.IndexOf(endPattern, start);
                //Ensure we don't go past the line end.
                int nextLine = data.IndexOf("\n", start);
                // The end is pulled back to the line break when the end pattern first appears on a
                // later line, so a field never spans lines; in Serial Number: 12345 followed by a
                // newline, a space delimiter still ends the field at the newline.
                end = (nextLine != -1 && end > nextLine) ? nextLine : end;
                // The delimiter character is included and then trimmed away, giving 12345 for
                // Serial Number: 12345 followed by a space.
                retValue = data.Substring(start, end - start + 1);
                retValue = retValue.Trim();
                // pos is left on the delimiter, not after it, so the next search starts there.
                pos = end;
            }
            return retValue;
        }
        /// <summary>
        /// Given a line positional entry.   Extract the index field value and return it.
        /// </summary>
        /// <param name="line">The data.</param>
        /// <param name="pos">The start position</param>
        /// <param name="defaultValue">The default value</param>
        /// <returns>The found entry; default if not found.</returns>
        private static string FindEntry(string line, int pos, string defaultValue)
        {
            // Reads from the column offset up to the next space; a line too short to reach the
            // offset, or an empty read, returns the default.
            string entry = string.Empty;
            if (line.Length > pos)
            {
                int endPos = line.IndexOf(" ", pos);
                if (endPos == -1)
                {
                    endPos = line.Length;
                }
                entry = line.Substring(pos, endPos - pos).Trim();
            }
            if (entry.Length == 0)
            {
                entry = defaultValue;
            }
            return entry;
        }
        /// <summary>
        /// Given the base date, convert that into the given date time.
        /// </summary>
        /// <param name="baseTime">The base time from the device report.</param>
        /// <param name="timeText">The time file of form 20:40</param>
        /// <returns>The found date time.</returns>
        private static DateTime ConvertTimeToDateTime(DateTime baseTime, string timeText)
        {
            // Expects HH:MM, with the hour at characters 0-1 and the minute at 3-4, so 20:40 gives
            // 20 and 40; text that is too short or not numeric leaves that part at 0, because
            // TryParse writes 0 on failure.
            int hour = 0;
            int minute = 0;
            if (timeText.Length > 1)
            {
                Int32.TryParse(timeText.Substring(0, 2), out hour);
            }
            if (timeText.Length > 4)
            {
                Int32.TryParse(timeText.Substring(3, 2), out minute);
            }
            // The date comes only from baseTime, and seconds and milliseconds are always zero.
            return new DateTime(baseTime.Year, baseTime.Month, baseTime.Day, hour, minute, 0, 0);
        }
        /// <summary>
        /// Convert the time toe the given span.
        /// </summary>
        /// <param name="text">The full text representing the time span.</param>
        /// <returns>The time span instance. Zero time span if not found.</returns>
        private static TimeSpan ConvertToTimeSpan(string text)
        {
            TimeSpan time;
            // On failure TryParse sets time to TimeSpan.Zero; 01:30:00 gives an hour and a half.
            TimeSpan.TryParse(text, out time);
            return time;
        }
        /// <summary>
        /// Convert the text to a temperature value.
        /// </summary>
        /// <param name="text">The text of the temperature.</param>
        /// <param name="inputFormat">The format of the text.</param>
        /// <param name="outputFormat">The format of the output text.</param>
        /// <returns>The temperature value.</returns>
        private static double ConvertToDoubleTemperature(string text, TempType inputFormat, TempType outputFormat)
        {
            text = text.Trim();
            // The unit is the last character, so 100.4 oF yields F even though the number is cut
            // at the first space below.
            char unit = Char.ToUpper(text[text.Length - 1]);
            int pos = text.IndexOf(" ");
            if (pos >= 0)
            {
                text = text.Substring(0, pos);
            }
            bool isCelsius = (inputFormat == TempType.Centigrade);
            // An explicit C or F overrides inputFormat; any other last character leaves
            // inputFormat in charge.
            if (unit == 'C')
            {
                isCelsius = true;
            }
            if (unit == 'F')
            {
                isCelsius = false;
            }
            double val = 0;
            // Unparseable text leaves 0.
            double.TryParse(text, out val);
            if (outputFormat == TempType.Farenheit)
            {
                if (isCelsius)
                {
                    val = Math.Round(((val * 9.0) / (5.0)) + 32.0, 2);
                }
            }
            if (outputFormat == TempType.Centigrade)
            {
                if (!isCelsius)
                {
                    // Converted results are rounded to two places; 100.4 F to Celsius is (100.4 -
                    // 32) * 5 / 9 = 38.0, and a value already in the output unit is returned
                    // unrounded.
                    val = Math.Round((val - 32.0) * 5.0 / 9.0, 2);
                }
            }
            return val;
        }
        /// <summary>
        /// Convert the text to fractional seconds.
        /// </summary>
        /// <param name="text">The text to normalize.</param>
        /// <returns>The normalized format.</returns>
        private static double ConvertToSeconds(string text)
        {
            // Splits on single spaces without dropping empties, so the unit is only seen when
            // exactly one space follows the number.
            string[] toks = text.Split(new char[] { ' ' });
            //For safety reasons.
            double val = 0;
            double.TryParse(toks[0], out val);
            if (toks.Length > 1)
            {
                string unit = toks[1].ToUpper();
                // Units are compared case-insensitively and include the trailing dot: 2 min. gives
                // 120, 1 hour. gives 3600, and sec. or any other unit leaves the number as
                // seconds.
                if (unit == "MIN.")
                {
                    val *= 60.0;
                }
                else if (unit == "HOUR.")
                {
                    val *= 3600.0;
                }
            }
            return val;
        }
    }
}
