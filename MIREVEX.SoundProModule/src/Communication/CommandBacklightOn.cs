/*
 * Turns the meter's backlight on; it answers OKAY.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("BL1")]
    public class CommandBacklightOn : SPCommand
    {
        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("OKAY") > -1;
        }
    }
}
