/*
 * Asks the meter for its calendar date; the reply reads Date=mm-dd-yyyy. A reply that doesn't
 * parse gives DateTime.MinValue.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("QD")]
    public class CommandGetDate : SPCommand
    {
        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("Date=") > -1;
        }

        public override object FormatReceiveData()
        {
            string[] str = base.FormatReceiveData().ToString().Replace("Date=", string.Empty).Split('-');
            try
            {
                return new DateTime(Convert.ToInt32(str[2]), Convert.ToInt32(str[0]), Convert.ToInt32(str[1]));
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
    }
}
