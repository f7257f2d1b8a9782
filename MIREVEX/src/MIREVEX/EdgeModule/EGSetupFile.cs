/*
 * Reads and writes an Edge setup file as one fixed-size binary image of EdgeSetupFile. File access
 * and structure/byte conversion come from the SPFile base. The constructor builds a default setup
 * with three meters, two alarms, the file type and the default version. SU exposes that setup for
 * editing before Write.
 */
using System;
using MIREVEX.BaseModule.DataFiles;
using MIREVEX.EdgeParserObjects;
using ExTrace = BralaNex.Diagnostics.ExTrace;

namespace MIREVEX.EdgeModule
{
    public class EGSetupFile : SPFile
    {
        // Edge SU file Major version
        private const byte FILE_TYPE = 3;
        // Edge SU file Minor version
        private const byte DEFAULT_FILE_VERSION = 1;

        EdgeSetupFile _SetupFile = null;

        /// <summary>
        /// Default constructor
        /// </summary>
        public EGSetupFile()
        {
            // Every meter and alarm object is created, so the structure is complete before it is
            // marshalled.
            _SetupFile = new EdgeSetupFile();
            _SetupFile.Meter1 = new EdgeMeter();
            _SetupFile.Meter2 = new EdgeMeter();
            _SetupFile.Meter3 = new EdgeMeter();
            _SetupFile.Alarm1 = new EdgeAlarm();
            _SetupFile.Alarm2 = new EdgeAlarm();
            _SetupFile.FileType = FILE_TYPE;
            _SetupFile.FileVersion = DEFAULT_FILE_VERSION;
        }

        public EdgeSetupFile SU
        {
            get
            {
                return _SetupFile;
            }
        }


        /// <summary>
        /// Read SU file
        /// </summary>
        public void Read()
        {
            try
            {
                OpenFile(false);
                byte[] readData = ReadFile();
                // The file must be exactly the marshalled size of EdgeSetupFile; any other length
                // throws before the data is used.
                if (readData.Length != System.Runtime.InteropServices.Marshal.SizeOf(typeof(EdgeSetupFile)))
                {
                    throw new Exception("Invalid file size");
                }
                _SetupFile = (EdgeSetupFile)CopyBytesToStructure(ref readData, 0, typeof(EdgeSetupFile));
                // A newer version is only traced; the data is still loaded with this layout.
                if (_SetupFile.FileVersion > DEFAULT_FILE_VERSION)
                {
                    ExTrace.WriteLineIf(true, "Attempting to open Edge setup file with version newer than expected! Expected: " + Convert.ToString(DEFAULT_FILE_VERSION) + " Received: " + Convert.ToString(_SetupFile.FileVersion));
                }
            }
            finally
            {
                // The finally block closes the file even when the size check throws.
                CloseFile();
            }
        }

        public void Read(bool val)
        {
        }

        /// <summary>
        /// Write SU file
        /// </summary>
        public void Write()
        {
            try
            {
                // The structure is converted before the file is opened, so a conversion failure
                // leaves the file untouched.
                byte[] writeData = CopyStructureToBytes(_SetupFile, typeof(EdgeSetupFile));
                OpenFile(true);
                WriteFile(writeData);
                CloseFile();
            }
            finally
            {
                CloseFile();
            }
        }

    }
}
