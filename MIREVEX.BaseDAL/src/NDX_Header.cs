/*
 * Reads and writes the fixed 512-byte header at the start of an NDX file. It holds a magic number,
 * version and size, then the positions and counts of the file's tables, log streams, attachments,
 * strings and template, plus dates, IDs, culture and original file name. The constructor sets
 * every field to an empty or invalid value. LoadHeader fills the object from a reader and marks it
 * invalid on any failure. SaveHeader writes the fields in the order ReadVersion1Header decodes
 * them and pads the result to 512 bytes. UpdateHeaderValue sets a named property by reflection.
 */
using System;
using System.IO;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using MIREVEX.CommonClasses;

namespace MIREVEX.BaseDAL
{
    public class NDX_Header
    {
        public static readonly string EndOfOriginalFileSignature = "<-- If you were wondering, this is the end of the original file." +
                                                                   new string ('*', 40);

        /// <summary>
        /// Until LoadHeader succeeds, IsValid is false because MagicNumber holds
        /// INVALID_MAGIC_NUMBER.
        /// </summary>
        public NDX_Header()
        {
            this.MagicNumber = INVALID_MAGIC_NUMBER;

            this.FileVersion = INVALID_FILE_VERSION;

            this.LastSavedDateUtc = DateTime.MinValue;

            this.TableCount = 0;

            this.CultureName = string.Empty;

            this.HeaderSize     = CURRENT_HEADER_SIZE;
            // OriginalFileStart starts at the header size, 512. Neither LoadHeader nor SaveHeader
            // reads or writes it.
            this.OriginalFileStart = this.HeaderSize;

            this.TableStartPosition = 0;
            this.OriginalSize       = 0;

            this.LogStreamCount = 0;
            this.StringEntryCount = 0;

            this.LogDataStreamStartPosition = 0;
            this.LogStreamStartPosition     = 0;
            this.StringStartPosition        = 0;
            this.AttachmentTablePosition    = 0;
            this.AttachmentStartPosition    = 0;
            this.OriginalFile               = string.Empty;

            this.TemplateStartPosition  = 0;
            this.CreationDateUtc        = DateTime.MinValue;
            this.SessionIndex           = 0;
            this.FileType               = NDXFileType.Recording;
            this.DeviceID               = 0;
            this.SchemaVersion          = 0;
        }

        /// <summary>
        /// Only the exact MAGIC_NUMBER counts. A header saved with markValid false carries its
        /// bitwise complement and fails this check.
        /// </summary>
        public bool IsValid
        {
            get { return MagicNumber == MAGIC_NUMBER; }
        }

        /// <summary>
        /// A null reader leaves the object unchanged.
        /// </summary>
        public void LoadHeader(IBinaryReader reader)
        {
            if (reader == null)
                return;

            byte[] buffer = new byte[CURRENT_HEADER_SIZE];
            try
            {
                reader.BaseStream.Seek(HEADER_POSITION, SeekOrigin.Begin);
                int sizeRead = SizeOf_UInt32 + SizeOf_Int32 + SizeOf_Int32;

                // 1. first 12 bytes are: header id as int, header file version, header size  (which is same for all versions)
                reader.Read(buffer, 0, sizeRead);
                int buffPos  = 0;
                this.MagicNumber = BitConverter.ToUInt32(buffer, buffPos);
                buffPos         += SizeOf_UInt32;

                this.FileVersion = BitConverter.ToInt32(buffer, buffPos);
                buffPos         += SizeOf_Int32;

                this.HeaderSize = BitConverter.ToInt32(buffer, buffPos);
                buffPos         += SizeOf_Int32;

                if (!IsValid)
                    return;

                // With the standard size of 512, this reads the remaining 500 bytes into the start
                // of the buffer, which is why ReadVersion1Header decodes from offset 0.
                int remainingHeaderSize = HeaderSize - sizeRead;
                if (reader.Read(buffer, 0, remainingHeaderSize) < remainingHeaderSize)
                {
                    // a truncated header is invalid
                    this.MagicNumber = INVALID_MAGIC_NUMBER;
                    return;
                }

                buffPos = 0; // to keep things readable
                // FileVersion is not checked here; every header with the right magic number is
                // decoded with this one layout.
                ReadVersion1Header(buffer, ref buffPos);
            }
            catch
            {
                // treat an unreadable header as invalid
                this.MagicNumber = INVALID_MAGIC_NUMBER;
            }
        }

        /// <summary>
        /// LastSavedDateUtc is set to the current UTC time before writing, so it changes on every
        /// save. Passing markValid false writes the complemented magic number, so the header loads
        /// as invalid.
        /// </summary>
        public void SaveHeader(IBinaryWriter writer, bool markValid)
        {
            LastSavedDateUtc = DateTime.UtcNow;

            // start at the beginning
            writer.BaseStream.Seek(HEADER_POSITION, SeekOrigin.Begin);

            uint  savedMagicNumber = markValid ? MAGIC_NUMBER : ~MAGIC_NUMBER;
            writer.Write(savedMagicNumber);

            writer.Write(CURRENT_FILE_VERSION);

            writer.Write(CURRENT_HEADER_SIZE);

            writer.Write(this.TableStartPosition);
            writer.Write(this.OriginalSize);  // this is original filesize or offset

            writer.Write(this.TableCount);
            writer.Write(this.LogStreamCount);

            writer.Write(this.LogDataStreamStartPosition);
            writer.Write(this.LogStreamStartPosition);

            writer.Write(this.AttachmentTablePosition);
            writer.Write(this.AttachmentStartPosition);

            writer.Write(this.StringEntryCount);
            writer.Write(this.StringStartPosition);
            writer.Write(this.LastSavedDateUtc.Ticks);
            writer.Write(this.CreationDateUtc.Ticks);
            writer.Write(this.SessionIndex);
            writer.Write(this.DeviceID);
            writer.Write(this.SchemaVersion);
            writer.WriteInlineString(this.CultureName);

            writer.WriteInlineString(this.OriginalFile);
            writer.Write(this.TemplateStartPosition);
            writer.Write((byte)this.FileType);

            // Position counts from HEADER_POSITION 0, so the difference is the padding that fills
            // 512 bytes. By the sizes ReadVersion1Header decodes, the fixed fields take 108 bytes
            // plus 9 after the strings. The two strings and their length prefixes must fit in the
            // remaining 395 bytes, or this throws.
            int reserved = CURRENT_HEADER_SIZE - (int)writer.BaseStream.Position;
            if (reserved < 0)
                throw new InvalidOperationException("The header is larger than the allocated size!");

            writer.Write(new byte[reserved]);
        }

        /// <summary>
        /// Unknown names are ignored because GetProperty returns null. MagicNumber and FileVersion
        /// are fields rather than properties, so they can't be set this way. A value of the wrong
        /// type makes SetValue throw ArgumentException.
        /// </summary>
        public void UpdateHeaderValue(string columnName, object value)
        {
            PropertyInfo pi = typeof(NDX_Header).GetProperty(columnName);

            if (pi != null)
            {
                pi.SetValue(this, value, null);
            }
        }

        /// <summary>
        /// The field order must stay in step with SaveHeader. 96 bytes of fixed fields come first,
        /// then each string as an Int32 byte count followed by that many UTF-8 bytes, so the
        /// writer's inline strings must use that form.
        /// </summary>
        private void ReadVersion1Header(byte[] buffer, ref int pos)
        {
            this.TableStartPosition = BitConverter.ToInt64(buffer, pos);  pos += SizeOf_Int64;
            this.OriginalSize       = BitConverter.ToInt64(buffer, pos);  pos += SizeOf_Int64;

            this.TableCount          = BitConverter.ToInt32(buffer, pos); pos += SizeOf_Int32;
            this.LogStreamCount      = BitConverter.ToInt32(buffer, pos); pos += SizeOf_Int32;

            this.LogDataStreamStartPosition = BitConverter.ToInt64(buffer, pos); pos += SizeOf_Int64;
            this.LogStreamStartPosition     = BitConverter.ToInt64(buffer, pos); pos += SizeOf_Int64;

            this.AttachmentTablePosition    = BitConverter.ToInt64(buffer, pos); pos += SizeOf_Int64;
            this.AttachmentStartPosition    = BitConverter.ToInt64(buffer, pos); pos += SizeOf_Int64;

            this.StringEntryCount               = BitConverter.ToInt32(buffer, pos); pos += SizeOf_Int32;
            this.StringStartPosition            = BitConverter.ToInt64(buffer, pos); pos += SizeOf_Int64;
            long dateTicks = BitConverter.ToInt64(buffer, pos); pos += SizeOf_Int64;
            this.LastSavedDateUtc   = new DateTime(dateTicks);

            dateTicks          = BitConverter.ToInt64(buffer, pos); pos += SizeOf_Int64;
            this.CreationDateUtc    = new DateTime(dateTicks);
            this.SessionIndex       = BitConverter.ToInt32(buffer, pos); pos += SizeOf_Int32;
            this.DeviceID           = BitConverter.ToInt32(buffer, pos); pos += SizeOf_Int32;
            this.SchemaVersion      = BitConverter.ToInt32(buffer, pos); pos += SizeOf_Int32;

            int   length = BitConverter.ToInt32(buffer, pos); pos += SizeOf_Int32;
            this.CultureName = Encoding.UTF8.GetString(buffer, pos, length); pos += length;

            length = BitConverter.ToInt32(buffer, pos); pos += SizeOf_Int32;
            this.OriginalFile = Encoding.UTF8.GetString(buffer, pos, length);
            pos += length;
            this.TemplateStartPosition = BitConverter.ToInt64(buffer, pos); pos += SizeOf_Int64;
            // FileType takes one byte, matching the byte cast in SaveHeader.
            this.FileType              = (NDXFileType)buffer[pos]; pos += 1;
        }

        public int HeaderSize { get; set; }
        public uint MagicNumber = INVALID_MAGIC_NUMBER;
        public int  FileVersion = INVALID_FILE_VERSION;

        public DateTime LastSavedDateUtc { get; set; }
        public int  TableCount { get; set; }
        public string CultureName { get; set; }
        public long OriginalFileStart { get; set; }
        public long TableStartPosition { get; set; }
        public long OriginalSize { get; set; }
        public int LogStreamCount { get; set; }
        public int StringEntryCount { get; set; }
        public long LogDataStreamStartPosition { get; set; }
        public long LogStreamStartPosition { get; set; }
        public long StringStartPosition { get; set; }
        public long AttachmentTablePosition { get; set; }
        public long AttachmentStartPosition { get; set; }
        public string OriginalFile { get; set; }
        public long TemplateStartPosition { get; set; }
        public DateTime CreationDateUtc { get; set; }
        public int SessionIndex { get; set; }
        public NDXFileType FileType { get; set; }
        public int DeviceID { get; set; }
        public int SchemaVersion { get; set; }

        /// <summary>
        /// The Marshal sizes are 2, 2, 4, 4, 8 and 8 bytes. They step the read position through the
        /// buffer.
        /// </summary>
        private static readonly int SizeOf_UInt16 = Marshal.SizeOf(typeof(UInt16));
        private static readonly int SizeOf_Int16  = Marshal.SizeOf(typeof(Int16));
        private static readonly int SizeOf_UInt32 = Marshal.SizeOf(typeof(UInt32));
        private static readonly int SizeOf_Int32  = Marshal.SizeOf(typeof(Int32));
        private static readonly int SizeOf_UInt64 = Marshal.SizeOf(typeof(UInt64));
        private static readonly int SizeOf_Int64  = Marshal.SizeOf(typeof(Int64));

        private const long HEADER_POSITION = 0;
        private const int CURRENT_HEADER_SIZE = 512;
        private const uint INVALID_MAGIC_NUMBER = 0xFFFFFFFF;
        private const int INVALID_FILE_VERSION = -1;
        private const uint MAGIC_NUMBER = 0x5BADBEEF;
        private const int CURRENT_FILE_VERSION = 0;

        /// <summary>
        /// This name matches the CreationDateUtc property, so it can be passed to
        /// UpdateHeaderValue.
        /// </summary>
        public static readonly string CreateDatePropertyName = "CreationDateUtc";
    }
}
