/*
 * Builds the RT query with a single session letter and returns the reply as a string when its text
 * contains "DB".
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("RT<session>")]
    public class CommandGetRuntime : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                // True gives RTS and false gives RTT.
                result = result.Replace("<session>", IsSession ? "S" : "T");
                return result;
            }
        }

        public bool IsSession = true;

        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("DB") > -1;
        }

        public override object FormatReceiveData()
        {
            // Callers get the base result converted to text.
            return base.FormatReceiveData().ToString();
        }
    }
}
