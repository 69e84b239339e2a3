/*
 * Aborts an HttpWebRequest with a one-shot timer when no response has arrived within Timeout
 * seconds, and records that through TimedOut. Request and Timeout must be set before StartTimer,
 * and a Timeout of zero or less starts no timer.
 */
using System.Net;
using System.Threading;

namespace EvvoLor.Backends
{
    /// <summary>
    /// Needed to bring Windows Phone platform HttpWebRequest's unified timeout semantics in line with other platforms
    /// </summary>
    internal class TimeOutState
    {
        Timer timer;

        public bool TimedOut { get; set; }
        public HttpWebRequest Request { get; set; }
        public int Timeout { get; set; }

        public void StartTimer()
        {
            if (this.Timeout > 0)
            {
                this.timer = new System.Threading.Timer(new System.Threading.TimerCallback(this.timer_Tick));
                // Seconds become milliseconds, so 30 gives 30000 ms. An Infinite period makes the
                // timer fire only once.
                this.timer.Change(this.Timeout * 1000, System.Threading.Timeout.Infinite);
            }
        }

        void timer_Tick(object state)
        {
            this.StopTimer();

            // The request is aborted only if it has not yet received a response.
            if (this.Request != null && !this.Request.HaveResponse)
            {
                this.TimedOut = true;
                this.Request.Abort();
            }
        }

        public void StopTimer()
        {
            if (this.timer != null)
            {
                this.timer.Dispose();
                this.timer = null;
            }
        }
    }
}
