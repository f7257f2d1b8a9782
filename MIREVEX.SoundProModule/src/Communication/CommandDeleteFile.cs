/*
 * Deletes a file on the meter, by the file's bare name; the meter answers OKAY.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    [SPSendCommand("DEL<filename>")]
    public class CommandDeleteFile : SPCommand
    {
        private string fileName;

        public CommandDeleteFile(string FileName)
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
