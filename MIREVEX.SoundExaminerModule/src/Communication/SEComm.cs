/*
 * Wraps one USB connection to the SoundExaminer, over the same USB classes as the SoundPro's SPComm
 * (MIREVEX.SoundProModule: USBComm finds the devices of a driver's interface class, USBDevice opens its write and read
 * pipes), and sends every request through one retrying send-and-receive routine. Open must succeed
 * first, because it picks the device that later calls use. A reply is read until it ends with a
 * carriage return and line feed and its command accepts it; a read that brings nothing resets the
 * pipe and the command is sent again, three times at most. A file is read in packets, each asked for
 * in turn, with a progress event after each; Abort stops a read before the next packet is asked for.
 */
using System;
using System.Threading;
using MIREVEX.SoundProModule.Communication;

namespace MIREVEX.SoundExaminerModule.Communication
{
    public class SEComm
    {
        /// <summary>
        /// Raised after each file data packet is stored, on the thread that called ReadFile, with
        /// the share of the file read so far.
        /// </summary>
        public delegate void ReadFileProgress(int Percent);
        public event ReadFileProgress OnReadFileProgress;

        private enum CommandStatus
        {
            Unknown = 0,
            Success = 1,
            InvalidReceive = 2,
            Abort = 5
        };

        private const int _MAX_RETRIES = 3;
        /// <summary>
        /// The device interface class that the SoundExaminer's USB driver registers. The driver is not
        /// among the program's parts, so this value stands for the class it installs.
        /// </summary>
        private const string _SOUNDEXAMINER_GUID = "A627133C-6A40-4636-8431-BBC6B38B5598";
        private const uint _RESET_DEVICE_IOCONTROL = 0x220004;
        private USBDevice _Device = new USBDevice("");
        /// <summary>
        /// ReadFile sets it, Abort (called from another thread) clears it.
        /// </summary>
        private volatile bool _ContinueRead = true;

        public bool Open()
        {
            USBDevices devices = USBComm.GetAvailableDevices(new Guid(_SOUNDEXAMINER_GUID));

            // Only the first meter found is used.
            if (devices.Count > 0)
            {
                _Device = devices[0];

                if (_Device.Open())
                    return true;
            }

            return false;
        }

        public void Close()
        {
            _Device.Close();
        }

        public void Abort()
        {
            _ContinueRead = false;
        }

        public string GetSerialNumber()
        {
            CommandQuerySerialNumber cmd = new CommandQuerySerialNumber();
            return CommandStatus.Success == SendCommand(cmd) ? (string)cmd.FormatReceiveData() : string.Empty;
        }

        public string GetFirmwareRevision()
        {
            CommandGetFirmwareRevision cmd = new CommandGetFirmwareRevision();
            return CommandStatus.Success == SendCommand(cmd) ? (string)cmd.FormatReceiveData() : string.Empty;
        }

        public int GetFeatureCode()
        {
            CommandGetFeatureCode cmd = new CommandGetFeatureCode();
            return CommandStatus.Success == SendCommand(cmd) ? (int)cmd.FormatReceiveData() : 0;
        }

        public int GetDataFileCount()
        {
            CommandDataFileCount cmd = new CommandDataFileCount();
            return CommandStatus.Success == SendCommand(cmd) ? (int)cmd.FormatReceiveData() : 0;
        }

        public SoundExaminerFileEntry[] GetDataFiles(int expectedFileCount)
        {
            CommandDataFiles cmd = new CommandDataFiles();
            if (CommandStatus.Success == SendCommand(cmd))
                return (SoundExaminerFileEntry[])cmd.FormatReceiveData(expectedFileCount);
            return new SoundExaminerFileEntry[0];
        }

        public bool DeleteFile(string FileName)
        {
            return CommandStatus.Success == SendCommand(new CommandDeleteFile(FileName));
        }

        /// <summary>
        /// Reads the meter's file into the PC file; false when the meter refuses it, stops answering
        /// or the read is aborted.
        /// </summary>
        public bool ReadFile(string SEFileName, string PCFileName, int FileSize)
        {
            _ContinueRead = true;
            CommandReadFile cmd = new CommandReadFile(SEFileName, PCFileName, FileSize);
            try
            {
                return CommandStatus.Success == SendCommand(cmd);
            }
            finally
            {
                cmd.Close();
            }
        }

        private CommandStatus SendCommand(SECommand cmd)
        {
            CommandStatus status = CommandStatus.Unknown;

            for (int iRetries = 0; iRetries < _MAX_RETRIES && status != CommandStatus.Success && status != CommandStatus.Abort; iRetries++)
            {
                cmd.ReceiveData.Clear();
                byte[] command = cmd.SendCommandBytes;

                if (_Device.Write(command) != (uint)command.Length)
                {
                    // write error: reset the pipe and send again
                    _Device.WriteIOControl(_RESET_DEVICE_IOCONTROL);
                    Thread.Sleep(100);
                    continue;
                }

                status = (cmd is CommandReadFile) ? ReceiveFile((CommandReadFile)cmd) : ReceiveReply(cmd);
            }

            return status;
        }

        /// <summary>
        /// Collects the reply until it ends with CR LF and the command accepts it. A reply that ends
        /// there without being accepted (a listing whose bytes happen to end so) is read on.
        /// </summary>
        private CommandStatus ReceiveReply(SECommand cmd)
        {
            while (true)
            {
                byte[] buf = _Device.Read(cmd.ReadSize);
                if (buf.Length == 0)
                {
                    // no (more) response from the meter
                    _Device.ReadIOControl(_RESET_DEVICE_IOCONTROL);
                    Thread.Sleep(100);
                    return cmd.ReceiveData.Count > 0 ? CommandStatus.InvalidReceive : CommandStatus.Unknown;
                }

                cmd.ReceiveData.AddRange(buf);
                int count = cmd.ReceiveData.Count;
                if (count >= 2 && cmd.ReceiveData[count - 2] == 0xD && cmd.ReceiveData[count - 1] == 0xA && cmd.VerifyReceiveData())
                {
                    return CommandStatus.Success;
                }
            }
        }

        /// <summary>
        /// Stores the file's data packets, asking for each next one, until the whole file is read.
        /// A refused packet ends the attempt (the read is started again); Abort ends the read.
        /// </summary>
        private CommandStatus ReceiveFile(CommandReadFile cmd)
        {
            cmd.Restart();
            while (true)
            {
                byte[] buf = _Device.Read(cmd.ReadSize);
                if (buf.Length == 0)
                {
                    _Device.ReadIOControl(_RESET_DEVICE_IOCONTROL);
                    Thread.Sleep(100);
                    return CommandStatus.Unknown;
                }

                switch (cmd.CheckReadStatus(buf))
                {
                    case CommandReadFile.ReadPacketStatus.Bad:
                        return CommandStatus.InvalidReceive;

                    case CommandReadFile.ReadPacketStatus.Data:
                        cmd.Write(buf);
                        if (OnReadFileProgress != null)
                            OnReadFileProgress(cmd.PercentWritten);

                        if (cmd.IsComplete)
                            return CommandStatus.Success;

                        if (!_ContinueRead)
                        {
                            _Device.Write(cmd.FileStopCommand);
                            _Device.Read(64);
                            return CommandStatus.Abort;
                        }

                        // get the next packet
                        _Device.Write(cmd.FileMoreCommand);
                        break;
                }
            }
        }
    }
}
