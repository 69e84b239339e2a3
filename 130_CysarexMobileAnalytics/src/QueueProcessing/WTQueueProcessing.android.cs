using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysarex.Mobile.Analytics.Events;
using Cysarex.Mobile.Analytics.Storeage;
using Cysarex.Mobile.Analytics.Utils;
using Cysarex.Mobile.Analytics.QueueProcessing.SystemMonitors;

namespace Cysarex.Mobile.Analytics.QueueProcessing
{
    /// <summary>
    /// Background sender for the event queue. A single worker thread takes events from the head of
    /// the queue, waits for device monitors, sends each one and re-queues it at the head on
    /// failure.
    /// </summary>
    public class WTQueueProcessing
    {
        /// <summary>
        /// Volatile because another thread sets this while the worker polls it in a loop.
        /// </summary>
        private volatile bool _processEvents = true;

        /// <summary>
        /// Counts sleep requests made under retry checking. The worker only sleeps once this
        /// reaches wt_dc_queue_retry_attempts_between_sleeps.
        /// </summary>
        private int _attemptedSendCount { get; set; }
        private WTEvtQueue _queue = null;
        private Thread _backgroundQueueProcessor = null;
        private WTSDKState _dcsState = null;
        private IWTMonitorCollection _deviceMonitors = null;

        internal bool ProcessEvents
        {
            get { return _processEvents; }
            set { _processEvents = value; }
        }

        internal WTQueueProcessing(WTEvtQueue queue, WTSDKState dcsState)
        {
            this._queue = queue;
            this._dcsState = dcsState;
            this._deviceMonitors = AbstractMonitorFactory.createMonitorCollection(this._dcsState);
            _attemptedSendCount = 0;
        }

        internal void startQueueProcessing()
        {
            // Aborts any running worker before starting a new one, so that two threads never
            // consume the same queue.
            if (this._backgroundQueueProcessor != null)
            {
                this._backgroundQueueProcessor.Abort();
            }
            this._backgroundQueueProcessor = new Thread(new ThreadStart(processQueue));
            // A background thread does not keep the process alive when the app exits.
            this._backgroundQueueProcessor.IsBackground = true;
            this._backgroundQueueProcessor.Start();
        }

        internal void processQueue()
        {
            // Gives the queue's asynchronous load time to start before the first pass.
            Thread.Sleep(1000);
            while (!this._dcsState.inShutdownMode)
            {
                WTEvent eventToSend = null;
                this.QueSleepController(this._dcsState.WTConfig.wt_dc_queue_sleep_time_between_sends);
                lock (this._queue.SyncRoot)
                {
                    // A while loop instead of an if, because PulseAll wakes every waiter and the
                    // queue may be empty again by the time this thread holds the lock.
                    while (this._queue.Count() == 0)
                    {
                        Monitor.Wait(this._queue.SyncRoot);
                    }
                    // Shutdown is checked again after waking, because the wait can last long
                    // enough for shutdown to begin.
                    if (this._dcsState.inShutdownMode)
                    {
                        break;
                    }
                    eventToSend = this._queue.Dequeue();
                }
                // If we're not supposed to send let's re-enqueue and snooze
                if (!this._processEvents)
                {
                    // The event goes back to the head so that its order is kept while sending is
                    // paused.
                    this._queue.EnqueueAtHead(eventToSend);
                    while (!this._processEvents)
                    {
                        this.QueSleepController(500);
                    }
                    //dequeue
                    eventToSend = this._queue.Dequeue();
                }

                // Verify that our monitoring systems are operating ok for sending the event.
                //  if not then loop until they are.
                bool monitorsOK = this._deviceMonitors.areMonitorsOk();
                bool retryEvent = false;
                // The event is put back only once per wait, however many checks fail. It is then
                // left in the queue and this pass ends without sending, so the next pass dequeues
                // it again.
                while (monitorsOK == false)
                {
                    // If this is the first time through, and we need to loop, we'll  put back into queue.
                    //  if we don't do this, we could enter this loop multiple times and reque multiple events for retry.
                    if (!retryEvent)
                    {
                        this._queue.EnqueueAtHead(eventToSend);
                    }
                    retryEvent = true;

                    // This check may be to fast, especially when only checking having valid network.  Device might still be booting.
                    this.QueSleepController(this._dcsState.WTConfig.wt_dc_queue_monitor_check_period);
                    monitorsOK = this._deviceMonitors.areMonitorsOk();
                }

                // If we're not retrying the event, then we want to process it as planned.
                if (!retryEvent)
                {
                    WTLogger.i("PQH:Processing new Event: Event.id=" + eventToSend.WT_ETS + ":Event.RetryCount=" + eventToSend.RetryCount + ":Queue.Count=" + this._queue.Count());

                    WTTransmitTask wtTT = new WTTransmitTask(eventToSend, this._dcsState.WTConfig);
                    wtTT.SubmitEventToDCAPI();

                    bool enterEventRetrySleepMode = false;
                    bool enterEventRetrySleepModeWithAttemptCheck = true;
                    int timeToSleep = 1000;
                    string responseCode = eventToSend.ResponseCode;
                    // Response codes are compared as exact strings. Any other failure code
                    // re-queues the event without a pause.
                    if (responseCode != "WTRcOK")
                    {
                        // Only NotSet and HostNotReached count against the retry limit. Timeouts
                        // and unknown errors re-queue without limit.
                        if (responseCode == "WTRcNotSet")
                        {
                            eventToSend.RetryCount = eventToSend.RetryCount + 1;
                            enterEventRetrySleepMode = true;
                            timeToSleep = this._dcsState.WTConfig.wt_dc_queue_monitor_check_period;
                            enterEventRetrySleepModeWithAttemptCheck = true;
                        }
                        else if (responseCode == "WTConnTimeout")
                        {
                            enterEventRetrySleepMode = true;
                            timeToSleep = this._dcsState.WTConfig.wt_dc_queue_sleep_time_after_net_error;
                            enterEventRetrySleepModeWithAttemptCheck = true;
                        }
                        else if (responseCode == "WTNetHostNotReached")
                        {
                            eventToSend.RetryCount = eventToSend.RetryCount + 1;
                            enterEventRetrySleepMode = true;
                            timeToSleep = this._dcsState.WTConfig.wt_dc_queue_sleep_time_after_net_error;
                            enterEventRetrySleepModeWithAttemptCheck = true;
                        }
                        else if (responseCode == "WTNetErrorUnknown")
                        {
                            enterEventRetrySleepMode = true;
                            timeToSleep = this._dcsState.WTConfig.wt_dc_queue_sleep_time_after_net_error;
                            enterEventRetrySleepModeWithAttemptCheck = true;
                        }

                        // If the event is eligible to be retried it'll be requed.  If not, we'll drop it.
                        if (eventToSend.RetryCount <= this._dcsState.WTConfig.wt_dc_event_retry_maximum)
                        {
                            this._queue.EnqueueAtHead(eventToSend);
                        }

                        // Enter sleep mode before trying again.
                        if (enterEventRetrySleepMode)
                        {
                            this.QueSleepController(timeToSleep, enterEventRetrySleepModeWithAttemptCheck);
                        }
                    }
                }
            }
        }

        /**
		 * This controls resting the obj on a time interval.
		 * 
		 * @param T - Miliseconds to sleep.
		 */
        private bool QueSleepController(int T)
        {
            // Sleeps without counting attempts. A value below 1 returns at once without sleeping.
            return QueSleepController(T, false);
        }

        /**
        *
        * This controls resting the obj on a time interval.  It also lets the class determine
        *  if it should respect the number of retries before sleeping.
        * 
        * @param T - Miliseconds to sleep.
        * @param checkRetriesBeforeSleeping - Boolean that indicates QueSleepController should respect a configured
        *  number of retries before it sleeps.
        */
        private bool QueSleepController(int T, bool checkRetriesBeforeSleeping)
        {
            // Example with a threshold of 3. The counter starts at 0, so calls one to three return
            // without sleeping and the fourth sleeps. After a sleep the counter resets to 1, so
            // from then on two calls skip and the third sleeps.
            if (checkRetriesBeforeSleeping)
            {
                int i;
                _attemptedSendCount = (i = _attemptedSendCount) + 1;

                // Here we're doing some number of retries before sleeping comparison
                if (i < this._dcsState.WTConfig.wt_dc_queue_retry_attempts_between_sleeps)
                {
                    return false;
                }
            }

            // Returns false both when the attempt threshold is not reached and when T is not
            // positive. True means a sleep actually happened.
            if (T < 1)
            {
                return false;
            }

            Thread.Sleep(T);

            if (checkRetriesBeforeSleeping)
            {
                _attemptedSendCount = 1;
            }

            return true;
        }
    }
}
