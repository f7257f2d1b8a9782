/*
 * Carries one formatted dosimeter command through the send path: the message text, its type, a
 * numeric Id, an optional SiblingId and opaque UserData. PendingMessage and RxQElement derive from
 * it and copy these five values field by field from an existing element, so a field added here
 * must also be added to their copying code.
 */
using System.Text;

namespace MIREVEX.NoiseProModule.Communication
{
    /// <summary>
    /// represents a formatted message to send to a dosimeter
    /// </summary>
    public class TxQElement
    {
        #region Variables

        private object _userData;
        private string _formattedMessage;
        private NoiseProMessageType _msgType;
        /// <summary>
        /// Zero means no sibling, and ToString leaves out the sibling part in that case.
        /// </summary>
        private int _siblingId;
        private int _id;

        #endregion

        public object UserData
        {
            get { return _userData; }
            set { _userData = value; }
        }

        /// <summary>
        /// formatted string to send to a dosimeter
        /// </summary>
        public string FormattedMessage
        {
            get { return _formattedMessage; }
            set { _formattedMessage = value; }
        }

        /// <summary>
        /// type of message to send to a dosimeter
        /// </summary>
        public NoiseProMessageType MessageType
        {
            get { return _msgType; }
            set { _msgType = value; }
        }

        public int SiblingId
        {
            get { return _siblingId; }
            set { _siblingId = value; }
        }

        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }


        public TxQElement()
        {
        }


        public TxQElement(NoiseProMessageType type, string formattedMessage, int id)
        {
            MessageType = type;
            FormattedMessage = formattedMessage;
            Id = id;
        }


        public TxQElement(NoiseProMessageType type, string formattedMessage, int id, int siblingId)
            : this(type, formattedMessage, id)
        {
            SiblingId = siblingId;
        }


        public TxQElement(NoiseProMessageType type, string formattedMessage, int id, int siblingId, object userData)
            : this(type, formattedMessage, id, siblingId)
        {
            UserData = userData;
        }


        /// <summary>
        /// Builds "Id) message - type", then adds " SiblingId: n" only when SiblingId is not zero.
        /// For example, Id 4 with "#SS" and SendStatus gives "4) #SS - SendStatus".
        /// </summary>
        public override string ToString()
        {
            StringBuilder buff = new StringBuilder();

            buff.AppendFormat("{0}) {1} - {2}", Id, FormattedMessage, MessageType);

            if (SiblingId != 0)
            {
                buff.AppendFormat(" SiblingId: {0}", SiblingId);
            }

            return buff.ToString();
        }
    }
}
