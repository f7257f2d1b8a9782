/*
 * Fills the LN template from Measurement and AddPercentage, then accepts a meter reply only when
 * its text holds "DB" and returns it as a string.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("LN<measure><percentage?>")]

    public class CommandGetCustomExceedance : SPCommand
    {
        public override string SendCommand
        {
            get
            {
                string result = base.SendCommand;
                result = result.Replace("<measure>", Measurement.ToString());
                // With the defaults, LN<measure><percentage?> becomes LN1P; clearing AddPercentage
                // gives LN1.
                result = result.Replace("<percentage?>", AddPercentage ? "P" : string.Empty);
                return result;
            }
        }

        public int Measurement = 1;
        public bool AddPercentage = true;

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
