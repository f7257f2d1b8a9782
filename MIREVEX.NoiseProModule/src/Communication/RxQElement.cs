/*
 * Records the outcome of a sent command: a copy of the original TxQElement's values, whether the
 * exchange succeeded, and the dosimeter's response text. ToString extends the base text with that
 * outcome.
 */
using System.Text;

namespace MIREVEX.NoiseProModule.Communication
{
    /// <summary>
    /// Represents a NoisePro message received from a dosimeter
    /// </summary>
    public class RxQElement : TxQElement
    {
        #region Variables

        private bool _successful;
        private string _responseMessage;

        #endregion

        /// <summary>
        /// the message was received and verified
        /// </summary>
        public bool Successful
        {
            get { return _successful; }
            set { _successful = value; }
        }


        /// <summary>
        /// the response to the formatted message
        /// </summary>
        public string ResponseMessage
        {
            get { return _responseMessage; }
            set { _responseMessage = value; }
        }


        public RxQElement()
        {
        }


        /// <summary>
        /// Copies the five TxQElement values rather than keeping txElement, so later changes to
        /// txElement's own fields do not reach this record, though UserData still refers to the
        /// same object. ResponseMessage stays null with this constructor.
        /// </summary>
        public RxQElement(TxQElement txElement, bool successful)
        {
            MessageType = txElement.MessageType;
            FormattedMessage = txElement.FormattedMessage;
            Id = txElement.Id;
            SiblingId = txElement.SiblingId;
            UserData = txElement.UserData;
            Successful = successful;
        }


        public RxQElement(TxQElement txElement, bool successful, string responseMsg)
            : this(txElement, successful)
        {
            ResponseMessage = responseMsg;
        }


        /// <summary>
        /// Appends " [True]" or " [False]" to the base text, then appends " - response" only when
        /// ResponseMessage is not null.
        /// </summary>
        public override string ToString()
        {
            StringBuilder buff = new StringBuilder();
            buff.Append(base.ToString());
            buff.AppendFormat(" [{0}]", Successful.ToString());

            if (ResponseMessage != null)
            {
                buff.AppendFormat(" - {0}", ResponseMessage);
            }

            return buff.ToString();
        }
    }
}
