/*
 * Attribute carrying the text of the reply that the SoundExaminer gives to a command (with
 * placeholders, such as hh:mm:ss, that the command fills); SECommand.ReceiveCommand reads it.
 */
using System;

namespace MIREVEX.SoundExaminerModule.Communication
{
    public class SEReceiveCommandAttribute : Attribute
    {
        private string m_strCommand;

        public SEReceiveCommandAttribute(string Command)
        {
            this.m_strCommand = Command;
        }

        /// <summary>
        /// Gets the reply string related to the attribute
        /// </summary>
        public string Command
        {
            get { return this.m_strCommand; }
        }
    }
}
