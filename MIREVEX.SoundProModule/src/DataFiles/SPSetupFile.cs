/*
 * Loads a fixed-size binary setup image for a two-meter sound level meter, checks its length and a
 * 16-bit byte-sum checksum, and exposes each setting as a typed property that reads or rewrites
 * bits inside the in-memory structure. Read and Write are the only members that touch storage.
 * Every property works purely on _SetupFile, so edits reach disk only when Write serializes the
 * structure and recomputes the checksum. Most flags are single bits, toggled by small get/set
 * helper pairs that OR a mask in or clear it with the mask's complement, leaving neighbouring bits
 * alone. Two version sources coexist: the _FileVersion field, and the version stored inside the
 * structure, which changes only on Read or Write. Curve criterion and evaluation properties route
 * through the current curve type, so the type must be set before them.
 */
using MIREVEX.Config;
using MIREVEX.SESObjectLibrary;
using System;

namespace MIREVEX.SoundProModule.DataFiles
{
    /// <summary>
    /// Holds one setup image in _SetupFile and relies on methods inherited from SPFile for opening,
    /// reading, writing and closing storage and for converting between byte arrays and the
    /// structure.
    /// </summary>
    public class SPSetupFile : SPFile
    {
        #region enums

        /// <summary>
        /// Only Filter11, Filter13, Speech, Reverb and SLM have their own stored code in the
        /// MeterMode property; FFT, Tonality and Audiometric are written as the SLM code and are
        /// never read back.
        /// </summary>
        public enum SPMeterMode
        {
            SLM,
            Filter11,
            Filter13,
            Reverb,
            Speech,
            FFT,
            Tonality,
            Audiometric
        }

        public enum SPLanguage
        {
            English,
            French,
            Spanish,
            Portuguese,
            Italian,
            German,
            Undetermined
        }

        /// <summary>
        /// WeightingMeter1 and WeightingMeter2 store these in the low three bits of a measurement
        /// parameter field, writing 3 for Flat, 2 for Z, 1 for C and 0 for A.
        /// </summary>
        public enum SPWeighting
        {
            Flat,
            Z,
            C,
            A
        }

        /// <summary>
        /// Kept in bits 5 to 7 of the same measurement parameter field as the weighting; any code
        /// other than impulse or slow is read back as Fast.
        /// </summary>
        public enum SPResponse
        {
            Impulse,
            Slow,
            Fast
        }

        /// <summary>
        /// ReverbMode never returns SLM, and assigning SLM leaves the stored mode bits exactly as
        /// they were.
        /// </summary>
        public enum SPReverbMode
        {
            SLM,
            SingleOctave,
            ThirdOctave
        }

        /// <summary>
        /// Stored in bits 3 to 5 of ReverbCfg; a pattern that matches neither method is read as
        /// Impulse.
        /// </summary>
        public enum SPReverbMethod
        {
            InterruptedNoise,
            Impulse
        }

        /// <summary>
        /// Stored in bits 6 and 7 of ReverbCfg; a pattern that matches neither averaging code is
        /// read as Measurement.
        /// </summary>
        public enum SPReverbAveraging
        {
            Measurement,
            Ensemble
        }

        /// <summary>
        /// AlarmMode derives this from the real-time clock status bits, and reports LevelTriggered
        /// whenever none of the weekday, timed-run or date bits is set.
        /// </summary>
        public enum SPAlarmMode
        {
            DaysOfWeek,
            Date,
            TimedRun,
            LevelTriggered
        }

        public enum SPLogMeasurement
        {
            Average,
            Peak,
            Max,
            Min,
            Ceiling,
            L1,
            L2,
            Filters
        }

        ///<summary>
        ///Sets the type of criterions to be used for the sound curve analysis
        ///</summary>
        public enum SPSoundCurveMode
        {
            OFF,
            /// <summary>
            /// Survey is stored as the INVESTIGATION raw code; SoundCurveMode translates between
            /// the two names in both directions.
            /// </summary>
            Survey,
            Evaluation
        }

        ///<summary>
        ///Enum with supported Sound Curve Methods
        ///</summary>
        public enum SPSoundCurveMethod
        {
            Tangency,       // Defines whether to use tangency as an evaluation algorhitm
            ANSI_S12_2      // Defines whether to use ANSI S12.2 as an evaluation algorhitm
        }

        ///<summary>
        ///Enum with supported Sound Curve Reference Contours
        ///</summary>
        public enum SPSoundCurveType
        {
            NC,                 // Noise criteria
            PNC,                // Preffered noise criteria
            NCB,                // B-weighted noise criteria
            NR,                 // Noise rating
            RC,                 // Worchester's room criterion
            Capture,
            AudiometricANSI,    // ANSI S3.1 medium ambient noise levels for audiometric testing rooms
            AudiometricOSHA     // OSHA work total level for noise
        }

        #endregion // enums
        #region constants

        /// <summary>
        /// Written into the header on every Write; Read never compares the loaded file type against
        /// it.
        /// </summary>
        private const ushort FILE_TYPE = 1;
        /// <summary>
        /// Used by the constructor and by UseLatestFileVersion; the version tests in this class
        /// that use the literal 5 compare against the same number.
        /// </summary>
        private const ushort DEFAULT_FILE_VERSION = 5;

        #endregion // constants
        #region data members

        /// <summary>
        /// The whole setup image. Every property reads or edits it in memory, Read replaces it with
        /// the loaded bytes, and Write serializes it back to storage.
        /// </summary>
        private SetupFile _SetupFile;
        /// <summary>
        /// Version used by Write and by several version checks. It can differ from the version
        /// stored inside _SetupFile until the next Read or Write brings the two into line.
        /// </summary>
        private int _FileVersion;

        #endregion // data members
        #region constructors

        /// <summary>
        /// Starts with a fresh structure and version 5, so properties can be set and written
        /// without a prior Read.
        /// </summary>
        public SPSetupFile()
        {
            _SetupFile = new SetupFile();
            _FileVersion = DEFAULT_FILE_VERSION;
        }

        #endregion // constructors
        #region serialization methods

        /// <summary>
        /// Loads the image and throws unless its length equals the marshalled size of SetupFile and
        /// the stored checksum matches a byte sum; on success _FileVersion takes the version found
        /// in the file.
        /// </summary>
        public void Read()
        {
            try
            {
                // Opened with false here and with true in Write; the finally block calls CloseFile
                // on every path, including when OpenFile itself throws.
                OpenFile(false);
                byte[] bytes = ReadFile();

                // Any length other than the exact marshalled size is refused before conversion, so
                // a truncated or padded file never reaches CopyBytesToStructure.
                if (bytes.Length != System.Runtime.InteropServices.Marshal.SizeOf(typeof(SetupFile)))
                {
                    // Thrown before any field is assigned, so _SetupFile and _FileVersion keep
                    // their earlier contents on a size mismatch.
                    throw new Exception("Invalid file size");
                }

                // _SetupFile is replaced here, before the checksum test, so a file that then fails
                // the checksum still leaves its contents in the structure while _FileVersion keeps
                // its previous value.
                _SetupFile = (SetupFile)CopyBytesToStructure(ref bytes, 0, typeof(SetupFile));

                // compute checksum
                int computedChecksum = 0;
                // Adds every byte as an unsigned value except the last two, the size of a UInt16,
                // which is the span the stored checksum is taken to hold; e.g. a body of 10, 20,
                // 30, 40 sums to 100, so the stored checksum must read 100.
                for (int i = 0; i < bytes.Length - System.Runtime.InteropServices.Marshal.SizeOf(typeof(UInt16)); i++)
                    computedChecksum += bytes[i];

                // Convert.ToUInt16 keeps this comparison exact only while the sum fits in 16 bits;
                // a sum above 65535 makes it throw OverflowException instead of wrapping round.
                if (_SetupFile.Checksum.LittleEndian != Convert.ToUInt16(computedChecksum))
                {
                    // The message carries both the computed and the stored sum, and the finally
                    // block still closes the file after this throw.
                    throw new Exception("Invalid checksum!" + "\r\n" +
                        "Expected: " + Convert.ToString(computedChecksum) + "\r\n" +
                        "Received: " + Convert.ToString(_SetupFile.Checksum.LittleEndian));
                }

                // Reached only after both checks pass, so version-dependent properties afterwards
                // follow the file that was actually loaded.
                _FileVersion = _SetupFile.FileVersion.LittleEndian;
            }
            finally
            {
                CloseFile();
            }
        }

        /// <summary>
        /// Stamps the header, clears four offset fields, sums the serialized bytes, stores that
        /// sum, then serializes again so the written bytes carry the checksum.
        /// </summary>
        public void Write()
        {
            try
            {
                // initialize SetupFile
                _SetupFile.FileType.LittleEndian = FILE_TYPE;
                // The structure's own version follows _FileVersion only here, so checks that read
                // _SetupFile.FileVersion see a changed FileVersion property only after a Write or
                // a Read.
                _SetupFile.FileVersion.LittleEndian = _FileVersion;

                // These four offsets are always zero in a written setup, whatever values the
                // loaded file held.
                _SetupFile.Data.OffsetLoggingDefinition.LittleEndian = 0;
                _SetupFile.Data.OffsetMeterHistory.LittleEndian = 0;
                _SetupFile.Data.OffsetSessionStart.LittleEndian = 0;
                _SetupFile.Data.OffsetStudyOne.LittleEndian = 0;

                // compute checksum
                byte[] bytearray = CopyStructureToBytes(_SetupFile, typeof(SetupFile));
                // Same sum as in Read, skipping the final two bytes, so whatever the checksum
                // field holds before this point has no effect on the result.
                int checksum = 0;
                for (int i = 0; i < (bytearray.Length - System.Runtime.InteropServices.Marshal.SizeOf(typeof(UInt16))); i++)
                    checksum += bytearray[i];

                // write structure with updated checksum
                _SetupFile.Checksum.LittleEndian = Convert.ToUInt16(checksum);
                // A second serialization is needed because bytearray was produced before the
                // checksum was stored; writing the first array would put the old checksum on disk.
                bytearray = CopyStructureToBytes(_SetupFile, typeof(SetupFile));

                // write file to storage
                OpenFile(true);
                // Storage is opened only after the final bytes exist, so a failure in conversion
                // or in the checksum step never opens it.
                WriteFile(bytearray);
                CloseFile();
            }
            finally
            {
                // Runs on every path, including when OpenFile or WriteFile throws.
                CloseFile();
            }
        }

        #endregion // serialization methods
        #region properties

        /// <summary>
        /// Gets/sets the file version used in this SoundPro file object
        /// This should only be used be ioneers who know exactly what they are doing
        /// </summary>
        public int FileVersion
        {
            get { return _FileVersion; }
            // Only _FileVersion changes here; the version inside the structure stays as it was
            // until Write, e.g. setting 4 on a structure read as version 5 makes
            // DigIOExternalInputEnabled use 4 at once while the level-trigger properties still
            // treat the file as version 5.
            set { _FileVersion = value; }
        }

        /// <summary>
        /// Gets/sets the setup structure that this object encapsulates
        /// </summary>
        public SetupFileData Structure
        {
            set
            {
                // Replaces the whole data block at once; header fields and the checksum are
                // untouched here and are refreshed by Write. With no getter, the block can only be
                // inspected through the individual properties.
                _SetupFile.Data = value;
            }
        }

        // Data logging values
        private bool CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues Field)
        {
            // True when any bit of Field's mask is set in CommunityNoiseSetup; the enum value is
            // converted to int and used directly as that mask.
            return (!((_SetupFile.Data.CommunityNoiseSetup.LittleEndian &
                    Convert.ToInt32(Field)) == 0));
        }
        private void CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues Field, bool Value)
        {
            // Setting ORs the mask in and clearing ANDs with its complement, so all other bits
            // survive; e.g. 0b0101 with mask 0b0100 cleared becomes 0b0001, and setting an already
            // set bit changes nothing.
            if (Value)
            {
                _SetupFile.Data.CommunityNoiseSetup.LittleEndian |= Convert.ToInt32(Field);
            }
            else
            {
                _SetupFile.Data.CommunityNoiseSetup.LittleEndian &= ~Convert.ToInt32(Field);
            }
        }
        /// <summary>
        /// Gets/sets the community noise ln 1 value
        /// </summary>
        public bool CommunityNoiseLN1
        {
            // Each community noise flag maps to its own mask, so several of them can be enabled
            // together in the single CommunityNoiseSetup field.
            get
            {
                return CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues.LN1Enable);
            }
            set
            {
                CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues.LN1Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the community noise ln 2 value
        /// </summary>
        public bool CommunityNoiseLN2
        {
            get
            {
                return CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues.LN2Enable);
            }
            set
            {
                CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues.LN2Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the community noise ln 3 value
        /// </summary>
        public bool CommunityNoiseLN3
        {
            get
            {
                return CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues.LN3Enable);
            }
            set
            {
                CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues.LN3Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the community noise LN 4 value
        /// </summary>
        public bool CommunityNoiseLN4
        {
            get
            {
                return CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues.LN4Enable);
            }
            set
            {
                CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues.LN4Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the community noise ldn value
        /// </summary>
        public bool CommunityNoiseLDN
        {
            get
            {
                return CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues.LDNEnable);
            }
            set
            {
                CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues.LDNEnable, value);
            }
        }
        /// <summary>
        /// Gets/sets the community noise cnel value
        /// </summary>
        public bool CommunityNoiseCNEL
        {
            get
            {
                return CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues.CNELEnable);
            }
            set
            {

                CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues.CNELEnable, value);
            }
        }
        /// <summary>
        /// Gets/sets the community noise c minus a value
        /// </summary>
        public bool CommunityNoiseCMinusA
        {
            get
            {

                return CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues.CMinusAEnable);
            }
            set
            {

                CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues.CMinusAEnable, value);
            }
        }
        /// <summary>
        /// Gets/sets the community noise tak max 3 value
        /// </summary>
        public bool CommunityNoiseTakMax3
        {
            get
            {
                return CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues.TakMax3Enable);
            }
            set
            {
                CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues.TakMax3Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the community noise tak max 5 value
        /// </summary>
        public bool CommunityNoiseTakMax5
        {
            get
            {
                return CommunityNoiseGetHelper(SetupFileData.CommunityNoiseValues.TakMax5Enable);
            }
            set
            {
                CommunityNoiseSetHelper(SetupFileData.CommunityNoiseValues.TakMax5Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the exceedance level l1 value
        /// </summary>
        public int ExceedanceLevelL1
        {
            get
            {
                // The four exceedance levels are copied through unchanged; no range is enforced on
                // the int given.
                return _SetupFile.Data.ExceedanceLevel1.LittleEndian;
            }
            set
            {
                _SetupFile.Data.ExceedanceLevel1.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the exceedance level l2 value
        /// </summary>
        public int ExceedanceLevelL2
        {
            get
            {
                return _SetupFile.Data.ExceedanceLevel2.LittleEndian;
            }
            set
            {
                _SetupFile.Data.ExceedanceLevel2.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the exceedance level l3 value
        /// </summary>
        public int ExceedanceLevelL3
        {
            get
            {
                return _SetupFile.Data.ExceedanceLevel3.LittleEndian;
            }
            set
            {
                _SetupFile.Data.ExceedanceLevel3.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the exceedance level l4 value
        /// </summary>
        public int ExceedanceLevelL4
        {
            get
            {
                return _SetupFile.Data.ExceedanceLevel4.LittleEndian;
            }
            set
            {
                _SetupFile.Data.ExceedanceLevel4.LittleEndian = value;
            }
        }

        /// <summary>
        /// Gets/sets the weighting mode for meter 1
        /// </summary>
        public SPWeighting WeightingMeter1
        {
            get
            {
                // Only the low three bits hold the weighting. Any code not matched below,
                // including the A code itself, leaves the A default, so an unknown value reads as
                // A.
                int Mask = 7; // 00000111
                int MeasurementParameter = _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian;

                MeasurementParameter &= Mask;
                SPWeighting Weighting = SPWeighting.A;

                switch ((SetupFileData.MeasurementParameterValues)MeasurementParameter)
                {
                    case SetupFileData.MeasurementParameterValues.FlatWeighting:
                        Weighting = SPWeighting.Flat;
                        break;
                    case SetupFileData.MeasurementParameterValues.CWeighting:
                        Weighting = SPWeighting.C;
                        break;
                    case SetupFileData.MeasurementParameterValues.ZWeighting:
                        Weighting = SPWeighting.Z;
                        break;
                }

                return Weighting;
            }
            set
            {
                // 224 keeps bits 5 to 7, the response, and clears bits 0 to 4, so bits 3 and 4 are
                // zeroed along with the old weighting; e.g. 0xBB set to Z becomes 0xA0 | 2 = 0xA2.
                int TmpMeasParam = _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian & 224; //Starting Value 11100000


                // Codes written are Flat 3, A 0, C 1, Z 2; a value outside the enum matches no
                // branch and leaves the field unchanged.
                if (value == SPWeighting.Flat)
                    _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian = TmpMeasParam | 3;
                else if (value == SPWeighting.A)
                    _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian = TmpMeasParam | 0;
                else if (value == SPWeighting.C)
                    _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian = TmpMeasParam | 1;
                else if (value == SPWeighting.Z)
                    _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian = TmpMeasParam | 2;
            }
        }
        /// <summary>
        /// Gets/sets the weighting mode for meter 2
        /// </summary>
        public SPWeighting WeightingMeter2
        {
            get
            {
                // Same layout as meter 1 but read from Meter2MeasurementParameterValues; unknown
                // codes again read as A.
                int Mask = 7; // 00000111
                int MeasurementParameter = _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian;
                MeasurementParameter &= Mask;
                SPWeighting Weighting = SPWeighting.A;

                switch ((SetupFileData.MeasurementParameterValues)MeasurementParameter)
                {
                    case SetupFileData.MeasurementParameterValues.FlatWeighting:
                        Weighting = SPWeighting.Flat;
                        break;
                    case SetupFileData.MeasurementParameterValues.CWeighting:
                        Weighting = SPWeighting.C;
                        break;
                    case SetupFileData.MeasurementParameterValues.ZWeighting:
                        Weighting = SPWeighting.Z;
                        break;
                }

                return Weighting;
            }
            set
            {
                // As for meter 1, only bits 5 to 7 survive before the new weighting code is added,
                // so bits 3 and 4 are cleared here as well.
                int TmpMeasParam = _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian & 224; //Starting Value 11100000

                if (value == SPWeighting.Flat)
                    _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian = TmpMeasParam | 3;
                else if (value == SPWeighting.A)
                    _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian = TmpMeasParam | 0;
                else if (value == SPWeighting.C)
                    _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian = TmpMeasParam | 1;
                else if (value == SPWeighting.Z)
                    _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian = TmpMeasParam | 2;
            }
        }
        /// <summary>
        /// Gets/sets the response mode for meter 1
        /// </summary>
        public SPResponse ResponseMeter1
        {
            get
            {
                // The masked response is compared in place without shifting down, so only
                // MeasurementParameterValues constants lying within bits 5 to 7 can ever match.
                int Mask = 224; // 11100000
                int MeasurementParameter = _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian;
                MeasurementParameter &= Mask;


                // Fast is also the fallback, so an unexpected response pattern still yields a
                // valid enum value rather than an error.
                SPResponse Response = SPResponse.Fast;
                switch ((SetupFileData.MeasurementParameterValues)MeasurementParameter)
                {
                    case SetupFileData.MeasurementParameterValues.ImpulseResponse:
                        Response = SPResponse.Impulse;
                        break;
                    case SetupFileData.MeasurementParameterValues.SlowResponse:
                        Response = SPResponse.Slow;
                        break;
                }

                return Response;
            }
            set
            {
                // Mask 7 keeps only the weighting, so bits 3 and 4 are cleared here too; e.g. 0x1A
                // becomes 0x02 before the response constant is ORed in.
                int TmpMeasParam = _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian & 7; //Starting Value 00000111


                if (value == SPResponse.Fast)
                    _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian = TmpMeasParam | (int)SetupFileData.MeasurementParameterValues.FastResponse;
                else if (value == SPResponse.Impulse)
                    _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian = TmpMeasParam | (int)SetupFileData.MeasurementParameterValues.ImpulseResponse;
                else if (value == SPResponse.Slow)
                    _SetupFile.Data.Meter1MeasurementParameterValues.LittleEndian = TmpMeasParam | (int)SetupFileData.MeasurementParameterValues.SlowResponse;

            }
        }
        /// <summary>
        /// Gets/sets the response mode for meter 2
        /// </summary>
        public SPResponse ResponseMeter2
        {
            get
            {
                // Meter 2 decodes the same bits 5 to 7 from its own field, falling back to Fast in
                // the same way.
                int Mask = 224; // 11100000
                int MeasurementParameter = _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian;
                MeasurementParameter &= Mask;

                SPResponse Response = SPResponse.Fast;
                switch ((SetupFileData.MeasurementParameterValues)MeasurementParameter)
                {
                    case SetupFileData.MeasurementParameterValues.ImpulseResponse:
                        Response = SPResponse.Impulse;
                        break;
                    case SetupFileData.MeasurementParameterValues.SlowResponse:
                        Response = SPResponse.Slow;
                        break;
                }

                return Response;
            }
            set
            {
                // Keeps meter 2's weighting bits and replaces everything above them with the
                // chosen response constant.
                int TmpMeasParam = _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian & 7; //Starting Value 00000111


                if (value == SPResponse.Fast)
                    _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian = TmpMeasParam | (int)SetupFileData.MeasurementParameterValues.FastResponse;
                else if (value == SPResponse.Impulse)
                    _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian = TmpMeasParam | (int)SetupFileData.MeasurementParameterValues.ImpulseResponse;
                else if (value == SPResponse.Slow)
                    _SetupFile.Data.Meter2MeasurementParameterValues.LittleEndian = TmpMeasParam | (int)SetupFileData.MeasurementParameterValues.SlowResponse;
            }
        }

        /// <summary>
        /// The threshold value and its enable flag share ThresholdMeter1; the getter returns the
        /// value with the high bit left out.
        /// </summary>
        public int ParamMeter1Threshold
        {
            get
            {
                return _SetupFile.Data.ThresholdMeter1.LittleEndianNoHighBit;
            }
            set
            {
                // The flag is saved before the assignment and written back after it, so storing a
                // new threshold cannot change whether the threshold is enabled.
                bool HighBit = _SetupFile.Data.ThresholdMeter1.HighWordMSBit;
                _SetupFile.Data.ThresholdMeter1.LittleEndian = value;
                _SetupFile.Data.ThresholdMeter1.HighWordMSBit = HighBit;
            }
        }
        /// <summary>
        /// Inverted: a set high bit means disabled, so assigning true clears the bit and false sets
        /// it.
        /// </summary>
        public bool ParamMeter1ThresholdEnable
        {
            get
            {
                return !_SetupFile.Data.ThresholdMeter1.HighWordMSBit;
            }
            set
            {
                _SetupFile.Data.ThresholdMeter1.HighWordMSBit = !value;
            }
        }
        /// <summary>
        /// Exchange rate, criterion level, upper limit and projected time for meter 1 are stored
        /// unchanged, with no conversion or range check.
        /// </summary>
        public int ParamMeter1ExchangeRate
        {
            get
            {
                return _SetupFile.Data.ExchangeRateMeter1.LittleEndian;
            }
            set
            {
                _SetupFile.Data.ExchangeRateMeter1.LittleEndian = value;
            }
        }
        public int ParamMeter1CriterionLevel
        {
            get
            {
                return _SetupFile.Data.CriterionLevelMeter1.LittleEndian;
            }
            set
            {
                _SetupFile.Data.CriterionLevelMeter1.LittleEndian = value;
            }
        }
        public int ParamMeter1UpperLimit
        {
            get
            {
                return _SetupFile.Data.UpperLimitMeter1.LittleEndian;
            }
            set
            {
                _SetupFile.Data.UpperLimitMeter1.LittleEndian = value;
            }
        }
        public int ParamMeter1ProjectedTime
        {
            get
            {
                return _SetupFile.Data.ProjectionTimeMeter1.LittleEndian;
            }
            set
            {
                _SetupFile.Data.ProjectionTimeMeter1.LittleEndian = value;
            }
        }
        /// <summary>
        /// Mirrors the meter 1 threshold, keeping the enable bit of ThresholdMeter2 across
        /// assignments of a new value.
        /// </summary>
        public int ParamMeter2Threshold
        {
            get
            {
                return _SetupFile.Data.ThresholdMeter2.LittleEndianNoHighBit;
            }
            set
            {
                bool HighBit = _SetupFile.Data.ThresholdMeter2.HighWordMSBit;
                _SetupFile.Data.ThresholdMeter2.LittleEndian = value;
                _SetupFile.Data.ThresholdMeter2.HighWordMSBit = HighBit;
            }
        }
        /// <summary>
        /// Also inverted: the high bit set means the meter 2 threshold is off.
        /// </summary>
        public bool ParamMeter2ThresholdEnable
        {
            get
            {
                return !_SetupFile.Data.ThresholdMeter2.HighWordMSBit;
            }
            set
            {
                _SetupFile.Data.ThresholdMeter2.HighWordMSBit = !value;
            }
        }
        /// <summary>
        /// Meter 2 counterparts of the plain meter 1 parameters, each stored without conversion.
        /// </summary>
        public int ParamMeter2ExchangeRate
        {
            get
            {
                return _SetupFile.Data.ExchangeRateMeter2.LittleEndian;
            }
            set
            {
                _SetupFile.Data.ExchangeRateMeter2.LittleEndian = value;
            }
        }
        public int ParamMeter2CriterionLevel
        {
            get
            {
                return _SetupFile.Data.CriterionLevelMeter2.LittleEndian;
            }
            set
            {
                _SetupFile.Data.CriterionLevelMeter2.LittleEndian = value;
            }
        }
        public int ParamMeter2UpperLimit
        {
            get
            {
                return _SetupFile.Data.UpperLimitMeter2.LittleEndian;
            }
            set
            {
                _SetupFile.Data.UpperLimitMeter2.LittleEndian = value;
            }
        }
        public int ParamMeter2ProjectedTime
        {
            get
            {
                return _SetupFile.Data.ProjectionTimeMeter2.LittleEndian;
            }
            set
            {
                _SetupFile.Data.ProjectionTimeMeter2.LittleEndian = value;
            }
        }

        // Level triggered values
        private bool LevelTriggerGetHelper(SetupFileData.LevelTriggerRunStatusValues Field)
        {
            // Merges the low part with the upper part shifted up eight bits into one flag word,
            // e.g. 0x25 and 0x01 give 0x125. The upper part is used only when the version stored
            // in the structure is 5 or more; otherwise it counts as zero.
            int rawRunStatus = _SetupFile.Data.LevelTriggeredRunStatus.LittleEndian;
            int hiWord = (_SetupFile.FileVersion.LittleEndian >= 5)
                ? _SetupFile.Data.LevelTriggeredRunStatusHiWord.LittleEndian
                : 0;
            int rawRunStatus32 = rawRunStatus | (hiWord << 8);
            // Any overlap between the word and the mask counts as set.
            int result = (rawRunStatus32 & Convert.ToInt32(Field));

            return (!(result == 0));
        }
        private void LevelTriggerSetHelper(SetupFileData.LevelTriggerRunStatusValues Field, bool Value)
        {
            // Builds the same combined word as the getter, so flags held in either part are
            // preserved when one flag changes.
            int rawRunStatus = _SetupFile.Data.LevelTriggeredRunStatus.LittleEndian;
            int hiWord = (_SetupFile.FileVersion.LittleEndian >= 5)
                ? _SetupFile.Data.LevelTriggeredRunStatusHiWord.LittleEndian
                : 0;
            int runStatus32 = rawRunStatus | (hiWord << 8);

            if (Value)
            {
                runStatus32 |= Convert.ToInt32(Field);
            }
            else
            {
                runStatus32 &= ~Convert.ToInt32(Field);
            }

            // Splits the word back: the low eight bits go to LevelTriggeredRunStatus and the rest
            // to the upper field. Below version 5 the upper part is discarded, so flags whose mask
            // lies above bit 7 cannot be stored in such files.
            rawRunStatus = (runStatus32 & 255);
            hiWord = (runStatus32 >> 8);

            _SetupFile.Data.LevelTriggeredRunStatus.LittleEndian = rawRunStatus;
            if (_SetupFile.FileVersion.LittleEndian >= 5)
            {
                _SetupFile.Data.LevelTriggeredRunStatusHiWord.LittleEndian = hiWord;
            }
        }
        /// <summary>
        /// Gets/sets the meter 1 upper on bound level trigger
        /// </summary>
        public bool LvlTrigMeter1OnEnabled
        {
            // All the trigger flags below live in the combined run status word built by the
            // helpers above, so the same version rule applies to each of them.
            get
            {
                return LevelTriggerGetHelper(SetupFileData.LevelTriggerRunStatusValues.EnableMeter1ONLimit);
            }
            set
            {
                LevelTriggerSetHelper(SetupFileData.LevelTriggerRunStatusValues.EnableMeter1ONLimit, value);
            }
        }
        /// <summary>
        /// Gets/sets the meter 1 lower off bound level trigger
        /// </summary>
        public bool LvlTrigMeter1OffEnabled
        {
            get
            {
                return LevelTriggerGetHelper(SetupFileData.LevelTriggerRunStatusValues.EnableMeter1OFFLimit);
            }
            set
            {
                LevelTriggerSetHelper(SetupFileData.LevelTriggerRunStatusValues.EnableMeter1OFFLimit, value);
            }
        }
        /// <summary>
        /// Gets/sets the octave losses f2 band report trigger calculation
        /// </summary>
        public bool LvlTrigOctave11Applied
        {
            get
            {
                return LevelTriggerGetHelper(SetupFileData.LevelTriggerRunStatusValues.ApplyToF2Band);
            }
            set
            {
                LevelTriggerSetHelper(SetupFileData.LevelTriggerRunStatusValues.ApplyToF2Band, value);
            }
        }
        /// <summary>
        /// Gets/sets the octave losses 11 band report trigger calculation
        /// </summary>
        public bool LvlTrigOctave13Applied
        {
            get
            {
                return LevelTriggerGetHelper(SetupFileData.LevelTriggerRunStatusValues.ApplyToOctave13);
            }
            set
            {
                LevelTriggerSetHelper(SetupFileData.LevelTriggerRunStatusValues.ApplyToOctave13, value);
            }
        }
        /// <summary>
        /// Gets/sets the mode in which the meter is triggered
        /// </summary>
        public bool LvlTrigModeRunStop
        {
            get
            {
                return LevelTriggerGetHelper(SetupFileData.LevelTriggerRunStatusValues.LevelTriggerModeRunStop);
            }
            set
            {
                LevelTriggerSetHelper(SetupFileData.LevelTriggerRunStatusValues.LevelTriggerModeRunStop, value);
            }
        }
        /// <summary>
        /// Gets/sets the windowed 
        /// </summary>
        public bool LvlTrigWindowed
        {
            get
            {
                return LevelTriggerGetHelper(SetupFileData.LevelTriggerRunStatusValues.LevelTriggerWindowed);
            }
            set
            {
                LevelTriggerSetHelper(SetupFileData.LevelTriggerRunStatusValues.LevelTriggerWindowed, value);
            }
        }
        /// <summary>
        /// Gets/sets the meter 1 upper on limit trigger level
        /// </summary>
        public int LvlTrigMeter1OnLevel
        {
            // The on and off levels are separate fields; nothing here compares them with each
            // other or with the trigger flags.
            get
            {
                return _SetupFile.Data.Meter1OnLevel.LittleEndian;
            }
            set
            {
                _SetupFile.Data.Meter1OnLevel.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the meter 1 lower off limit trigger level
        /// </summary>
        public int LvlTrigMeter1OffLevel
        {
            get
            {
                return _SetupFile.Data.Meter1OffLevel.LittleEndian;
            }
            set
            {
                _SetupFile.Data.Meter1OffLevel.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the f2 band in octave to be triggered only applicable if lvl_trig_octave_11_applied is true
        /// </summary>
        public int LvlTrigOctave11
        {
            get
            {
                // Below firmware version v2_32, tested against _FileVersion rather than the
                // structure's version, the stored index is two less than the value exposed; e.g.
                // stored 3 reads as 5.
                int result = _SetupFile.Data.Octave11Number0To9.LittleEndian;
                
                if (_FileVersion < ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    result += 2;
                }

                return result;
            }
            set
            {
                // For older versions five TriggerSource values have no stored form and are dropped
                // silently, leaving the previous index in place; any other value is lowered by two
                // before storing, so it reads back unchanged.
                bool shouldSet = true;
                if (_FileVersion < ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    // The int is cast straight to TriggerSource, so the case labels compare
                    // numeric values and a number outside the enum simply falls to default.
                    switch((SetupFileData.TriggerSource)value)
                    {
                        case SetupFileData.TriggerSource.Meter1:
                        case SetupFileData.TriggerSource.Meter2:
                        case SetupFileData.TriggerSource.Curve:
                        case SetupFileData.TriggerSource.External:
                        case SetupFileData.TriggerSource.Timed:
                            shouldSet = false;
                            break;
                        default:
                            value -= 2;
                            break;
                    }
                }
  
                if (shouldSet)
                {
                    _SetupFile.Data.Octave11Number0To9.LittleEndian = value;
                }
            }
        }
        /// <summary>
        /// Gets/sets the octave band in octave to be triggered only applicable if lvl_trig_octave_13_applied is true
        /// </summary>
        public int LvlTrigOctave13
        {
            get
            {
                // The same offset of two applies to the 1/3 band number in files older than v2_32.
                int result = _SetupFile.Data.Octave13Number0To32.LittleEndian;

                if (_FileVersion < ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    result += 2;
                }

                return result;
            }
            set
            {
                bool shouldSet = true;

                if (_FileVersion < ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    // Uses the same five Filter_1_1 TriggerSource values as the 1/1 property to
                    // decide which assignments are dropped.
                    switch ((SetupFileData.TriggerSource)value)
                    {
                        case SetupFileData.TriggerSource.Meter1:
                        case SetupFileData.TriggerSource.Meter2:
                        case SetupFileData.TriggerSource.Curve:
                        case SetupFileData.TriggerSource.External:
                        case SetupFileData.TriggerSource.Timed:
                            shouldSet = false;
                            break;
                        default:
                            value -= 2;
                            break;
                    }
                }

                if (shouldSet)
                {
                    _SetupFile.Data.Octave13Number0To32.LittleEndian = value;
                }
            }
        }

        public int Meter1_ON_SelectedCurve
        {
            get
            {

                // Builds the combined run status word as the helpers do, then masks the curve
                // selection and shifts it down from bit 5.
                int firstByte = _SetupFile.Data.LevelTriggeredRunStatus.LittleEndian;
                int secondByte = ((_SetupFile.FileVersion.LittleEndian >= 5) ? _SetupFile.Data.LevelTriggeredRunStatusHiWord.LittleEndian  : 0);
                int data = firstByte | (secondByte << 8);

                data &= Convert.ToInt32( SetupFileData.LevelTriggerRunStatusValues.Meter1_ON_SelectedCurve);
                data >>= 5;

                return data; 
            }
            set
            {
                // Only values up to 3 pass, fitting a two-bit selection; larger values are ignored
                // without error.
                if (value <= 3)
                {
                    int firstByte = _SetupFile.Data.LevelTriggeredRunStatus.LittleEndian;
                    int secondByte = ((_SetupFile.FileVersion.LittleEndian >= 5) ? _SetupFile.Data.LevelTriggeredRunStatusHiWord.LittleEndian : 0);
                    int data = firstByte | (secondByte << 8);

                    // Clears the old selection with the mask's complement and inserts the new one
                    // shifted to bit 5, e.g. 2 becomes 0x40, keeping every other flag in the word.
                    data &= ~(Convert.ToInt32(SetupFileData.LevelTriggerRunStatusValues.Meter1_ON_SelectedCurve));
                    data |= (value << 5);

                    firstByte = data & 0xFF;
                    secondByte = data >> 8;

                    _SetupFile.Data.LevelTriggeredRunStatus.LittleEndian = firstByte;
                    // Same version rule as the helpers: the upper part is written only when the
                    // structure's version is 5 or more.
                    if (_SetupFile.FileVersion.LittleEndian >= 5)
                    {
                        _SetupFile.Data.LevelTriggeredRunStatusHiWord.LittleEndian = secondByte;
                    }
                }
                
            }
        }

        public int Meter1_OFF_SelectedCurve
        {
            get
            {

                // Like the ON selection but shifted by 7, so this field straddles the low and
                // upper parts of the combined word.
                int firstByte = _SetupFile.Data.LevelTriggeredRunStatus.LittleEndian;
                int secondByte = ((_SetupFile.FileVersion.LittleEndian >= 5) ? _SetupFile.Data.LevelTriggeredRunStatusHiWord.LittleEndian : 0);
                int data = firstByte | (secondByte << 8);

                data &= Convert.ToInt32(SetupFileData.LevelTriggerRunStatusValues.Meter1_OFF_SelectedCurve);
                data >>= 7;

                return data;
            }
            set
            {
                if (value <= 3)
                {
                    int firstByte = _SetupFile.Data.LevelTriggeredRunStatus.LittleEndian;
                    int secondByte = ((_SetupFile.FileVersion.LittleEndian >= 5) ? _SetupFile.Data.LevelTriggeredRunStatusHiWord.LittleEndian : 0);
                    int data = firstByte | (secondByte << 8);

                    data &= ~(Convert.ToInt32(SetupFileData.LevelTriggerRunStatusValues.Meter1_OFF_SelectedCurve));
                    // e.g. 3 becomes 0x180: bit 7 goes into the low part and bit 8 into the upper
                    // part, which is not written below version 5, so only the bit-7 half persists
                    // there.
                    data |= (value << 7);

                    firstByte = data & 0xFF;
                    secondByte = data >> 8;

                    _SetupFile.Data.LevelTriggeredRunStatus.LittleEndian = firstByte;
                    if (_SetupFile.FileVersion.LittleEndian >= 5)
                    {
                        _SetupFile.Data.LevelTriggeredRunStatusHiWord.LittleEndian = secondByte;
                    }
                }

            }
        }

        /// <summary>
        /// Gets/sets the length of the delay time to wait when in pre-trigger mode
        /// The value is measured in seconds
        /// </summary>
        public int DelayTimeSeconds
        {
            get
            {
                return _SetupFile.Data.DelayTimeSeconds.LittleEndian;
            }
            set
            {
                _SetupFile.Data.DelayTimeSeconds.LittleEndian = value;
            }
        }

        // Digital in/out values
        private bool DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues Field)
        {
            // Same mask test as the other helpers, applied to DigitalIOStatus.
            return (!((_SetupFile.Data.DigitalIOStatus.LittleEndian &
                    Convert.ToInt32(Field)) == 0));
        }
        private void DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues Field, bool Value)
        {
            // Sets or clears only the bits of Field, keeping all other digital I/O flags as they
            // were.
            if (Value)
            {
                _SetupFile.Data.DigitalIOStatus.LittleEndian |= Convert.ToInt32(Field);
            }
            else
            {
                _SetupFile.Data.DigitalIOStatus.LittleEndian &= ~Convert.ToInt32(Field);
            }
        }
        /// <summary>
        /// Gets/sets the external input enabled
        /// </summary>
        public bool DigIOExternalInputEnabled
        {
            get
            {
                // From version 5, judged by _FileVersion, the external input is reported as off
                // whatever the stored bit holds.
                if (FileVersion >= 5)
                {
                    return false;
                }
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.ExternalInputEnabled);
            }
            set
            {
                // For version 5 or later the assignment is ignored, so the stored bit keeps
                // whatever value it had in the file.
                if (FileVersion < 5)
                {
                    DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.ExternalInputEnabled, value);
                }
            }
        }
        /// <summary>
        /// A boolean value which defines whether the device is to be running or stopping when the external input is enabled
        /// </summary>
        public bool DigIOModeRunStop
        {
            // The remaining digital I/O flags have no version rule; each toggles its own bit in
            // DigitalIOStatus.
            get
            {
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.DigIOModeRunStop);
            }
            set
            {
                DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.DigIOModeRunStop, value);
            }
        }
        /// <summary>
        /// gets/sets the output one enabled
        /// </summary>
        public bool DigIOOutput1Enabled
        {
            get
            {
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.OutputOneEnabled);
            }
            set
            {
                DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.OutputOneEnabled, value);
            }
        }
        /// <summary>
        /// gets/sets the curve one enabled
        /// </summary>
        public bool DigIOCurve1Enabled
        {
            get
            {
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.Curve1Enabled);
            }
            set
            {
                DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.Curve1Enabled, value);
            }
        }
        /// <summary>
        /// gets/sets the output two enabled
        /// </summary>
        public bool DigIOOutput2Enabled
        {
            get
            {
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.OutputTwoEnabled);
            }
            set
            {
                DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.OutputTwoEnabled, value);
            }
        }
        /// <summary>
        /// gets/sets the output three enabled
        /// </summary>
        public bool DigIOOutput3Enabled
        {
            get
            {
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.OutputThreeEnabled);
            }
            set
            {
                DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.OutputThreeEnabled, value);
            }
        }
        /// <summary>
        /// Gets/sets the run on logic high input
        /// </summary>
        public bool DigIORunOnLogicHighInput
        {
            get
            {
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.RunOnLogicHighInput);
            }
            set
            {
                DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.RunOnLogicHighInput, value);
            }
        }
        /// <summary>
        /// gets/sets the logic output on run
        /// </summary>
        public bool DigIOLogicHighOutput1Run
        {
            get
            {
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.LogicHighOutput1RunOn);
            }
            set
            {
                DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.LogicHighOutput1RunOn, value);
            }
        }
        /// <summary>
        /// gets/sets the logic output two trigger
        /// </summary>
        public bool DigIOLogicHighOutput2Trigger
        {
            get
            {
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.LogicHighOutput2Trigger);
            }
            set
            {
                DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.LogicHighOutput2Trigger, value);
            }
        }
        /// <summary>
        /// gets/sets the logic high output three 
        /// </summary>
        public bool DigIOLogicHighOutput3Trigger
        {
            get
            {
                return DigitalIOGetHelper(SetupFileData.DigitalIOStatusValues.LogicHighOutput3Trigger);
            }
            set
            {
                DigitalIOSetHelper(SetupFileData.DigitalIOStatusValues.LogicHighOutput3Trigger, value);
            }
        }
        /// <summary>
        /// Gets/sets the digital io trigger level 1 measured in decibels
        /// </summary>
        public int DigIOTriggerLevel1
        {
            get
            {
                // Trigger levels are stored unchanged; nothing here ties them to the output or
                // trigger flags above.
                return _SetupFile.Data.TriggerLevel1.LittleEndian;
            }
            set
            {
                _SetupFile.Data.TriggerLevel1.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the digital io trigger level 2 measured in decibels
        /// </summary>
        public int DigIOTriggerLevel2
        {
            get
            {
                return _SetupFile.Data.TriggerLevel2.LittleEndian;
            }
            set
            {
                _SetupFile.Data.TriggerLevel2.LittleEndian = value;
            }
        }

        // Data logging
        private bool DataLoggingGetHelper(SetupFileData.DataLoggingVaues Field, SetupFileData.Meter Meter)
        {
            // Any Meter value other than Meter_1 selects the meter 2 field.
            int status = (Meter == SetupFileData.Meter.Meter_1)
                ? _SetupFile.Data.DataLoggingMeter1.LittleEndian
                : _SetupFile.Data.DataLoggingMeter2.LittleEndian;

            return (!((status &
                    Convert.ToInt32(Field)) == 0));
        }
        private void DataLoggingSetHelper(SetupFileData.DataLoggingVaues Field, SetupFileData.Meter Meter, bool Value)
        {
            // Same rule as the getter: anything that is not Meter_1 edits meter 2's logging flags.
            if (Meter == SetupFileData.Meter.Meter_1)
            {
                if (Value)
                {
                    _SetupFile.Data.DataLoggingMeter1.LittleEndian |= Convert.ToInt32(Field);
                }
                else
                {
                    _SetupFile.Data.DataLoggingMeter1.LittleEndian &= ~Convert.ToInt32(Field);
                }
            }
            else
            {
                if (Value)
                {
                    _SetupFile.Data.DataLoggingMeter2.LittleEndian |= Convert.ToInt32(Field);
                }
                else
                {
                    _SetupFile.Data.DataLoggingMeter2.LittleEndian &= ~Convert.ToInt32(Field);
                }
            }
        }
        /// <summary>
        /// Gets/sets the data log average
        /// </summary>
        public bool DataLogMeter1Average
        {
            // All meter 1 logging flags share DataLoggingMeter1, so enabling one never clears
            // another.
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Average, SetupFileData.Meter.Meter_1);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Average, SetupFileData.Meter.Meter_1, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log peak
        /// </summary>
        public bool DataLogMeter1Peak
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Peak, SetupFileData.Meter.Meter_1);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Peak, SetupFileData.Meter.Meter_1, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log max
        /// </summary>
        public bool DataLogMeter1Max
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Max, SetupFileData.Meter.Meter_1);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Max, SetupFileData.Meter.Meter_1, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log minimum
        /// </summary>
        public bool DataLogMeter1Min
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Min, SetupFileData.Meter.Meter_1);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Min, SetupFileData.Meter.Meter_1, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log ceiling
        /// </summary>
        public bool DataLogMeter1Ceiling
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Ceiling, SetupFileData.Meter.Meter_1);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Ceiling, SetupFileData.Meter.Meter_1, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log l1 exceedance 
        /// </summary>
        public bool DataLogMeter1L1
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.L1, SetupFileData.Meter.Meter_1);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.L1, SetupFileData.Meter.Meter_1, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log l2 exceedance
        /// </summary>
        public bool DataLogMeter1L2
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.L2, SetupFileData.Meter.Meter_1);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.L2, SetupFileData.Meter.Meter_1, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log filters value
        /// This is only enabled when the SoundPro device is in either Filter1/1 or Filter1/3 meter mode
        /// </summary>
        public bool DataLogMeter1Filters
        {
            get
            {
                // Nothing here checks the meter mode; the flag is stored whatever MeterMode
                // currently holds.
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.LevelAtEachFilter, SetupFileData.Meter.Meter_1);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.LevelAtEachFilter, SetupFileData.Meter.Meter_1, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log ceiling level measured in decibels
        /// </summary>
        public int DataLogMeter1CeilingLevel
        {
            get
            {
                // Ceiling and exceedance levels are plain values, kept even while the matching
                // logging flag is off.
                return _SetupFile.Data.CeilingLevelMeter1.LittleEndian;
            }
            set
            {
                _SetupFile.Data.CeilingLevelMeter1.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the data log l1 exceedance level measured in decibels
        /// </summary>
        public int DataLogMeter1ExceedanceLevel1
        {
            get
            {
                return _SetupFile.Data.Exceedance1Meter1.LittleEndian;
            }
            set
            {
                _SetupFile.Data.Exceedance1Meter1.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the data log l2 exceedance level measured in decibels
        /// </summary>
        public int DataLogMeter1ExceedanceLevel2
        {
            get
            {
                return _SetupFile.Data.Exceedance2Meter1.LittleEndian;
            }
            set
            {
                _SetupFile.Data.Exceedance2Meter1.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the data log average
        /// </summary>
        public bool DataLogMeter2Average
        {
            // Meter 2 flags live in DataLoggingMeter2, independent of meter 1's flags.
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Average, SetupFileData.Meter.Meter_2);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Average, SetupFileData.Meter.Meter_2, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log peak
        /// </summary>
        public bool DataLogMeter2Peak
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Peak, SetupFileData.Meter.Meter_2);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Peak, SetupFileData.Meter.Meter_2, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log max
        /// </summary>
        public bool DataLogMeter2Max
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Max, SetupFileData.Meter.Meter_2);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Max, SetupFileData.Meter.Meter_2, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log minimum
        /// </summary>
        public bool DataLogMeter2Min
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Min, SetupFileData.Meter.Meter_2);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Min, SetupFileData.Meter.Meter_2, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log ceiling
        /// </summary>
        public bool DataLogMeter2Ceiling
        {
            get
            {
                return DataLoggingGetHelper(SetupFileData.DataLoggingVaues.Ceiling, SetupFileData.Meter.Meter_2);
            }
            set
            {
                DataLoggingSetHelper(SetupFileData.DataLoggingVaues.Ceiling, SetupFileData.Meter.Meter_2, value);
            }
        }
        /// <summary>
        /// Gets/sets the data log ceiling level measured in decibels
        /// </summary>
        public int DataLogMeter2CeilingLevel
        {
            get
            {
                return _SetupFile.Data.CeilingLevelMeter2.LittleEndian;
            }
            set
            {
                _SetupFile.Data.CeilingLevelMeter2.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the data logging interval measured in 100 milliseconds
        /// </summary>
        public int DataLogInterval
        {
            get
            {
                return _SetupFile.Data.DataLogInterval.LittleEndian;
            }
            set
            {
                _SetupFile.Data.DataLogInterval.LittleEndian = value;
            }
        }

        /// <summary>
        /// Gets/sets the meter mode
        /// </summary>
        public SPMeterMode MeterMode
        {
            get
            {
                SPMeterMode Mode = SPMeterMode.SLM;
                // The raw int is cast to MeterModeValues without validation; codes other than the
                // four matched take the default branch and read as SLM.
                switch((SetupFileData.MeterModeValues)_SetupFile.Data.MeterMode.LittleEndian)
                {
                    case SetupFileData.MeterModeValues.Filter_1_1:
                        Mode = SPMeterMode.Filter11;
                        break;
                    case SetupFileData.MeterModeValues.Filter_1_3:
                        Mode = SPMeterMode.Filter13;
                        break;
                    case SetupFileData.MeterModeValues.Speech:
                        Mode = SPMeterMode.Speech;
                        break;
                    case SetupFileData.MeterModeValues.Reverb:
                        Mode = SPMeterMode.Reverb;
                        break;
                    default:
                        Mode = SPMeterMode.SLM;
                        break;
                }
                
                return Mode;
            }
            set
            {
                SPMeterMode Mode = value;

                switch(Mode)
                {
                    case SPMeterMode.Filter11:
                        _SetupFile.Data.MeterMode.LittleEndian = (int)SetupFileData.MeterModeValues.Filter_1_1;
                        break;
                    case SPMeterMode.Filter13:
                        _SetupFile.Data.MeterMode.LittleEndian = (int)SetupFileData.MeterModeValues.Filter_1_3;
                        break;
                    case SPMeterMode.Speech:
                        // Speech and Reverb are kept only when the structure's version, not
                        // _FileVersion, is at least v2_32; older structures get the SLM code, so
                        // the mode then reads back as SLM.
                        _SetupFile.Data.MeterMode.LittleEndian = (_SetupFile.FileVersion.LittleEndian >= ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                            ? (int)SetupFileData.MeterModeValues.Speech
                            : (int)SetupFileData.MeterModeValues.SLM;
                        break;
                    case SPMeterMode.Reverb:
                        _SetupFile.Data.MeterMode.LittleEndian = (_SetupFile.FileVersion.LittleEndian >= ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                            ? (int)SetupFileData.MeterModeValues.Reverb
                            : (int)SetupFileData.MeterModeValues.SLM;
                        break;
                    // FFT, Tonality, Audiometric and SLM all land here and store the SLM code.
                    default:
                        _SetupFile.Data.MeterMode.LittleEndian = (int)SetupFileData.MeterModeValues.SLM;
                        break;

                }
            }
        }

        private bool AlarmModeCompare(SetupFileData.RTCStatusValues Field)
        {
            // Tests one real-time clock status mask; AlarmMode and AutoOnEnabled are both built on
            // it.
            return (!((_SetupFile.Data.RealTimeClockStatus.LittleEndian &
                    Convert.ToInt32(Field)) == 0));
        }
        private void AlarmModeEnable(SetupFileData.RTCStatusValues Field, bool Value)
        {
            if (Value)
            {
                // Field passes through Convert.ToUInt16, which throws OverflowException for a mask
                // outside 0 to 65535; the complement of that ushort is taken as an int, so
                // clearing removes just those bits and keeps all others, including any above bit
                // 15.
                _SetupFile.Data.RealTimeClockStatus.LittleEndian |= Convert.ToUInt16(Field);
            }
            else
            {
                _SetupFile.Data.RealTimeClockStatus.LittleEndian &= ~Convert.ToUInt16(Field);
            }
        }
        /// <summary>
        /// Gets/sets the raw alarm mode value
        /// </summary>
        public SPAlarmMode AlarmMode
        {
            get
            {
                // Checked in the order weekday, timed run, specific date, so when several bits are
                // set the first one wins; with none set, including when auto-on is off,
                // LevelTriggered is returned.
                if(AlarmModeCompare(SetupFileData.RTCStatusValues.WeekDay))
                {
                    // To handle undesirable configuration where more than one mode is enabled...
                    return SPAlarmMode.DaysOfWeek;
                }
                else if (AlarmModeCompare(SetupFileData.RTCStatusValues.TimedRun))
                {
                    return SPAlarmMode.TimedRun;
                }
                else if (AlarmModeCompare(SetupFileData.RTCStatusValues.SpecificDate))
                {
                    return SPAlarmMode.Date;
                }
                else
                {
                    return SPAlarmMode.LevelTriggered;
                }
            }
            set
            {
                // All four mode bits are cleared first, so at most one is set afterwards.
                AlarmModeEnable(SetupFileData.RTCStatusValues.WeekDay, false);
                AlarmModeEnable(SetupFileData.RTCStatusValues.TimedRun, false);
                AlarmModeEnable(SetupFileData.RTCStatusValues.SpecificDate, false);
                AlarmModeEnable(SetupFileData.RTCStatusValues.LevelTriggered, false);


                // AutoOnEnabled must be set true before AlarmMode is assigned; otherwise all mode
                // bits stay clear and the getter reports LevelTriggered.
                if (AutoOnEnabled == true)  //Make sure Discrete Schedule is enabled before enabling a specific mode
                {
                    // Any value other than the three named here, including LevelTriggered, sets
                    // the LevelTriggered bit.
                    if (value == SPAlarmMode.DaysOfWeek)
                        AlarmModeEnable(SetupFileData.RTCStatusValues.WeekDay, true);
                    else if (value == SPAlarmMode.TimedRun)
                        AlarmModeEnable(SetupFileData.RTCStatusValues.TimedRun, true);
                    else if (value == SPAlarmMode.Date)
                        AlarmModeEnable(SetupFileData.RTCStatusValues.SpecificDate, true);
                    else
                        AlarmModeEnable(SetupFileData.RTCStatusValues.LevelTriggered, true);
                }
            }
        }

        /// <summary>
        /// Gets/sets whether or not the auto on mode is enabled
        /// </summary>
        public bool AutoOnEnabled
        {
            get
            {
                return AlarmModeCompare(SetupFileData.RTCStatusValues.AutoOnMode);
            }
            set
            {
                // Sets only the auto-on bit; turning it on restores no mode, so AlarmMode has to
                // be assigned again afterwards.
                AlarmModeEnable(SetupFileData.RTCStatusValues.AutoOnMode, value);

                // Switching auto-on off clears all four mode bits, so a later AlarmMode read
                // returns LevelTriggered even if another schedule was chosen before.
                if (!value)
                {
                    //Discrete auto on schedule is disabled... disable all other existing schedules for cleanliness
                    AlarmModeEnable(SetupFileData.RTCStatusValues.WeekDay, false);
                    AlarmModeEnable(SetupFileData.RTCStatusValues.TimedRun, false);
                    AlarmModeEnable(SetupFileData.RTCStatusValues.SpecificDate, false);
                    AlarmModeEnable(SetupFileData.RTCStatusValues.LevelTriggered, false);

                }

            }
        }
        /// <summary>
        /// Private method for determing the best way to turn on/off the alarm status values
        /// </summary>
        /// <param name="Field"></param>
        /// <returns></returns>
        private bool AlarmStatusCompare(SetupFileData.AlarmStatusValues Field)
        {
            // Alarm enables, including the timed-run enable, live in AlarmStatus, separate from
            // the clock status bits that AlarmMode reads.
            return (!((_SetupFile.Data.AlarmStatus.LittleEndian &
                    Convert.ToInt32(Field)) == 0));
        }
        private void AlarmStatusEnable(SetupFileData.AlarmStatusValues Field, bool Value)
        {
            // Other alarms' enable bits are preserved when one is set or cleared.
            if (Value)
            {
                _SetupFile.Data.AlarmStatus.LittleEndian |= Convert.ToInt32(Field);
            }
            else
            {
                _SetupFile.Data.AlarmStatus.LittleEndian &= ~Convert.ToInt32(Field);
            }
        }

        /// <summary>
        /// Gets/sets whether alarm 1 is enabled
        /// </summary>
        public bool DateAlarm1Enable
        {
            get
            {
                return AlarmStatusCompare(SetupFileData.AlarmStatusValues.Alarm1Enable);
            }
            set
            {
                AlarmStatusEnable(SetupFileData.AlarmStatusValues.Alarm1Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the date that alarm 1 should be activated at
        /// </summary>
        public DateTime DateAlarm1
        {
            get
            {
                // Conversion between the stored date and DateTime happens inside
                // ValueLittleEndian; these date properties only pass the value through.
                return _SetupFile.Data.DateAlarm1.Date.ValueLittleEndian;
            }
            set
            {
                _SetupFile.Data.DateAlarm1.Date.ValueLittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the time span measured in seconds that alarm 1 should remain activated at
        /// </summary>
        public int DateAlarm1RunTimeSeconds
        {
            get
            {
                return _SetupFile.Data.DateAlarm1.RunTimeSeconds.LittleEndian;
            }
            set
            {
                _SetupFile.Data.DateAlarm1.RunTimeSeconds.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets whether alarm 2 is enabled
        /// </summary>
        public bool DateAlarm2Enable
        {
            get
            {
                return AlarmStatusCompare(SetupFileData.AlarmStatusValues.Alarm2Enable);
            }
            set
            {
                AlarmStatusEnable(SetupFileData.AlarmStatusValues.Alarm2Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the date that alarm 2 should be activated at
        /// </summary>
        public DateTime DateAlarm2
        {
            get
            {
                return _SetupFile.Data.DateAlarm2.Date.ValueLittleEndian;
            }
            set
            {
                _SetupFile.Data.DateAlarm2.Date.ValueLittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the time span measured in seconds that alarm 2 should remain activated at
        /// </summary>
        public int DateAlarm2RunTimeSeconds
        {
            get
            {
                return _SetupFile.Data.DateAlarm2.RunTimeSeconds.LittleEndian;
            }
            set
            {
                _SetupFile.Data.DateAlarm2.RunTimeSeconds.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets whether alarm 3 is enabled
        /// </summary>
        public bool DateAlarm3Enable
        {
            get
            {
                return AlarmStatusCompare(SetupFileData.AlarmStatusValues.Alarm3Enable);
            }
            set
            {
                AlarmStatusEnable(SetupFileData.AlarmStatusValues.Alarm3Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the date that alarm 3 should be activated at
        /// </summary>
        public DateTime DateAlarm3
        {
            get
            {
                return _SetupFile.Data.DateAlarm3.Date.ValueLittleEndian;
            }
            set
            {
                _SetupFile.Data.DateAlarm3.Date.ValueLittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the time span measured in seconds that alarm 3 should remain activated at
        /// </summary>
        public int DateAlarm3RunTimeSeconds
        {
            get
            {
                return _SetupFile.Data.DateAlarm3.RunTimeSeconds.LittleEndian;
            }
            set
            {
                _SetupFile.Data.DateAlarm3.RunTimeSeconds.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets whether alarm 4 is enabled
        /// </summary>
        public bool DateAlarm4Enable
        {
            get
            {
                return AlarmStatusCompare(SetupFileData.AlarmStatusValues.Alarm4Enable);
            }
            set
            {
                AlarmStatusEnable(SetupFileData.AlarmStatusValues.Alarm4Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the date that alarm 4 should be activated at
        /// </summary>
        public DateTime DateAlarm4
        {
            get
            {
                return _SetupFile.Data.DateAlarm4.Date.ValueLittleEndian;
            }
            set
            {
                _SetupFile.Data.DateAlarm4.Date.ValueLittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the time span measured in seconds that alarm 4 should remain activated at
        /// </summary>
        public int DateAlarm4RunTimeSeconds
        {
            get
            {
                return _SetupFile.Data.DateAlarm4.RunTimeSeconds.LittleEndian;
            }
            set
            {
                _SetupFile.Data.DateAlarm4.RunTimeSeconds.LittleEndian = value;
            }
        }

        /// <summary>
        /// Private helper methods to make it easier to get/set day of week values
        /// </summary>
        /// <param name="Field"></param>
        /// <returns></returns>
        private bool AlarmDOWCompare(SetupFileData.DayOfWeekValues Field, bool IsAlarm1)
        {
            // IsAlarm1 true selects Dow1 and false selects Dow2; the day mask is tested against
            // that entry's DayOfWeek field.
            int TmpVal = (IsAlarm1) ? _SetupFile.Data.Dow1.DayOfWeek.LittleEndian : _SetupFile.Data.Dow2.DayOfWeek.LittleEndian;

            return (!((TmpVal & Convert.ToInt32(Field)) == 0));
        }
        private void AlarmDOWEnable(SetupFileData.DayOfWeekValues Field, bool IsAlarm1, bool Value)
        {
            // Each day is its own bit, so several days can be combined, e.g. Monday and Friday
            // both true leave both bits set in the same field.
            if (IsAlarm1)
            {
                if (Value)
                {
                    _SetupFile.Data.Dow1.DayOfWeek.LittleEndian |= Convert.ToInt32(Field);
                }
                else
                {
                    _SetupFile.Data.Dow1.DayOfWeek.LittleEndian &= ~Convert.ToInt32(Field);
                }
            }
            else
            {
                if (Value)
                {
                    _SetupFile.Data.Dow2.DayOfWeek.LittleEndian |= Convert.ToInt32(Field);
                }
                else
                {
                    _SetupFile.Data.Dow2.DayOfWeek.LittleEndian &= ~Convert.ToInt32(Field);
                }
            }
        }

        /// <summary>
        /// Gets/sets whether alarm 5 is enabled
        /// </summary>
        public bool DOWAlarm1Enable
        {
            get
            {
                // The first day-of-week entry is enabled through the Alarm5Enable bit, after the
                // four date alarms.
                return AlarmStatusCompare(SetupFileData.AlarmStatusValues.Alarm5Enable);
            }
            set
            {
                AlarmStatusEnable(SetupFileData.AlarmStatusValues.Alarm5Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the date that alarm 5 should be activated at
        /// </summary>
        public DateTime DOWAlarm1
        {
            get
            {
                // Dow1.Value is read and written as a whole DateTime, while the day flags below
                // edit Dow1.DayOfWeek separately.
                return _SetupFile.Data.Dow1.Value;
            }
            set
            {
                _SetupFile.Data.Dow1.Value = value;
            }
        }
        /// <summary>
        /// Gets/sets the time span measured in seconds that alarm 5 should remain activated at
        /// </summary>
        public int DOWAlarm1RunTimeSeconds
        {
            get
            {
                return _SetupFile.Data.Dow1.RunTimeSeconds.LittleEndian;
            }
            set
            {
                _SetupFile.Data.Dow1.RunTimeSeconds.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the alarm 1 enabled on sundays
        /// </summary>
        public bool DOWAlarm1Sunday
        {
            get
            {

                // Day flags for the first entry all pass true for IsAlarm1 and so edit Dow1 only.
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Sunday, true);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Sunday, true, value);

            }
        }
        /// <summary>
        /// Gets/sets the alarm 1 enabled on monday
        /// </summary>
        public bool DOWAlarm1Monday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Monday, true);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Monday, true, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 1 enabled on tuesday
        /// </summary>
        public bool DOWAlarm1Tuesday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Tuesday, true);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Tuesday, true, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 1 enabled on Wednesdays
        /// </summary>
        public bool DOWAlarm1Wednesday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Wednesday, true);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Wednesday, true, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 1 enabled to run on thursday
        /// </summary>
        public bool DOWAlarm1Thursday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Thursday, true);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Thursday, true, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 1 enabled on fridays
        /// </summary>
        public bool DOWAlarm1Friday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Friday, true);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Friday, true, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 1 enabled on saturdays
        /// </summary>
        public bool DOWAlarm1Saturday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Saturday, true);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Saturday, true, value);
            }
        }

        /// <summary>
        /// Gets/sets whether alarm 6 is enabled
        /// </summary>
        public bool DOWAlarm2Enable
        {
            get
            {
                // The second day-of-week entry is enabled through Alarm6Enable.
                return AlarmStatusCompare(SetupFileData.AlarmStatusValues.Alarm6Enable);
            }
            set
            {
                AlarmStatusEnable(SetupFileData.AlarmStatusValues.Alarm6Enable, value);
            }
        }
        /// <summary>
        /// Gets/sets the date that alarm 6 should be activated at
        /// </summary>
        public DateTime DOWAlarm2
        {
            get
            {
                return _SetupFile.Data.Dow2.Value;
            }
            set
            {
                _SetupFile.Data.Dow2.Value = value;
            }
        }
        /// <summary>
        /// Gets/sets the time span measured in seconds that alarm 6 should remain activated at
        /// </summary>
        public int DOWAlarm2RunTimeSeconds
        {
            get
            {
                return _SetupFile.Data.Dow2.RunTimeSeconds.LittleEndian;
            }
            set
            {
                _SetupFile.Data.Dow2.RunTimeSeconds.LittleEndian = value;
            }
        }
        /// <summary>
        /// Gets/sets the alarm 2 enabled on sundays
        /// </summary>
        public bool DOWAlarm2Sunday
        {
            get
            {

                // Passing false routes these day flags to Dow2, leaving the first entry's days
                // untouched.
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Sunday, false);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Sunday, false, value);

            }
        }
        /// <summary>
        /// Gets/sets the alarm 2 enabled on monday
        /// </summary>
        public bool DOWAlarm2Monday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Monday, false);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Monday, false, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 2 enabled on tuesday
        /// </summary>
        public bool DOWAlarm2Tuesday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Tuesday, false);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Tuesday, false, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 2 enabled on Wednesdays
        /// </summary>
        public bool DOWAlarm2Wednesday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Wednesday, false);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Wednesday, false, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 2 enabled to run on thursday
        /// </summary>
        public bool DOWAlarm2Thursday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Thursday, false);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Thursday, false, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 2 enabled on fridays
        /// </summary>
        public bool DOWAlarm2Friday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Friday, false);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Friday, false, value);
            }
        }
        /// <summary>
        /// Gets/sets the alarm 2 enabled on saturdays
        /// </summary>
        public bool DOWAlarm2Saturday
        {
            get
            {
                return AlarmDOWCompare(SetupFileData.DayOfWeekValues.Saturday, false);
            }
            set
            {
                AlarmDOWEnable(SetupFileData.DayOfWeekValues.Saturday, false, value);
            }
        }

        /// <summary>
        /// Gets/sets whether the timed run alarm is enabled
        /// </summary>
        public bool TimedRunEnable
        {
            get
            {
                // This enable bit is in AlarmStatus; the TimedRun mode bit read by AlarmMode is in
                // a different field, so setting one does not change the other.
                return AlarmStatusCompare(SetupFileData.AlarmStatusValues.TimedRunEnable);
            }
            set
            {
                AlarmStatusEnable(SetupFileData.AlarmStatusValues.TimedRunEnable, value);
            }
        }
        /// <summary>
        /// Gets/sets the length of time that the device should run when the timed run alarm is activated measured in seconds
        /// </summary>
        public int TimedRunRunTimeSeconds
        {
            get
            {
                return _SetupFile.Data.TimedRunSeconds.LittleEndian;
            }
            set
            {
                _SetupFile.Data.TimedRunSeconds.LittleEndian = value;
            }
        }

        // Security functions
        private bool SecurityGetHelper(SetupFileData.SecurityStatusValues Field)
        {
            // Same mask pattern, applied to SecurityStatus.
            return (!((_SetupFile.Data.SecurityStatus.LittleEndian &
                    Convert.ToInt32(Field)) == 0));
        }
        private void SecuritySetHelper(SetupFileData.SecurityStatusValues Field, bool Value)
        {
            if (Value)
            {
                _SetupFile.Data.SecurityStatus.LittleEndian |= Convert.ToInt32(Field);
            }
            else
            {
                _SetupFile.Data.SecurityStatus.LittleEndian &= ~Convert.ToInt32(Field);
            }
        }
        public bool SecureSetup
        {
            get
            {
                // Setup and run protection are independent bits; either can be on without the
                // other.
                return SecurityGetHelper(SetupFileData.SecurityStatusValues.SecuritySetup);
            }
            set
            {
                SecuritySetHelper(SetupFileData.SecurityStatusValues.SecuritySetup, value);
            }
        }
        public bool SecureRun
        {
            get
            {
                return SecurityGetHelper(SetupFileData.SecurityStatusValues.SecurityRun);
            }
            set
            {
                SecuritySetHelper(SetupFileData.SecurityStatusValues.SecurityRun, value);
            }
        }
        public string SecureSetupCode
        {
            get
            {
                // Always yields four characters, each stored byte cast directly to char; this
                // property reads the SecurityCode2 bytes while SecureRunCode reads SecurityCode1.
                string Code = "";
                Code += Convert.ToString((char)(_SetupFile.Data.SecurityCode2Byte1.LittleEndian));
                Code += Convert.ToString((char)(_SetupFile.Data.SecurityCode2Byte2.LittleEndian));
                Code += Convert.ToString((char)(_SetupFile.Data.SecurityCode2Byte3.LittleEndian));
                Code += Convert.ToString((char)(_SetupFile.Data.SecurityCode2Byte4.LittleEndian));
                return Code;
            }
            // Positions missing from a short string are filled with 48 and characters past the
            // fourth are ignored; e.g. "12" is stored as 49, 50, 48, 48 and reads back as "1200".
            // The byte cast keeps only the low eight bits of each char, and a null string throws
            // at value.Length.
            set
            {
                // Values are ASCII numbers.  '0' is 48 for example...
                _SetupFile.Data.SecurityCode2Byte1.LittleEndian = (value.Length >= 1) ? Convert.ToInt32((byte)value[0]) : 48;
                _SetupFile.Data.SecurityCode2Byte2.LittleEndian = (value.Length >= 2) ? Convert.ToInt32((byte)value[1]) : 48;
                _SetupFile.Data.SecurityCode2Byte3.LittleEndian = (value.Length >= 3) ? Convert.ToInt32((byte)value[2]) : 48;
                _SetupFile.Data.SecurityCode2Byte4.LittleEndian = (value.Length >= 4) ? Convert.ToInt32((byte)value[3]) : 48;
            }
        }
        public string SecureRunCode
        {
            get
            {
                // Reads SecurityCode1, the run code, byte by byte into a four-character string.
                string Code = "";
                Code += Convert.ToString((char)(_SetupFile.Data.SecurityCode1Byte1.LittleEndian));
                Code += Convert.ToString((char)(_SetupFile.Data.SecurityCode1Byte2.LittleEndian));
                Code += Convert.ToString((char)(_SetupFile.Data.SecurityCode1Byte3.LittleEndian));
                Code += Convert.ToString((char)(_SetupFile.Data.SecurityCode1Byte4.LittleEndian));
                return Code;
            }
            // Same padding with 48 and cut-off after four characters as the setup code, written to
            // the SecurityCode1 bytes.
            set
            {
                // Values are ASCII numbers.  '0' is 48 for example...
                _SetupFile.Data.SecurityCode1Byte1.LittleEndian = (value.Length >= 1) ? Convert.ToInt32((byte)value[0]) : 48;
                _SetupFile.Data.SecurityCode1Byte2.LittleEndian = (value.Length >= 2) ? Convert.ToInt32((byte)value[1]) : 48;
                _SetupFile.Data.SecurityCode1Byte3.LittleEndian = (value.Length >= 3) ? Convert.ToInt32((byte)value[2]) : 48;
                _SetupFile.Data.SecurityCode1Byte4.LittleEndian = (value.Length >= 4) ? Convert.ToInt32((byte)value[3]) : 48;
            }
        }

        public string CurrentFileName
        {
            get
            {
                string Name = "";
                foreach (ushort val in _SetupFile.FileName)
                {
                }
                
                return Name;
            }
            set
            {
                // Null fill the filename character array
                for (int i = 0; i < _SetupFile.FileName.Length; ++i)
                {
                    _SetupFile.FileName[i] = 0;
                }

                for (int i = 0; i < value.Length && i < _SetupFile.FileName.Length; ++i)
                {
                }
            }
        }

        public ushort SessionOffset
        {
            get
            {
                return 0;
            }
        }

        public SPSoundCurveMode SoundCurveMode
        {
            get
            {
                // Files below v2_32, judged by _FileVersion, always report OFF; raw codes not
                // matched below also read as OFF.
                SPSoundCurveMode Mode = SPSoundCurveMode.OFF;

                if (FileVersion >= ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    switch ((SetupFileData.SoundCurveMode)_SetupFile.Data.CurveMode.LittleEndian)
                    {
                        case SetupFileData.SoundCurveMode.DISABLED:
                            Mode = SPSoundCurveMode.OFF;
                            break;
                        case SetupFileData.SoundCurveMode.EVALUATION:
                            Mode = SPSoundCurveMode.Evaluation;
                            break;
                        case SetupFileData.SoundCurveMode.INVESTIGATION:
                            Mode = SPSoundCurveMode.Survey;
                            break;
                    }

                }

                return Mode;
            }
            set
            {
                // Sound curves exist in version 2.32 (-ish) and newer only
                if (FileVersion < ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    return;
                }

                // Only reached for v2_32 and later; the early return above leaves CurveMode
                // untouched in older files.
                int rawValue = 0;
                SPSoundCurveMode Mode = value;

                switch (Mode)
                {
                    // default shares the OFF branch, so a value outside the enum stores the
                    // DISABLED code.
                    default:
                    case SPSoundCurveMode.OFF:
                        rawValue = (int)SetupFileData.SoundCurveMode.DISABLED;
                        break;

                    case SPSoundCurveMode.Evaluation:
                        rawValue = (int)SetupFileData.SoundCurveMode.EVALUATION;
                        break;

                    case SPSoundCurveMode.Survey:
                        rawValue = (int)SetupFileData.SoundCurveMode.INVESTIGATION;
                        break;
                }

                _SetupFile.Data.CurveMode.LittleEndian = rawValue;
            }
        }

        public SPSoundCurveType SoundCurveType
        {
            get
            {
                // Below v2_32 the type always reads as NC, as do unknown raw codes in newer files.
                SPSoundCurveType Type = SPSoundCurveType.NC;

                if (FileVersion >= ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    switch ((SetupFileData.SoundCurveType)_SetupFile.Data.CurveType.LittleEndian)
                    {
                        case SetupFileData.SoundCurveType._NC:
                            Type = SPSoundCurveType.NC;
                            break;
                        case SetupFileData.SoundCurveType._PNC:
                            Type = SPSoundCurveType.PNC;
                            break;
                        case SetupFileData.SoundCurveType._NCB:
                            Type = SPSoundCurveType.NCB;
                            break;
                        case SetupFileData.SoundCurveType._NR:
                            Type = SPSoundCurveType.NR;
                            break;
                        case SetupFileData.SoundCurveType._RC:
                            Type = SPSoundCurveType.RC;
                            break;
                        case SetupFileData.SoundCurveType._Capture:
                            Type = SPSoundCurveType.Capture;
                            break;
                        case SetupFileData.SoundCurveType._Audiometric_ANSI:
                            Type = SPSoundCurveType.AudiometricANSI;
                            break;
                        case SetupFileData.SoundCurveType._Audiometric_OSHA:
                            Type = SPSoundCurveType.AudiometricOSHA;
                            break;
                    }

                }

                return Type;
            }
            set
            {
                // Sound curves exist in version 2.32 and newer only
                if (FileVersion < ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    return;
                }

                int rawValue = 0;
                SPSoundCurveType Type = value;

                switch (Type)
                {
                    // A value outside the enum stores the NC code.
                    default:
                    case SPSoundCurveType.NC:
                        rawValue = (int)SetupFileData.SoundCurveType._NC;
                        break;

                    case SPSoundCurveType.PNC:
                        rawValue = (int)SetupFileData.SoundCurveType._PNC;
                        break;

                    case SPSoundCurveType.NCB:
                        rawValue = (int)SetupFileData.SoundCurveType._NCB;
                        break;

                    case SPSoundCurveType.NR:
                        rawValue = (int)SetupFileData.SoundCurveType._NR;
                        break;

                    case SPSoundCurveType.RC:
                        rawValue = (int)SetupFileData.SoundCurveType._RC;
                        break;

                    case SPSoundCurveType.Capture:
                        rawValue = (int)SetupFileData.SoundCurveType._Capture;
                        break;

                    case SPSoundCurveType.AudiometricANSI:
                        rawValue = (int)SetupFileData.SoundCurveType._Audiometric_ANSI;
                        break;

                    case SPSoundCurveType.AudiometricOSHA:
                        rawValue = (int)SetupFileData.SoundCurveType._Audiometric_OSHA;
                        break;

                }

                _SetupFile.Data.CurveType.LittleEndian = rawValue;
            }
        }

        public int SoundCurveCriterionIndex
        {
            get
            {
                // Each curve type keeps its own criterion value, and the one read or written is
                // chosen by the current SoundCurveType, so the type has to be set first.
                int rawValue = 0;

                // Below v2_32 this reads as 0, and the setter ignores assignments in that case.
                if (FileVersion >= ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    // Because SoundCurveType reads NC for unknown raw codes, an unrecognised type
                    // routes to the NC criterion slot.
                    switch (SoundCurveType)
                    {
                        case SPSoundCurveType.NC: rawValue = _SetupFile.Data.NCCurveCriterion.LittleEndian; break;
                        case SPSoundCurveType.PNC: rawValue = _SetupFile.Data.PNCCurveCriterion.LittleEndian; break;
                        case SPSoundCurveType.NCB: rawValue = _SetupFile.Data.NCBCurveCriterion.LittleEndian; break;
                        case SPSoundCurveType.NR: rawValue = _SetupFile.Data.NRCurveCriterion.LittleEndian; break;
                        case SPSoundCurveType.RC: rawValue = _SetupFile.Data.RCCurveCriterion.LittleEndian; break;
                        case SPSoundCurveType.Capture: rawValue = _SetupFile.Data.CapturedCurveCriterion.LittleEndian; break;
                        case SPSoundCurveType.AudiometricANSI: rawValue = _SetupFile.Data.ANSIAudiometricCurveCriterion.LittleEndian; break;
                        case SPSoundCurveType.AudiometricOSHA: rawValue = _SetupFile.Data.OSHAAudiometricCurveCriterion.LittleEndian; break;
                    }
                }

                return rawValue;
            }
            set
            {
                if (FileVersion < ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    return;
                }

                // Changing SoundCurveType later does not move this value; it stays in the slot of
                // the type that was current at assignment.
                switch (SoundCurveType)
                {
                    case SPSoundCurveType.NC:
                        _SetupFile.Data.NCCurveCriterion.LittleEndian = value;
                        break;
                    case SPSoundCurveType.PNC:
                        _SetupFile.Data.PNCCurveCriterion.LittleEndian = value;
                        break;
                    case SPSoundCurveType.NCB:
                        _SetupFile.Data.NCBCurveCriterion.LittleEndian = value;
                        break;
                    case SPSoundCurveType.NR:
                        _SetupFile.Data.NRCurveCriterion.LittleEndian = value;
                        break;
                    case SPSoundCurveType.RC:
                        _SetupFile.Data.RCCurveCriterion.LittleEndian = value;
                        break;
                    case SPSoundCurveType.Capture:
                        _SetupFile.Data.CapturedCurveCriterion.LittleEndian = value;
                        break;
                    case SPSoundCurveType.AudiometricANSI:
                        _SetupFile.Data.ANSIAudiometricCurveCriterion.LittleEndian = value;
                        break;
                    case SPSoundCurveType.AudiometricOSHA:
                        _SetupFile.Data.OSHAAudiometricCurveCriterion.LittleEndian = value;
                        break;
                }
            }
        }

        public SPSoundCurveMethod SoundCurveMethod
        {
            get
            {
                // Defaults to Tangency for old versions and for evaluation codes other than the
                // two mapped below.
                SPSoundCurveMethod Method = SPSoundCurveMethod.Tangency;                
                int rawValue = 0;

                if (FileVersion >= ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    // The evaluation slot is picked by the current curve type, exactly as for the
                    // criterion index.
                    switch (SoundCurveType)
                    {
                        case SPSoundCurveType.NC:
                            rawValue = _SetupFile.Data.NCCurveEvaluation.LittleEndian;
                            break;
                        case SPSoundCurveType.PNC:
                            rawValue = _SetupFile.Data.PNCCurveEvaluation.LittleEndian;
                            break;
                        case SPSoundCurveType.NCB:
                            rawValue = _SetupFile.Data.NCBCurveEvaluation.LittleEndian;
                            break;
                        case SPSoundCurveType.NR:
                            rawValue = _SetupFile.Data.NRCurveEvaluation.LittleEndian;
                            break;
                        case SPSoundCurveType.RC:
                            rawValue = _SetupFile.Data.RCCurveEvaluation.LittleEndian;
                            break;
                        case SPSoundCurveType.Capture:
                            rawValue = _SetupFile.Data.CapturedCurveEvaluation.LittleEndian;
                            break;
                        case SPSoundCurveType.AudiometricANSI:
                            rawValue = _SetupFile.Data.ANSIAudiometricCurveEvaluation.LittleEndian;
                            break;
                        case SPSoundCurveType.AudiometricOSHA:
                            rawValue = _SetupFile.Data.OSHAAudiometricCurveEvaluation.LittleEndian;
                            break;
                    }

                    // The raw evaluation code is cast to SoundCurveMethod without validation;
                    // anything other than _Tangent or _S12_2 keeps the Tangency default.
                    switch ((SetupFileData.SoundCurveMethod)rawValue)
                    {
                        case SetupFileData.SoundCurveMethod._Tangent:
                            Method = SPSoundCurveMethod.Tangency;
                            break;
                        case SetupFileData.SoundCurveMethod._S12_2:
                            Method = SPSoundCurveMethod.ANSI_S12_2;
                            break;                                          
                    }
                }

                return Method;
            }
            set
            {
                // Older files keep their stored evaluation codes; the assignment is dropped.
                if (FileVersion < ((int)SetupFileData.SoundProFirmwareVersion.v2_32))
                {
                    return;
                }

                // Starts at _Tangent, so a method value outside the enum stores the tangency code.
                SetupFileData.SoundCurveMethod rawValue =  SetupFileData.SoundCurveMethod._Tangent;
                SPSoundCurveMethod Method = value;

                switch (Method)
                {
                    case SPSoundCurveMethod.Tangency:
                        rawValue = SetupFileData.SoundCurveMethod._Tangent;
                        break;
                    case SPSoundCurveMethod.ANSI_S12_2:
                        rawValue = SetupFileData.SoundCurveMethod._S12_2;
                        break;
                }

                // Written into the evaluation slot of the current type only; other types keep
                // their own methods.
                switch(SoundCurveType)
                {
                    case SPSoundCurveType.NC:
                        _SetupFile.Data.NCCurveEvaluation.LittleEndian = (int)rawValue;
                        break;
                    case SPSoundCurveType.PNC:
                        _SetupFile.Data.PNCCurveEvaluation.LittleEndian = (int)rawValue;
                        break;
                    case SPSoundCurveType.NCB:
                        _SetupFile.Data.NCBCurveEvaluation.LittleEndian = (int)rawValue;
                        break;
                    case SPSoundCurveType.NR:
                        _SetupFile.Data.NRCurveEvaluation.LittleEndian = (int)rawValue;
                        break;
                    case SPSoundCurveType.RC:
                        _SetupFile.Data.RCCurveEvaluation.LittleEndian = (int)rawValue;
                        break;
                    case SPSoundCurveType.Capture:
                        _SetupFile.Data.CapturedCurveEvaluation.LittleEndian = (int)rawValue;
                        break;
                    case SPSoundCurveType.AudiometricANSI:
                        _SetupFile.Data.ANSIAudiometricCurveEvaluation.LittleEndian = (int)rawValue;
                        break;
                    case SPSoundCurveType.AudiometricOSHA:
                        _SetupFile.Data.OSHAAudiometricCurveEvaluation.LittleEndian = (int)rawValue;
                        break;
                }
            }
        }

        public int SIBackgroundNoiseCurve
        {
            get
            {
                // Bits 0 and 1 of SpeechIntelligibilityConfig, giving a value from 0 to 3.
                return (_SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian & 3);
            }
            set
            {
                // Only the two low bits change; value is masked to them first, so e.g. 5 is stored
                // as 1 and bits 2 and above are preserved.
                int raw = _SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian;
                raw &= ~3;
                raw |= (value & 3);

                _SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian = raw;
            }
        }
        public bool SIPostProcessing
        {
            get
            {
                // Bit 2 of the same field, independent of the background curve bits.
                return ((_SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian & 4) == 4);
            }
            set
            {
                if (value)
                {
                    _SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian |= 4;
                }
                else
                {
                    _SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian &= ~4;
                }
            }
        }
        public bool SIIsMale
        {
            get
            {
                // Bit 4 (0x10); bit 3 is not touched by any of these speech properties.
                return ((_SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian & 0x10) == 0x10);
            }
            set
            {
                if (value)
                {
                    _SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian |= 0x10;
                }
                else
                {
                    _SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian &= ~0x10;
                }
            }
        }
        public bool SIIsScaleCIS
        {
            get
            {
                // Bit 5 (0x20), set and cleared without affecting the other speech settings.
                return ((_SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian & 0x20) == 0x20);
            }
            set
            {
                if (value)
                {
                    _SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian |= 0x20;
                }
                else
                {
                    _SetupFile.Data.SpeechIntelligibilityConfig.LittleEndian &= ~0x20;
                }
            }
        }
        public int SIHIRange
        {
            get
            {
                // A separate field from the config bits, stored unchanged.
                return _SetupFile.Data.SpeechIntelligibilityHIRange.LittleEndian;
            }
            set
            {
                _SetupFile.Data.SpeechIntelligibilityHIRange.LittleEndian = value;
            }
        }

        // Reverb configuration booleans
        public SPReverbMode ReverbMode
        {
            get
            {
                // Bits 0 to 2 of ReverbCfg; anything other than the single or third code reads as
                // ThirdOctave.
                int rVal = _SetupFile.Data.ReverbCfg.LittleEndian & 7;
                SPReverbMode retVal = SPReverbMode.ThirdOctave;

                switch ((SetupFileData.ReverbModeValues)rVal)
                {
                    case SetupFileData.ReverbModeValues.Single:
                        retVal = SPReverbMode.SingleOctave;
                        break;
                    case SetupFileData.ReverbModeValues.Third:
                        retVal = SPReverbMode.ThirdOctave;
                        break;
                }

                return retVal;
            }
            set
            {
                uint rawVal = (uint)_SetupFile.Data.ReverbCfg.LittleEndian;
                // ~0xFFFFFFF8 is 7, and ANDing with its complement clears bits 0 to 2 while
                // keeping the method and averaging bits; e.g. 0x4B becomes 0x48 before the new
                // code is ORed in.
                uint andVal = ~(0xFFFFFFF8);
                rawVal &= ~andVal;

                // Assigning SLM matches neither branch, so nothing is written and the old mode
                // stays.
                if (value == SPReverbMode.SingleOctave)
                {
                    _SetupFile.Data.ReverbCfg.LittleEndian = (int)(rawVal | (int)SetupFileData.ReverbModeValues.Single);
                }
                else if (value == SPReverbMode.ThirdOctave)
                {
                    _SetupFile.Data.ReverbCfg.LittleEndian = (int)(rawVal | (int)SetupFileData.ReverbModeValues.Third);
                }
            }
        }
        public SPReverbMethod ReverbMethod
        {
            get
            {
                // Bits 3 to 5 (56), compared without shifting; unmatched patterns read as Impulse.
                int rVal = _SetupFile.Data.ReverbCfg.LittleEndian & 56;
                SPReverbMethod retVal = SPReverbMethod.Impulse;

                switch ((SetupFileData.ReverbMethodValues)rVal)
                {
                    case SetupFileData.ReverbMethodValues.InterruptedNoise:
                        retVal = SPReverbMethod.InterruptedNoise;
                        break;
                    case SetupFileData.ReverbMethodValues.Impulse:
                        retVal = SPReverbMethod.Impulse;
                        break;
                }

                return retVal;
            }
            set
            {
                uint rawVal = (uint)_SetupFile.Data.ReverbCfg.LittleEndian;
                // ~0xFFFFFFC7 is 0x38, so the AND clears bits 3 to 5 only; e.g. 0x7F becomes 0x47.
                uint andVal = ~(0xFFFFFFC7);
                rawVal &= ~andVal;

                if (value == SPReverbMethod.InterruptedNoise)
                {
                    _SetupFile.Data.ReverbCfg.LittleEndian = (int)(rawVal | (int)SetupFileData.ReverbMethodValues.InterruptedNoise);
                }
                else if (value == SPReverbMethod.Impulse)
                {
                    _SetupFile.Data.ReverbCfg.LittleEndian = (int)(rawVal | (int)SetupFileData.ReverbMethodValues.Impulse);
                }
            }
        }
        public SPReverbAveraging ReverbAveraging
        {
            get
            {
                // Bits 6 and 7 (192), compared in place; unmatched patterns read as Measurement.
                int rVal = _SetupFile.Data.ReverbCfg.LittleEndian & 192;
                SPReverbAveraging retVal = SPReverbAveraging.Measurement;

                switch ((SetupFileData.ReverbAveragingValues)rVal)
                {
                    case SetupFileData.ReverbAveragingValues.ReverbMeasurement:
                        retVal = SPReverbAveraging.Measurement;
                        break;
                    case SetupFileData.ReverbAveragingValues.ReverbEnsemble:
                        retVal = SPReverbAveraging.Ensemble;
                        break;
                }

                return retVal;
            }
            set
            {
                uint rawVal = (uint)_SetupFile.Data.ReverbCfg.LittleEndian;
                // ~0xFFFFFF3F is 0xC0, so bits 6 and 7 are cleared and the mode and method bits
                // kept; e.g. 0xC9 becomes 0x09.
                uint andVal = ~(0xFFFFFF3F);
                rawVal &= ~andVal;

                if (value == SPReverbAveraging.Measurement)
                {
                    _SetupFile.Data.ReverbCfg.LittleEndian = (int)(rawVal | (int)SetupFileData.ReverbAveragingValues.ReverbMeasurement);
                }
                else if (value == SPReverbAveraging.Ensemble)
                {
                    _SetupFile.Data.ReverbCfg.LittleEndian = (int)(rawVal | (int)SetupFileData.ReverbAveragingValues.ReverbEnsemble);
                }
            }
        }
        public byte ReverbMeasurement
        {
            get
            {
                // The low seven bits hold the value and bit 7 the auto flag, so the result is
                // always 0 to 127 and the byte conversion cannot fail.
                return Convert.ToByte(_SetupFile.Data.Measure.LittleEndian & 0x7F);
            }
            set
            {
                // The auto flag is carried over: when it is clear the value's own bit 7 is
                // dropped, e.g. 200 is stored as 72; when it is set, 200 is stored as 0xC8 and
                // still reads back as 72.
                int hiBit =  ((_SetupFile.Data.Measure.LittleEndian & 0x80) == 0x80) ? 0x80 : 0;

                _SetupFile.Data.Measure.LittleEndian = (hiBit == 0x80) ? (value | 0x80) : (value & 0x7f);
            }
        }
        public bool ReverbMeasurementIsAuto
        {
            get
            {
                return ((_SetupFile.Data.Measure.LittleEndian & 0x80) == 0x80);
            }
            set
            {
                // Keeps the seven value bits and rewrites only bit 7; any bits above bit 7 in the
                // field are discarded.
                int literalPart = _SetupFile.Data.Measure.LittleEndian & 0x7f;
                _SetupFile.Data.Measure.LittleEndian = (value == true) ? (literalPart | 0x80) : (literalPart);
            }
        }
        public byte ReverbThreshold
        {
            get
            {
                // Same split as ReverbMeasurement: value in bits 0 to 6, auto flag in bit 7.
                return Convert.ToByte(_SetupFile.Data.Threshold.LittleEndian & 0x7F);
            }
            set
            {
                // Values above 127 lose bit 7 unless the auto flag is already set, in the same way
                // as the measurement setter.
                int hiBit = ((_SetupFile.Data.Threshold.LittleEndian & 0x80) == 0x80) ? 0x80 : 0;

                _SetupFile.Data.Threshold.LittleEndian = (hiBit == 0x80) ? (value | 0x80) : (value & 0x7f);
            }
        }
        public bool ReverbThresholdIsAuto
        {
            get
            {
                return ((_SetupFile.Data.Threshold.LittleEndian & 0x80) == 0x80);
            }
            set
            {
                // Toggles only the auto flag, keeping the threshold value bits.
                int literalPart = _SetupFile.Data.Threshold.LittleEndian & 0x7f;
                _SetupFile.Data.Threshold.LittleEndian = (value == true) ? (literalPart | 0x80) : (literalPart);
            }
        }
        public byte MaxTime
        {
            get
            {
                // Masking to eight bits keeps Convert.ToByte from throwing on a wider stored
                // value.
                return Convert.ToByte(_SetupFile.Data.MaxTime.LittleEndian & 0xFF);
            }
            set
            {
                // The byte widens to int, so the field holds 0 to 255 after this assignment.
                _SetupFile.Data.MaxTime.LittleEndian = value;
            }
        }

        #endregion // properties
        #region Helper methods

        /// <summary>
        /// Sets the file version to be the latest file version this object supports
        /// You should NOT be using this method unless you know what you are doing
        /// </summary>
        public void UseLatestFileVersion()
        {
            // Changes only _FileVersion; the structure's own version follows on the next Write.
            _FileVersion = DEFAULT_FILE_VERSION;
        }

        #endregion // helper methods
    }
}
