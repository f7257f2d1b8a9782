/*
 * Turns the meter's backlight off; it answers OKAY.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("BL0")]
    public class CommandBacklightOff : SPCommand
    {
        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("OKAY") > -1;
        }
    }
}
