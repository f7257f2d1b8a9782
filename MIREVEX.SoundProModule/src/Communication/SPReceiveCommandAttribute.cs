/*
 * Attribute carrying the text of a command received from the SoundPro device. The text is fixed by
 * the constructor argument and can only be read back through Command, since no setter exists. With
 * no AttributeUsage declared, the .NET defaults apply: any target, once per member.
 */
using System;
using System.Linq;

namespace MIREVEX.SoundProModule.Communication
{
    /// <summary>
    /// Identifier for a command string received from a SoundPro device from 
    /// which a specific resulting action in the tool is applicable
    /// </summary>
    /// <remarks>
    /// This attribute is used to identify the commands to be received by the 
    /// application from the SoundPro device.  It will be used to hopefully
    /// simply the code that is needed to make some commands simple method calls.
    /// </remarks>
    public class SPReceiveCommandAttribute : Attribute
    {
        /// <summary>
        /// Stored as given, with no check for null or empty text.
        /// </summary>
        private string m_strCommand;

        /// <summary>
        /// The default constructor
        /// </summary>
        public SPReceiveCommandAttribute(string Command)
        {
            this.m_strCommand = Command;
        }

        /// <summary>
        /// Gets the command string related to the attribute
        /// </summary>
        public string Command
        {
            get
            {
                return this.m_strCommand;
            }
        }
    }
}
