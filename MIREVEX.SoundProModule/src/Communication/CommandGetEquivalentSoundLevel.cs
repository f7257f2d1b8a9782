/*
 * Builds the SEL query from Source, IsSession and AddRunTime, checks that the reply's text
 * contains "DB", and returns it as a string.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("SEL<source><session><runtime?>")]
    public class CommandGetEquivalentSoundLevel : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                result = result.Replace("<session>", IsSession ? "S" : "T");
                result = result.Replace("<runtime?>", AddRunTime ? "R" : string.Empty);
                // Although <source> is replaced last, it sits right after SEL in the template, so
                // the defaults give SEL1SR and AddRunTime false gives SEL1S.
                result = result.Replace("<source>", Source.ToString());
                return result;
            }
        }

        public bool IsSession = true;
        public bool AddRunTime = true;
        public int Source = 1;

        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("DB") > -1;
        }

        public override object FormatReceiveData()
        {
            return base.FormatReceiveData().ToString();
        }

    }
}
