/*
 * Attribute that carries a command string fixed by its constructor; Command has only a getter, so
 * the value cannot change after the attribute is created.
 */
using System;

namespace MIREVEX.EdgeModule.Communication
{
    public class EDGReceiveCommandAttribute : System.Attribute
    {
        private String _command;

        public EDGReceiveCommandAttribute(string command)
        {
            _command = command;
        }

        /// <summary>
        /// Get the Read-Write Edge Command
        /// </summary>
        public String Command
        {
            get
            {
                return _command;
            }
        }
    }
}
