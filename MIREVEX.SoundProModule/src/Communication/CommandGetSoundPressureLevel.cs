/*
 * Builds the SPL query from one source number and returns the reply as a string once its text
 * contains "DB".
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("SPL<source>")]
    public class CommandGetSoundPressureLevel : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                // Formatting with {0} writes the int in decimal, so the default gives SPL1 and 10
                // gives SPL10.
                string result = base.SendCommand.Replace("<source>", string.Format("{0}", source));
                return result;
            }
        }

        public int source = 1;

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
