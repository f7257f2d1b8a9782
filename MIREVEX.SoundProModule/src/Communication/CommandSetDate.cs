/*
 * Sets the meter's calendar date, sent as SD mm,dd,yyyy; the meter echoes the date it set as
 * Date=mm-dd-yyyy.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("SD mm,dd,yyyy")]
    [SPReceiveCommand("Date=mm-dd-yyyy")]
    public class CommandSetDate : SPCommand
    {
        private DateTime deviceDate;

        public CommandSetDate(DateTime dtDate)
        {
            this.deviceDate = dtDate;
        }

        public override string SendCommand
        {
            get { return Fill(base.SendCommand); }
        }

        public override bool VerifyReceiveData()
        {
            // The expected reply comes from this class's SPReceiveCommand attribute, not from a
            // literal.
            SPReceiveCommandAttribute receive = (SPReceiveCommandAttribute)Attribute.GetCustomAttribute(GetType(), typeof(SPReceiveCommandAttribute));
            // Passes only if the reply exactly equals the receive template filled with the same
            // date, so an echo of any other date fails.
            return base.FormatReceiveData().ToString() == Fill(receive.Command);
        }

        private string Fill(string template)
        {
            // Month and day are padded to two digits and the year is written in full, so month 3,
            // day 7 fills the send template as SD 03,07, then the year.
            return template.Replace("mm", deviceDate.Month.ToString("00")).Replace("dd", deviceDate.Day.ToString("00")).Replace("yyyy", deviceDate.Year.ToString());
        }
    }
}
