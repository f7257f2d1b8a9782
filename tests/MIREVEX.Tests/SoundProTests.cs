/*
 * Tests for the SoundPro module. The session tests build a session file in memory from SES records
 * (device identity, meter configuration, studies, octave bands and logging), write it to a
 * per-test temporary folder, and run it through SLMSessionParser and then SLM_DAL. They then check
 * the summaries, filter results and logged records that come out the other end. The other tests
 * round-trip setup images through a memory stream, check meter command replies, rate spectra
 * against noise curves, and save and reload logged-measurement profiles in the saved-setups
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseModule;
using MIREVEX.Config.Properties;
using MIREVEX.SESObjectLibrary;
using MIREVEX.SoundProModule;
using MIREVEX.SoundProModule.Communication;
using MIREVEX.SoundProModule.CurveObjects;
using MIREVEX.SoundProModule.DataFiles;
using MIREVEX.SoundProModule.Setup;
using Xunit;

namespace MIREVEX.Tests
{
    /// <summary>
    /// Joining this xUnit collection keeps these tests from running in parallel with the other
    /// tests that share BaseDALTests.StaticTablesCollection.
    /// </summary>
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class SoundProTests : IDisposable
    {
        /// <summary>
        /// Study start time; every SPDate the session builders write is an offset from this value,
        /// and the asserted start and stop times are measured against it.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 5, 6, 9, 0, 0);
        /// <summary>
        /// Meter 1's Leq for each logged second, in tenths of a dB; four entries to match the 4 s
        /// run time logged at 1 s intervals.
        /// </summary>
        private static readonly short[] LoggedLevels = { 650, 661, 672, 668 };
        /// <summary>
        /// The Guid suffix gives each test instance its own folder, so session files written by
        /// different tests never collide.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SoundProTests_" + Guid.NewGuid().ToString("N"));

        public SoundProTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            // Cleanup is best effort: a failed delete is swallowed so that it cannot hide the
            // test's own result.
            try { Directory.Delete(_folder, true); } catch { }
        }

        #region A SoundPro session file

        /// <summary>
        /// Wraps Start plus the given number of seconds as the meter's date record, e.g. At(2) is
        /// 09:00:02.
        /// </summary>
        private static SPDate At(int seconds)
        {
            return new SPDate { Value = Start.AddSeconds(seconds) };
        }

        /// <summary>
        /// One 1/1-octave study of 4 s (40 samples at 10 a second) on a DL meter: meter 1 A-weighted
        /// at a 3 dB exchange rate with an energy of 40 * 2^20 (Leq = floor 20 dB + 20 doublings of 3.01 dB),
        /// its octave bands, and its Leq logged once a second. Without the logging block when
        /// withLogBlock is false.
        /// </summary>
        private string WriteSessionFile(bool withLogBlock)
        {
            // 10 samples a second makes RunTime = 40 a 4 s study, which is where the Start + 4 s
            // stop time asserted later comes from.
            var config = new SLMConfigurationObject
            {
                MeterMode = (byte)SLMConfigurationObject.Mode.SingleOctave, SampleCountPerSecond = 10,
                Weighting1 = SLMConfigurationObject.Weighting.A, Weighting2 = SLMConfigurationObject.Weighting.C,
                ExchangeRateMeter1 = 3, ExchangeRateMeter2 = 5, CriterionLevelMeter1 = 85, CriterionLevelMeter2 = 90,
                UpperLimitMeter1 = 140, UpperLimitMeter2 = 140, ProjectionTimeMeter1 = 8, ProjectionTimeMeter2 = 8
            };
            // Level fields are in tenths of a dB; meter 2's extremes are set to
            // QBitConverter.Int16NAN so that meter has no reading.
            var study = new SLMStudyObject
            {
                StudyTag = 1, StartTime = At(0), RunTime = 40,
                Meter1MaxLevel = 905, Meter1MaxTime = At(1), Meter1MinLevel = 601, Meter1MinTime = At(2), Meter1PeakLevel = 1102, Meter1PeakTime = At(1),
                Meter2MaxLevel = QBitConverter.Int16NAN, Meter2MinLevel = QBitConverter.Int16NAN, Meter2PeakLevel = QBitConverter.Int16NAN,
                Meter1Accumulator = new Accumulator6(0, 0, 0, 0x8002, 0, 0)
            };
            // Only the 125 Hz and 1 kHz bands get values; the converted study still reports all 11
            // octave filters.
            var bands = new SLMFilterDataObject { StudyTag = 1 };
            bands.Measurement125Hz = new DataFileSLMFilterDataStudy { MaxLevel = 700, MinLevel = 500, PeakLevel = 800 };
            bands.Measurement1000Hz = new DataFileSLMFilterDataStudy { MaxLevel = 750, MinLevel = 520, PeakLevel = 820 };
            // A 1 s logging interval over a 4 s run means exactly four records are expected.
            var logging = new LoggingConfigObject { DataLoggingInterval = 1 };
            logging.Measurements.Add(new LoggingConfigObject.MeasurementEntry { Meter = 0, Channel = 0, Measurement = LoggingMeasurement.ExpLeqLavg });

            // A logged record is a flag word and the level, each word stored high byte first.
            ushort[] words = new ushort[256];
            for (int i = 0; i < LoggedLevels.Length; i++)
            {
                // Even-indexed words are the flag words and stay zero; each odd word takes one
                // level byte-swapped, e.g. level 650 is stored at index 1.
                words[2 * i + 1] = QBitConverter.UInt16SwapEndianess((ushort)LoggedLevels[i]);
            }

            // Records are serialized in list order after the header; the study, OLUR, statistics
            // and band records are tied together by StudyTag 1.
            var objects = new List<SESObject>
            {
                new SerialNumberObject { SerialNumber = "BKE050012" },
                new RevisionObject { FirmwareRevision = "R.13G" },
                new MeterFeaturesObject { Features = 3, IsDL = true },
                config,
                new AddInfoConfigObject(),
                new MicrophoneObject { Floor = 200 },
                study,
                new OLURObject { StudyTag = 1, Meter1Overload = 4 },
                new StatisticsTableObject { StudyTag = 1 },
                bands,
                logging
            };
            // Leaving this block out produces a file whose logging block count disagrees with its
            // run time, which the refusal test relies on.
            if (withLogBlock)
            {
                objects.Add(new LoggingDataObject { StudyTag = 1, PacketSize = 1, StreamOffset = 0, Data = words });
            }

            // The four header bytes and the null-terminated "SPRO" text are written before any
            // record, the same way ConvertSessionFile does it.
            var file = new List<byte> { 0x00, 0x02, 0x00, 0x01 };
            file.AddRange(Encoding.ASCII.GetBytes("SPRO\0"));
            objects.ForEach(o => file.AddRange(o.ToBuffer()));
            // The session name asserted later ("SP_0506") is this file name without its extension.
            string path = Path.Combine(_folder, "SP_0506.ses");
            File.WriteAllBytes(path, file.ToArray());
            return path;
        }

        #endregion

        [Fact]
        public void SessionFileIsConvertedIntoAnNDXFileWithItsSummariesBandsAndLoggedLevels()
        {
            string sesFile = WriteSessionFile(true);
            var parser = new SLMSessionParser(null);
            parser.LoadObjects(sesFile);
            // A single session with a single study has to yield exactly one NDX reader;
            // Assert.Single below fails otherwise.
            List<NDX_DataReader> readers = parser.CreateReader((int)DeviceModelTypes.SoundPro_DL, SLMModule.GetSchemaVersion());

            var dal = new SLM_DAL();
            // Loading the reader's NDX file into the DAL is what makes the session and study IDs
            // below queryable.
            dal.LoadNDXFile(Assert.Single(readers).FileName, sesFile, null);
            Guid sessionID = dal.LoadSessionID();
            Guid studyID = Assert.Single(dal.LoadStudyIDList(sessionID));

            Dictionary<string, object> session = dal.LoadSessionSummaryInfo(sessionID);
            Assert.Equal("SP_0506", session[BaseModuleDAL.NameSummaryName]);
            Assert.Equal("BKE050012", session[BaseModuleDAL.DeviceSerialNumberSessionSummaryName]);
            Assert.Equal(Start, dal.FindStartTime(true, sessionID));
            // The stop time is the start plus 40 samples at 10 per second, i.e. 4 s.
            Assert.Equal(Start.AddSeconds(4), dal.FindStopTime(true, sessionID));

            // Meter 1's broadband results: the energy average, the extremes and the overload share
            // (4 of 40 samples, in tenths of a percent); meter 2 had no energy, so no average.
            Assert.InRange(Convert.ToInt32(dal.GetSummaryValue(true, sessionID, MeasurementIDs.Leq, FilterIDs.OFF)), 801, 802);
            // The DAL keeps broadband levels in tenths of a dB, so these values match the raw
            // study fields unchanged.
            Assert.Equal(905, Convert.ToInt32(dal.GetSummaryValue(true, sessionID, MeasurementIDs.Lmax, FilterIDs.OFF)));
            Assert.Equal(601, Convert.ToInt32(dal.GetSummaryValue(false, studyID, MeasurementIDs.Lmin, FilterIDs.OFF)));
            Assert.Equal(100, Convert.ToInt32(dal.GetSummaryValue(true, sessionID, MeasurementIDs.OLPercent, FilterIDs.OFF)));
            Assert.Equal(3, Convert.ToInt32(dal.GetSessionParameter(sessionID, ParameterIDs.Exchange_Rate, 0, string.Empty)));
            Assert.Equal((int)BandwidthIDs.Octave1_1, dal.GetBandwidthID(false, studyID));

            // The octave bands as the filter summary panels get them.
            List<FilterSummaryResult> maxima = dal.GetFilterSummaryDataWithFilterID(false, studyID, MeasurementIDs.Lmax);
            // Band values come back in dB (700 tenths becomes 70.0), and there is one entry per
            // octave filter even though only two bands were filled.
            Assert.Equal(11, maxima.Count);
            Assert.Equal(new[] { 70.0, 75.0 }, maxima.Where(r => r.FilterID == FilterIDs.Hz125 || r.FilterID == FilterIDs.Hz1000).Select(r => r.Value));
            // Coordinates number the filters 0 to 10 in order, giving the panels their horizontal
            // positions.
            Assert.Equal(Enumerable.Range(0, 11).Select(i => (double)i), maxima.Select(r => r.Coordinate));
            Assert.Equal(new[] { MeasurementIDs.Lmax, MeasurementIDs.Lmin, MeasurementIDs.Lpk },
                dal.GetSummaryMeasurementNamesWithFilters(true, sessionID, FilterSummaryEntry.MeasurementFilter).Cast<FilterSummaryEntry>().Select(e => e.MeasurementID).ToArray());

            // Meter 1's Leq logged once a second.
            LoggedDataStorage logged = Assert.Single(dal.LoadLoggedData(null));
            // The stream has to be opened before RecordCount and ReadLogRecord are used; disposing
            // it in the using block releases it.
            using (LogDataStream stream = logged.Stream)
            {
                stream.Open();
                // The reader undoes the byte swap made when the words were written, so the edited
                // values equal LoggedLevels.
                Assert.Equal(LoggedLevels.Select(l => (int)l), Enumerable.Range(0, stream.RecordCount).Select(i => stream.ReadLogRecord(i).EditedLogValue));
            }
        }

        [Fact]
        public void SessionFileWhoseLoggedBlocksDoNotMatchItsRunTimeIsRefused()
        {
            var parser = new SLMSessionParser(null);
            parser.LoadObjects(WriteSessionFile(false));

            // The refusal comes from CreateReader, after LoadObjects has already accepted the
            // file.
            SESException refused = Assert.Throws<SESException>(() => parser.CreateReader((int)DeviceModelTypes.SoundPro_DL, 1));
            // The message reports the logging data record count it found, zero here because the
            // block was omitted.
            Assert.Contains("count of LoggingDataObjects found (0)", refused.Message);
        }

        [Fact]
        public void SetupImageIsWrittenAndReadBackAndABadOneRefused()
        {
            var setup = new SPSetupFile { UseMemoryStream = true };
            setup.WeightingMeter1 = SPSetupFile.SPWeighting.C;
            setup.ParamMeter1ExchangeRate = 5;
            setup.ParamMeter2CriterionLevel = 90;
            setup.LvlTrigOctave11 = (int)SetupFileData.TriggerSource.External;
            setup.Write();
            byte[] image = setup.memoryStream.ToArray();

            // Reading from a fresh object backed by the written bytes shows that every value comes
            // from the image itself and not from leftover state.
            var read = new SPSetupFile { UseMemoryStream = true, memoryStream = new MemoryStream(image) };
            read.Read();
            Assert.Equal(SPSetupFile.SPWeighting.C, read.WeightingMeter1);
            Assert.Equal(5, read.ParamMeter1ExchangeRate);
            Assert.Equal(90, read.ParamMeter2CriterionLevel);
            Assert.Equal((int)SetupFileData.TriggerSource.External, read.LvlTrigOctave11);

            byte[] damaged = (byte[])image.Clone();
            // A single changed byte leaves the length intact and only the checksum fails; the
            // truncated image below fails on its size instead.
            damaged[10]++;
            Exception badSum = Assert.Throws<Exception>(() => new SPSetupFile { UseMemoryStream = true, memoryStream = new MemoryStream(damaged) }.Read());
            Assert.StartsWith("Invalid checksum!", badSum.Message);
            Exception badSize = Assert.Throws<Exception>(() => new SPSetupFile { UseMemoryStream = true, memoryStream = new MemoryStream(image.Take(image.Length - 1).ToArray()) }.Read());
            Assert.Equal("Invalid file size", badSize.Message);
        }

        [Fact]
        public void OlderSetupImagesHoldBandTriggersWithoutTheirOffsetAndNoOtherSources()
        {
            // One below v2_32 selects the older setup layout.
            var setup = new SPSetupFile { UseMemoryStream = true, FileVersion = (int)SetupFileData.SoundProFirmwareVersion.v2_32 - 1 };
            setup.LvlTrigOctave13 = 12;
            // A meter, curve, external or timed source has no place in the older layout.
            setup.LvlTrigOctave13 = (int)SetupFileData.TriggerSource.Curve;
            setup.Write();

            var read = new SPSetupFile { UseMemoryStream = true, memoryStream = new MemoryStream(setup.memoryStream.ToArray()) };
            read.Read();
            Assert.Equal(12, read.LvlTrigOctave13);
            // The value read from the older image is interpreted by the FileVersion in effect when
            // it is read: the same stored trigger reads as 10 once the version is v2_32.
            read.FileVersion = (int)SetupFileData.SoundProFirmwareVersion.v2_32;
            Assert.Equal(10, read.LvlTrigOctave13);
        }

        [Fact]
        public void ExceedanceQueryAcceptsTheDecibelReplyTheOtherLevelQueriesAccept()
        {
            byte[] reply = Encoding.ASCII.GetBytes(" 72.4 DB\r\n");
            // The equivalent level command accepts this reply, and the exceedance command is
            // checked against the same bytes.
            Assert.True(new CommandGetEquivalentSoundLevel { ReceiveData = reply }.VerifyReceiveData());

            var exceedance = new CommandGetCustomExceedance { ReceiveData = reply };
            Assert.Equal("LN1P", exceedance.SendCommand);
            Assert.True(exceedance.VerifyReceiveData());
            // The trailing CR LF is removed from the formatted reply, while the leading space and
            // the unit are kept.
            Assert.Equal(" 72.4 DB", exceedance.FormatReceiveData());
        }

        [Fact]
        public void MeasuredSpectrumIsRatedByTheLowestNoiseCriterionCurveItFitsUnder()
        {
            // The octaves from 16 Hz; NC starts at 63 Hz.
            var nc = new NC { UserData = new double[] { 0, 0, 50, 39, 32, 25, 20, 17, 15, 14, 0 } };
            // Indices 2 to 9 are 63 Hz through 8 kHz; the lowest curve that every band fits under
            // is NC-19.
            Assert.Equal("NC-19", nc.FindCurve().Name);

            nc.UserData = new double[] { 0, 0, 90, 90, 90, 90, 90, 90, 90, 90, 0 };
            // At 90 dB in every band no curve covers the spectrum, so FindCurve returns null
            // instead of a curve.
            Assert.Null(nc.FindCurve());
        }

        [Fact]
        public void BalanceRatingsRoundTheHissAverageAndSpreadTiedBandGroups()
        {
            // The 250, 500 and 1000 Hz levels first fit under NCB 31, 34 and 29; their mean of 31.33
            // rounds to the NCB 31 hiss curve, whose 29 dB at 2 kHz the measured 30 dB is over.
            var ncb = new NCB { UserData = new double[] { 0, 0, 0, 47, 40, 39, 31, 30, 23, 0 } };
            // The hiss curve chosen from the rounded mean supplies these four limits, the second
            // being the 29 dB at 2 kHz.
            Assert.Equal(new double[] { 33, 29, 26, 23 }, ncb.LimitCurves.Single(c => c.Name == "hiss").Values);
            // Index 1 of the noncompliance results is the hiss verdict.
            Assert.Equal("Hiss: Fail", ncb.GetNoncomplianceResults()[1]);

            // RC 35 levels with the three high bands 10 dB up: rated RC 42, low and mid both 7 dB under
            // it and high 3 dB over, a spread of 10 that is not neutral.
            var rc = new RCMarkII { UserData = new double[] { 60, 60, 55, 50, 45, 40, 45, 40, 35 } };
            // The first result names the rating with the band group that exceeds it, and the
            // second is the spread between groups.
            Assert.Equal(new[] { "RC 42(HF)", "QAI = 10.0" }, rc.GetNoncomplianceResults());
        }

        /// <summary>
        /// Writes the records, after a DL meter's serial number, revision, features and a 20 dB floor,
        /// as a session file and converts it.
        /// </summary>
        private SLM_DAL ConvertSessionFile(string name, params SESObject[] records)
        {
            // The same header bytes as in WriteSessionFile, so the parser accepts files built here
            // as well.
            var file = new List<byte> { 0x00, 0x02, 0x00, 0x01 };
            file.AddRange(Encoding.ASCII.GetBytes("SPRO\0"));
            var objects = new List<SESObject> { new SerialNumberObject { SerialNumber = "BKE050012" }, new RevisionObject { FirmwareRevision = "R.13G" },
                new MeterFeaturesObject { Features = 3, IsDL = true }, new MicrophoneObject { Floor = 200 } };
            objects.AddRange(records);
            objects.ForEach(o => file.AddRange(o.ToBuffer()));
            string sesFile = Path.Combine(_folder, name);
            File.WriteAllBytes(sesFile, file.ToArray());

            var parser = new SLMSessionParser(null);
            parser.LoadObjects(sesFile);
            var dal = new SLM_DAL();
            // Assert.Single fails unless the parser yields exactly one reader for the records
            // given.
            dal.LoadNDXFile(Assert.Single(parser.CreateReader((int)DeviceModelTypes.SoundPro_DL, SLMModule.GetSchemaVersion())).FileName, sesFile, null);
            return dal;
        }

        [Fact]
        public void ReverberationSessionWithBandsForOnlySomeStudiesIsConverted()
        {
            var bands = new SLMFilterDataObject { StudyTag = 1 };
            bands.Measurement125Hz = new DataFileSLMFilterDataStudy { MaxLevel = 700, MinLevel = 500, PeakLevel = 800 };
            // Two studies and a band record for study 1 only; the conversion must still succeed
            // and report both.
            SLM_DAL dal = ConvertSessionFile("SP_RT60.ses",
                new SLMConfigurationObject { MeterMode = (byte)SLMConfigurationObject.Mode.SingleOctave, SampleCountPerSecond = 10, ExchangeRateMeter1 = 3, ExchangeRateMeter2 = 3 },
                new ReverbConfigObject { MaxTime = 5 },
                new SLMStudyObject { StudyTag = 1, StartTime = At(0), RunTime = 40 },
                new SLMStudyObject { StudyTag = 2, StartTime = At(10), RunTime = 40 },
                bands);

            Guid sessionID = dal.LoadSessionID();
            Assert.Equal(2, dal.LoadStudyIDList(sessionID).Count);
            // At session level the 125 Hz maximum comes from study 1's band record, 700 tenths
            // giving 70.0.
            Assert.Equal(70.0, dal.GetFilterSummaryDataWithFilterID(true, sessionID, MeasurementIDs.Lmax).Single(r => r.FilterID == FilterIDs.Hz125).Value);
        }

        [Fact]
        public void StipaStudyKeepsMeter1sZWeightedLeqWorkedOutWithMeter1sSettings()
        {
            // Meter 1 at a 3 dB exchange rate, meter 2 at 5 dB; meter 1's Z-weighted energy over its
            // 40 samples is 2^4 times the floor (16 bits below the point), so 20 + 4 * 3.01 dB.
            byte[] energy = BitConverter.GetBytes((ulong)(40 * 16) << 16);
            var study = new STIPAStudyObject { StartTime = At(0), RunTime = 40 };
            // Only the low five bytes of the little-endian value are packed; 640 << 16 fits in
            // them, so nothing is lost.
            study.AccumulatorBroadbandZWeightingMeter1 = new Accumulator12Packed { _Acc0 = energy[0], _Acc1 = energy[1], _Acc2 = energy[2], _Acc3 = energy[3], _Acc4 = energy[4] };
            SLM_DAL dal = ConvertSessionFile("SP_STIPA.ses",
                new SLMConfigurationObject { SampleCountPerSecond = 10, ExchangeRateMeter1 = 3, ExchangeRateMeter2 = 5 }, study);

            Guid studyID = Assert.Single(dal.LoadStudyIDList(dal.LoadSessionID()));
            // 20 + 4 × 3.01 = 32.04 dB, which is 320 in tenths, with 321 allowed for rounding; a 5
            // dB meter 2 rate would give a different value.
            Assert.InRange(Convert.ToInt32(dal.GetSummaryValue(false, studyID, MeasurementIDs.Leq, FilterIDs.OFF)), 320, 321);
        }

        [Fact]
        public void ProfileLoggingSomeMeasurementsReadsBackThoseItHolds()
        {
            string root = "SoundProTests_" + Guid.NewGuid().ToString("N");
            // The profile folder sits under the saved-setups folder and is given a unique name,
            // and SoundProSetup is built from that name alone.
            string folder = Path.Combine(Settings.Default.GetSavedSetupsFolder(), root);
            Directory.CreateDirectory(folder);
            try
            {
                var setup = new SoundProSetup(root);
                using (XmlWriter writer = XmlWriter.Create(Path.Combine(folder, "Peak.xml")))
                {
                    writer.WriteStartElement("Profile");
                    // Only meter 2's Lpk is written inside the Profile element; no other meter or
                    // measurement is written.
                    setup.SetMeterLoggedMeasurements(writer, SoundProMeter.Meter2, new[] { new SoundProSetupValue { DatabaseID = (int)MeasurementIDs.Lpk, Value = 1 } });
                    writer.WriteEndElement();
                }

                // The profile is looked up by file name without the .xml extension, and exactly
                // one logged measurement has to come back.
                SoundProSetupValue logged = Assert.Single(setup.GetChannelLoggedMeasurements("Peak", SoundProMeter.Meter2));
                Assert.Equal((int)MeasurementIDs.Lpk, logged.DatabaseID);
                // The value written as the number 1 is read back as the string "1".
                Assert.Equal("1", logged.Value);
            }
            finally
            {
                // Deleting the folder in finally removes it from the shared saved-setups folder
                // even when an assertion fails.
                Directory.Delete(folder, true);
            }
        }
    }
}
