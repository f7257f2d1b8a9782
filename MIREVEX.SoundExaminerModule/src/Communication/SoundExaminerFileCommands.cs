/*
 * The SoundExaminer commands that SEComm sends beside those of SoundExaminerCommands.cs: the meter's
 * feature code and firmware revision, deleting a session file and reading one. The meter addresses
 * its files by bare name.
 */
using System;
using System.IO;
using System.Text;

namespace MIREVEX.SoundExaminerModule.Communication
{
    /// <summary>
    /// The meter's feature code, in decimal.
    /// </summary>
    [SESendCommand("QF")]
    public class CommandGetFeatureCode : SECommand
    {
        public override bool VerifyReceiveData()
        {
            int code;
            return int.TryParse(ConvertBytesToString(ReceiveData), out code);
        }

        public override object FormatReceiveData()
        {
            return Convert.ToInt32(base.FormatReceiveData());
        }
    }

    /// <summary>
    /// The meter's firmware revision text.
    /// </summary>
    [SESendCommand("QR")]
    public class CommandGetFirmwareRevision : SECommand
    {
    }

    [SESendCommand("DEL<filename>")]
    [SEReceiveCommand("OKAY")]
    public class CommandDeleteFile : SECommand
    {
        string fileName;

        public CommandDeleteFile(string FileName)
        {
            this.fileName = Path.GetFileName(FileName);
        }

        public override string SendCommand
        {
            get { return base.SendCommand.Replace("<filename>", this.fileName); }
        }
    }

    /// <summary>
    /// Reads a session file, sent as RF&lt;filename&gt;. The meter answers in packets: a data packet is
    /// the byte 'D' and up to 256 bytes of the file, a refused read or a damaged packet the byte 'E'.
    /// After each data packet SEComm asks for the next one with FileMoreCommand, or ends the read
    /// early with FileStopCommand. The file's bytes go to the PC file, created by the first packet.
    /// </summary>
    [SESendCommand("RF<filename>")]
    public class CommandReadFile : SECommand
    {
        public enum ReadPacketStatus
        {
            Unknown,
            Bad,
            Data
        }

        private const byte DataPacket = (byte)'D';
        private const byte BadPacket = (byte)'E';
        private const int PacketDataSize = 256;

        string fileName;
        string pcFileName;
        int fileSize;
        int written;
        FileStream output;

        public CommandReadFile(string SEFileName, string PCFileName, int FileSize)
        {
            this.fileName = Path.GetFileName(SEFileName);
            this.pcFileName = PCFileName;
            this.fileSize = FileSize;
        }

        public override string SendCommand
        {
            get { return base.SendCommand.Replace("<filename>", this.fileName); }
        }

        public override int ReadSize
        {
            get { return PacketDataSize + 1; }
        }

        public byte[] FileMoreCommand
        {
            get { return Encoding.ASCII.GetBytes("RFM\r"); }
        }

        public byte[] FileStopCommand
        {
            get { return Encoding.ASCII.GetBytes("RFS\r"); }
        }

        public int PercentWritten
        {
            get { return fileSize > 0 ? (int)Math.Min(100L, written * 100L / fileSize) : 100; }
        }

        public bool IsComplete
        {
            get { return written >= fileSize; }
        }

        public ReadPacketStatus CheckReadStatus(byte[] packet)
        {
            if (packet[0] == BadPacket)
                return ReadPacketStatus.Bad;
            if (packet[0] == DataPacket && packet.Length > 1)
                return ReadPacketStatus.Data;
            return ReadPacketStatus.Unknown;
        }

        /// <summary>
        /// A read sent again starts the file again.
        /// </summary>
        public void Restart()
        {
            Close();
            written = 0;
        }

        public void Write(byte[] packet)
        {
            if (output == null)
                output = new FileStream(pcFileName, FileMode.Create, FileAccess.Write);
            int count = Math.Min(packet.Length - 1, fileSize - written);
            output.Write(packet, 1, count);
            written += count;
        }

        public void Close()
        {
            if (output != null)
            {
                output.Close();
                output = null;
            }
        }
    }
}
