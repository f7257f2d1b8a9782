/*
 * Builds the TARM query with one optional letter and returns the reply as a string when its text
 * contains "DB".
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("TARM<interval?>")]
    public class CommandGetTaktmaximal : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                // AddInterval true gives TARMP; false leaves TARM alone.
                result = result.Replace("<interval?>", AddInterval ? "P" : string.Empty);
                return result;
            }
        }

        public bool AddInterval = true;



        public override bool VerifyReceiveData()
        {
            // The match is case-sensitive.
            return ConvertBytesToString(ReceiveData).IndexOf("DB") > -1;
        }

        public override object FormatReceiveData()
        {
            return base.FormatReceiveData().ToString();
        }

    }
}
