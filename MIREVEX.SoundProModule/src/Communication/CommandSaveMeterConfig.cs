/*
 * Asks the meter to save its current configuration; it answers OKAY.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("GFC")]
    public class CommandSaveMeterConfig : SPCommand
    {
        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("OKAY") > -1;
        }
    }
}
