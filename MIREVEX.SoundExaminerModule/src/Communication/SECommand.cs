/*
 * Base of every command sent to the SoundExaminer. The request text comes from the class's
 * SESendCommand attribute (derived classes fill its placeholders by overriding SendCommand) and is
 * sent in ASCII ending with a carriage return; the expected reply, where the class names one, comes
 * from its SEReceiveCommand attribute. SEComm collects the reply, up to and including its closing
 * carriage return and line feed, in ReceiveData; FormatReceiveData gives the reply text without its
 * line ending, which derived classes convert further.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace MIREVEX.SoundExaminerModule.Communication
{
    public class SECommand
    {
        /// <summary>
        /// The reply bytes of the last exchange, filled by SEComm.
        /// </summary>
        public List<byte> ReceiveData = new List<byte>();

        /// <summary>
        /// The request text as given by the SESendCommand attribute of the command's class.
        /// </summary>
        public virtual string SendCommand
        {
            get
            {
                object[] attributes = GetType().GetCustomAttributes(typeof(SESendCommandAttribute), true);
                return attributes.Length > 0 ? ((SESendCommandAttribute)attributes[0]).Command : string.Empty;
            }
        }

        /// <summary>
        /// The reply as given by the SEReceiveCommand attribute of the command's class; empty when it
        /// has none.
        /// </summary>
        public string ReceiveCommand
        {
            get
            {
                object[] attributes = GetType().GetCustomAttributes(typeof(SEReceiveCommandAttribute), true);
                return attributes.Length > 0 ? ((SEReceiveCommandAttribute)attributes[0]).Command : string.Empty;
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

        /// <summary>
        /// A command whose class names a reply expects exactly that text; any other takes any reply.
        /// </summary>
        public virtual bool VerifyReceiveData()
        {
            string expected = ReceiveCommand;
            return expected.Length == 0 || ConvertBytesToString(ReceiveData) == expected;
        }

        public virtual object FormatReceiveData()
        {
            return ConvertBytesToString(ReceiveData);
        }

        /// <summary>
        /// The reply as text, without its closing carriage return and line feed.
        /// </summary>
        protected string ConvertBytesToString(List<byte> data)
        {
            return Encoding.ASCII.GetString(data.ToArray()).TrimEnd('\r', '\n');
        }
    }
}
