/*
 * Asks for the logging memory (~#DM and its length in hexadecimal); the monitor answers with that
 * many bytes, unframed.
 */
namespace MIREVEX.GalviRen.Communication
{
    [AlleNiaSendCommand("~#DM")]
    public class CommandGetMemory : AlleNiaCommand
    {
        public CommandGetMemory(int length)
        {
            BinaryDownload = true;
            DownloadSize = length;
        }

        public override string SendCommand
        {
            get { return base.SendCommand + DownloadSize.ToString("X"); }
        }

        public override bool VerifyReceiveData()
        {
            return _ReceiveData != null && _ReceiveData.Length == DownloadSize;
        }

        public override object FormatReceiveData()
        {
            return _ReceiveData;
        }
    }
}
