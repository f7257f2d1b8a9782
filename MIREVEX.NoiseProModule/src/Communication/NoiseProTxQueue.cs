/*
 * Keeps outgoing TxQElement messages in first-in first-out order behind a synchronized Queue
 * wrapper, so threads can share it, and issues message ids.
 */
using System;
using System.Collections;
using System.Threading;

namespace MIREVEX.NoiseProModule.Communication
{
    public class NoiseProTxQueue
    {
        /// <summary>
        /// Static, so ids are counted across all queues; the first call returns 1.
        /// </summary>
        private static int _nextAvailableId = new Int32();
        private Queue _txQueue = new Queue();
        private Queue _syncQueue;
        
        public int Count
        {
            get { return _syncQueue.Count; }
        }

        public NoiseProTxQueue()
        {
            _syncQueue = Queue.Synchronized(_txQueue);
        }

        public void Add(TxQElement element)
        {
            _syncQueue.Enqueue(element);
        }
        
        public TxQElement GetNextPendingMessage()
        {
            // Dequeue throws InvalidOperationException when empty, so check Count first.
            return ((TxQElement)_syncQueue.Dequeue());
        }

        public static int NextMessageId()
        {
            return (Interlocked.Increment(ref _nextAvailableId));
        }
    }
}
