/*
 * The serial link to a heat-stress monitor. Each request sends its command and waits, on a worker
 * thread, for the monitor's reply: a text reply "[..]payload[checksum]" is complete at its second
 * "]", a memory download once its length has arrived. The reply is checked and formatted by the
 * command, and OnCommandEvent is raised on the owner's thread with the formatted value and Success,
 * or with Failure when the reply is wrong or missing, or Stop when the download was stopped. The raw
 * replies of a download (status, serial number, model, memory length) are kept in
 * InstrumentHeaderData, the memory in InstrumentData; a status request starts a new download.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using System.Windows.Controls;
using BralaNex.Diagnostics;

namespace MIREVEX.GalviRen.Communication
{
    public class AlleNiaComm
    {
        public enum CommandResult { Success, Stop, Failure }

        public delegate void CommandEvent(object receive, CommandResult result);
        public delegate void DownloadProgress(int percent);

        public event CommandEvent OnCommandEvent;
        public event DownloadProgress OnDownloadProgress;

        /// <summary>
        /// How long the monitor may stay silent before a request fails.
        /// </summary>
        private const int ReplyTimeoutMilliseconds = 3000;

        private readonly UserControl _owner;
        private SerialPort _port;
        private volatile bool _stop;

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public List<byte> InstrumentHeaderData { get; private set; }
        public List<byte> InstrumentData { get; private set; }

        public AlleNiaComm(UserControl owner)
        {
            _owner = owner;
            BaudRate = 9600;
            InstrumentHeaderData = new List<byte>();
            InstrumentData = new List<byte>();
        }

        /// <summary>
        /// Opens the port; false when it can't be opened.
        /// </summary>
        public bool Open()
        {
            Close();
            try
            {
                _port = new SerialPort(PortName, BaudRate, Parity.None, 8, StopBits.One);
                _port.ReadTimeout = ReplyTimeoutMilliseconds;
                _port.Open();
            }
            catch (Exception ex)
            {
                ExTrace.WriteLineIf(true, "AlleNiaComm: failed to open " + PortName + ": " + ex.Message);
                _port = null;
                return false;
            }
            _stop = false;
            return true;
        }

        public void Close()
        {
            if (_port != null)
            {
                _port.Close();
                _port = null;
            }
        }

        /// <summary>
        /// Stops the request under way; it ends with CommandResult.Stop.
        /// </summary>
        public void Stop()
        {
            _stop = true;
        }

        public void GetStatusByte(int number)
        {
            InstrumentHeaderData.Clear();
            InstrumentData.Clear();
            Request(new CommandGetStatus(number));
        }

        public void GetSerialNumber()
        {
            Request(new CommandGetSerialNumber());
        }

        public void GetModelNumber()
        {
            Request(new CommandGetModelNumber());
        }

        public void GetLengthOfMemory()
        {
            Request(new CommandGetLengthOfMemory());
        }

        public void GetMemory(int length)
        {
            Request(new CommandGetMemory(length));
        }

        /// <summary>
        /// Clears the logging memory, opening the port for it when it is closed; throws when the monitor does not
        /// confirm.
        /// </summary>
        public void ClearLoggingMemory()
        {
            bool wasOpen = _port != null;
            if (!wasOpen && !Open())
            {
                throw new InvalidOperationException("Failed to open communications port " + PortName);
            }
            try
            {
                CommandClearMemory command = new CommandClearMemory();
                Exchange(command);
                if (!command.VerifyReceiveData())
                {
                    throw new InvalidOperationException("The instrument did not confirm clearing its memory");
                }
            }
            finally
            {
                if (!wasOpen)
                {
                    Close();
                }
            }
        }

        #region Private

        private void Request(AlleNiaCommand command)
        {
            ThreadPool.QueueUserWorkItem(state =>
            {
                object receive = null;
                CommandResult result = CommandResult.Failure;
                try
                {
                    Exchange(command);
                    if (_stop)
                    {
                        result = CommandResult.Stop;
                        receive = string.Empty;
                    }
                    else if (command.VerifyReceiveData())
                    {
                        receive = command.FormatReceiveData();
                        if (command.BinaryDownload)
                        {
                            InstrumentData.AddRange(command.ReceiveData);
                        }
                        else
                        {
                            InstrumentHeaderData.AddRange(command.ReceiveData);
                        }
                        result = CommandResult.Success;
                    }
                }
                catch (Exception ex)
                {
                    ExTrace.WriteLineIf(true, "AlleNiaComm: " + command.GetType().Name + " failed: " + ex.Message);
                    receive = ex.Message;
                }
                _owner.Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (OnCommandEvent != null)
                    {
                        OnCommandEvent(receive, result);
                    }
                }));
            });
        }

        /// <summary>
        /// Sends the command and reads its reply into ReceiveData.
        /// </summary>
        private void Exchange(AlleNiaCommand command)
        {
            SerialPort port = _port;
            if (port == null)
            {
                throw new InvalidOperationException("The communications port is not open");
            }
            port.DiscardInBuffer();
            byte[] send = command.SendCommandBytes;
            port.Write(send, 0, send.Length);

            List<byte> reply = new List<byte>();
            int closingBrackets = 0;
            while (!_stop)
            {
                int next = port.ReadByte();
                if (next < 0)
                {
                    break;
                }
                reply.Add((byte)next);
                if (command.BinaryDownload)
                {
                    if (reply.Count % 256 == 0 || reply.Count == command.DownloadSize)
                    {
                        RaiseProgress(reply.Count * 100 / Math.Max(1, command.DownloadSize));
                    }
                    if (reply.Count == command.DownloadSize)
                    {
                        break;
                    }
                }
                else if (next == ']' && ++closingBrackets == 2)
                {
                    break;
                }
            }
            command.ReceiveData = reply.ToArray();
        }

        private void RaiseProgress(int percent)
        {
            if (OnDownloadProgress != null)
            {
                OnDownloadProgress(percent);
            }
        }

        #endregion
    }
}
