/*
 * Reads and writes a meter setup file through the SPFile base, whose OpenFile flag is false for
 * reading and true for writing. ReadAndParse loads the whole file into memory and parses it into
 * ParsedData. Write builds the complete buffer (type, version, identifier, then each setup
 * object's bytes in collection order) and writes it in one call. Both methods close the file in a
 * finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MIREVEX.BaseModule;
using MIREVEX.BaseModule.DataFiles;
using MIREVEX.BaseDAL;
using MIREVEX.ModuleManager;
using MIREVEX.SoundExaminerParserObjects;

namespace MIREVEX.SoundExaminerModule.DataFiles
{
    /// <summary>
    /// Reads and writes a Sound Examiner setup file.
    /// </summary>
    public class SESetupFile : SPFile
    {
        /// <summary>
        /// Source of the objects Write serialises; the constructor starts it empty.
        /// </summary>
        public SoundExaminerSetupFile SetupFile;
        /// <summary>
        /// Stays null until ReadAndParse has succeeded.
        /// </summary>
        public ParsedData ParsedData = null;

        /// <summary>
        /// The trailing NUL is part of the identifier and is written with it.
        /// </summary>
        private const string FileID = "QUEST\0";
        private static readonly byte[] _fileIDBytes = System.Text.Encoding.Default.GetBytes(FileID);

        private static byte[] _fileType = new byte[] { 0x00, 0x02 };        //File Setup File
        private static byte[] _fileVersion = new byte[] { 0x00, 0x01 };     //First Version

        public SESetupFile()
        {
            SetupFile = new SoundExaminerSetupFile();
        }

        /// <summary>
        /// Reads and Parses a "Sound Examiner Setup File"
        /// </summary>
        public void ReadAndParse()
        {
            SESFileParser parser = new SESFileParser();

            try
            {
                base.OpenFile(false);
                MemoryStream ms = new MemoryStream(base.ReadFile());
                // The whole file is parsed from memory, so the file can be closed right after
                // reading.
                ParsedData = parser.ParseStream(ms, null);
            }
            finally
            {
                base.CloseFile();
            }
        }

        public void Write()
        {
            List<Byte> buffer = new List<byte>();

            try
            {
                // Contains both SPStatus header bytes and measured data
                buffer.AddRange(_fileType);     //The File Type as per SPFormat
                buffer.AddRange(_fileVersion);  //The File Version as per SPFormat

                buffer.AddRange(_fileIDBytes ); // "QUEST"

                foreach (SESObjectLibrary.SESObject sesObj in SetupFile.SoundExaminerSetupFileData)
                {
                    buffer.AddRange(sesObj.ToBuffer());
                }

                // Everything is serialised before the file is opened, so an exception from
                // ToBuffer occurs before anything is written.
                byte[] totalBuffer = buffer.ToArray();


                base.OpenFile(true);
                base.WriteFile(totalBuffer);
            }
            finally
            {
                base.CloseFile();
            }
        }


    }
}
