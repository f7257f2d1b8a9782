/*
 * Asks how many session files the meter holds.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("FCD")]
    public class CommandDataFileCount : SPCommand
    {
        /// <summary>
        /// The reply is the count in decimal.
        /// </summary>
        public override bool VerifyReceiveData()
        {
            int count;
            return int.TryParse(base.FormatReceiveData().ToString(), out count);
        }

        public override object FormatReceiveData()
        {
            return Convert.ToInt32(base.FormatReceiveData());
        }
    }
}
