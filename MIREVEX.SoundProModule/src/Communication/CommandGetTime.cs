/*
 * Asks the meter for its clock time; the reply reads Time=hh:mm:ss. The time is given on today's
 * date; a reply that doesn't parse gives DateTime.MinValue.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("QT")]
    public class CommandGetTime : SPCommand
    {
        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("Time=") > -1;
        }

        public override object FormatReceiveData()
        {
            string[] str = base.FormatReceiveData().ToString().Replace("Time=", string.Empty).Split(':');
            try
            {
                return new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day,
                    Convert.ToInt32(str[0]), Convert.ToInt32(str[1]), Convert.ToInt32(str[2]));
            }
            catch
            {
                return DateTime.MinValue;
            }
        }
    }
}
