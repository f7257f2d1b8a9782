/*
 * Base for text commands exchanged with the instrument. A subclass names its outgoing text and its
 * expected reply with the two attributes, and the base reads them back by reflection. The outgoing
 * text is sent as ASCII ending in a carriage return. A stored reply is read as
 * "...]payload[checksum]" and accepted when the hex checksum equals the byte sum before the last
 * "[" and the payload matches. The binary download flag and sizes are only stored here, starting
 * at off and zero.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using BralaNex.Diagnostics;
using MIREVEX.GalviRen.Communication;

namespace MIREVEX.GalviRen.Communication
{
    /// <summary>
    /// Holds the command text that SendCommand reads from the class the attribute is placed on.
    /// </summary>
    public class AlleNiaSendCommandAttribute : Attribute
    {
        private string _Command;
        public AlleNiaSendCommandAttribute(string Command) { _Command = Command; }
        public string Command { get { return _Command; } set { _Command = value; } }
    }
    /// <summary>
    /// Holds the reply text that ReceiveCommand reads and VerifyReceiveData compares with the
    /// payload.
    /// </summary>
    public class AlleNiaReceiveCommandAttribute : Attribute
    {
        private string _Command;
        public AlleNiaReceiveCommandAttribute(string Command) { _Command = Command; }
        public string Command { get { return _Command; } set { _Command = value; } }
    }

    public abstract class AlleNiaCommand
    {
        protected byte[] _ReceiveData;
        private bool _BinaryDownload;
        private int _DownloadSize;
        private int _PacketSize;

        public AlleNiaCommand()
        {
            _BinaryDownload = false;
            _DownloadSize = 0;
            _PacketSize = 0;
        }

        public virtual string SendCommand
        {
            get
            {
                string command = "";
                // Passing false for inherit means only an attribute placed directly on the
                // concrete class counts. A class without one sends an empty command, which
                // SendCommandBytes turns into a lone carriage return.
                object[] attributes = GetType().GetCustomAttributes(typeof(AlleNiaSendCommandAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    command = ((AlleNiaSendCommandAttribute)attributes[0]).Command;
                }
                return command;
            }
        }
        public virtual byte[] SendCommandBytes { get { return System.Text.Encoding.ASCII.GetBytes(SendCommand + "\r"); } }
        public virtual string ReceiveCommand
        {
            get
            {
                string command = "";
                object[] attributes = GetType().GetCustomAttributes(typeof(AlleNiaReceiveCommandAttribute), false);
                if (attributes != null && attributes.Length > 0)
                {
                    command = ((AlleNiaReceiveCommandAttribute)attributes[0]).Command;
                }
                return command;
            }
        }

        public byte[] ReceiveData { get { return _ReceiveData; } set { _ReceiveData = value; } }
        public string ReceiveDataString
        {
            get
            {
                // A null buffer gives an empty payload here.
                string receiveString = this.ConvertBytesToString(_ReceiveData);
                if (receiveString == null)
                {
                    return "";
                }

                // The payload lies between the first "]" and the last "[" after CR and LF are
                // stripped. For example, "[C]OK[195]" yields "OK". If either bracket is missing,
                // the result is "".
                int firstindex = receiveString.IndexOf(']');
                int lastindex = receiveString.LastIndexOf('[');
                if (firstindex == -1 || lastindex == -1)
                {
                    return "";
                }

                return receiveString.Substring(firstindex + 1, lastindex - (firstindex + 1));
            }
        }
        /// <summary>
        /// A reply passes only when its checksum matches and its payload equals the ReceiveCommand
        /// text exactly, case included. The method is virtual, so a subclass can replace this test.
        /// </summary>
        public virtual bool VerifyReceiveData()
        {
            if (!VerifyChecksum())
            {
                return false;
            }

            return ReceiveCommand == ReceiveDataString;
        }
        /// <summary>
        /// Worked example for "[C]OK[195]": the checksum text "195" is read as hex, giving 405. The
        /// bytes before the last "[" are '[' 91, 'C' 67, ']' 93, 'O' 79 and 'K' 75, which also sum
        /// to 405, so it passes. The sum is a plain int with no wrap or masking. Checksum text that
        /// isn't hex makes int.Parse throw a FormatException.
        /// </summary>
        protected bool VerifyChecksum()
        {
            string receiveString = this.ConvertBytesToString(_ReceiveData);
            int checksumBeginIndex = receiveString.LastIndexOf('[');
            int checksumEndIndex = receiveString.LastIndexOf(']');
            if (checksumBeginIndex == -1 || checksumEndIndex == -1)
            {
                return false;
            }
            string checkSumString = receiveString.Substring(checksumBeginIndex + 1, checksumEndIndex - (checksumBeginIndex + 1));
            int checksum = int.Parse(checkSumString, System.Globalization.NumberStyles.HexNumber);
            int dataChecksum = 0;
            int rawChecksumBeginIndex = System.Text.Encoding.ASCII.GetString(_ReceiveData).LastIndexOf('[');
            for (int i = 0; i < rawChecksumBeginIndex;i++ )
            {
                dataChecksum += _ReceiveData[i];
            }

            return checksum == dataChecksum;
        }
        public virtual object FormatReceiveData()
        {
            return ReceiveDataString;
        }
        /// <summary>
        /// Returns null for null data. CR and LF are removed wherever they occur, not only at the
        /// end.
        /// </summary>
        protected string ConvertBytesToString(byte[] Data)
        {
            if (Data == null)
            {
                return null;
            }

            string convertedString = System.Text.Encoding.ASCII.GetString(Data);
            convertedString = convertedString.Replace("\r", "");
            convertedString = convertedString.Replace("\n", "");
            return convertedString;
        }


        public bool BinaryDownload { get { return _BinaryDownload; } set { _BinaryDownload = value; } }
        public int DownloadSize { get { return _DownloadSize; } set { _DownloadSize = value; } }
        public int PacketSize { get { return _PacketSize; } set { _PacketSize = value; } }
    }
}
