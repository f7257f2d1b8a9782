/*
 * Holds received messages in first-in, first-out order, with every access going through the
 * Queue.Synchronized wrapper. GetNextPendingMessage throws InvalidOperationException when the
 * queue is empty, so callers check Count first.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO.Ports;

namespace MIREVEX.NoiseProModule.Communication
{
    public class NoiseProRxQueue
    {
        private Queue _rxQueue = new Queue();
        private Queue _syncQueue;

        public int Count { get { return _syncQueue.Count; } }

        public NoiseProRxQueue()
        {
            _syncQueue = Queue.Synchronized(_rxQueue);
        }

        public void Add(RxQElement element)
        {
            _syncQueue.Enqueue(element);
        }

        public RxQElement GetNextPendingMessage()
        {
            return (RxQElement)_syncQueue.Dequeue();
        }
    }
}
