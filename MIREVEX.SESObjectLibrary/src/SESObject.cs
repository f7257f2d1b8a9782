/*
 * The records of the instruments' binary session files (.SES, .SND) and of the setups written in the
 * same form. Every number is stored big-endian, most significant byte first, as the meters write it.
 *
 * File     file type (UInt16: 0x0002 session file, 0x0004 sound file; BinaryReader, which reads
 *          little-endian, sees 0x0200 and 0x0400), file version (UInt16), an ASCII identifier ended by a
 *          NUL byte, then the objects one after another up to the end of the file, or up to the padding
 *          that an XModem download leaves after the last object (0x1A or 0x00 bytes, all one value, to the end).
 * Object   type code (UInt16, see SESObjectType), length of the body in bytes (UInt16), then the body.
 *          An object whose type code is unknown is skipped by its length.
 * Body     the record's fields in the order each record class lists them in Transfer:
 *          byte, bool and enum 1 byte; Int16 and UInt16 2 bytes; UInt32 4 bytes;
 *          SPDate: UInt32 seconds since 1970-01-01 00:00 in meter time, 0 meaning no time;
 *          text: a length byte, then that many ASCII bytes;
 *          Accumulator6: six UInt16, _Acc1 first; Accumulator12Packed: twelve bytes, _Acc0 first;
 *          a list: its count (UInt16), then its entries; curve and logged samples run to the end of the body.
 * Logged data objects hand their sample words over as stored, the first byte as the low byte, and the
 * Edge and SoundPro parsers swap each word themselves; the enhanced logged data object decodes its
 * words big-endian like every other field.
 */
namespace MIREVEX.SESObjectLibrary
{
    #region Using Directives
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    #endregion

    /// <summary>
    /// Base of every record of a session file. LoadObject reads one object and builds the record class
    /// that its type code names; ToBuffer writes a record back in the same form, so a file written
    /// object by object reads back unchanged.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public abstract class SESObject
    {
        #region Constants
        /// <summary>
        /// Type code and body length, two bytes each.
        /// </summary>
        private const int HeaderSize = 4;
        #endregion

        #region Public fields
        /// <summary>
        /// Type and body length of the object as last read or written.
        /// </summary>
        public SESObjectHeader Header;
        #endregion

        #region Properties
        /// <summary>
        /// The type code that this record class is stored under.
        /// </summary>
        public abstract SESObjectType RecordType { get; }
        #endregion

        #region Public methods
        /// <summary>
        /// Reads the next object. The whole object is always consumed, so the stream moves on to the
        /// next one: a known type comes back as its record, an unknown type as null. raw receives the
        /// object's bytes (header and body) as read. Padding to the end of the file is consumed and
        /// comes back as null. An object cut short by the end of the file, or a body too short for its
        /// record, raises SESException.
        /// </summary>
        public static SESObject LoadObject(BinaryReader reader, ref byte[] raw)
        {
            byte[] head = reader.ReadBytes(HeaderSize);
            if (IsPadding(reader, head))
            {
                return null;
            }
            if (head.Length < HeaderSize)
            {
                throw new SESException("Session file ends inside an object header.");
            }

            SESObjectType type = (SESObjectType)((head[0] << 8) | head[1]);
            ushort length = (ushort)((head[2] << 8) | head[3]);
            byte[] body = reader.ReadBytes(length);
            if (body.Length < length)
            {
                throw new SESException("Session file ends inside an object of type " + (int)type + ": " + body.Length + " of " + length + " bytes.");
            }

            raw = new byte[HeaderSize + length];
            Array.Copy(head, raw, HeaderSize);
            Array.Copy(body, 0, raw, HeaderSize, length);

            SESObject obj = Create(type);
            if (obj != null)
            {
                obj.Header = new SESObjectHeader(type, length);
                obj.Transfer(new SESFieldStream(body));
            }
            return obj;
        }

        /// <summary>
        /// The record as it is stored in a file: header, then body.
        /// </summary>
        public byte[] ToBuffer()
        {
            SESFieldStream stream = new SESFieldStream();
            Transfer(stream);
            byte[] body = stream.ToArray();
            if (body.Length > ushort.MaxValue)
            {
                throw new SESException(RecordType + " object too long to store: " + body.Length + " bytes.");
            }

            Header = new SESObjectHeader(RecordType, (ushort)body.Length);
            byte[] buffer = new byte[HeaderSize + body.Length];
            buffer[0] = (byte)((int)RecordType >> 8);
            buffer[1] = (byte)RecordType;
            buffer[2] = (byte)(body.Length >> 8);
            buffer[3] = (byte)body.Length;
            Array.Copy(body, 0, buffer, HeaderSize, body.Length);
            return buffer;
        }
        #endregion

        #region Internal methods
        /// <summary>
        /// Reads or writes the record's fields, in file order, through one stream; the same list serves
        /// both directions.
        /// </summary>
        internal abstract void Transfer(SESFieldStream stream);
        #endregion

        #region Private methods
        /// <summary>
        /// Whether the header bytes read and the rest of the stream are padding: all 0x1A or all 0x00. The
        /// rest is consumed when they are; when not, the stream goes back to just after the header bytes.
        /// </summary>
        private static bool IsPadding(BinaryReader reader, byte[] head)
        {
            if (head.Length == 0 || (head[0] != 0x1A && head[0] != 0x00) || Array.Exists(head, b => b != head[0]))
            {
                return false;
            }
            long position = reader.BaseStream.Position;
            if (Array.TrueForAll(reader.ReadBytes((int)(reader.BaseStream.Length - position)), b => b == head[0]))
            {
                return true;
            }
            reader.BaseStream.Position = position;
            return false;
        }

        private static SESObject Create(SESObjectType type)
        {
            switch (type)
            {
                case SESObjectType.SerialNumber: return new SerialNumberObject();
                case SESObjectType.Revision: return new RevisionObject();
                case SESObjectType.Microphone: return new MicrophoneObject();
                case SESObjectType.MeterFeatures: return new MeterFeaturesObject();
                case SESObjectType.Calibration: return new CalibrationObject();
                case SESObjectType.CalibrationV2: return new CalibrationObjectV2();
                case SESObjectType.CalibrationVerification: return new CalibrationVerificationObject();
                case SESObjectType.StudyInfo: return new StudyInfoObject();
                case SESObjectType.SLMStudy: return new SLMStudyObject();
                case SESObjectType.SLMConfiguration: return new SLMConfigurationObject();
                case SESObjectType.SLMConfig2: return new SLMConfig2Object();
                case SESObjectType.MeterConfig: return new MeterConfigObject();
                case SESObjectType.MeterSummary: return new MeterSummaryObject();
                case SESObjectType.SLMNames: return new SLMNamesObject();
                case SESObjectType.AddInfoConfig: return new AddInfoConfigObject();
                case SESObjectType.AdditionalInfo: return new AdditionalInfoObject();
                case SESObjectType.OLUR: return new OLURObject();
                case SESObjectType.StatisticsTable: return new StatisticsTableObject();
                case SESObjectType.SLMFilterData: return new SLMFilterDataObject();
                case SESObjectType.SoundCurve: return new SoundCurveObject();
                case SESObjectType.SoundCurveConfig: return new SoundCurveConfigObject();
                case SESObjectType.ReverbConfig: return new ReverbConfigObject();
                case SESObjectType.ReverbDecayCurve: return new ReverbDecayCurveObject();
                case SESObjectType.ImpulseResponseCurve: return new ImpulseResponseCurveObject();
                case SESObjectType.SIConfiguration: return new SIConfigurationObject();
                case SESObjectType.STIPAStudy: return new STIPAStudyObject();
                case SESObjectType.STIPABackgroundNoise: return new STIPABackgroundNoiseObject();
                case SESObjectType.GPSLocation: return new GPSLocationObject();
                case SESObjectType.LoggingConfig: return new LoggingConfigObject();
                case SESObjectType.EnhancedLoggingDefinition: return new EnhancedLoggingDefinition();
                case SESObjectType.LoggingData: return new LoggingDataObject();
                case SESObjectType.EnhancedLoggedData: return new EnhancedLoggedDataObject();
                default: return null;
            }
        }
        #endregion
    }
}
