/*
 * Runs at most one deferred callback on a one-shot System.Threading.Timer and passes error codes
 * to a registered handler. PushCall stores the callback in the single slot mCallFunc and arms the
 * timer, so a second push before expiry replaces both the callback and the deadline. When the
 * timer fires, EvtCtrl_TimerFunc disarms it, clears the slot and then invokes the callback, which
 * leaves the callback free to push a new call. PopCall cancels the pending call, and
 * EvtCtrl_IsQueueEmpty reports whether the slot is filled.
 */
using System;
using System.Linq;
using System.Threading;

namespace ElvaZo
{
    public class MK_EvtCtrl
    {

        private Timer mTimer;
        private MK_CallFunc mCallFunc;
        private MK_EvtErrFunc WEFunc;
        private Object WEObj;

        public MK_EvtCtrl()
        {
            // Created with infinite due time and period, so it never fires until PushCall arms it.
            mTimer = new Timer(EvtCtrl_TimerFunc, null, Timeout.Infinite, Timeout.Infinite);
        }
        ~MK_EvtCtrl()
        {
            mTimer.Dispose();
        }

        public void MK_EvtCtrl_SetEvtErrFunc(MK_EvtErrFunc aFunc, Object aObj)
        {
            WEFunc = aFunc;
            WEObj = aObj;
        }
        /// <summary>
        /// WEFunc must be set through MK_EvtCtrl_SetEvtErrFunc first; invoking a null delegate
        /// throws NullReferenceException.
        /// </summary>
        public void MK_EvtCtrl_ReportEvtErr(int aErr)
        {
            WEFunc.Invoke(WEObj, aErr);
        }
        // This function pushes a call to a queue, scheduled to run at \a aMSec msec later.
        public int MK_EvtCtrl_PushCall(MK_CallFunc aFunc, UInt32 aMSec)
        {
            mCallFunc = aFunc;
            Log.MK_LOGTRAC("[MK_EvtCtrl_PushCall]: Push call: {0}, in {1} msec", aFunc.Method.ToString(), aMSec);
            // An infinite period makes this a single shot; an aMSec of 0 runs the callback as soon
            // as a timer thread picks it up.
            mTimer.Change(aMSec, Timeout.Infinite);
            return MKResult.MK_S_OK;
        }

        // This function pops a call from a queue.
        public int MK_EvtCtrl_PopCall()
        {
            Log.MK_LOGTRAC("[MK_EvtCtrl_PopCall]: Pop: {0}", mCallFunc != null ? mCallFunc.Method.ToString():"No calls to pop");

            /* De facto kill the timer */
            if (mTimer != null)
            {
                mTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            mCallFunc = null;

            return MKResult.MK_S_OK;

        }

        private void EvtCtrl_TimerFunc(Object aObj)
        {
            mTimer.Change(Timeout.Infinite, Timeout.Infinite);
            if (mCallFunc != null)
            {
                Log.MK_LOGTRAC("[EvtCtrl_TimerFunc]: Timer expired, Call {0}", mCallFunc.Method.ToString());
                // The slot is cleared before Invoke so a call pushed by the callback itself is not
                // wiped out afterwards.
                MK_CallFunc func = mCallFunc;
                mCallFunc = null;
                func.Invoke();
            }
        }


        public bool EvtCtrl_IsQueueEmpty()
        {
            Log.MK_LOGTRAC("[EvtCtrl_IsQueueEmpty] Call in queue: {0}", mCallFunc != null ? mCallFunc.Method.ToString() : "No call in queue");
            if (mCallFunc != null)
                return false;
            else
                return true;
        }
    }
}
