/*
 * Asks the meter to load a setup file as its configuration, by the file's bare name; it answers OKAY.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("RFC<filename>")]
    public class CommandLoadMeterConfig : SPCommand
    {
        private string fileName;

        public CommandLoadMeterConfig(string FileName)
        {
            this.fileName = System.IO.Path.GetFileName(FileName);
        }

        public override string SendCommand
        {
            get { return base.SendCommand.Replace("<filename>", this.fileName); }
        }

        public override bool VerifyReceiveData()
        {
            return ConvertBytesToString(ReceiveData).IndexOf("OKAY") > -1;
        }
    }
}
