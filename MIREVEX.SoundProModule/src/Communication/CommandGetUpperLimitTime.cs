/*
 * The XX template has no placeholders and the class has no fields, so the base SendCommand is used
 * as it is; the reply is returned as a string when its text contains "DB".
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("XX")]
    public class CommandGetUpperLimitTime : SPCommand
    {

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
