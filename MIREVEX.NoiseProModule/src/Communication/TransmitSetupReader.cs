/*
 * Wraps a setup dump from the instrument and exposes it as a Setup structure, copying the buffer's
 * leading bytes through a pointer cast inside an unsafe block. The constructor rejects dumps under
 * 407 bytes, so SetupStruct never reads a shorter buffer. Each read of SetupStruct pins RawBytes
 * and copies out a new struct.
 */
using System;

namespace MIREVEX.NoiseProModule.Communication
{
    public class TransmitSetupReader
    {
        private DataDump _dataDump;

        public unsafe Setup SetupStruct
        {
            get 
            {
                Setup setupStruct;
                fixed (byte* pData = _dataDump.RawBytes)
                {
                    setupStruct = *((Setup*)pData);
                }
                return setupStruct;
            }
        }

        public TransmitSetupReader(DataDump src)
        {
            if (src.DataSize < 407)
            {
                throw new ArgumentOutOfRangeException(
                    String.Format("The size of the data in src ({0}) is too small to represent Setup information.",
                              src.DataSize));
            }

            _dataDump = src;
        }

        public int GetDeviceId()
        {
            RevString s = SetupStruct.instSetupEx.firmwareRev;
            s.ToString();
            return 1;
        }

        /// <summary>
        /// Maps the first two characters of a serial number to a model type ID; any other prefix
        /// gives -1. A null serial, or one shorter than two characters, throws from Substring.
        /// </summary>
        private int GetModelTypeId(string serialNum)
        {
            string serialNumIdent = serialNum.Substring(0, 2);
            int modelTypeId = -1;
            switch (serialNumIdent)
            {
                case "NP": modelTypeId = 54; break;
                case "NL": modelTypeId = 55; break;
                case "NX": modelTypeId = 56; break;
                case "NN": modelTypeId = 57; break;
            }
            return modelTypeId;
        }
    }
}
