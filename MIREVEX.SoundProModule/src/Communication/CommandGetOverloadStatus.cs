/*
 * Builds the OLO query from Source and IsSession, and returns the reply as a string once its text
 * is found to contain "DB".
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("OLO<source><session>")]
    public class CommandGetOverloadStatus : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                result = result.Replace("<source>", Source.ToString());
                result = result.Replace("<session>", IsSession ? "S" : "T");
                // The defaults give OLO1S; Source 2 with IsSession false gives OLO2T.
                return result;
            }
        }

        public bool IsSession = true;
        public int Source = 1;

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
