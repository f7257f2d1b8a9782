/*
 * Builds the PTWA query, which puts the source number after the letters, and returns the reply as
 * a string once its text contains "DB".
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("PTWA<session><runtime?><projected?><source>")]
    public class CommandGetProjectedTimeWeightedAverage : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                result = result.Replace("<session>", IsSession ? "S" : "T");
                result = result.Replace("<runtime?>", AddRunTime ? "R" : string.Empty);
                result = result.Replace("<projected?>", AddProjectedTime ? "P" : string.Empty);
                // Because the template ends with <source>, the defaults give PTWASRP1, and Source
                // 3 with both optional flags false gives PTWAS3.
                result = result.Replace("<source>", Source.ToString());
                return result;
            }
        }

        public bool IsSession = true;
        public bool AddRunTime = true;
        public bool AddProjectedTime = true;
        public int Source = 1;

        public override bool VerifyReceiveData()
        {
            // Only the reply text is checked, for the two capital letters DB anywhere in it.
            return ConvertBytesToString(ReceiveData).IndexOf("DB") > -1;
        }

        public override object FormatReceiveData()
        {
            return base.FormatReceiveData().ToString();
        }

    }
}
