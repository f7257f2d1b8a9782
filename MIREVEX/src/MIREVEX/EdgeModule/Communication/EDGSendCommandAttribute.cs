/*
 * Attribute that attaches a command string to the element it decorates; unlike the receive
 * attribute, its Command can be changed after construction.
 */
using System;

namespace MIREVEX.EdgeModule.Communication
{
    public class EDGSendCommandAttribute : System.Attribute
    {
        private String _command;

        public EDGSendCommandAttribute(string command)
        {
            _command = command;
        }

        public String Command
        {
            get
            {
                return _command;
            }
            set
            {
                _command = value;
            }
        }
    }
}
