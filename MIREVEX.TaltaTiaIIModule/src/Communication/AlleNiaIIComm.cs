/*
 * The serial link to a TaltaTia II, which prints its report as text when its PRINT/DATA button is
 * pressed. With ManualReceive set the caller polls Read, which hands over one received byte at a
 * time; otherwise each received byte is raised through OnCharacterReceived.
 */
using System;
using System.IO.Ports;

namespace MIREVEX.TaltaTiaIIModule.Communication
{
    public class AlleNiaIIComm
    {
        public delegate void CharacterReceived(byte ch);
        public delegate void DownloadProgress(int percent);

        public event CharacterReceived OnCharacterReceived;
        public event DownloadProgress OnDownloadProgress;

        private SerialPort _port;

        public string PortName { get; set; }
        public int BaudRate { get; set; }
        /// <summary>
        /// True when the caller reads the received bytes through Read.
        /// </summary>
        public bool ManualReceive { get; set; }

        public bool Online
        {
            get { return _port != null && _port.IsOpen; }
        }

        public AlleNiaIIComm()
        {
            BaudRate = 9600;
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
                _port.DataReceived += Port_DataReceived;
                _port.Open();
            }
            catch (Exception)
            {
                _port = null;
                return false;
            }
            return true;
        }

        /// <summary>
        /// The next received byte, or an empty array when none is waiting.
        /// </summary>
        public byte[] Read()
        {
            if (!Online || _port.BytesToRead == 0)
            {
                return new byte[0];
            }
            return new byte[] { (byte)_port.ReadByte() };
        }

        public void Close()
        {
            if (_port != null)
            {
                _port.DataReceived -= Port_DataReceived;
                _port.Close();
                _port = null;
            }
        }

        private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            if (ManualReceive || OnCharacterReceived == null)
            {
                return;
            }
            SerialPort port = _port;
            while (port != null && port.IsOpen && port.BytesToRead > 0)
            {
                OnCharacterReceived((byte)port.ReadByte());
            }
        }
    }
}
