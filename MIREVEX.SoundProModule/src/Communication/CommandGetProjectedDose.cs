/*
 * Builds the PSDE query from Source, IsSession and two optional flags, checks that the reply's
 * text contains "DB", and returns it as a string.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("PSDE<source><session><runtime?><projected?>")]

    public class CommandGetProjectedDose : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                // The defaults give PSDE1SRP; clearing only AddRunTime gives PSDE1SP.
                result = result.Replace("<source>", Source.ToString());
                result = result.Replace("<session>", IsSession ? "S" : "T");
                result = result.Replace("<runtime?>", AddRunTime ? "R" : string.Empty);
                result = result.Replace("<projected?>", AddProjectedTime ? "P" : string.Empty);
                // Each placeholder is distinct and no substituted value contains angle brackets,
                // so the order of these replacements doesn't change the result.
                return result;
            }
        }

        public bool IsSession = true;
        public bool AddRunTime = true;
        public bool AddProjectedTime = true;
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
