/*
 * Asks the meter for its feature code, a mask of FeatureCode bits, in decimal.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("QF")]
    public class CommandGetFeatureCode : SPCommand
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
