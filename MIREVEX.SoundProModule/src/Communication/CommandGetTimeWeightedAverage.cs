/*
 * Builds the TWA query from IsSession, AddRunTime and a trailing source number, then returns the
 * reply as a string once its text contains "DB".
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("TWA<session><runtime?><source>")]
    public class CommandGetTimeWeightedAverage : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                result = result.Replace("<session>", IsSession ? "S" : "T");
                result = result.Replace("<runtime?>", AddRunTime ? "R" : string.Empty);
                result = result.Replace("<source>", Source.ToString());
                // The defaults give TWASR1; IsSession false with AddRunTime false and Source 2
                // gives TWAT2.
                return result;
            }
        }

        public bool IsSession = true;
        public bool AddRunTime = true;
        public int Source = 1;
      

        public override bool VerifyReceiveData()
        {
            // Only the text is checked, and only for capital DB.
            return ConvertBytesToString(ReceiveData).IndexOf("DB") > -1;
        }

        public override object FormatReceiveData()
        {
            return base.FormatReceiveData().ToString();
        }

    }
}
