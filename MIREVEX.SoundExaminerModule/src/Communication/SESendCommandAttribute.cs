/*
 * Attribute carrying the text of a command sent to the SoundExaminer; SECommand.SendCommand reads it.
 */
using System;

namespace MIREVEX.SoundExaminerModule.Communication
{
    public class SESendCommandAttribute : Attribute
    {
        private string m_strCommand;

        public SESendCommandAttribute(string Command)
        {
            this.m_strCommand = Command;
        }

        /// <summary>
        /// Gets the command string related to the attribute
        /// </summary>
        public string Command
        {
            get { return this.m_strCommand; }
        }
    }
}
