/*
 * Holds the single command that is being sent or is awaiting a dosimeter's answer, as one reusable
 * slot. InitializeFrom fills it from a queued TxQElement with three send attempts,
 * DecrmentSendMsgCountdown uses those attempts up, and Clear empties the slot by setting
 * MessageType to Null, which HasMessage tests. These members lock on the instance so that another
 * locking caller sees either a whole message or none. The plain property setters take no lock.
 */
using System;
using System.Text;

namespace MIREVEX.NoiseProModule.Communication
{
    /// <summary>
    /// represents the message that is currently being sent to a dosimeter or
    /// was last sent to a dosimeter but is waiting for an answer.
    /// </summary>
    public class PendingMessage : TxQElement
    {
        #region Variables

        private int _retriesLeft;

        #endregion

        /// <summary>
        /// number of times this message can be sent before incrementing commErrCnt
        /// </summary>
        public int SendAttemptsRemaining
        {
            get { return _retriesLeft; }
            set { _retriesLeft = value; }
        }


        /// <summary>
        /// returns true if there is a message in this instance, false otherwise.
        /// </summary>
        public bool HasMessage
        {
            get
            {
                bool flag = false;

                lock (this)
                {
                    flag = (MessageType != NoiseProMessageType.Null);
                }

                return flag;
            }
        }


        /// <summary>
        /// Starts empty with a retry count of zero, so a decrement before InitializeFrom throws.
        /// </summary>
        public PendingMessage()
        {
            MessageType = NoiseProMessageType.Null;
        }


        public PendingMessage(TxQElement txElement)
        {
            MessageType = txElement.MessageType;
            FormattedMessage = txElement.FormattedMessage;
            Id = txElement.Id;
            SiblingId = txElement.SiblingId;
            UserData = txElement.UserData;
            // Every newly loaded message gets three send attempts, the same number InitializeFrom
            // sets.
            _retriesLeft = 3;
        }


        public void Clear()
        {
            lock (this)
            {
                MessageType = NoiseProMessageType.Null;
                FormattedMessage = String.Empty;
                Id = 0;
                SiblingId = 0;
                UserData = null;
                _retriesLeft = 0;
            }
        }


        public void InitializeFrom(TxQElement txElement)
        {
            lock (this)
            {
                MessageType = txElement.MessageType;
                FormattedMessage = txElement.FormattedMessage;
                Id = txElement.Id;
                SiblingId = txElement.SiblingId;
                UserData = txElement.UserData;
                _retriesLeft = 3;
            }
        }


        /// <summary>
        /// get a TxQElement without pending messsage stuff such as number of retries remaining
        /// </summary>
        /// <returns></returns>
        public TxQElement GetClone()
        {
            TxQElement element;
            lock (this)
            {
                // MemberwiseClone makes a shallow copy whose runtime type is still PendingMessage,
                // retry count included. The cast changes only the static type, and UserData refers
                // to the same object.
                element = (TxQElement)this.MemberwiseClone();
            }

            return element;
        }


        public void DecrmentSendMsgCountdown()
        {
            lock (this)
            {
                // With the usual three attempts, three calls succeed and bring the count to zero.
                // A fourth call throws instead of letting the count go negative.
                if (SendAttemptsRemaining > 0)
                {
                    SendAttemptsRemaining--;
                }
                else
                {
                    throw new Exception("Decrementing SendMsgCountdown beyond zero.");
                }
            }
        }


        public override string ToString()
        {
            StringBuilder buff = new StringBuilder();
            buff.Append(base.ToString());
            buff.AppendFormat(" Send Cnt: {0}", SendAttemptsRemaining);

            return buff.ToString();
        }
    }
}
