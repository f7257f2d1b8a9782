/*
 * Builds the fixed option lists a setup screen offers, such as weightings, responses, meter modes,
 * logged measurements, trigger sources, octave bands and sound-curve types and methods, and stores
 * a profile as small XML elements whose text is a comma-separated record. The writer methods take
 * a caller-owned XmlWriter and emit one whole element per call, prefixing each value with the
 * ProfileID property. The reader methods load the file from the saved setups folder again on every
 * call and look elements up by tag name, so a tag built on the writing side must match the tag the
 * reader rebuilds. Logged-measurement and trigger reads split the text on commas into untyped
 * DataTable columns by position, then convert each column back to its target type.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Data;
using MIREVEX.BaseDAL;
using MIREVEX.BaseDAL.Enumerations;
using MIREVEX.Config.Properties;
using MIREVEX.Localizer;
using MIREVEX.SESObjectLibrary;
using static MIREVEX.SESObjectLibrary.SetupFileData;
using MIREVEX.SoundProModule.Enumerations;
using MIREVEX.SoundProModule.DataFiles;

namespace MIREVEX.SoundProModule.Setup
{
    /// <summary>
    /// Instances carry only the setup subfolder and a profile ID, so one instance can serve many
    /// files in the same folder; every XML read names its file explicitly.
    /// </summary>
    public class SoundProSetup : Object
    {
        /// <summary>
        /// Subfolder joined under the saved setups folder by every reader; with the parameterless
        /// constructor it stays empty, and Path.Combine then returns the setups folder itself.
        /// </summary>
        private string ConfigurationRootDirectoryName = "";
        const string SOUNDPRO_HIDDEN_PROFILE_NAME = "SOUNDPRO_HIDDEN_PROFILE_NAME";
        /// <summary>
        /// Appended to the bare file name by every reader, so callers pass "MySetup" rather than
        /// "MySetup.xml".
        /// </summary>
        private string fileSuffix = ".xml";
        #region Construction
        public SoundProSetup()
        {
            m_ProfileID = 0;
        }

        public SoundProSetup(string configDir)
        {
            ConfigurationRootDirectoryName = configDir;
            m_ProfileID = 0;
        }
        /// <summary>
        /// Written as the first comma-separated field of every record the Set/Save writers emit; it
        /// stays 0 until the ProfileID property is assigned, so set it before writing a profile.
        /// </summary>
        private int m_ProfileID;
        #endregion

        /// <summary>
        /// Returns 0 for a missing value (DBNull or null); otherwise Convert.ToInt32 parses the
        /// column's string, so text such as "12" gives 12 and non-numeric text throws a
        /// FormatException.
        /// </summary>
        private int GetIntFromRow(DataRow dr, String strField)
        {
            if (dr[strField] == DBNull.Value || dr[strField] == null)
                return 0;
            else
                return Convert.ToInt32(dr[strField]);
        }
        /// <summary>
        /// Returns false for a missing value; otherwise Convert.ToBoolean parses the string
        /// case-insensitively, which matches the "True"/"False" text that Boolean.ToString writes
        /// into the records.
        /// </summary>
        private Boolean GetBoolFromRow(DataRow dr, String strField)
        {
            if (dr[strField] == DBNull.Value || dr[strField] == null)
                return false;
            else
                return Convert.ToBoolean(dr[strField]);
        }
        /// <summary>
        /// A missing value yields the current time rather than a fixed default, so two reads of the
        /// same empty field can differ.
        /// </summary>
        private DateTime GetDateTimeFromRow(DataRow dr, String strField)
        {
            if (dr[strField] == DBNull.Value || dr[strField] == null)
                return DateTime.Now;
            else
                return Convert.ToDateTime(dr[strField]);
        }

        #region Methods
        /// <summary>
        /// Each entry pairs the device-file flag from SPSetupFile.SPWeighting with the matching
        /// WeightingIDs value, and both come from the same named member, so the two sides stay
        /// aligned. The list order Flat, Z, C, A is the order callers receive.
        /// </summary>
        public SoundProSetupValue[] GetAvailableWeightings()
        {
            // The array initializer creates every element up front because the property
            // assignments below would otherwise hit null slots.
            SoundProSetupValue[] availableWeightings = new SoundProSetupValue[4] { new SoundProSetupValue(), new SoundProSetupValue(), new SoundProSetupValue(), new SoundProSetupValue() };
            availableWeightings[0].LocaleName = SPSetupFile.SPWeighting.Flat.ToString();
            availableWeightings[0].FileFlag = Convert.ToInt32(SPSetupFile.SPWeighting.Flat);
            availableWeightings[0].DatabaseID = Convert.ToInt32(WeightingIDs.Flat);

            availableWeightings[1].LocaleName = SPSetupFile.SPWeighting.Z.ToString();
            availableWeightings[1].FileFlag = Convert.ToInt32(SPSetupFile.SPWeighting.Z);
            availableWeightings[1].DatabaseID = Convert.ToInt32(WeightingIDs.Z);

            availableWeightings[2].LocaleName = SPSetupFile.SPWeighting.C.ToString();
            availableWeightings[2].FileFlag = Convert.ToInt32(SPSetupFile.SPWeighting.C);
            availableWeightings[2].DatabaseID = Convert.ToInt32(WeightingIDs.C);
            
            availableWeightings[3].LocaleName = SPSetupFile.SPWeighting.A.ToString();
            availableWeightings[3].FileFlag = Convert.ToInt32(SPSetupFile.SPWeighting.A);
            availableWeightings[3].DatabaseID = Convert.ToInt32(WeightingIDs.A);

          

            return availableWeightings;
        }

        /// <summary>
        /// Same pairing as the weightings: the enum member name is the display key, the
        /// SPSetupFile.SPResponse value is the file flag and the ResponseIDs value is the database
        /// ID, in the order Impulse, Slow, Fast.
        /// </summary>
        public SoundProSetupValue[] GetAvailableResponses()
        {
            SoundProSetupValue[] availableResponses = new SoundProSetupValue[3] {new SoundProSetupValue(), new SoundProSetupValue(), new SoundProSetupValue()};
            availableResponses[0].LocaleName = SPSetupFile.SPResponse.Impulse.ToString();
            availableResponses[0].FileFlag = Convert.ToInt32(SPSetupFile.SPResponse.Impulse);
            availableResponses[0].DatabaseID = Convert.ToInt32(ResponseIDs.Impulse);

            availableResponses[1].LocaleName = SPSetupFile.SPResponse.Slow.ToString();
            availableResponses[1].FileFlag = Convert.ToInt32(SPSetupFile.SPResponse.Slow);
            availableResponses[1].DatabaseID = Convert.ToInt32(ResponseIDs.Slow);

            availableResponses[2].LocaleName = SPSetupFile.SPResponse.Fast.ToString();
            availableResponses[2].FileFlag = Convert.ToInt32(SPSetupFile.SPResponse.Fast);
            availableResponses[2].DatabaseID = Convert.ToInt32(ResponseIDs.Fast);

            return availableResponses;
        }

        /// <summary>
        /// Meter 1 receives seven entries and any other meter only the first four, because indexes
        /// 4 to 6 are filled only inside the bMeter1 branch. GetProfileLoggedMeasurements walks
        /// this same list to decide which elements to read back, and skips an entry that a saved
        /// file does not hold.
        /// </summary>
        public SoundProDataLogMeasurement[] GetAvailableLoggedMeasurements(bool bMeter1)
        {
            SoundProDataLogMeasurement[] availableLoggedMeasurements;
            if (bMeter1)
                availableLoggedMeasurements = new SoundProDataLogMeasurement[7] { new SoundProDataLogMeasurement(), new SoundProDataLogMeasurement(), new SoundProDataLogMeasurement(), new SoundProDataLogMeasurement(), new SoundProDataLogMeasurement(), new SoundProDataLogMeasurement(), new SoundProDataLogMeasurement() };
            else
                availableLoggedMeasurements = new SoundProDataLogMeasurement[4] { new SoundProDataLogMeasurement(), new SoundProDataLogMeasurement(), new SoundProDataLogMeasurement(), new SoundProDataLogMeasurement() };

            // The Average entry carries the Leq measurement ID, so the display name and the
            // database ID come from different enum members; readers that map IDs back get Leq, not
            // Average.
            availableLoggedMeasurements[0].AllowEdit = false;
            availableLoggedMeasurements[0].FileFlag = Convert.ToInt32(SPSetupFile.SPLogMeasurement.Average);
            availableLoggedMeasurements[0].Name = SPSetupFile.SPLogMeasurement.Average.ToString();
            availableLoggedMeasurements[0].DatabaseID = (Int32?)Convert.ToInt32(MeasurementIDs.Leq);

            availableLoggedMeasurements[1].Name = SPSetupFile.SPLogMeasurement.Peak.ToString();
            availableLoggedMeasurements[1].AllowEdit = false;
            availableLoggedMeasurements[1].FileFlag = Convert.ToInt32(SPSetupFile.SPLogMeasurement.Peak);
            availableLoggedMeasurements[1].DatabaseID = (Int32?)Convert.ToInt32(MeasurementIDs.Lpk);



            availableLoggedMeasurements[2].Name = SPSetupFile.SPLogMeasurement.Max.ToString();
            availableLoggedMeasurements[2].AllowEdit = false;
            availableLoggedMeasurements[2].FileFlag = Convert.ToInt32(SPSetupFile.SPLogMeasurement.Max);
            availableLoggedMeasurements[2].DatabaseID = (Int32?)Convert.ToInt32(MeasurementIDs.Lmax);

            availableLoggedMeasurements[3].Name = SPSetupFile.SPLogMeasurement.Min.ToString();
            availableLoggedMeasurements[3].AllowEdit = false;
            availableLoggedMeasurements[3].FileFlag = Convert.ToInt32(SPSetupFile.SPLogMeasurement.Min);
            availableLoggedMeasurements[3].DatabaseID = (Int32?)Convert.ToInt32(MeasurementIDs.Lmin);

            // The two editable percentile entries and the Filters entry exist only for meter 1,
            // and writing indexes 4 to 6 outside this branch would overrun the four-element array.
            if (bMeter1)
            {
                // L1 and L2 are the only editable entries: the user may pick a percentage from 1
                // to 100, starting at 10 for L1 and 90 for L2.
                availableLoggedMeasurements[4].Name = "L1";
                availableLoggedMeasurements[4].AllowEdit = true;
                availableLoggedMeasurements[4].RangeMax = 100;
                availableLoggedMeasurements[4].RangeMin = 1;
                availableLoggedMeasurements[4].Unit = "%";
                availableLoggedMeasurements[4].Value = 10; 
                availableLoggedMeasurements[4].FileFlag = Convert.ToInt32(SPSetupFile.SPLogMeasurement.L1);
                availableLoggedMeasurements[4].DatabaseID = (Int32?)Convert.ToInt32(MeasurementIDs.Ln10);

                availableLoggedMeasurements[5].Name = "L2";
                availableLoggedMeasurements[5].AllowEdit = true;
                availableLoggedMeasurements[5].RangeMax = 100;
                availableLoggedMeasurements[5].RangeMin = 1;
                availableLoggedMeasurements[5].Unit = "%";
                availableLoggedMeasurements[5].Value = 90; 
                availableLoggedMeasurements[5].FileFlag = Convert.ToInt32(SPSetupFile.SPLogMeasurement.L2);
                availableLoggedMeasurements[5].DatabaseID = (Int32?)Convert.ToInt32(MeasurementIDs.Ln90);

                // Filters has no measurement ID, so its DatabaseID is -1; code that casts
                // DatabaseID back to MeasurementIDs gets an unnamed value for this entry.
                availableLoggedMeasurements[6].Name = "Filters";
                availableLoggedMeasurements[6].AllowEdit = false;
                availableLoggedMeasurements[6].FileFlag = Convert.ToInt32(SPSetupFile.SPLogMeasurement.Filters);
                availableLoggedMeasurements[6].DatabaseID = -1;
            }
            return availableLoggedMeasurements;
        }

        /// <summary>
        /// SLM keeps its enum name as the display key, while the other four modes use literal
        /// labels; each pairs an SPSetupFile.SPMeterMode flag with a BandwidthIDs value, in the
        /// order SLM, 1/1, 1/3, STIPA, RT60.
        /// </summary>
        public SoundProSetupValue[] GetAvailableMeterModes()
        {
            SoundProSetupValue[] meterModes = new SoundProSetupValue[5] { new SoundProSetupValue(), new SoundProSetupValue(), new SoundProSetupValue(), new SoundProSetupValue(), new SoundProSetupValue() };
            meterModes[0].LocaleName = SPSetupFile.SPMeterMode.SLM.ToString();
            meterModes[0].FileFlag = Convert.ToInt32(SPSetupFile.SPMeterMode.SLM);
            meterModes[0].DatabaseID = Convert.ToInt32(BandwidthIDs.LevelMeter);

            meterModes[1].LocaleName = "1/1";
            meterModes[1].FileFlag = Convert.ToInt32(SPSetupFile.SPMeterMode.Filter11);
            meterModes[1].DatabaseID = Convert.ToInt32(BandwidthIDs.Octave1_1);
            
            meterModes[2].LocaleName = "1/3";
            meterModes[2].FileFlag = Convert.ToInt32(SPSetupFile.SPMeterMode.Filter13);
            meterModes[2].DatabaseID = Convert.ToInt32(BandwidthIDs.Octave1_3);

            meterModes[3].LocaleName = "STIPA";
            meterModes[3].FileFlag = Convert.ToInt32(SPSetupFile.SPMeterMode.Speech);
            meterModes[3].DatabaseID = Convert.ToInt32(BandwidthIDs.Speech);

            meterModes[4].LocaleName = "RT60";
            meterModes[4].FileFlag = Convert.ToInt32(SPSetupFile.SPMeterMode.Reverb);
            meterModes[4].DatabaseID = Convert.ToInt32(BandwidthIDs.Reverb);
            return meterModes;
        }

        public SoundProSetupValue[] GetAvailableProfiles()
        {
            ArrayList availableProfiles = new ArrayList();
            return null;
        }

        public void SetProfileAsDefault(int profileID, bool isDefault)
        {
            
        }

        /// <summary>
        /// Lists the eleven octave bands as trigger choices; each pairs a TriggerSource member
        /// with the FilterIDs member whose numeric suffix is two higher, for example Band1_1_19
        /// with Band1_1_21 for the 1000 Hz label. Labels are untranslated keys.
        /// </summary>
        public SoundProSetupValues GetAvailableTriggerOctaves_1_1()
        {
            return new SoundProSetupValues()
            {
                new SoundProSetupValue("Hz16", (int)TriggerSource.BAND1_1_1,    (int)FilterIDs.Hz16),
                new SoundProSetupValue("Hz31.5", (int)TriggerSource.BAND1_1_4,    (int)FilterIDs.Hz31_5),
                new SoundProSetupValue("Hz63", (int)TriggerSource.BAND1_1_7,    (int)FilterIDs.Hz63),
                new SoundProSetupValue("Hz125", (int)TriggerSource.BAND1_1_10,    (int)FilterIDs.Hz125),
                new SoundProSetupValue("Hz250", (int)TriggerSource.BAND1_1_13,    (int)FilterIDs.Hz250),
                new SoundProSetupValue("Hz500", (int)TriggerSource.BAND1_1_16,    (int)FilterIDs.Hz500),
                new SoundProSetupValue("Hz1000", (int)TriggerSource.BAND1_1_19,    (int)FilterIDs.Hz1000),
                new SoundProSetupValue("Hz2000", (int)TriggerSource.BAND1_1_22,    (int)FilterIDs.Hz2000),
                new SoundProSetupValue("Hz4000", (int)TriggerSource.BAND1_1_25,    (int)FilterIDs.Hz4000),
                new SoundProSetupValue("Hz8000", (int)TriggerSource.BAND1_1_28,    (int)FilterIDs.Hz8000),
                new SoundProSetupValue("Hz16000", (int)TriggerSource.BAND1_1_31,    (int)FilterIDs.Hz16000)

            };
        }

        /// <summary>
        /// Lists the thirty-three third-octave bands the same way, each FilterIDs value two above
        /// its TriggerSource suffix, for example BAND1_3_0 with Hz12_5 (2) for the 12.5 Hz label.
        /// </summary>
        public SoundProSetupValues GetAvailableTriggerOctaves_1_3()
        {
            return new SoundProSetupValues()
            {
                new SoundProSetupValue("Hz12_5", (int)TriggerSource.BAND1_3_0,    (int)FilterIDs.Hz12_5),
                new SoundProSetupValue("Hz16", (int)TriggerSource.BAND1_3_1,    (int)FilterIDs.Hz16),
                new SoundProSetupValue("Hz20", (int)TriggerSource.BAND1_3_2,    (int)FilterIDs.Hz20),
                new SoundProSetupValue("Hz25", (int)TriggerSource.BAND1_3_3,    (int)FilterIDs.Hz25),
                new SoundProSetupValue("Hz31_5", (int)TriggerSource.BAND1_3_4,    (int)FilterIDs.Hz31_5),
                new SoundProSetupValue("Hz40", (int)TriggerSource.BAND1_3_5,    (int)FilterIDs.Hz40),
                new SoundProSetupValue("Hz50", (int)TriggerSource.BAND1_3_6,    (int)FilterIDs.Hz50),
                new SoundProSetupValue("Hz63", (int)TriggerSource.BAND1_3_7,    (int)FilterIDs.Hz63),
                new SoundProSetupValue("Hz80", (int)TriggerSource.BAND1_3_8,    (int)FilterIDs.Hz80),
                new SoundProSetupValue("Hz100", (int)TriggerSource.BAND1_3_9,    (int)FilterIDs.Hz100),
                new SoundProSetupValue("Hz125", (int)TriggerSource.BAND1_3_10,    (int)FilterIDs.Hz125),
                new SoundProSetupValue("Hz160", (int)TriggerSource.BAND1_3_11,    (int)FilterIDs.Hz160),
                new SoundProSetupValue("Hz200", (int)TriggerSource.BAND1_3_12,    (int)FilterIDs.Hz200),
                new SoundProSetupValue("Hz250", (int)TriggerSource.BAND1_3_13,    (int)FilterIDs.Hz250),
                new SoundProSetupValue("Hz315", (int)TriggerSource.BAND1_3_14,    (int)FilterIDs.Hz315),
                new SoundProSetupValue("Hz400", (int)TriggerSource.BAND1_3_15,    (int)FilterIDs.Hz400),
                new SoundProSetupValue("Hz500", (int)TriggerSource.BAND1_3_16,    (int)FilterIDs.Hz500),
                new SoundProSetupValue("Hz630", (int)TriggerSource.BAND1_3_17,    (int)FilterIDs.Hz630),
                new SoundProSetupValue("Hz800", (int)TriggerSource.BAND1_3_18,    (int)FilterIDs.Hz800),
                new SoundProSetupValue("Hz1000", (int)TriggerSource.BAND1_3_19,    (int)FilterIDs.Hz1000),
                new SoundProSetupValue("Hz1250", (int)TriggerSource.BAND1_3_20,    (int)FilterIDs.Hz1250),
                new SoundProSetupValue("Hz1600", (int)TriggerSource.BAND1_3_21,    (int)FilterIDs.Hz1600),
                new SoundProSetupValue("Hz2000", (int)TriggerSource.BAND1_3_22,    (int)FilterIDs.Hz2000),
                new SoundProSetupValue("Hz2500", (int)TriggerSource.BAND1_3_23,    (int)FilterIDs.Hz2500),
                new SoundProSetupValue("Hz3150", (int)TriggerSource.BAND1_3_24,    (int)FilterIDs.Hz3150),
                new SoundProSetupValue("Hz4000", (int)TriggerSource.BAND1_3_25,    (int)FilterIDs.Hz4000),
                new SoundProSetupValue("Hz5000", (int)TriggerSource.BAND1_3_26,    (int)FilterIDs.Hz5000),
                new SoundProSetupValue("Hz6300", (int)TriggerSource.BAND1_3_27,    (int)FilterIDs.Hz6300),
                new SoundProSetupValue("Hz8000", (int)TriggerSource.BAND1_3_28,    (int)FilterIDs.Hz8000),
                new SoundProSetupValue("Hz10000", (int)TriggerSource.BAND1_3_29,    (int)FilterIDs.Hz10000),
                new SoundProSetupValue("Hz12500", (int)TriggerSource.BAND1_3_30,    (int)FilterIDs.Hz12500),
                new SoundProSetupValue("Hz16000", (int)TriggerSource.BAND1_3_31,    (int)FilterIDs.Hz16000),
                new SoundProSetupValue("Hz20000", (int)TriggerSource.BAND1_3_32,    (int)FilterIDs.Hz20000),
            };
        }

        /// <summary>
        /// Builds the source list for a start or stop trigger: five fixed sources always come
        /// first, followed by the band list that matches the acoustic mode.
        /// </summary>
        public SoundProSetupValues GetAvailableTriggerSources(int mode, bool bStopSource)
        {
            SoundProSetupValues list = new SoundProSetupValues();
            // The fixed sources use database IDs -1 to -5, which cannot collide with the filter
            // IDs the band entries carry, so a caller can tell a band from a fixed source by the
            // sign of the ID.
            list.Add(new SoundProSetupValue(MIREVEXLocalizer.TranslateString("Meter 1"), (int)TriggerSource.Meter1, -1));
            list.Add(new SoundProSetupValue(MIREVEXLocalizer.TranslateString("Meter 2"), (int)TriggerSource.Meter2, -2));
            list.Add(new SoundProSetupValue(MIREVEXLocalizer.TranslateString("Curve"), (int)TriggerSource.Curve, -3));
            list.Add(new SoundProSetupValue(MIREVEXLocalizer.TranslateString("ExternalIO"), (int)TriggerSource.External, -4));
            // The TIME source is labelled "Timed" when building a stop-source list and "Delay" for
            // a start-source list; only its label changes, not its values.
            list.Add(new SoundProSetupValue(MIREVEXLocalizer.TranslateString(bStopSource ? "Timed" : "Delay"), (int)TriggerSource.Timed, -5));
            // Any mode other than the 1/1 or 1/3 acoustic modes returns just the five fixed
            // sources. The band pairs follow the same two-step suffix offset as the octave lists
            // above.
            if (mode == (int)SPSetupFile.SPMeterMode.Filter11)
            {
                list.Add(new SoundProSetupValue("Hz16", (int)TriggerSource.BAND1_1_1, (int)FilterIDs.Hz16));
                list.Add(new SoundProSetupValue("Hz31_5", (int)TriggerSource.BAND1_1_4, (int)FilterIDs.Hz31_5));
                list.Add(new SoundProSetupValue("Hz63", (int)TriggerSource.BAND1_1_7, (int)FilterIDs.Hz63));
                list.Add(new SoundProSetupValue("Hz125", (int)TriggerSource.BAND1_1_10, (int)FilterIDs.Hz125));
                list.Add(new SoundProSetupValue("Hz250", (int)TriggerSource.BAND1_1_13, (int)FilterIDs.Hz250));
                list.Add(new SoundProSetupValue("Hz500", (int)TriggerSource.BAND1_1_16, (int)FilterIDs.Hz500));
                list.Add(new SoundProSetupValue("Hz1000", (int)TriggerSource.BAND1_1_19, (int)FilterIDs.Hz1000));
                list.Add(new SoundProSetupValue("Hz2000", (int)TriggerSource.BAND1_1_22, (int)FilterIDs.Hz2000));
                list.Add(new SoundProSetupValue("Hz4000", (int)TriggerSource.BAND1_1_25, (int)FilterIDs.Hz4000));
                list.Add(new SoundProSetupValue("Hz8000", (int)TriggerSource.BAND1_1_28, (int)FilterIDs.Hz8000));
                list.Add(new SoundProSetupValue("Hz16000", (int)TriggerSource.BAND1_1_31, (int)FilterIDs.Hz16000));
            }
            else if (mode == (int)SPSetupFile.SPMeterMode.Filter13)
            {
                list.Add(new SoundProSetupValue("Hz12_5", (int)TriggerSource.BAND1_3_0, (int)FilterIDs.Hz12_5));
                list.Add(new SoundProSetupValue("Hz16", (int)TriggerSource.BAND1_3_1, (int)FilterIDs.Hz16));
                list.Add(new SoundProSetupValue("Hz20", (int)TriggerSource.BAND1_3_2, (int)FilterIDs.Hz20));
                list.Add(new SoundProSetupValue("Hz25", (int)TriggerSource.BAND1_3_3, (int)FilterIDs.Hz25));
                list.Add(new SoundProSetupValue("Hz31_5", (int)TriggerSource.BAND1_3_4, (int)FilterIDs.Hz31_5));
                list.Add(new SoundProSetupValue("Hz40", (int)TriggerSource.BAND1_3_5, (int)FilterIDs.Hz40));
                list.Add(new SoundProSetupValue("Hz50", (int)TriggerSource.BAND1_3_6, (int)FilterIDs.Hz50));
                list.Add(new SoundProSetupValue("Hz63", (int)TriggerSource.BAND1_3_7, (int)FilterIDs.Hz63));
                list.Add(new SoundProSetupValue("Hz80", (int)TriggerSource.BAND1_3_8, (int)FilterIDs.Hz80));
                list.Add(new SoundProSetupValue("Hz100", (int)TriggerSource.BAND1_3_9, (int)FilterIDs.Hz100));
                list.Add(new SoundProSetupValue("Hz125", (int)TriggerSource.BAND1_3_10, (int)FilterIDs.Hz125));
                list.Add(new SoundProSetupValue("Hz160", (int)TriggerSource.BAND1_3_11, (int)FilterIDs.Hz160));
                list.Add(new SoundProSetupValue("Hz200", (int)TriggerSource.BAND1_3_12, (int)FilterIDs.Hz200));
                list.Add(new SoundProSetupValue("Hz250", (int)TriggerSource.BAND1_3_13, (int)FilterIDs.Hz250));
                list.Add(new SoundProSetupValue("Hz315", (int)TriggerSource.BAND1_3_14, (int)FilterIDs.Hz315));
                list.Add(new SoundProSetupValue("Hz400", (int)TriggerSource.BAND1_3_15, (int)FilterIDs.Hz400));
                list.Add(new SoundProSetupValue("Hz500", (int)TriggerSource.BAND1_3_16, (int)FilterIDs.Hz500));
                list.Add(new SoundProSetupValue("Hz630", (int)TriggerSource.BAND1_3_17, (int)FilterIDs.Hz630));
                list.Add(new SoundProSetupValue("Hz800", (int)TriggerSource.BAND1_3_18, (int)FilterIDs.Hz800));
                list.Add(new SoundProSetupValue("Hz1000", (int)TriggerSource.BAND1_3_19, (int)FilterIDs.Hz1000));
                list.Add(new SoundProSetupValue("Hz1250", (int)TriggerSource.BAND1_3_20, (int)FilterIDs.Hz1250));
                list.Add(new SoundProSetupValue("Hz1600", (int)TriggerSource.BAND1_3_21, (int)FilterIDs.Hz1600));
                list.Add(new SoundProSetupValue("Hz2000", (int)TriggerSource.BAND1_3_22, (int)FilterIDs.Hz2000));
                list.Add(new SoundProSetupValue("Hz2500", (int)TriggerSource.BAND1_3_23, (int)FilterIDs.Hz2500));
                list.Add(new SoundProSetupValue("Hz3150", (int)TriggerSource.BAND1_3_24, (int)FilterIDs.Hz3150));
                list.Add(new SoundProSetupValue("Hz4000", (int)TriggerSource.BAND1_3_25, (int)FilterIDs.Hz4000));
                list.Add(new SoundProSetupValue("Hz5000", (int)TriggerSource.BAND1_3_26, (int)FilterIDs.Hz5000));
                list.Add(new SoundProSetupValue("Hz6300", (int)TriggerSource.BAND1_3_27, (int)FilterIDs.Hz6300));
                list.Add(new SoundProSetupValue("Hz8000", (int)TriggerSource.BAND1_3_28, (int)FilterIDs.Hz8000));
                list.Add(new SoundProSetupValue("Hz10000", (int)TriggerSource.BAND1_3_29, (int)FilterIDs.Hz10000));
                list.Add(new SoundProSetupValue("Hz12500", (int)TriggerSource.BAND1_3_30, (int)FilterIDs.Hz12500));
                list.Add(new SoundProSetupValue("Hz16000", (int)TriggerSource.BAND1_3_31, (int)FilterIDs.Hz16000));
                list.Add(new SoundProSetupValue("Hz20000", (int)TriggerSource.BAND1_3_32, (int)FilterIDs.Hz20000));
            }
            return list;
        }

        /// <summary>
        /// Three curve modes, each using the SoundCurveModeIDs name as its display key, an
        /// SPSetupFile.SPSoundCurveMode file flag and the SoundCurveModeIDs value as its database
        /// ID.
        /// </summary>
        public SoundProSetupValues GetAvailableSoundCurveModes()
        {
            return new SoundProSetupValues()
            {
                new SoundProSetupValue(SoundCurveModeIDs.Off.ToString(), (int)SPSetupFile.SPSoundCurveMode.OFF, (int)SoundCurveModeIDs.Off),
                new SoundProSetupValue(SoundCurveModeIDs.Survey.ToString(), (int)SPSetupFile.SPSoundCurveMode.Survey, (int)SoundCurveModeIDs.Survey),
                new SoundProSetupValue(SoundCurveModeIDs.Evaluation.ToString(), (int)SPSetupFile.SPSoundCurveMode.Evaluation, (int)SoundCurveModeIDs.Evaluation)
            };
        }

        /// <summary>
        /// Turns every row of the built-in curve-type table into a SoundProSoundCurve, keeping the
        /// row order NC, PNC, NCB, NR, RC, Capture, ANSI AM, OSHA AM.
        /// </summary>
        public SoundProSoundCurve[] GetAvailableSoundCurveTypes()
        {
            DataTable soundCurveTypes = GetAllSoundCurveTypes();
            ArrayList availableSoundCurveTypes = new ArrayList();
            foreach (DataRow dr in soundCurveTypes.Rows)
            {
                SoundProSoundCurve sc = new SoundProSoundCurve();
                // Columns are read by name, so a change to the column order in
                // GetAllSoundCurveTypes leaves this mapping intact. The locale-name column is not
                // read here.
                sc.DatabaseID = Convert.ToInt32(dr["SoundCurveTypeID"]);
                sc.Base = Convert.ToInt32(dr["Base"]);
                sc.Count = Convert.ToInt32(dr["Count"]);
                sc.Increment = Convert.ToInt32(dr["Increment"]);
                sc.Name = Convert.ToString(dr["SoundCurveTypeName"]);

                availableSoundCurveTypes.Add(sc);

            }
            // Returning a new empty array when there are no rows lets callers loop without a null
            // check.
            if (availableSoundCurveTypes.Count == 0)
                return new SoundProSoundCurve[0];
            else
                return (SoundProSoundCurve[])availableSoundCurveTypes.ToArray(typeof(SoundProSoundCurve));
        }
        /// <summary>
        /// Builds an in-memory table in place of a query; each object array fills the columns
        /// positionally in the order they are added below: ID, name, locale name, Increment, Count,
        /// Base.
        /// </summary>
        private DataTable GetAllSoundCurveTypes()
        {
            DataTable soundCurveTypes = new DataTable();
            // Traced positionally, the NC row gives Increment 1, Count 56 and Base 15, and the
            // Capture row gives Increment 4, Count 1 and Base 1. The two AM rows carry -1 in all
            // three numeric columns and use spaced names instead of enum names.
            object[] col0 = new object[] { (int)SoundCurveTypeIDs.NC, SoundCurveTypeIDs.NC.ToString(), "NC", 1, 56, 15 };
            object[] col1 = new object[] { (int)SoundCurveTypeIDs.PNC, SoundCurveTypeIDs.PNC.ToString(), "PNC", 1, 51, 15 };
            object[] col2 = new object[] { (int)SoundCurveTypeIDs.NCB, SoundCurveTypeIDs.NCB.ToString(), "NCB", 1, 56, 10 };
            object[] col3 = new object[] { (int)SoundCurveTypeIDs.NR, SoundCurveTypeIDs.NR.ToString(), "NR", 1, 131, 0 };
            object[] col4 = new object[] { (int)SoundCurveTypeIDs.RC, SoundCurveTypeIDs.RC.ToString(), "RC", 1, 66, 0 };
            object[] col5 = new object[] { (int)SoundCurveTypeIDs.Capture, SoundCurveTypeIDs.Capture.ToString(),"Capture", 4, 1, 1 };
            object[] col6 = new object[] { (int)SoundCurveTypeIDs.AudiometricANSI, "ANSI AM", "ANSI AM", -1, -1, -1 };
            object[] col7 = new object[] { (int)SoundCurveTypeIDs.AudiometricOSHA, "OSHA AM", "OSHA AM", -1, -1, -1 };
            soundCurveTypes.Columns.Add(new DataColumn("SoundCurveTypeID", typeof(Int32)));
            soundCurveTypes.Columns.Add(new DataColumn("SoundCurveTypeName", typeof(String)));
            soundCurveTypes.Columns.Add(new DataColumn("SoundCurveTypeNameLocale", typeof(String)));
            soundCurveTypes.Columns.Add(new DataColumn("Increment", typeof(Int32)));
            soundCurveTypes.Columns.Add(new DataColumn("Count", typeof(Int32)));
            soundCurveTypes.Columns.Add(new DataColumn("Base", typeof(Int32)));
            soundCurveTypes.Rows.Add(col0);
            soundCurveTypes.Rows.Add(col1);
            soundCurveTypes.Rows.Add(col2);
            soundCurveTypes.Rows.Add(col3);
            soundCurveTypes.Rows.Add(col4);
            soundCurveTypes.Rows.Add(col5);
            soundCurveTypes.Rows.Add(col6);
            soundCurveTypes.Rows.Add(col7);
            return soundCurveTypes;
        }

        /// <summary>
        /// Maps each method row to a file flag: Tangency becomes
        /// SPSetupFile.SPSoundCurveMethod.Universal and ANSI_S12_2 keeps its own name. The result
        /// holds both rows in table order.
        /// </summary>
        public SoundProSetupValues GetAvailableSoundCurveMethods(int SoundCurveTypeID)
        {
            SoundProSetupValues availableSoundCurveMethods = new SoundProSetupValues();
            DataTable soundCurveMethods = GetAllSoundCurveMethods(SoundCurveTypeID);
            foreach (DataRow dr in soundCurveMethods.Rows)
            {
                // Stays -1 for any method ID the switch does not list, and such rows are dropped
                // by the check below instead of reaching the list with no file flag.
                int localID = -1;
                switch ((SoundCurveMethodIDs)(dr["SoundCurveMethodID"]))
                {
                    case SoundCurveMethodIDs.Tangency:
                        localID = (int)SPSetupFile.SPSoundCurveMethod.Tangency;
                        break;
                    case SoundCurveMethodIDs.ANSI_S12_2:
                        localID = (int)SPSetupFile.SPSoundCurveMethod.ANSI_S12_2;
                        break;
                }
                if (localID != -1)
                {
                    availableSoundCurveMethods.Add(new SoundProSetupValue(Convert.ToString(dr["SoundCurveMethodName"]), localID, Convert.ToInt32(dr["SoundCurveMethodID"])));
                }
            }
            return availableSoundCurveMethods;
        }

        /// <summary>
        /// Builds the same two rows, Tangency and ANSI S12.2, on every call; the ID column is typed
        /// Int32, which lets the caller cast each cell straight to SoundCurveMethodIDs.
        /// </summary>
        private DataTable GetAllSoundCurveMethods(int type)
        {
            DataTable soundCurveMethods = new DataTable();
            object[] col0 = new object[] { (int)SoundCurveMethodIDs.Tangency, SoundCurveMethodIDs.Tangency.ToString(), "Tangency" };
            object[] col1 = new object[] { (int)SoundCurveMethodIDs.ANSI_S12_2, "ANSI S12.2", "ANSI S12.2" };
            soundCurveMethods.Columns.Add(new DataColumn("SoundCurveMethodID", typeof(Int32)));
            soundCurveMethods.Columns.Add(new DataColumn("SoundCurveMethodName", typeof(String)));
            soundCurveMethods.Columns.Add(new DataColumn("SoundCurveMethodNameLocale", typeof(String)));
            soundCurveMethods.Rows.Add(col0);
            soundCurveMethods.Rows.Add(col1);
            return soundCurveMethods;
        }

        /// <summary>
        /// Writes one element named "_" + meter + "_" + parameter whose text is the value's
        /// ToString; GetProfileMeterParameter rebuilds the same tag to read it back.
        /// </summary>
        public void SaveProfileMeterParameter(XmlWriter writer, Object meterId, Object ParameterID, Object ParameterValue)
        {
            // The leading underscore keeps the tag a legal XML name, because a meter or parameter
            // that renders as a number would otherwise start the name with a digit.
            writer.WriteStartElement("_" + meterId.ToString() + "_" + ParameterID.ToString());
            writer.WriteString(ParameterValue.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Profile-wide counterpart of SaveProfileMeterParameter: the tag is "_" + parameter with
        /// no meter part, and GetProfileParameter reads it back.
        /// </summary>
        public void SaveProfileParameter(XmlWriter writer, Object ParameterID, Object ParameterValue)
        {
            writer.WriteStartElement("_" + ParameterID.ToString());
            writer.WriteString(ParameterValue.ToString());
            writer.WriteEndElement();
        }
        /// <summary>
        /// Loads the whole file and returns the first element for one meter's logged measurement,
        /// or null when no such element exists. The tag is built from the MeasurementIDs name of
        /// the entry's DatabaseID, so it matches what SaveProfileLoggedMeasurement wrote for the
        /// same meter and ID.
        /// </summary>
        public XmlNode GetProfileMeterLogMeasurement(string filename, SoundProMeter meterId, SoundProDataLogMeasurement measurementId)
        {
            XmlDocument xmlDoc = new XmlDocument();
            XmlNodeList xmlList;
            // Every reader builds the path the same way: setups folder, then the configured
            // subfolder, then a backslash, then the file name and ".xml". A missing file makes
            // XmlDocument.Load throw.
            string fPath = System.IO.Path.Combine(Settings.Default.GetSavedSetupsFolder(), ConfigurationRootDirectoryName);
            fPath += "\\" + filename + fileSuffix;
            xmlDoc.Load(fPath);
            // A meter value of -1 selects a tag without a meter part, "_" + measurement; any other
            // meter value gives "_" + meter + "_" + measurement.
            if (Convert.ToInt16(meterId) == -1)
                xmlList = xmlDoc.GetElementsByTagName("_" + ((MeasurementIDs)measurementId.DatabaseID).ToString());
            else
                xmlList = xmlDoc.GetElementsByTagName("_" + meterId.ToString() + "_" + ((MeasurementIDs)measurementId.DatabaseID).ToString());

            // Item(0) returns null when the tag does not occur, and only the first match counts if
            // a tag is written twice.
            return xmlList.Item(0);
        }


        /// <summary>
        /// Reads the text of the first "_meter_parameter" element as a string; callers convert it
        /// themselves, since the value was stored through ToString.
        /// </summary>
        public Object GetProfileMeterParameter(string filename, SoundProMeter meterId, ParameterIDs parameterId)
        {
            XmlDocument xmlDoc = new XmlDocument();
            string fPath = System.IO.Path.Combine(Settings.Default.GetSavedSetupsFolder(), ConfigurationRootDirectoryName);
            fPath += "\\" + filename + fileSuffix;
            xmlDoc.Load(fPath);
            XmlNodeList xmlList = xmlDoc.GetElementsByTagName("_" + meterId.ToString() + "_" + parameterId.ToString());
            // When the element is missing, Item(0) is null and reading InnerText throws a
            // NullReferenceException, so callers must only ask for parameters that were saved.
            return xmlList.Item(0).InnerText;
        }

        /// <summary>
        /// Profile-wide read of the "_" + parameter element written by SaveProfileParameter, with
        /// the same exception when the element is absent.
        /// </summary>
        public Object GetProfileParameter(string filename,ParameterIDs Id)
        {
            XmlDocument xmlDoc = new XmlDocument();
            string fPath = System.IO.Path.Combine(Settings.Default.GetSavedSetupsFolder(), ConfigurationRootDirectoryName);
            fPath += "\\" + filename + fileSuffix;
            xmlDoc.Load(fPath);
            XmlNodeList xmlList = xmlDoc.GetElementsByTagName("_" + Id.ToString());
            return xmlList.Item(0).InnerText;

          
        }

        /// <summary>
        /// Reads one meter's logged measurements back from the file and rebuilds them as setup
        /// values that carry only a DatabaseID and, when stored, a parameter; a meter value other
        /// than 1 or 2 yields an empty array.
        /// </summary>
        public SoundProSetupValue[] GetChannelLoggedMeasurements(string fileName, SoundProMeter Meter)
        {
            ArrayList availableLoggedMeasurements = new ArrayList();
            DataSet ds = GetProfileLoggedMeasurements(fileName, ProfileID, Convert.ToInt32(Meter));
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                SoundProSetupValue availableLoggedMeasurement = new SoundProSetupValue();
                // The MeasurementID column holds the enum name, because the writers concatenate
                // the enum into the record, so Enum.Parse turns it back into the numeric ID. A
                // record whose second field is "NULL" or an unknown name throws here.
                availableLoggedMeasurement.DatabaseID = Convert.ToInt32(Enum.Parse(typeof(MeasurementIDs), dr["MeasurementID"].ToString()));
                // Only records written by the int overload of SaveProfileLoggedMeasurement have a
                // fifth field; four-field records leave this column DBNull and the value unset.
                // When present it stays a string.
                if (dr["MeasurementParameter"] != DBNull.Value && dr["MeasurementParameter"] != null)
                    availableLoggedMeasurement.Value = dr["MeasurementParameter"];
                availableLoggedMeasurements.Add(availableLoggedMeasurement);
            }
            // An empty result becomes a zero-length array rather than null, which keeps callers'
            // loops simple.
            if (availableLoggedMeasurements.Count == 0)
                return new SoundProSetupValue[0];
            else
                return (SoundProSetupValue[])availableLoggedMeasurements.ToArray(Type.GetType("MIREVEX.SoundProModule.Setup.SoundProSetupValue"));
        }


        /// <summary>
        /// Reads the element of each entry of GetAvailableLoggedMeasurements that the file holds for
        /// the meter and spreads each record's comma-separated fields across five untyped string
        /// columns by position.
        /// </summary>
        private DataSet GetProfileLoggedMeasurements(string fileName, int id, int meter)
        {
            XmlDocument xmlDoc = new XmlDocument();
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();

            // Field positions match the writers: profile ID, measurement name, meter, filter value
            // (or the text NULL), then the optional measurement parameter.
            DataColumn col0 = new DataColumn("ProfileID");
            DataColumn col1 = new DataColumn("MeasurementID");
            DataColumn col2 = new DataColumn("MeterNumber");
            DataColumn col3 = new DataColumn("FilterID");
            DataColumn col4 = new DataColumn("MeasurementParameter");

            dt.Columns.Add(col0);
            dt.Columns.Add(col1);
            dt.Columns.Add(col2);
            dt.Columns.Add(col3);
            dt.Columns.Add(col4);

            // Only meters 1 and 2 are read; meter 1 walks the seven-entry list and meter 2 the
            // four-entry list, so any other meter leaves the table empty.
            if (meter == 1)
            {
                SoundProDataLogMeasurement[] loggedMeasurements = GetAvailableLoggedMeasurements(true);
                #region MeterOneLogged
                foreach (SoundProDataLogMeasurement lm in loggedMeasurements)
                {
                    DataRow dr = dt.NewRow();
                    int index = 0;
                    // Every entry reloads the whole file through GetProfileMeterLogMeasurement, so
                    // meter 1 parses the file seven times. A measurement the file does not hold
                    // gives a null node and adds no row.
                    XmlNode xmlList = GetProfileMeterLogMeasurement(fileName, (SoundProMeter)meter, lm);
                    if (xmlList != null)
                    {
                        // A record such as "0,Peak,M,NULL,10" fills ProfileID, MeasurementID,
                        // MeterNumber, FilterID and MeasurementParameter in turn; a record with
                        // more than five fields would run past the last column and throw.
                        string[] headerContents = xmlList.InnerText.Split(',');
                        foreach (string val in headerContents)
                        {
                            dr[index++] = val;
                        }
                        dt.Rows.Add(dr);
                    }
                }
                #endregion
            }
            else if(meter == 2)
            {
                SoundProDataLogMeasurement[] loggedMeasurements = GetAvailableLoggedMeasurements(false);
                #region MeterTwoLogged
                foreach (SoundProDataLogMeasurement lm in loggedMeasurements)
                {
                    DataRow dr = dt.NewRow();
                    int index = 0;
                    XmlNode xmlList = GetProfileMeterLogMeasurement(fileName, (SoundProMeter)meter, lm);
                    if (xmlList != null)
                    {
                        string[] headerContents = xmlList.InnerText.Split(',');
                        foreach (string val in headerContents)
                        {
                            dr[index++] = val;
                        }
                        dt.Rows.Add(dr);
                    }
                }
                #endregion
            }
            // The table is added even when it has no rows, so callers can always use Tables[0].
            ds.Tables.Add(dt);

            return ds;
        }

        /// <summary>
        /// Writes one element per measurement for the meter, in array order, each record beginning
        /// with the current ProfileID.
        /// </summary>
        public void SetMeterLoggedMeasurements(XmlWriter writer, SoundProMeter Meter, SoundProSetupValue[] Measurements)
        {
            DeleteAllProfileLoggedMeasurements(ProfileID, Convert.ToInt32(Meter), null);
            foreach (SoundProSetupValue p in Measurements)
            {
                // A null Value routes to the private overload, because null cannot bind to int,
                // and its filter field is written as the text NULL. Any other value is converted
                // with Convert.ToInt32 and takes the int overload, which adds a fifth field, so a
                // non-numeric Value throws here.
                if (p.Value == null)
                    SaveProfileLoggedMeasurement(writer, ProfileID, Meter, (MeasurementIDs)p.DatabaseID, null);
                else
                    SaveProfileLoggedMeasurement(writer, ProfileID, Meter, 
                        (MeasurementIDs)p.DatabaseID, Convert.ToInt32(p.Value));
            }
        }

        private void DeleteAllProfileLoggedMeasurements(int id, int meter, Object val)
        {
        }

        /// <summary>
        /// Writes a four-field record: profile ID, measurement name, meter and the filter value
        /// rendered by CreateObjectSelStr.
        /// </summary>
        private void SaveProfileLoggedMeasurement(XmlWriter writer, int QS_ProfileID, SoundProMeter MeterNumber, MeasurementIDs MeasurementID, Object oFilterID)
        {
            string strFilterID = CreateObjectSelStr(oFilterID);

            writer.WriteStartElement("_" + MeterNumber.ToString() + "_" + MeasurementID.ToString());
            // With profile 3, measurement Max and a null filter, the text is "3,Max," + meter +
            // ",NULL", and the element name repeats the meter and measurement.
            writer.WriteString(QS_ProfileID + "," + MeasurementID + "," + MeterNumber + "," + strFilterID);
            writer.WriteEndElement();
        }

        /// <summary>
        /// Writes the five-field form used for parameterised measurements: profile ID, measurement
        /// name, meter, the literal NULL in the filter slot, then the parameter.
        /// </summary>
        public void SaveProfileLoggedMeasurement(XmlWriter writer, int QS_ProfileID, SoundProMeter MeterNumber, MeasurementIDs MeasurementID, int MeasurementParameter)
        {
            writer.WriteStartElement("_" + MeterNumber.ToString() + "_" + MeasurementID.ToString());
            // Keeping NULL in the fourth slot puts the parameter fifth, which is the
            // MeasurementParameter column on the read side.
            writer.WriteString(Convert.ToString(QS_ProfileID) + "," + Convert.ToString(MeasurementID) + "," + Convert.ToString(MeterNumber) + ",NULL," + Convert.ToString(MeasurementParameter));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Renders null or DBNull as the text NULL and any other value through its ToString, so a
        /// filter of 21 becomes "21".
        /// </summary>
        public string CreateObjectSelStr(Object ObjectIn)
        {
            string strObjectPhrase = "";
            if (ObjectIn == null || ObjectIn == DBNull.Value)
            {
                strObjectPhrase += "NULL";
            }
            else
                strObjectPhrase += ObjectIn;
            return strObjectPhrase;
        }


        /// <summary>
        /// Shortcut for profile-wide triggers: meter -1 and the start variant, so a Standard type
        /// looks for "_Standard_Start" and any other type for "_" + type.
        /// </summary>
        public ProfileTrigger GetTrigger(string filename, ProfileTriggerTypeIDs Type)
        {
            return GetTrigger(filename, Type, -1, true);
        }

        /// <summary>
        /// Returns a trigger filled from the first record matching the type, meter and start/stop
        /// choice, or null when the file has no such element.
        /// </summary>
        public ProfileTrigger GetTrigger(string fileName, ProfileTriggerTypeIDs Type, int MeterNumber, Boolean StartStop)
        {
            DataSet ds = GetProfileTrigger(fileName, Convert.ToInt32(Type), MeterNumber, StartStop);
            // GetProfileTrigger adds its table only when the element was found, so an absent
            // trigger yields no tables and this returns null.
            if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
            {
                ProfileTrigger trigger = new ProfileTrigger();
                DataRow dr = ds.Tables[0].Rows[0];
                // Every field is parsed from its string column, so a missing trailing field
                // becomes false or 0 instead of throwing.
                trigger.Enabled = GetBoolFromRow(dr, ProfileTriggerFields.Enabled.ToString());
                trigger.FilterID = GetIntFromRow(dr, ProfileTriggerFields.FilterID.ToString());
                trigger.IsLogicHigh = GetBoolFromRow(dr, ProfileTriggerFields.IsLogicHigh.ToString());
                trigger.IsRunPause = GetBoolFromRow(dr, ProfileTriggerFields.IsRunPause.ToString());
                trigger.LevelOff = GetIntFromRow(dr, ProfileTriggerFields.LevelOff.ToString());
                trigger.LevelOffEnabled = GetBoolFromRow(dr, ProfileTriggerFields.LevelOffEnabled.ToString());
                trigger.LevelOn = GetIntFromRow(dr, ProfileTriggerFields.LevelOn.ToString());
                trigger.LevelOnEnabled = GetBoolFromRow(dr, ProfileTriggerFields.LevelOnEnabled.ToString());
                trigger.MeterNumber = GetIntFromRow(dr, ProfileTriggerFields.MeterNumber.ToString());
                // The profile ID is read from the tenth field, which the full SaveProfileTrigger
                // overload fills with QS_ProfileID.
                trigger.ProfileID = GetIntFromRow(dr, ProfileTriggerFields.QS_ProfileID.ToString());
                // The trigger ID comes from the first field, which the full writer also fills with
                // QS_ProfileID, so after a round trip TriggerID equals the profile ID.
                trigger.TriggerID = GetIntFromRow(dr, ProfileTriggerFields.TriggerID.ToString());
                trigger.TriggerTypeID = GetIntFromRow(dr, ProfileTriggerFields.TriggerTypeID.ToString());
                trigger.FilterID2 = GetIntFromRow(dr, ProfileTriggerFields.FilterID2.ToString());
                trigger.CurveOn = GetIntFromRow(dr, ProfileTriggerFields.CurveOn.ToString());
                trigger.CurveOff = GetIntFromRow(dr, ProfileTriggerFields.CurveOff.ToString());
                trigger.DelayOnSeconds = GetIntFromRow(dr, ProfileTriggerFields.DelayOnSeconds.ToString());
                trigger.TimedRunSeconds = GetIntFromRow(dr, ProfileTriggerFields.TimedRunSeconds.ToString());
                trigger.TypeStart = GetBoolFromRow(dr, ProfileTriggerFields.TypeStartStop.ToString());
                trigger.Windowed = GetBoolFromRow(dr, ProfileTriggerFields.Windowed.ToString());
                return trigger;
            }
            else
                return null;
        }

        /// <summary>
        /// Objective: retrieve the Trigger data
        /// </summary>
        /// <returns>Containes Trigger data</returns>
        private DataSet GetProfileTrigger(string fileName, int type, int meternumber, Boolean startstop)
        {
            // Splits the matching trigger record into nineteen untyped columns whose order follows
            // the full SaveProfileTrigger overload, so the column list and that writer must change
            // together.
            Char[] sepArray = { ',' };
            DataSet ds = new DataSet();
            DataTable dt = new DataTable();

            DataColumn col0 = new DataColumn("TriggerID");
            DataColumn col1 = new DataColumn("IsRunPause");
            DataColumn col2 = new DataColumn("IsLogicHigh");
            DataColumn col3 = new DataColumn("Enabled");
            DataColumn col4 = new DataColumn("LevelOn");
            DataColumn col5 = new DataColumn("LevelOff");
            DataColumn col6 = new DataColumn("LevelOnEnabled");
            DataColumn col7 = new DataColumn("LevelOffEnabled");
            DataColumn col8 = new DataColumn("FilterID");
            DataColumn col9 = new DataColumn("QS_ProfileID");
            DataColumn col10 = new DataColumn("TriggerTypeID");
            DataColumn col11 = new DataColumn("MeterNumber");
            DataColumn col12 = new DataColumn("FilterID2");
            DataColumn col13 = new DataColumn("CurveOn");
            DataColumn col14 = new DataColumn("CurveOff");
            DataColumn col15 = new DataColumn("DelayOnSeconds");
            DataColumn col16 = new DataColumn("TimedRunSeconds");
            DataColumn col17 = new DataColumn("TypeStartStop");
            DataColumn col18 = new DataColumn("Windowed");

            dt.Columns.Add(col0);
            dt.Columns.Add(col1);
            dt.Columns.Add(col2);
            dt.Columns.Add(col3);
            dt.Columns.Add(col4);
            dt.Columns.Add(col5);
            dt.Columns.Add(col6);
            dt.Columns.Add(col7);
            dt.Columns.Add(col8);
            dt.Columns.Add(col9);
            dt.Columns.Add(col10);
            dt.Columns.Add(col11);
            dt.Columns.Add(col12);
            dt.Columns.Add(col13);
            dt.Columns.Add(col14);
            dt.Columns.Add(col15);
            dt.Columns.Add(col16);
            dt.Columns.Add(col17);
            dt.Columns.Add(col18);

            // Only one row is built, because only the first matching element is read.
            DataRow dr = dt.NewRow();
            int index = 0;
            XmlNode xmlList = GetProfileTriggerType(fileName, meternumber,(ProfileTriggerTypeIDs) type, startstop);
            // A missing element leaves the DataSet with no tables, which GetTrigger uses as its
            // not-found signal.
            if (xmlList != null)
            {
                string[] headerContents = xmlList.InnerText.Split(sepArray);
                foreach (string val in headerContents)
                {
                    dr[index++] = val;
                }
                dt.Rows.Add(dr);
                ds.Tables.Add(dt);
            }
            return ds;
        }

        public int DeleteTriggers()
        {
            return 0;
        }

        /// <summary>
        /// Writes the trigger with the full overload, always using this object's ProfileID rather
        /// than the trigger's own ProfileID.
        /// </summary>
        public void SetTrigger(XmlWriter writer, ProfileTrigger Trigger)
        {
            SaveProfileTrigger(writer,ProfileID, Trigger.IsRunPause,Trigger.IsLogicHigh,Trigger.Enabled,Trigger.LevelOn,Trigger.LevelOff, Trigger.LevelOnEnabled, Trigger.LevelOffEnabled, Trigger.FilterID, Trigger.TriggerTypeID, Trigger.MeterNumber, Trigger.FilterID2, Trigger.CurveOn, Trigger.CurveOff, Trigger.DelayOnSeconds, Trigger.TimedRunSeconds, Trigger.Windowed, Trigger.TypeStart);
        }

        /// <summary>
        /// Short form writing five fields under "_" + type + "_" + meter; GetProfileTrigger expects
        /// nineteen fields in a different order, so records from this form do not line up with its
        /// columns.
        /// </summary>
        public void SaveProfileTrigger(XmlWriter writer, int QS_ProfileID, int LevelOn, Boolean LevelOnEnabled, int TriggerTypeID, int MeterNumber)
        {
            writer.WriteStartElement("_" + ((ProfileTriggerTypeIDs)TriggerTypeID).ToString() + "_" + MeterNumber.ToString());
            writer.WriteString(Convert.ToString(QS_ProfileID) + "," + Convert.ToString(LevelOn) + "," + LevelOnEnabled.ToString() + "," + Convert.ToString(TriggerTypeID) + "," + Convert.ToString(MeterNumber));
            writer.WriteEndElement();
        }

        /// <summary>
        /// Twelve-field form under the same "_" + type + "_" + meter tag, with the same field order
        /// as the first eleven positions the reader expects but without the extended fields.
        /// </summary>
        public void SaveProfileTrigger(XmlWriter writer, int QS_ProfileID, Boolean IsRunPause, Boolean IsLogicHigh, Boolean Enabled, int LevelOn, int LevelOff, Boolean LevelOnEnabled, Boolean LevelOffEnabled, int FilterID, int TriggerTypeID, int MeterNumber)
        {
            writer.WriteStartElement("_" + ((ProfileTriggerTypeIDs)TriggerTypeID).ToString() + "_" + MeterNumber.ToString());
            writer.WriteString(Convert.ToString(QS_ProfileID) + "," + IsRunPause.ToString() + "," + IsLogicHigh.ToString() + "," + Enabled.ToString() + "," + Convert.ToString(LevelOn) + "," + Convert.ToString(LevelOff) + "," + LevelOnEnabled.ToString() + "," + LevelOffEnabled.ToString() + "," + Convert.ToString(FilterID) + "," + Convert.ToString(TriggerTypeID) + "," + Convert.ToString(MeterNumber));
            writer.WriteEndElement();

        }
        /// <summary>
        /// Full form whose nineteen fields match GetProfileTrigger's columns one for one; see the
        /// element-name rule below for how the tag is chosen.
        /// </summary>
        public void SaveProfileTrigger(XmlWriter writer, int QS_ProfileID, Boolean IsRunPause, Boolean IsLogicHigh, Boolean Enabled, int LevelOn, int LevelOff, Boolean LevelOnEnabled, Boolean LevelOffEnabled, int FilterID, int TriggerTypeID, int MeterNumber, int FilterID2, int CurveOn, int CurveOff, int DelayOnSeconds, int TimedRunSeconds, Boolean Windowed, Boolean TypeStartStop)
        {
            const string startElement = "_";

            // Timed, Curve and Extern triggers get one element named after the type alone; every
            // other type gets a Start or Stop suffix from TypeStartStop, so a Standard start
            // trigger is written as "_Standard_Start".
            if(TriggerTypeID==(int)ProfileTriggerTypeIDs.Delay||
               TriggerTypeID==(int)ProfileTriggerTypeIDs.Curve||
               TriggerTypeID==(int)ProfileTriggerTypeIDs.ExternalInput)
                writer.WriteStartElement(startElement + ((ProfileTriggerTypeIDs)TriggerTypeID).ToString());
            else
                writer.WriteStartElement(startElement + ((ProfileTriggerTypeIDs)TriggerTypeID).ToString() + "_" + (TypeStartStop ? "Start" : "Stop"));

            // QS_ProfileID fills both the first position, read as TriggerID, and the tenth, read
            // as QS_ProfileID. TypeStartStop comes before Windowed, matching the reader's last two
            // columns.
            writer.WriteString(
                Convert.ToString(QS_ProfileID) + "," +
                IsRunPause.ToString() + "," +
                IsLogicHigh.ToString() + "," +
                Enabled.ToString() + "," +
                Convert.ToString(LevelOn) + "," +
                Convert.ToString(LevelOff) + "," +
                LevelOnEnabled.ToString() + "," +
                LevelOffEnabled.ToString() + "," +
                Convert.ToString(FilterID) + "," +
                Convert.ToString(QS_ProfileID) + "," +
                Convert.ToString(TriggerTypeID) + "," +
                Convert.ToString(MeterNumber) + "," + 
                Convert.ToString(FilterID2) + "," + 
                Convert.ToString(CurveOn) + "," + 
                Convert.ToString(CurveOff) + "," + 
                Convert.ToString(DelayOnSeconds) + "," + 
                Convert.ToString(TimedRunSeconds) + "," + 
                TypeStartStop.ToString() + "," +
                Windowed.ToString());
            writer.WriteEndElement();
        }

        /// <summary>
        /// Chooses the tag to look up as SaveProfileTrigger writes it: the bare type name for Delay,
        /// Curve and ExternalInput triggers (with meter -1), the Start/Stop suffix for the others,
        /// and "_" + meter + "_" + type for any other meter. Returns the first match or null.
        /// </summary>
        public XmlNode GetProfileTriggerType(string filename, int meterNumber, ProfileTriggerTypeIDs type, Boolean startStop)
        {
            XmlDocument xmlDoc = new XmlDocument();
            string fPath = System.IO.Path.Combine(Settings.Default.GetSavedSetupsFolder(), ConfigurationRootDirectoryName);
            fPath += "\\" + filename + fileSuffix;
            xmlDoc.Load(fPath);
            XmlNodeList xmlList;
            if(type!=ProfileTriggerTypeIDs.Delay && type!=ProfileTriggerTypeIDs.Curve && type!=ProfileTriggerTypeIDs.ExternalInput)
                xmlList = xmlDoc.GetElementsByTagName("_" + type.ToString() + "_" + (startStop ? "Start" : "Stop"));
            else if (meterNumber == -1)
                xmlList = xmlDoc.GetElementsByTagName("_" + type.ToString());
            else
                xmlList = xmlDoc.GetElementsByTagName("_" + meterNumber.ToString() + "_" + type.ToString());

            return xmlList.Item(0);

        }


        /// <summary>
        /// Reads one timed auto-start entry, identified by type and index, from the element "_" +
        /// type + "_" + index; a missing element makes Item(0) null and the InnerText read throws.
        /// </summary>
        public ProfileAutoOn GetAutoOn(string filename, ProfileAutoOnTypeIDs profileAutoOnTypeIDs, int p)
        {
            Char[] sepArray = { ',' };

            ProfileAutoOn autoOn = new ProfileAutoOn(); 
            XmlDocument xmlDoc = new XmlDocument();
            string fPath = System.IO.Path.Combine(Settings.Default.GetSavedSetupsFolder(), ConfigurationRootDirectoryName);
            fPath += "\\" + filename + fileSuffix;
            xmlDoc.Load(fPath);
            // The tag matches SaveProfileAutoOn, which names the element from the type and the
            // Index, so a weekly entry at index 2 is read from "_Weekly_2".
            XmlNodeList xmlList = xmlDoc.GetElementsByTagName("_" + profileAutoOnTypeIDs.ToString() + "_" + p.ToString());
            string headerContents = xmlList.Item(0).InnerText;
            string[] contents = headerContents.Split(sepArray);
            // Field order is enabled flag, start time, duration, weekdays. A record whose first
            // field is empty, as written for a null enabled flag, makes Convert.ToBoolean throw.
            autoOn.Enabled = Convert.ToBoolean(contents[0]);

            // Daily and Weekly parse the start time with invariant culture, and the writer formats
            // it with en-US; both put the month before the day, so a date does not flip between
            // the two.
            if (profileAutoOnTypeIDs == ProfileAutoOnTypeIDs.Date)
            {
                autoOn.StartDate = Convert.ToDateTime(contents[1], System.Globalization.DateTimeFormatInfo.InvariantInfo);
                autoOn.Duration = Convert.ToInt32(contents[2]);
            }
            else if (profileAutoOnTypeIDs == ProfileAutoOnTypeIDs.DayOfWeek)
            {
                autoOn.StartDate = Convert.ToDateTime(contents[1], System.Globalization.DateTimeFormatInfo.InvariantInfo);
                autoOn.Duration = Convert.ToInt32(contents[2]);
                autoOn.WeekDays = Convert.ToInt32(contents[3]);
            }
            else if (profileAutoOnTypeIDs == ProfileAutoOnTypeIDs.TimedRun)
            {
                // Custom entries read only the duration from the third field and leave StartDate
                // and WeekDays at whatever ProfileAutoOn sets by default.
                autoOn.Duration = Convert.ToInt32(contents[2]);
            }
            // Type and index come from the arguments rather than the record, because the record
            // does not store them.
            autoOn.AutoOnTypeID = (int)profileAutoOnTypeIDs;
            autoOn.Index = p;
            return autoOn;
        }
        private DataSet GetProfileAutoOn(int id, int type, int index)
        {
            DataSet ds = new DataSet();
            return ds;
        }

        /// <summary>
        /// Writes the entry under its type and index so GetAutoOn can find it again with the same
        /// pair.
        /// </summary>
        public void SetAutoOn(XmlWriter writer, ProfileAutoOn AutoOn)
        {
            SaveProfileAutoOn(writer, AutoOn.Enabled, AutoOn.StartDate, AutoOn.Duration, AutoOn.WeekDays, AutoOn.Index, AutoOn.AutoOnTypeID);
        }

        /// <summary>
        /// p is the duration, p_2 the weekdays, p_3 the index used in the tag and p_4 the auto-on
        /// type ID, which is cast to ProfileAutoOnTypeIDs for its name.
        /// </summary>
        private void SaveProfileAutoOn(XmlWriter writer, bool? IsEnabled, object dateTime, int p, int p_2, int p_3, int p_4)
        {
            writer.WriteStartElement("_" + ((ProfileAutoOnTypeIDs)p_4).ToString() + "_" + p_3.ToString());
            // A DateTime start is formatted with en-US culture so that GetAutoOn's invariant parse
            // reads it back the same way on any machine. Any other object is written through its
            // own ToString, which GetAutoOn can then parse only if that text is a valid date.
            if(dateTime is DateTime)
                writer.WriteString(IsEnabled.ToString() + "," + ((DateTime)dateTime).ToString((System.IFormatProvider)System.Globalization.CultureInfo.CreateSpecificCulture("en-US")) + "," + p.ToString() + "," + p_2.ToString());
            else
                writer.WriteString(IsEnabled.ToString() + "," + dateTime.ToString() + "," + p.ToString() + "," + p_2.ToString());
            writer.WriteEndElement();

        }

        public SoundProSetupValue[] GetEnabledMeasurements()
        {
            ArrayList enabledMeasurements = new ArrayList();
            GetProfileEnabledMeasurement(ProfileID, Convert.ToInt32(SoundProMeter.MeterNone));
            if (enabledMeasurements.Count == 0)
                return new SoundProSetupValue[0];
            else
                return (SoundProSetupValue[])enabledMeasurements.ToArray(Type.GetType("Quest.QSPII.Products.SoundPro.Setup.SoundProSetupValue"));
        }

        private DataSet GetProfileEnabledMeasurement(int id, int meterType)
        {
            DataSet ds = new DataSet();
            return ds;
        }

        /// <summary>
        /// Writes one element per measurement, all with meter MeterNone and the current ProfileID,
        /// in array order.
        /// </summary>
        public void SetEnabledMeasurements(XmlWriter writer, SoundProSetupValue[] Measurements)
        {
            foreach (SoundProSetupValue p in Measurements)
                SaveProfileEnabledMeasurement(writer,ProfileID, Convert.ToInt32(SoundProMeter.MeterNone), p.DatabaseID);
        }

        /// <summary>
        /// The element name holds only the profile ID, so every enabled measurement in a profile
        /// shares the same tag, and a GetElementsByTagName read returns them all. The text is
        /// "profileID,measurementID,meter" with numeric IDs, for example "3,7,0".
        /// </summary>
        public void SaveProfileEnabledMeasurement(XmlWriter writer, int QS_ProfileID, int MeterNumber, int MeasurementID)
        {
            // The underscore keeps a numeric profile ID such as 3 from producing an illegal tag
            // name, as "_3".
            writer.WriteStartElement("_" + QS_ProfileID.ToString());
            writer.WriteString(QS_ProfileID + "," + MeasurementID + "," + MeterNumber);
            writer.WriteEndElement();

        }

        #endregion

        public int CreateProfile(String strName, Boolean bCanUserModify)
        {
            return 0;
        }

        public int CreateHiddenProfile()
        {
            return 0;
        }

        public void DeleteProfile()
        {
            
        }

        public void DeleteProfile(String strName)
        {
            
        }

        public void DeleteHiddenProfile()
        {
            
        }

        public void RenameProfile(String strName)
        {
            
        }

        public Boolean DoesProfileExist(String strName)
        {
            return false;
        }

        /// <summary>
        /// Set this before calling any Set or Save writer, because they stamp its value into every
        /// record they produce.
        /// </summary>
        public int ProfileID
        {
            get { return m_ProfileID; }
            set
            {
                m_ProfileID = value;
            }
        }
    }
}
