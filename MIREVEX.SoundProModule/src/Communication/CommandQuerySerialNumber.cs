/*
 * Asks the meter for its serial number; the reply reads SN=<number>.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("QS")]
    public class CommandQuerySerialNumber : SPCommand
    {
        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("SN=") > -1;
        }

        public override object FormatReceiveData()
        {
            return base.FormatReceiveData().ToString().Replace("SN=", string.Empty);
        }
    }
}
