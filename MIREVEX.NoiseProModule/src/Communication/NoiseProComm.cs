/*
 * The serial link to NoisePro dosimeters through the infrared pod. Requests are queued
 * (NoiseProTxQueue, ids from 1) and sent one at a time by a worker thread as text commands ending
 * in a carriage return; the one in flight is the PendingMessage and is sent up to three times.
 * - A text command is answered by one line of text: NoiseProMessageReceived gets the request back
 *   with Successful and the line, or with Successful false when no answer came.
 * - A line that comes while nothing is asked is a dosimeter announcing itself (its communications
 *   button): it is reported with Id 0, Successful and the line (the serial number).
 * - #TD (memory) and #TS (setup) are answered by 258-byte packets: 255 data bytes, a flag that is
 *   1 while more packets follow, and the big-endian sum of the first 256 bytes. Each good packet
 *   raises PacketReceived; after the last one the bytes are in GetRawData. A bad or missing packet
 *   restarts the transfer, and the third failure raises PacketDataFailure.
 * - SendSetup sends #RS, then the setup in PacketizedMessage packets, each answered by one line;
 *   PacketTransmitted follows each packet and PacketDataFailure a packet that is not answered.
 * Every event is raised on the owner's thread when the owner is a WPF object.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using BralaNex.Diagnostics;

namespace MIREVEX.NoiseProModule.Communication
{
    public class NoiseProComm : IDisposable
    {
        public enum AsyncMessageType
        {
            None,
            SessionStudyData,
            SetupInfo,
            SendSetup
        }

        public delegate void NoiseProMessageHandler(RxQElement msg);
        public delegate void PacketReceivedHandler(int currentPacket, int packetSize, int estimatedTotalBytes, bool finalPacket, AsyncMessageType msgType);
        public delegate void PacketTransmittedHandler(int currentPacket, int packetSize, int estimatedTotalBytes, bool finalPacket, AsyncMessageType msgType);
        public delegate void PacketDataFailureHandler(string message, AsyncMessageType msgType);

        public event NoiseProMessageHandler NoiseProMessageReceived;
        public event PacketReceivedHandler PacketReceived;
        public event PacketTransmittedHandler PacketTransmitted;
        public event PacketDataFailureHandler PacketDataFailure;

        private const int BaudRate = 9600;
        private const int PacketSize = 258;
        private const int PacketDataSize = PacketSize - 3;
        private const int ReplyTimeoutMs = 2000;
        private const int IdlePollMs = 100;

        private static readonly ExTraceSwitch trace = new ExTraceSwitch("NoiseProCommTraceSwitch", "MIREVEX.NoiseProModule Traces.");

        private readonly object _owner;
        private readonly NoiseProTxQueue _txQueue = new NoiseProTxQueue();
        private readonly PendingMessage _pending = new PendingMessage();
        private readonly StringBuilder _line = new StringBuilder();
        private SerialPort _port;
        private Thread _worker;
        private volatile bool _closing;
        private DataDump _rawData = new DataDump(new byte[0], 0);

        public string PortName { get; set; }

        public bool Online
        {
            get { return _port != null && _port.IsOpen; }
        }

        /// <summary>
        /// The bytes of the last finished #TD or #TS transfer.
        /// </summary>
        public DataDump GetRawData
        {
            get { return _rawData; }
        }

        public NoiseProComm(object owner)
        {
            _owner = owner;
        }

        #region Port

        /// <summary>
        /// Opens the port named by PortName; false when no port is named. A port that can't be
        /// opened throws.
        /// </summary>
        public bool Open()
        {
            Close();
            if (string.IsNullOrEmpty(PortName))
            {
                return false;
            }

            SerialPort port = new SerialPort(PortName, BaudRate, Parity.None, 8, StopBits.One);
            port.ReadTimeout = IdlePollMs;
            port.Open();
            _port = port;

            _closing = false;
            _line.Length = 0;
            _worker = new Thread(Run) { IsBackground = true, Name = "NoiseProComm " + PortName };
            _worker.Start();
            return true;
        }

        public void Close()
        {
            _closing = true;
            if (_worker != null && _worker != Thread.CurrentThread)
            {
                _worker.Join(ReplyTimeoutMs + IdlePollMs);
            }
            _worker = null;

            if (_port != null)
            {
                try { _port.Close(); }
                catch (Exception ex) { ExTrace.WriteLineIf(trace.TraceWarning, "NoiseProComm: close failed: " + ex.Message); }
                _port = null;
            }
        }

        public void Dispose()
        {
            Close();
        }

        #endregion

        #region Requests

        public void RequestKeepQuiet()
        {
            Queue(NoiseProMessages.KeepQuiet(), null);
        }

        public void RequestWakeUp(string serialNumber)
        {
            Queue(NoiseProMessages.WakeUp(serialNumber), null);
        }

        public void ClearUnit(string serialNumber)
        {
            ClearUnit(serialNumber, null);
        }

        /// <summary>
        /// userData comes back in the reply's RxQElement.UserData.
        /// </summary>
        public void ClearUnit(string serialNumber, object userData)
        {
            Queue(NoiseProMessages.ClearUnit(serialNumber), userData);
        }

        public void RequestStatus()
        {
            Queue(NoiseProMessages.SendStatus(), null);
        }

        public void GetSessionStudyData()
        {
            Queue(NoiseProMessages.TransmitData(), null);
        }

        public void GetSetupInfo()
        {
            Queue(NoiseProMessages.TransmitSetup(), null);
        }

        public void RequestDate()
        {
            Queue(NoiseProMessages.QueryDate(), null);
        }

        public void RequestTime()
        {
            Queue(NoiseProMessages.QueryTime(), null);
        }

        /// <summary>
        /// Sets the date, then the time; the answer to the time is reported as SetDateTime.
        /// </summary>
        public void SetDateTime(DateTime dateTime)
        {
            int dateId = NoiseProTxQueue.NextMessageId();
            _txQueue.Add(new TxQElement(NoiseProMessageType.SetDate, NoiseProMessages.SetDate(dateTime).Command, dateId));
            _txQueue.Add(new TxQElement(NoiseProMessageType.SetDateTime, NoiseProMessages.SetTime(dateTime).Command,
                NoiseProTxQueue.NextMessageId(), dateId));
        }

        public void SendSetup(Setup setup)
        {
            BaseMessage block = NoiseProMessages.PrepareSetup();
            _txQueue.Add(new TxQElement(block.MsgType, block.Command, NoiseProTxQueue.NextMessageId(), 0,
                new PacketizedMessage(setup)));
        }

        private void Queue(BaseMessage block, object userData)
        {
            _txQueue.Add(new TxQElement(block.MsgType, block.Command, NoiseProTxQueue.NextMessageId(), 0, userData));
        }

        #endregion

        #region Worker

        private void Run()
        {
            while (!_closing)
            {
                try
                {
                    if (_txQueue.Count > 0)
                    {
                        _pending.InitializeFrom(_txQueue.GetNextPendingMessage());
                        Exchange();
                        _pending.Clear();
                    }
                    else
                    {
                        // Nothing asked: a line now is a dosimeter announcing itself.
                        string line = ReadLine(IdlePollMs);
                        if (line != null)
                        {
                            RxQElement announcement = new RxQElement();
                            announcement.Successful = true;
                            announcement.ResponseMessage = line;
                            RaiseMessage(announcement);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // The port went away (closed, pod unplugged): the next Open starts again.
                    ExTrace.WriteLineIf(trace.TraceWarning, "NoiseProComm: " + ex.Message);
                    if (!_closing)
                    {
                        _pending.Clear();
                        Thread.Sleep(IdlePollMs);
                    }
                }
            }
        }

        private void Exchange()
        {
            NoiseProMessageType type = _pending.MessageType;
            AsyncMessageType asyncType = type == NoiseProMessageType.TransmitData ? AsyncMessageType.SessionStudyData
                : type == NoiseProMessageType.TransmitSetup ? AsyncMessageType.SetupInfo
                : type == NoiseProMessageType.RequestSetup ? AsyncMessageType.SendSetup
                : AsyncMessageType.None;
            string failure = "No answer from the dosimeter to " + _pending.FormattedMessage;

            while (_pending.SendAttemptsRemaining > 0 && !_closing)
            {
                _pending.DecrmentSendMsgCountdown();
                ExTrace.WriteLineIf(trace.TraceVerbose, "NoiseProComm send: " + _pending);
                _line.Length = 0;
                _port.DiscardInBuffer();
                Write(Encoding.ASCII.GetBytes(_pending.FormattedMessage + "\r"));

                if (asyncType == AsyncMessageType.SessionStudyData || asyncType == AsyncMessageType.SetupInfo)
                {
                    failure = ReceivePackets(asyncType);
                    if (failure == null)
                    {
                        return;
                    }
                    continue;
                }

                string reply = ReadLine(ReplyTimeoutMs);
                if (reply == null)
                {
                    continue;
                }

                if (asyncType == AsyncMessageType.SendSetup)
                {
                    failure = TransmitPackets((PacketizedMessage)_pending.UserData);
                    if (failure != null)
                    {
                        RaiseDataFailure(failure, asyncType);
                    }
                    return;
                }

                RaiseMessage(new RxQElement(_pending.GetClone(), true, reply));
                return;
            }

            if (asyncType == AsyncMessageType.None)
            {
                RaiseMessage(new RxQElement(_pending.GetClone(), false));
            }
            else
            {
                RaiseDataFailure(failure, asyncType);
            }
        }

        /// <summary>
        /// Reads packets up to the last one; null when all arrived, else what went wrong.
        /// </summary>
        private string ReceivePackets(AsyncMessageType asyncType)
        {
            List<byte> data = new List<byte>();
            byte[] packet = new byte[PacketSize];
            for (int index = 0; ; index++)
            {
                if (!ReadExactly(packet, ReplyTimeoutMs))
                {
                    return string.Format("Packet {0} did not arrive.", index + 1);
                }

                int sum = 0;
                for (int i = 0; i < PacketSize - 2; i++)
                {
                    sum += packet[i];
                }
                if ((ushort)sum != (ushort)((packet[PacketSize - 2] << 8) | packet[PacketSize - 1]))
                {
                    return string.Format("Packet {0} failed its checksum.", index + 1);
                }

                for (int i = 0; i < PacketDataSize; i++)
                {
                    data.Add(packet[i]);
                }

                bool final = packet[PacketDataSize] == 0;
                int estimatedTotal = asyncType == AsyncMessageType.SetupInfo
                    ? Math.Max((int)MessageSize.Setup, data.Count)
                    : data.Count + (final ? 0 : PacketDataSize);
                if (final)
                {
                    _rawData = new DataDump(data.ToArray(), data.Count);
                }
                RaisePacket(false, index, PacketDataSize, estimatedTotal, final, asyncType);
                if (final)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Sends the setup packets, each answered by a line; null when all were answered.
        /// </summary>
        private string TransmitPackets(PacketizedMessage message)
        {
            byte[] packet;
            for (int index = 0; message.GetNextPacket(out packet); index++)
            {
                bool answered = false;
                for (int attempt = 0; attempt < 3 && !answered && !_closing; attempt++)
                {
                    _line.Length = 0;
                    Write(packet);
                    answered = ReadLine(ReplyTimeoutMs) != null;
                }
                if (!answered)
                {
                    return string.Format("Setup packet {0} was not acknowledged.", index + 1);
                }
                RaisePacket(true, index, PacketDataSize, message.EstimatedDataSize, packet[PacketDataSize] == 0,
                    AsyncMessageType.SendSetup);
            }
            return null;
        }

        private void Write(byte[] bytes)
        {
            _port.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// A line ended by CR or LF (empty lines skipped), or null when none is complete in time.
        /// </summary>
        private string ReadLine(int timeoutMs)
        {
            DateTime until = DateTime.Now.AddMilliseconds(timeoutMs);
            while (!_closing)
            {
                int next = ReadByte(until);
                if (next < 0)
                {
                    return null;
                }
                if (next == '\r' || next == '\n')
                {
                    if (_line.Length > 0)
                    {
                        string line = _line.ToString();
                        _line.Length = 0;
                        return line;
                    }
                }
                else
                {
                    _line.Append((char)next);
                }
            }
            return null;
        }

        private bool ReadExactly(byte[] buffer, int timeoutMs)
        {
            DateTime until = DateTime.Now.AddMilliseconds(timeoutMs);
            for (int i = 0; i < buffer.Length; i++)
            {
                int next = ReadByte(until);
                if (next < 0)
                {
                    return false;
                }
                buffer[i] = (byte)next;
            }
            return true;
        }

        /// <summary>
        /// The next byte, or -1 when none came before until (or the link is closing).
        /// </summary>
        private int ReadByte(DateTime until)
        {
            while (!_closing)
            {
                try
                {
                    return _port.ReadByte();
                }
                catch (TimeoutException)
                {
                    if (DateTime.Now >= until)
                    {
                        return -1;
                    }
                }
            }
            return -1;
        }

        #endregion

        #region Events

        private void RaiseMessage(RxQElement msg)
        {
            ExTrace.WriteLineIf(trace.TraceVerbose, "NoiseProComm received: " + msg);
            OnOwnerThread(() =>
            {
                if (NoiseProMessageReceived != null)
                {
                    NoiseProMessageReceived(msg);
                }
            });
        }

        private void RaisePacket(bool transmitted, int index, int size, int estimatedTotal, bool final, AsyncMessageType type)
        {
            OnOwnerThread(() =>
            {
                if (transmitted && PacketTransmitted != null)
                {
                    PacketTransmitted(index, size, estimatedTotal, final, type);
                }
                else if (!transmitted && PacketReceived != null)
                {
                    PacketReceived(index, size, estimatedTotal, final, type);
                }
            });
        }

        private void RaiseDataFailure(string message, AsyncMessageType type)
        {
            ExTrace.WriteLineIf(trace.TraceVerbose, "NoiseProComm failure: " + message);
            OnOwnerThread(() =>
            {
                if (PacketDataFailure != null)
                {
                    PacketDataFailure(message, type);
                }
            });
        }

        private void OnOwnerThread(Action action)
        {
            DispatcherObject owner = _owner as DispatcherObject;
            if (owner != null)
            {
                owner.Dispatcher.BeginInvoke(action);
            }
            else
            {
                action();
            }
        }

        #endregion
    }
}
