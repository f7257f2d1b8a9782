/*
 * Builds a NoisePro DLX memory image byte by byte and checks what the module manager turns it
 * into. MakeImage places each field at the offset that Marshal.OffsetOf reports for the module's
 * own layout structs, writing numbers big-endian and times as six bytes. The tests write the image
 * into a per-test temp folder and pass it to BuildAndLoadModule, RebuildNDXFiles or
 * ParseFileSetCombineBase, then read the result back through AcousticModuleDAL in AssertSession.
 * The constructor has to point the history root at that folder, load the static tables and
 * register the NoisePro module before any conversion is tried.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using MIREVEX.AcousticFamilyModule;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.BaseDAL.HistoryManager;
using MIREVEX.BaseModule;
using MIREVEX.Config.Properties;
using MIREVEX.ModuleManager;
using MIREVEX.NoiseProModule;
using MIREVEX.NoiseProModule.Communication;
using Xunit;

namespace MIREVEX.Tests
{
    /// <summary>
    /// The collection attribute keeps these tests from running in parallel with the other tests
    /// that load the same static tables.
    /// </summary>
    [Collection(BaseDALTests.StaticTablesCollection)]
    public class ModuleManagerTests : IDisposable
    {
        #region A NoisePro memory image, as the dosimeter sends it

        internal const string SerialNumber = "NXA061234";
        internal static readonly DateTime Start = new DateTime(2024, 6, 3, 7, 0, 0);
        private const int SampleRate = 4;
        private const int LoggingInterval = 60;
        /// <summary>
        /// 2 h × 3600 s × 4 samples/s = 28800 samples.
        /// </summary>
        private const uint Samples = 2 * 3600 * SampleRate;
        private const int SessionBase = 224;
        /// <summary>
        /// The first study's summary starts at 224 + 6846 = 7070, and its logged packets follow 146
        /// bytes after that.
        /// </summary>
        private const int FirstStudy = SessionBase + 6846;
        /// <summary>
        /// 28800 samples / 4 per second / 60 s = 120 logged minutes.
        /// </summary>
        private const int Packets = (int)(Samples / SampleRate / LoggingInterval);

        /// <summary>
        /// Gives the byte position of a field inside a marshalled struct, so the image follows the
        /// same layout the parser reads.
        /// </summary>
        private static int Offset(Type type, string field)
        {
            return (int)Marshal.OffsetOf(type, field);
        }

        /// <summary>
        /// Writes the low size bytes of value most significant first. For example, 0x0102 with size
        /// 2 gives image[at] = 0x01 and image[at+1] = 0x02.
        /// </summary>
        private static void Put(byte[] image, int at, ulong value, int size)
        {
            for (int i = 0; i < size; i++)
            {
                image[at + size - 1 - i] = (byte)(value >> (8 * i));
            }
        }

        /// <summary>
        /// Six bytes: year minus 2000, then month, day, hour, minute and second. Start gives 24, 6,
        /// 3, 7, 0, 0.
        /// </summary>
        private static void PutTime(byte[] image, int at, DateTime time)
        {
            image[at] = (byte)(time.Year - 2000);
            image[at + 1] = (byte)time.Month;
            image[at + 2] = (byte)time.Day;
            image[at + 3] = (byte)time.Hour;
            image[at + 4] = (byte)time.Minute;
            image[at + 5] = (byte)time.Second;
        }

        /// <summary>
        /// Fills one meter's CustomSetup inside the session's InstrumentSetupEx. The name goes into
        /// the matching named-setup field, for example SettingD1 becomes NamedSetupD1.
        /// </summary>
        private static void PutSetting(byte[] image, string setting, string name, byte exchangeRate, byte criterion, byte flags)
        {
            int at = SessionBase + Offset(typeof(InstrumentSetupEx), setting);
            image[at + Offset(typeof(CustomSetup), "EX")] = exchangeRate;
            image[at + Offset(typeof(CustomSetup), "UL")] = 140;
            image[at + Offset(typeof(CustomSetup), "CL")] = criterion;
            image[at + Offset(typeof(CustomSetup), "CT")] = 8;
            image[at + Offset(typeof(CustomSetup), "flags")] = flags;
            Encoding.ASCII.GetBytes(name).CopyTo(image, SessionBase + Offset(typeof(InstrumentSetupEx), setting.Replace("Setting", "NamedSetup")));
        }

        /// <summary>
        /// The summary that a session and its study share: two hours of samples, the slow maximum, and the dose
        /// accumulators (fixed point, 16 fraction bits) of 2^17.13 a sample (85.65 dB Lavg at a 5 dB exchange rate) and
        /// 2^27.13 a sample (81.66 dB Leq at 3 dB).
        /// </summary>
        private static void PutSummary(byte[] image, int at, Type type)
        {
            // The same writes serve both SessionData and StudyDataInfo, because the offsets are
            // looked up on whichever type is passed in.
            PutTime(image, at + Offset(type, "startTime"), Start);
            Put(image, at + Offset(type, "s_count"), Samples, 4);
            Put(image, at + Offset(type, "SlowMaxLevel"), 1052, 2);
            PutTime(image, at + Offset(type, "SlowMaxLevelTime"), Start.AddMinutes(70));
            foreach (string time in new[] { "FastMaxLevelTime", "SlowMinLevelTime", "FastMinLevelTime", "PeakLevelTime" })
            {
                PutTime(image, at + Offset(type, time), Start.AddMinutes(30));
            }
            // The accumulator is written four bytes into its field, as eight big-endian bytes of
            // the per-sample value × 28800 samples × 65536.
            Put(image, at + Offset(type, "AccD1") + 4, (ulong)Math.Round(Math.Pow(2, 17.13) * Samples * 65536), 8);
            Put(image, at + Offset(type, "AccD2") + 4, (ulong)Math.Round(Math.Pow(2, 27.13) * Samples * 65536), 8);
        }

        /// <summary>
        /// One session of a NoisePro DLX with one two-hour study: meter 1 OSHA HC (5 dB, 90 dB criterion, slow, A, peak
        /// C), meter 2 at 3 dB without threshold; Lavg of both meters and Lpeak logged each minute.
        /// </summary>
        internal static byte[] MakeImage()
        {
            // 7070 + 146 + 120 packets × 3 values × 2 bytes = 7936 bytes, just enough for the
            // session and its one study.
            byte[] image = new byte[FirstStudy + 146 + Packets * 3 * 2];
            // The serial number sits at offset 4. Byte 15 holds the session count, which other
            // tests set to 0 or 3.
            Encoding.ASCII.GetBytes(SerialNumber).CopyTo(image, 4);
            image[15] = 1;

            // Both flag bytes are 0x01 | 0x02 | 0x10 | 0x80 = 0x93.
            PutSetting(image, "SettingD1", "OSHA HC", 5, 90, 0x01 | 1 << 1 | 1 << 4 | 2 << 6);
            PutSetting(image, "SettingD2", "ACGIH", 3, 85, 0x01 | 1 << 1 | 1 << 4 | 2 << 6);
            Put(image, SessionBase + Offset(typeof(InstrumentSetupEx), "projTimeForDoseLEP"), 8 * 3600, 2);
            Put(image, SessionBase + Offset(typeof(InstrumentSetupEx), "loggingInterval"), LoggingInterval, 2);
            image[SessionBase + Offset(typeof(InstrumentSetupEx), "sampleRate")] = SampleRate;
            image[SessionBase + Offset(typeof(InstrumentSetupEx), "logLavg")] = 0x03;
            image[SessionBase + Offset(typeof(InstrumentSetupEx), "logOther")] = 0x10;
            Put(image, SessionBase + Offset(typeof(InstrumentSetupEx), "dosimeterCalLevel"), 1140, 2);
            PutTime(image, SessionBase + Offset(typeof(InstrumentSetupEx), "dosimeterPrecal"), Start.AddMinutes(-5));
            Encoding.ASCII.GetBytes("R160").CopyTo(image, SessionBase + Offset(typeof(InstrumentSetupEx), "firmwareRev"));

            // The session summary sits inside SessionSummaryInfo, so its offsets are taken
            // relative to that struct's data field.
            int data = SessionBase + Offset(typeof(SessionSummaryInfo), "data");
            PutSummary(image, data, typeof(SessionData));
            image[data + Offset(typeof(SessionData), "StudiesInSession")] = 1;
            // the fast histogram: 28800 samples at the 400th tenth of a dB above the range's bottom
            Put(image, SessionBase + 286 + 400 * 4, Samples, 4);

            // The study repeats the session summary, so the study-level slow max and Lavg checked
            // in AssertSession match the session's.
            PutSummary(image, FirstStudy, typeof(StudyDataInfo));
            Put(image, FirstStudy + Offset(typeof(StudyDataInfo), "postCalLevel"), 1138, 2);
            PutTime(image, FirstStudy + Offset(typeof(StudyDataInfo), "postCalLevelTime"), Start.AddHours(2));
            // Each minute's packet holds three big-endian words: meter 1's Lavg rising from 800,
            // meter 2's Lavg at 780, and the peak at 1200.
            for (int i = 0; i < Packets; i++)
            {
                int packet = FirstStudy + 146 + i * 6;
                Put(image, packet, (ulong)(800 + i), 2);
                Put(image, packet + 2, 780, 2);
                Put(image, packet + 4, 1200, 2);
            }
            return image;
        }

        /// <summary>
        /// The image written as the file nfd and converted by the module manager, keeping its history in historyFolder.
        /// </summary>
        internal static ModuleStorage ConvertImage(string historyFolder, string nfd)
        {
            // Does the same setup as the test constructor, for callers that have no instance of
            // this class.
            QHistoryManager.SetRootDirectory(historyFolder);
            BaseModuleDAL.LoadStaticTables();
            if (QModuleManager.ModuleFromDeviceType(DeviceModelTypes.NoisePro_DLX) == null)
            {
                QModuleManager.Modules.Add(new NoiseProModule.NoiseProModule());
            }
            File.WriteAllBytes(nfd, MakeImage());
            // Returns whatever BuildAndLoadModule gives, which is null when the file cannot be
            // converted.
            return QModuleManager.BuildAndLoadModule(nfd);
        }

        #endregion

        /// <summary>
        /// A new folder name for each test instance, so converted and rebuilt files from one test
        /// never meet another's.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "ModuleManagerTests_" + Guid.NewGuid().ToString("N"));

        public ModuleManagerTests()
        {
            // The folder must exist before the history root points at it and before WriteImage
            // puts files into it.
            Directory.CreateDirectory(_folder);
            QHistoryManager.SetRootDirectory(_folder);
            BaseModuleDAL.LoadStaticTables();
            // Under Mono the module assemblies holding WPF controls don't give up their types to the manager's search.
            if (QModuleManager.ModuleFromDeviceType(DeviceModelTypes.NoisePro_DLX) == null)
            {
                QModuleManager.Modules.Add(new NoiseProModule.NoiseProModule());
            }
        }

        public void Dispose()
        {
            // Errors on deletion are swallowed so that a file still held open cannot fail the
            // test.
            try { Directory.Delete(_folder, true); } catch { }
        }

        private string WriteImage(string name)
        {
            string file = Path.Combine(_folder, name);
            File.WriteAllBytes(file, MakeImage());
            return file;
        }

        /// <summary>
        /// Checks the full result of converting MakeImage: device, name, times, settings, summary
        /// values, histogram, calibrations and logged channels. It is used for freshly converted,
        /// reopened, rebuilt and combined files alike.
        /// </summary>
        private static void AssertSession(ModuleStorage ms)
        {
            Assert.False(ModuleStorage.IsNullOrEmpty(ms));
            Assert.IsType<NoiseProModule.NoiseProModule>(ms.Module);
            var dal = (AcousticModuleDAL)ms.ModuleDAL;
            Guid session = dal.LoadSessionID();
            // Single() fails unless exactly one study was made, matching StudiesInSession = 1.
            Guid study = dal.LoadStudyIDList(session).Single();

            Assert.Equal(DeviceModelTypes.NoisePro_DLX, dal.FindDeviceType());
            // The name is built from the serial number and the session start, 3 June 2024
            // 07:00:00, not from the file name.
            Assert.Equal(SerialNumber + "_362024_070000", dal.GetSessionName(session));
            Assert.Equal(Start, dal.FindStartTime(true, session));
            // The stop time is the start plus the 28800 samples at 4 per second, which is 2 hours.
            Assert.Equal(Start.AddHours(2), dal.FindStopTime(true, session));

            // each meter's setting, and the dose values of its accumulator (tenths)
            Assert.Equal("OSHA HC", dal.GetParameterValue(true, 0, session, (int)ParameterIDs.DosimeterSettingName));
            Assert.Equal(900, Convert.ToInt32(dal.GetParameterValue(true, 0, session, (int)ParameterIDs.CriterionLevel)));
            // The log rate is asked for with meter -1, since it belongs to the session rather than
            // to one meter.
            Assert.Equal(LoggingInterval, Convert.ToInt32(dal.GetParameterValue(true, -1, session, (int)ParameterIDs.LogRate)));
            Assert.Equal(856, Convert.ToInt32(dal.GetSummaryValueByMeter(true, session, MeasurementIDs.Lavg, 0)));
            Assert.Equal(136, Convert.ToInt32(dal.GetSummaryValueByMeter(true, session, MeasurementIDs.Dose, 0)));
            Assert.Equal(756, Convert.ToInt32(dal.GetSummaryValueByMeter(true, session, MeasurementIDs.TWA, 0)));
            Assert.Equal(816, Convert.ToInt32(dal.GetSummaryValueByMeter(true, session, MeasurementIDs.Leq, 1)));
            Assert.Equal(1052, Convert.ToInt32(dal.GetSummaryValueByMeter(false, study, MeasurementIDs.SlowMax, -1)));
            Assert.Equal(856, Convert.ToInt32(dal.GetSummaryValueByMeter(false, study, MeasurementIDs.Lavg, 0)));

            // the histogram, the calibration and the verification after the study, the logged Lavg and peak
            Assert.Equal(2 * 820, dal.GetSessionStatisticsCount());
            // The pre-calibration five minutes before the start comes first, and the post-study
            // level counts as a verification.
            Assert.Equal(new[] { false, true }, dal.GetCalibrationHistory(session).Select(c => c.IsVerification));
            var selection = new Selection(0, study, "Study 1", Selection.StoredNodeType.Study, dal.FileName);
            // Three logged channels: the two meters' Lavg and the peak, as set by logLavg and
            // logOther.
            Assert.Equal(3, dal.LoadLogMeasurentIdList(selection).Count);
        }

        [Fact]
        public void MemoryImageBecomesSessionFilesThatOpenAgain()
        {
            // The serial-number-and-date file name mirrors a downloaded file, but the session name
            // is still derived from the image contents.
            string nfd = WriteImage(SerialNumber + "_03062024_090000.nfd");

            ModuleStorage ms = QModuleManager.BuildAndLoadModule(nfd);
            AssertSession(ms);
            string ndx = Path.ChangeExtension(nfd, ".ndx");
            // Conversion writes a .ndx beside the raw file and keeps the raw bytes as .orig_nfd.
            Assert.Equal(ndx, ms.ModuleDAL.FileName);
            Assert.True(File.Exists(Path.ChangeExtension(nfd, ".orig_nfd")));
            Guid session = ms.ModuleDAL.LoadSessionID();
            // Cleanup is called on the first storage before the same .ndx is opened a second time.
            ms.ModuleDAL.Cleanup();

            // the session file opens directly, as it was written
            ModuleStorage reopened = QModuleManager.BuildAndLoadModule(ndx);
            AssertSession(reopened);
            Assert.Equal(session, reopened.ModuleDAL.LoadSessionID());
            reopened.ModuleDAL.Cleanup();
        }

        [Fact]
        public void HearingProtectionWeighsEachMetersAverageAgainstTheThreshold()
        {
            ModuleStorage ms = QModuleManager.BuildAndLoadModule(WriteImage("shift.nfd"));
            // The threshold is set after loading and before HPDEvaulation, which reads it during
            // evaluation.
            Settings.Default.ProtectionThresholdValue = 85;
            HPDHelper hpd = ms.Module.HPDEvaulation(ms.ModuleDAL, true, ms.ModuleDAL.LoadSessionID());
            ms.ModuleDAL.Cleanup();

            // meter 1's Lavg (85.6 dB) lies above 85 dB; meter 2 logs no Lavg, so its Leq (81.6 dB) is weighed, below
            Assert.Equal(new object[] { "Lavg", 856, true, "Leq", 816, false },
                         new object[] { hpd.measText0, Convert.ToInt32(hpd.measValue0), hpd.HPDStatus0,
                                        hpd.measText1, Convert.ToInt32(hpd.measValue1), hpd.HPDStatus1 });
        }

        [Fact]
        public void RebuildingAFolderConvertsItsRawFilesAndKeepsItsSessionFiles()
        {
            string nfd = WriteImage("first.nfd");
            // First.nfd becomes first.ndx here, so the rebuild below finds one session file and
            // one raw file.
            ModuleStorage first = QModuleManager.BuildAndLoadModule(nfd);
            Guid session = first.ModuleDAL.LoadSessionID();
            first.ModuleDAL.Cleanup();
            // (the upper-case extension, as the folder search asks for it on a case-sensitive file system)
            WriteImage("second.NFD");
            // A file of another type in the folder must be ignored rather than counted or reported
            // as an error.
            File.WriteAllText(Path.Combine(_folder, "notes.txt"), "not a session");

            var done = new List<string>();
            var errors = new List<string>();
            // Notifications can arrive from other threads, so both lists are filled under a lock.
            int files = QModuleManager.RebuildNDXFiles(_folder, (type, name, message, progress) =>
            {
                lock (done)
                {
                    if (type == LogNotificationType.ExtractComplete) done.Add(Path.GetFileName(name));
                    if (type == LogNotificationType.ExtractError) errors.Add(message);
                }
            }, false);

            // The return value counts the files queued, 2 here, not the ones already finished.
            Assert.Equal(2, files);
            // Waits up to 600 × 100 ms = 60 s for both completions before the assertions.
            for (int i = 0; i < 600 && done.Count < 2; i++)
            {
                Thread.Sleep(100);
            }
            // The session file is reported under its own name and the raw file under its raw name.
            Assert.Equal(new[] { "first.ndx", "second.NFD" }, done.OrderBy(n => n));
            Assert.Empty(errors);

            // the rebuilt session file keeps its session's ID; the raw file became a session file of its own
            ModuleStorage rebuilt = QModuleManager.BuildAndLoadModule(Path.Combine(_folder, "first.ndx"));
            Assert.Equal(session, rebuilt.ModuleDAL.LoadSessionID());
            rebuilt.ModuleDAL.Cleanup();
            AssertSession(QModuleManager.BuildAndLoadModule(Path.Combine(_folder, "second.ndx")));
        }

        [Fact]
        public void CombineBaseKeepsTheFirstOfSeveralSessions()
        {
            byte[] image = MakeImage();
            // Only one session's data is present, yet the combined result still holds exactly the
            // first session.
            image[15] = 3;   // three sessions, all on the first session page
            string nfd = Path.Combine(_folder, "three.nfd");
            File.WriteAllBytes(nfd, image);

            // The combined base is written to the raw file's .ndx name, like a single conversion.
            ModuleStorage ms = QModuleManager.ParseFileSetCombineBase(nfd);
            AssertSession(ms);
            Assert.Equal(Path.ChangeExtension(nfd, ".ndx"), ms.ModuleDAL.FileName);
            ms.ModuleDAL.Cleanup();
        }

        [Fact]
        public void FilesThatCannotBeConvertedGiveNoSession()
        {
            // a session too short to hold its header, or a type no parser reads
            string broken = Path.Combine(_folder, "broken.nfd");
            // A 100-byte file that claims one session ends long before the session data at offset
            // 224.
            byte[] tooShort = new byte[100];
            tooShort[15] = 1;
            File.WriteAllBytes(broken, tooShort);
            var messages = new List<LogNotificationType>();
            Assert.Null(QModuleManager.BuildAndLoadModule(broken, null, (type, name, message, progress) => messages.Add(type)));
            Assert.Contains(LogNotificationType.ExtractError, messages);
            // A failed conversion leaves the raw file where it was.
            Assert.True(File.Exists(broken));

            string unknown = Path.Combine(_folder, "notes.txt");
            File.WriteAllText(unknown, "not a session");
            // A text file is not accepted by any module and yields null rather than an exception.
            Assert.Null(QModuleManager.BuildAndLoadModule(unknown));
        }
    }
}
