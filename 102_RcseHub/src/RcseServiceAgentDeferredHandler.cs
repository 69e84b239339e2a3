/*
 * Keeps a short-lived queue of recent RcseOBAData so that repeated events from the same remote
 * number are not cached twice. PostHandler enqueues data only if no queued item has the same
 * remoteNumber, then starts or pushes back a one-shot 15-second timer. When the timer fires, the
 * whole queue is cleared and the timer is disposed, and timeUp tells the next post to create a new
 * timer. In test mode, the static AutoResetEvent lets the caller block until the timer has fired
 * and been disposed.
 */
using RcseObaEngineWrapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace RcseHub
{
    public sealed class RcseServiceAgentDeferredHandler : IDisposable
    {
        /// <summary>
        /// Due time in milliseconds for the one-shot timer; the queue survives at most this long
        /// after the last accepted post.
        /// </summary>
        private const UInt32 TIMETOCLEANQUEUE = 15000; // 15 [sec]
        /// <summary>
        /// Items are never dequeued one by one: they are read only for duplicate checks and counts,
        /// and the queue is cleared in bulk by the timer or by Dispose.
        /// </summary>
        private Queue<RcseOBAData> deferredQueueData;

        private RcseEngine rcseEngine = null;
        /// <summary>
        /// Each handler instance has its own timer and timeUp flag.
        /// </summary>
        private System.Threading.Timer timer;
        /// <summary>
        /// Set by OnTimerExpired after it disposes the timer, telling ResetCleanTimer that the old
        /// timer cannot be changed and must be recreated.
        /// </summary>
        private Boolean timeUp;

        public static Boolean testMode;
        /// <summary>
        /// Static and shared by all instances; a new event is created for each new timer in test
        /// mode and passed to Timer.Dispose, which signals it once the timer is disposed.
        /// </summary>
        public static AutoResetEvent autoResetEvent;

        private bool timerExpired;
        public bool TimerExpired
        {
            get
            {
                return timerExpired;
            }
            private set
            {
                timerExpired = value;
            }
        }

        /// <summary>
        /// In test mode no engine reference is kept.
        /// </summary>
        public RcseServiceAgentDeferredHandler(RcseEngine aRcseEngine)
        {
            if (!testMode)
            {
                rcseEngine = aRcseEngine;
            }

            deferredQueueData = new Queue<RcseOBAData>();

            // Resets this instance's flag.
            timeUp = false;
        }

        public void PostHandler(RcseOBAData obaData)
        {
            RcseDebugger.Log();

            // Example: with numbers A and B queued, posting A again is ignored and does not extend
            // the timer, while posting C is queued and restarts the 15-second window.
            if (IsUniqueNumber(obaData))
            {
                // cache last coming data
                EnqueueObaData(obaData);

                ResetCleanTimer();
            }
        }

        internal void ResetCleanTimer()
        {
          if( timer == null )
          {
            // An Infinite period makes the timer fire once, TIMETOCLEANQUEUE ms after it is
            // created.
            timer = new System.Threading.Timer( OnTimerExpired, null, TIMETOCLEANQUEUE, System.Threading.Timeout.Infinite );
            timeUp = false;

            TimerTestSync( testMode );

            RcseDebugger.Log( "create timer to clean queue" );
          }
          else if( timeUp )
          {
            // In case of time up -> the timer object has been disposed and regenerated
            timer = new System.Threading.Timer( OnTimerExpired, null, TIMETOCLEANQUEUE, System.Threading.Timeout.Infinite );
            timeUp = false;

            TimerTestSync( testMode );

            RcseDebugger.Log( "create timer to clean queue" );
          }
          else
          {
            // A live timer is only pushed back, so the queue is cleared 15 seconds after the most
            // recent accepted post.
            timer.Change( TIMETOCLEANQUEUE, System.Threading.Timeout.Infinite );

            RcseDebugger.Log( "reset timer" );
          }
        }

        /// <summary>
        /// Synchronize method for testing
        /// </summary>
        /// <param name="enableTest">set in test mode</param>
        private void TimerTestSync(Boolean enableTest)
        {
            // In test mode this blocks the calling thread until OnTimerExpired disposes the timer
            // and signals the event, and only then sets TimerExpired.
            if (enableTest)
            {
                if (autoResetEvent != null)
                {
                    autoResetEvent.Dispose();
                }
                autoResetEvent = new AutoResetEvent(false);
                autoResetEvent.WaitOne();
                TimerExpired = true;
            }
        }

        /// <summary>
        /// Timerで通知があったときに呼ばれるメソッド。
        /// CallBack型になっているので、引数はそのまま
        /// </summary>
        /// <param name="state">なんでも(null)</param>
        private void OnTimerExpired(object state)
        {
            RcseDebugger.Log();

            try
            {
                deferredQueueData.Clear();

                timeUp = true;

                // Release timer object ref
                if (testMode)
                {
                    timer.Dispose(autoResetEvent);
                }
                else
                {
                    timer.Dispose();
                }
            }
            catch (Exception)
            {
                RcseDebugger.Log("Failed to handle timer expiration!!");
            }
        }

        internal void EnqueueObaData(RcseOBAData obaData)
        {
            if (obaData != null && deferredQueueData != null)
            {
                deferredQueueData.Enqueue(obaData);

                RcseDebugger.Log("number of data: " + NumberOfQueuedData().ToString());
            }
        }

        internal int NumberOfQueuedData()
        {
            if (deferredQueueData != null)
            {
                return deferredQueueData.Count;
            }
            // Returning -1 distinguishes a missing queue from an empty one.
            return -1;
        }


        public Boolean IsUniqueNumber(RcseOBAData obaData)
        {
            RcseDebugger.Log("remoteName: " + obaData.remoteName);
            RcseDebugger.Log("remoteNumber: " + obaData.remoteNumber);

            if (deferredQueueData == null)
            {
                deferredQueueData = new Queue<RcseOBAData>();
            }

                if (deferredQueueData.Count == 0)
                {
                    RcseDebugger.Log("is unique");

                    return true;
                }
                else
                {
                    // Compares remoteNumber by ordinal string equality against every queued item;
                    // remoteName is logged above but plays no part in the decision.
                    return ( deferredQueueData.Any(item => item.remoteNumber == obaData.remoteNumber ) ) ? false : true;
                }
        }

        /// <summary>
        /// Clears the queue and disposes the timer and the shared static wait event; the queue
        /// object itself is kept.
        /// </summary>
        public void Dispose()
        {
            if (deferredQueueData != null)
            {
                deferredQueueData.Clear();
            }

            if ( timer != null )
            {
                timer.Dispose();
            }

            if ( autoResetEvent != null )
            {
                autoResetEvent.Dispose();
            }
        }
    }
}
