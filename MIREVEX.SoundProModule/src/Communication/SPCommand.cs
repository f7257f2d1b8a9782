/*
 * Base of every command sent to the SoundPro. The request text comes from the class's
 * SPSendCommand attribute (derived classes fill its placeholders by overriding SendCommand) and is
 * sent in ASCII ending with a carriage return. SPComm stores the reply line, up to and including
 * its line feed, in ReceiveData; VerifyReceiveData accepts it and FormatReceiveData gives the reply
 * text without its line ending, which derived classes convert further.
 */
using System;
using System.Text;

namespace MIREVEX.SoundProModule.Communication
{
    public class SPCommand
    {
        /// <summary>
        /// The reply bytes of the last exchange, set by SPComm.
        /// </summary>
        public byte[] ReceiveData { get; set; }

        /// <summary>
        /// The request text as given by the SPSendCommand attribute of the command's class.
        /// </summary>
        public virtual string SendCommand
        {
            get
            {
                object[] attributes = GetType().GetCustomAttributes(typeof(SPSendCommandAttribute), true);
                return attributes.Length > 0 ? ((SPSendCommandAttribute)attributes[0]).Command : string.Empty;
            }
        }

        /// <summary>
        /// The bytes written to the meter: the request text and a carriage return.
        /// </summary>
        public virtual byte[] SendCommandBytes
        {
            get { return Encoding.ASCII.GetBytes(SendCommand + "\r"); }
        }

        /// <summary>
        /// The most bytes one read from the meter asks for.
        /// </summary>
        public virtual int ReadSize
        {
            get { return 64; }
        }

        public virtual bool VerifyReceiveData()
        {
            return ReceiveData != null && ReceiveData.Length > 0;
        }

        public virtual object FormatReceiveData()
        {
            return ConvertBytesToString(ReceiveData).TrimEnd('\r', '\n');
        }

        protected string ConvertBytesToString(byte[] data)
        {
            return data == null ? string.Empty : Encoding.ASCII.GetString(data);
        }
    }
}
