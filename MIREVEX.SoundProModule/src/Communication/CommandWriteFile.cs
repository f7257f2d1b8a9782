/*
 * Writes a file to the meter: the request WF<filename>,<size> (the bare file name and the size in
 * bytes) is followed in the same write by the file's bytes, read from the start of the given
 * stream. The meter answers OKAY once it has stored them.
 */
using System;
using System.IO;
using System.Text;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("WF<filename>,<size>")]
    public class CommandWriteFile : SPCommand
    {
        private string fileName;
        private byte[] data;

        public CommandWriteFile(string SPFileName, Stream PCFileStream)
        {
            this.fileName = Path.GetFileName(SPFileName);
            MemoryStream copy = new MemoryStream();
            PCFileStream.Position = 0;
            PCFileStream.CopyTo(copy);
            this.data = copy.ToArray();
        }

        public override string SendCommand
        {
            get { return base.SendCommand.Replace("<filename>", fileName).Replace("<size>", data.Length.ToString()); }
        }

        public override byte[] SendCommandBytes
        {
            get
            {
                byte[] header = Encoding.ASCII.GetBytes(SendCommand + "\r");
                byte[] bytes = new byte[header.Length + data.Length];
                Array.Copy(header, bytes, header.Length);
                Array.Copy(data, 0, bytes, header.Length, data.Length);
                return bytes;
            }
        }

        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("OKAY") > -1;
        }
    }
}
