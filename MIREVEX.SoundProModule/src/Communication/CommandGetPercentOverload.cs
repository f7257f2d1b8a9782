/*
 * Builds the OL query from three flags, then accepts the reply only when its text contains "DB"
 * and returns it as a string.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("OL<session><runtime?><peak?>")]
    public class CommandGetPercentOverload : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                result = result.Replace("<session>", IsSession ? "S" : "T");
                result = result.Replace("<runtime?>", AddRunTime ? "R" : string.Empty);
                result = result.Replace("<peak?>", AddPeak ? "P" : string.Empty);
                // The defaults give OLSRP; each optional letter vanishes when its flag is false,
                // so all three false leave OLT.
                return result;
            }
        }

        public bool IsSession = true;
        public bool AddRunTime = true;
        public bool AddPeak = true;

        public override bool VerifyReceiveData()
        {
            // IndexOf gives -1 only when the text is absent, so "DB" at position 0 still passes.
            return ConvertBytesToString(ReceiveData).IndexOf("DB") > -1;
        }

        public override object FormatReceiveData()
        {
            return base.FormatReceiveData().ToString();
        }

    }
}
