/*
 * Attribute carrying the text of a command sent to the SoundPro device, set in the constructor and
 * changeable later through Command. With no AttributeUsage declared, the .NET defaults apply: it
 * may mark any target, at most once per member.
 */
using System;

namespace MIREVEX.SoundProModule.Communication
{
    /// <summary>
    /// Identifies the command being sent to the SoundPro device or the command
    /// being send to the tool to cause it the send a command to the device
    /// </summary>
    /// <remarks>
    /// This attribute is used to identify the commands to be sent by the application to the SoundPro device.  
    /// It is used to simply the code that is needed to make some commands simple method calls.
    /// </remarks>
    public class SPSendCommandAttribute : Attribute
    {
        private string m_strCommand;

        /// <summary>
        /// The default constructor
        /// </summary>
        public SPSendCommandAttribute(string Command)
        {
            this.m_strCommand = Command;
        }

        /// <summary>
        /// Gets or Sets the command string related to the attribute
        /// </summary>
        public string Command
        {
            get
            {
                return this.m_strCommand;
            }
            // Writable, so the text read back may differ from the one given to the constructor.
            set
            {
                this.m_strCommand = value;
            }
        }
    }
}
