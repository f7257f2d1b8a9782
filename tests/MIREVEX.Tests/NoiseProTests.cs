/*
 * Tests three NoisePro paths: loading a stored XML profile into a configuration, splitting a Setup
 * into packets and reading it back, and handing a downloaded memory image on through
 * TransmitDataWriter. The profile test writes into a uniquely named folder under the saved-setups
 * folder and deletes it afterwards. The packet test rebuilds the setup from the data bytes of each
 * packet, and the writer test builds on ModuleManagerTests.MakeImage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MIREVEX.Config.Properties;
using MIREVEX.NoiseProModule.Communication;
using MIREVEX.NoiseProModule.MyInstruments.Forms.Data;
using Xunit;

namespace MIREVEX.Tests
{
    public class NoiseProTests
    {
        [Fact]
        public void ShippedDefaultProfileLoadsIntoAConfiguration()
        {
            // the profile the setup panel installs, in a folder of its own under the saved setups
            string root = "NoiseProTests_" + Guid.NewGuid().ToString("N");
            string folder = Path.Combine(Settings.Default.GetSavedSetupsFolder(), root);
            string profile = Path.Combine(folder, "Default.xml");
            string broken = Path.Combine(folder, "Broken.xml");
            Directory.CreateDirectory(folder);
            try
            {
                // The default profile is read from the module assembly's embedded resources, so
                // the test depends on that resource name.
                using (Stream stream = typeof(npProfileIO).Assembly.GetManifestResourceStream("MIREVEX.NoiseProModule.DefaultConfig.QuestDefault_NP.xml"))
                using (var reader = new StreamReader(stream))
                {
                    string text = reader.ReadToEnd();
                    File.WriteAllText(profile, text);
                    // Broken.xml is the same profile with just the _LogRate element removed.
                    File.WriteAllText(broken, text.Replace("<_LogRate>60</_LogRate>", string.Empty));
                }

                var io = new npProfileIO();
                io.SetConfigRootDirectory(root);
                // Profiles are loaded by name without the .xml extension.
                Assert.True(io.LoadConfiguration("Default"));
                NoiseProConfiguration cfg = io.Configuration;
                Assert.Equal(NoiseProModelType.NoiseProSE, cfg.NoiseProModelType);
                Assert.Equal(DosimeterSetting.OSHA_HC, cfg.Dosimeter1Setting);
                Assert.Equal(DosimeterSetting.Disabled, cfg.Dosimeter2Setting);
                Assert.Equal(8, cfg.LogDataSettings.ProjectedTimeHours);
                Assert.Equal(60, cfg.LogDataSettings.LoggingIntervalSeconds);
                Assert.True(cfg.LogDataSettings.LogLPeak);
                Assert.Equal(115, cfg.LogDataSettings.SlowCeilingLimitDb);
                Assert.Equal(85, cfg.VibrationSettings.TwaTrigger);
                Assert.Equal(45, cfg.DisplaySettings.Contrast);
                Assert.False(cfg.AutoOn.TimeFormat24Hour);
                Assert.Equal(WeekDayFlags.Monday | WeekDayFlags.Tuesday | WeekDayFlags.Wednesday | WeekDayFlags.Thursday | WeekDayFlags.Friday,
                             cfg.AutoOn.DaysOfWeekRunMode.WeekDays);
                Assert.Equal(8 * 3600u, cfg.AutoOn.DateRunMode.AutoRun1Duration.TotalSeconds);
                // User_1's setup comes from the same profile, beside the two dosimeter settings.
                NoiseProSetupData user = cfg.GetSetupData(DosimeterSetting.User_1);
                Assert.Equal("User 1", user.SetupName);
                Assert.Equal(5, user.ExchangeRate);
                Assert.Equal(90, user.CiterionLevel);
                Assert.Equal(ResponseType.Slow, user.Response);
                Assert.Equal(RangeType.Low, user.Range);

                // a profile that lacks a setting does not load
                Assert.False(io.LoadConfiguration("Broken"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SetupSentInPacketsIsReadBackWhole()
        {
            var setup = new Setup();
            // The name given is ten characters, and the read-back below shows that only eight
            // survive.
            setup.CustomSetupName1.SetString("NIGHTSHIFT");
            setup.CustomSetup1.EX = 5;
            setup.CustomSetup1.CL = 90;
            setup.CustomSetup1.ResponseSetting = ResponseType.Impulse;
            setup.CustomSetup1.Range = RangeType.High;
            setup.CustomSetup1.SetRMS_PeakWeighting(RMSWeightingType.C, PeakWeightingType.Z);
            setup.menuState.Language = LanguageType.German;
            setup.alarmSetup.AutoRunEnabled = true;
            setup.alarmSetup.RunMode = RunModeSetting.DaysOfWeek;
            setup.alarmSetup.dowAlarm1.DayOfWeek = WeekDayFlags.Saturday | WeekDayFlags.Sunday;
            setup.alarmSetup.dowAlarm1.alarmSeconds.SetValue(30000);
            setup.instSetupEx.LogFastLmin = true;
            setup.instSetupEx.projTimeForDoseLEP.SetValue(28800);
            // The security code is set through DecryptedCode and compared the same way on the way
            // back.
            setup.securityCode2.DecryptedCode = 4321;
            setup.printSetup.PrintLogging = true;

            // 407 bytes go out as two packets of 255 bytes, a more-follows flag and their big-endian sum
            var message = new PacketizedMessage(setup);
            var data = new List<byte>();
            var flags = new List<byte>();
            byte[] packet;
            while (message.GetNextPacket(out packet))
            {
                // Each packet is 255 data bytes, one flag byte and a two-byte checksum, which
                // makes 258 bytes.
                Assert.Equal(258, packet.Length);
                // The checksum covers the data and the flag (256 bytes) and keeps only its low 16
                // bits, high byte first.
                Assert.Equal(packet.Take(256).Sum(b => b) & 0xFFFF, packet[256] << 8 | packet[257]);
                // Only the data bytes are kept, so data ends as 510 bytes: the setup followed by
                // the padding of the last packet.
                data.AddRange(packet.Take(255));
                flags.Add(packet[255]);
            }
            Assert.Equal((int)MessageSize.Setup, message.EstimatedDataSize);
            // The first packet is flagged 1 because more follows, and the last is flagged 0.
            Assert.Equal(new byte[] { 1, 0 }, flags);

            // The reader is given all 510 bytes and evidently reads only the setup's length from
            // the front.
            Setup back = new TransmitSetupReader(new DataDump(data.ToArray(), data.Count)).SetupStruct;
            // The name comes back cut to eight characters.
            Assert.Equal("NIGHTSHI", back.CustomSetupName1.ToString());
            Assert.Equal(90, back.CustomSetup1.CL);
            Assert.Equal(ResponseType.Impulse, back.CustomSetup1.ResponseSetting);
            Assert.Equal(RangeType.High, back.CustomSetup1.Range);
            Assert.Equal(RMSWeightingType.C, back.CustomSetup1.RMSWeighting);
            Assert.Equal(PeakWeightingType.Z, back.CustomSetup1.PeakWeighting);
            // The second custom setup was never touched, so it comes back disabled.
            Assert.False(back.CustomSetup2.Enabled);
            Assert.Equal(LanguageType.German, back.menuState.Language);
            Assert.True(back.alarmSetup.AutoRunEnabled);
            Assert.False(back.alarmSetup.Is12HourFormat);
            Assert.Equal(RunModeSetting.DaysOfWeek, back.alarmSetup.RunMode);
            Assert.Equal(WeekDayFlags.Saturday | WeekDayFlags.Sunday, back.alarmSetup.dowAlarm1.DayOfWeek);
            // The value written with SetValue reads back as 30000 through LittleEndian.
            Assert.Equal(30000u, back.alarmSetup.dowAlarm1.alarmSeconds.LittleEndian);
            Assert.True(back.instSetupEx.LogFastLmin);
            Assert.False(back.instSetupEx.LogSlowLmin);
            Assert.Equal(28800, back.instSetupEx.projTimeForDoseLEP.LittleEndian);
            Assert.Equal(4321, back.securityCode2.DecryptedCode);
            Assert.True(back.printSetup.PrintLogging);

            // a reply shorter than a setup is refused
            Assert.Throws<ArgumentOutOfRangeException>(() => new TransmitSetupReader(new DataDump(new byte[400], 400)));
        }

        [Fact]
        public void DownloadedMemoryIsHandedOnWithItsSerialNumber()
        {
            byte[] image = ModuleManagerTests.MakeImage();
            var steps = new List<int>();
            string serialNumber = null;
            byte[] saved = null;
            var failures = new List<string>();
            var writer = new TransmitDataWriter();
            // The handler receives step, total, message, serial and data. Data is non-null only on
            // the step that hands the memory on.
            writer.StepCompleted += (step, total, msg, serial, data) =>
            {
                steps.Add(step);
                Assert.Equal(2, total);
                if (data != null)
                {
                    serialNumber = serial;
                    saved = data;
                }
            };
            writer.WriteFailure += msg => failures.Add(msg);

            // the received bytes, of which the first DataSize are the memory
            byte[] received = image.Concat(new byte[100]).ToArray();
            writer.SetSource(new DataDump(received, image.Length));
            // Passing true makes the write complete before the call returns, since the steps are
            // checked straight after it.
            writer.BeginAsynchronousWrite(true);
            Assert.Equal(new[] { 1, 2 }, steps);
            Assert.Equal(ModuleManagerTests.SerialNumber, serialNumber);
            Assert.Equal(image, saved);
            Assert.Empty(failures);

            // no sessions, or no dosimeter's serial number: nothing to save
            image[15] = 0;
            writer.SetSource(new DataDump(image, image.Length));
            writer.BeginAsynchronousWrite(true);
            // This changes the second character of the serial number at offset 4. Byte 15 is still
            // 0 for this call.
            image[5] = (byte)'Q';
            writer.BeginAsynchronousWrite(true);
            // Each rejected image raises one WriteFailure and adds no further steps.
            Assert.Equal(2, failures.Count);
            Assert.Equal(new[] { 1, 2 }, steps);
        }
    }
}
