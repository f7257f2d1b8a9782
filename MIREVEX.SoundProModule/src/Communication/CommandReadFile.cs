/*
 * Reads a file from the meter, sent as RF<filename> (the bare file name). The meter answers in
 * packets: a data packet is the byte 'D' and up to 256 bytes of the file, a refused read or a
 * damaged packet is the byte 'E'. After each data packet SPComm asks for the next one with
 * FileMoreCommand, or ends the read early with FileStopCommand. The file's bytes go to the given
 * file, or to the given stream (which stays open, at its end, for its owner).
 */
using System;
using System.IO;
using System.Text;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("RF<filename>")]
    public class CommandReadFile : SPCommand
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

        private string fileName;
        private string pcFileName;
        private Stream output;
        private int fileSize;
        private int written;

        public CommandReadFile(string SPFileName, string PCFileName, int FileSize)
        {
            this.fileName = Path.GetFileName(SPFileName);
            this.pcFileName = PCFileName;
            this.fileSize = FileSize;
        }

        public CommandReadFile(string SPFileName, Stream PCFileStream, int FileSize)
        {
            this.fileName = Path.GetFileName(SPFileName);
            this.output = PCFileStream;
            this.fileSize = FileSize;
        }

        public override string SendCommand
        {
            get { return base.SendCommand.Replace("<filename>", fileName); }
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
            {
                return ReadPacketStatus.Bad;
            }
            if (packet[0] == DataPacket && packet.Length > 1)
            {
                return ReadPacketStatus.Data;
            }
            return ReadPacketStatus.Unknown;
        }

        /// <summary>
        /// Stores a data packet's file bytes; the first packet of a read to a file creates it.
        /// </summary>
        public void Write(byte[] packet)
        {
            if (output == null)
            {
                output = new FileStream(pcFileName, FileMode.Create, FileAccess.Write);
            }
            int count = Math.Min(packet.Length - 1, fileSize - written);
            output.Write(packet, 1, count);
            written += count;
        }

        /// <summary>
        /// Closes the file this command created; a stream given by the caller is only flushed.
        /// </summary>
        public void Close()
        {
            if (output == null)
            {
                return;
            }
            output.Flush();
            if (pcFileName != null)
            {
                output.Close();
                output = null;
            }
        }
    }
}
