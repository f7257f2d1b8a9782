/*
 * Builds the LMIN query from Source, IsSession and AddPeak, checks that the reply's text contains
 * "DB", and returns it as a string.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("LMIN<source><session><peakTime?>")]
    public class CommandGetPeakLevel : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                result = result.Replace("<source>", Source.ToString());
                result = result.Replace("<session>", IsSession ? "S" : "T");
                result = result.Replace("<peakTime?>", AddPeak ? "R" : string.Empty);
                // The defaults give LMIN1SR; IsSession false puts T in place of S, and AddPeak
                // false drops the R.
                return result;
            }
        }

        /// <summary>
        /// Written in decimal without padding, so a value of 12 adds two characters.
        /// </summary>
        public int Source = 1;
        public bool IsSession = true;
        public bool AddPeak = true;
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
