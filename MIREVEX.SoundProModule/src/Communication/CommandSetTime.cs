/*
 * Sets the meter's clock time, sent as ST hh,mm,ss; the meter echoes the time it set as
 * Time=hh:mm:ss.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("ST hh,mm,ss")]
    [SPReceiveCommand("Time=hh:mm:ss")]
    public class CommandSetTime : SPCommand
    {
        private DateTime deviceTime;

        public CommandSetTime(DateTime dtTime)
        {
            this.deviceTime = dtTime;
        }

        public override string SendCommand
        {
            get { return Fill(base.SendCommand); }
        }

        public override bool VerifyReceiveData()
        {
            SPReceiveCommandAttribute receive = (SPReceiveCommandAttribute)Attribute.GetCustomAttribute(GetType(), typeof(SPReceiveCommandAttribute));
            return base.FormatReceiveData().ToString() == Fill(receive.Command);
        }

        private string Fill(string template)
        {
            return template.Replace("hh", deviceTime.Hour.ToString("00")).Replace("mm", deviceTime.Minute.ToString("00")).Replace("ss", deviceTime.Second.ToString("00"));
        }
    }
}
