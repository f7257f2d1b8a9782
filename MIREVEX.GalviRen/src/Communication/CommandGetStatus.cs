/*
 * Asks for a status byte of the monitor (~#QS and its number); the reply is STAT followed by the
 * byte (StatusByte1 for number 0).
 */
namespace MIREVEX.GalviRen.Communication
{
    [AlleNiaSendCommand("~#QS")]
    public class CommandGetStatus : AlleNiaCommand
    {
        private const string _STAT = "STAT";
        private int _number;

        public CommandGetStatus(int number)
        {
            _number = number;
        }

        public override string SendCommand
        {
            get { return base.SendCommand + _number; }
        }

        public override bool VerifyReceiveData()
        {
            if (!VerifyChecksum()) return false;
            return ReceiveDataString.StartsWith(_STAT) && ReceiveDataString.Length > _STAT.Length;
        }

        public override object FormatReceiveData()
        {
            return (byte)ReceiveDataString[_STAT.Length];
        }
    }
}
