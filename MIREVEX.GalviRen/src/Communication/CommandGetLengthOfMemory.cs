/*
 * Asks for the logging memory's first and last addresses (~#QL); the reply is LOMM followed by both
 * in hexadecimal, separated by a comma.
 */
using System.Globalization;

namespace MIREVEX.GalviRen.Communication
{
    [AlleNiaSendCommand("~#QL")]
    public class CommandGetLengthOfMemory : AlleNiaCommand
    {
        private const string _LOMM = "LOMM";

        public override bool VerifyReceiveData()
        {
            if (!VerifyChecksum()) return false;
            return ReceiveDataString.StartsWith(_LOMM) && ReceiveDataString.IndexOf(',') > 0;
        }

        public override object FormatReceiveData()
        {
            string[] addresses = ReceiveDataString.Substring(_LOMM.Length).Split(',');
            LengthOfMemory memory = new LengthOfMemory();
            memory.Beginning = int.Parse(addresses[0], NumberStyles.HexNumber);
            memory.End = int.Parse(addresses[1], NumberStyles.HexNumber);
            memory.Length = memory.End - memory.Beginning + 1;
            return memory;
        }
    }
}
