using System;
using System.IO.IsolatedStorage;
using System.Threading;
using Cysarex.Mobile.Analytics.Events;
using Cysarex.Mobile.Analytics.Utils;

namespace  Cysarex.Mobile.Analytics.Storeage
{
    public class WTFSConstants
    {
        public const String BASE_WT_STORE_DIR = "Cysarex/";
        public const String EVT_QUEUE_ROOT = "Cysarex/EvtQs/Q";
    }

    /// <summary>
    /// Thread-safe wrapper around the persistent event queue. It is loaded on a pool thread, and
    /// every member blocks until loading is done.
    /// </summary>
    public class WTEvtQueue
    {
        private readonly object padlock = new object();

        /// <summary>
        /// Starts closed. It opens once the persistent queue exists and never closes again.
        /// </summary>
        private ManualResetEvent threadGate = new ManualResetEvent(false);

        private WTSDKState _wtState;
        WTPersistentQueue<WTEvent> _eventQueue;

        public WTEvtQueue(WTSDKState wt_state, string AppendToName)
        {
            this._wtState = wt_state;
            String tmpQueuePath = WTFSConstants.EVT_QUEUE_ROOT + AppendToName;
            this.doAsyncQueueCreation(tmpQueuePath);
        }

        private void closeThreadGate()
        {
            this.threadGate.Reset();
        }

        private void openThreadGate()
        {
            this.threadGate.Set();
        }

        private void waitForGateToOpen()
        {
            this.threadGate.WaitOne();
        }

        private void doAsyncQueueCreation(String tmpQueuePath)
        {
            this.closeThreadGate();
            System.Threading.ThreadPool.QueueUserWorkItem(param0 =>
            {
                this._eventQueue = new WTPersistentQueue<WTEvent>(tmpQueuePath);
                this.openThreadGate();
            });
        }


        /**
		 * @return an Object that can be used for synchronization.
		 */
        internal object SyncRoot
        {
            get
            {
                return padlock;
            }
        }


        /**
         * Puts an event into queue.
         *  Uses monitor to enforce syncronous queue access.
         *
         * @param evt - WTEvent in queue on persistent storage
         *
         */
        internal void Enqueue(WTEvent evt)
        {
            this.waitForGateToOpen();
            lock (this.SyncRoot)
            {
                // If the queue is maxed we need to make room.
                if (this._eventQueue.Count > this._wtState.WTConfig.wt_dc_event_table_size_maximum)
                {
                    // Called while already holding the lock, which is allowed because Monitor
                    // locks are re-entrant.
                    this.Dequeue();
                }

                this._eventQueue.Enqueue(evt);
                // Wakes the worker blocked in Monitor.Wait on SyncRoot.
                Monitor.PulseAll(this.SyncRoot);
            }
        }

        internal void EnqueueAtHead(WTEvent evt)
        {
            this.waitForGateToOpen();
            lock (this.SyncRoot)
            {
                // If the queue is maxed we need to make room.
                if (this._eventQueue.Count > this._wtState.WTConfig.wt_dc_event_table_size_maximum)
                {
                    this.Dequeue();
                }

                this._eventQueue.EnqueueAtHead(evt);
                Monitor.PulseAll(this.SyncRoot);
            }
        }


        /**
         * Takes an event out of the queue.
         *  Uses monitor to enforce syncronous queue access.
         *
         * @return WTEvent - The grabbed WTEvent out of persistent storage.
         *
         */
        internal WTEvent Dequeue()
        {
            this.waitForGateToOpen();
            WTEvent evt;
            lock (this.SyncRoot)
            {
                evt = this._eventQueue.Dequeue();
            }
            return evt;
        }

        internal int Count()
        {
            this.waitForGateToOpen();
            // Read without taking the lock, so the count may be stale.
            return this._eventQueue.Count;
        }
    }
}
