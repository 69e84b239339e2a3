/*
 * Wraps WebClient's string download and open-read calls with an inactivity timeout and delayed
 * automatic retries. Each call stores its address and arms a one-shot timeout timer, which
 * progress events push back; if it fires, the client sets IsTimedOut and cancels. The completion
 * overrides stop the timers. While the retry budget lasts and the attempt failed or timed out,
 * they arm a retry timer whose callback repeats the same call instead of raising the completion
 * event, so only the final outcome reaches subscribers. CancelAsync and Dispose stop or release
 * the four timers.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;


namespace Platform
{
    public class MiroviaWebClient : WebClient, IDisposable
    {
        private const int c_DEFAULT_RETRIES = 3;
        private const int c_DEFAULT_INTERVAL = 1000;
        private const int c_DEFAULT_TIMEOUT = 30000;

        /// <summary>
        /// Set once by a constructor: the number of retries, the milliseconds between attempts, and
        /// the milliseconds allowed without progress. The two times go to Timer.Change, so -1
        /// disables that timer and smaller negative values make Timer.Change throw.
        /// </summary>
        private readonly int c_NUMBER_OF_RETRIES;
        private readonly int c_TIME_BETWEEN_ATTEMPTS;
        private readonly int c_TIME_OUT;

        /// <summary>
        /// Each operation type has its own pair of timers: one restarts the call and one cancels
        /// it. All four are created stopped in Initialize and only used one-shot, with period
        /// Timeout.Infinite.
        /// </summary>
        private Timer m_downloadStringCompletedRetryTimer;
        private Timer m_downloadStringCompletedTimeOutTimer;

        private Timer m_openReadRetryTimer;
        private Timer m_openReadTimeOutTimer;

        /// <summary>
        /// Kept so the retry callbacks can reissue the same request; each new call overwrites it.
        /// </summary>
        private Uri m_currentAddress;

        public List<string> Reports { get; set; }

        /// <summary>
        /// As on the phone, true by default: OpenReadCompleted then gets the whole body in memory;
        /// false hands it the stream as it arrives (the request's own setting does the work).
        /// </summary>
        public new bool AllowReadStreamBuffering { get; set; } = true;

        protected override WebRequest GetWebRequest(Uri address)
        {
            WebRequest request = base.GetWebRequest(address);
            // Requests that are not HTTP, such as file URIs, are returned without the buffering
            // setting applied.
            HttpWebRequest http = request as HttpWebRequest;
            if (http != null)
            {
                http.AllowReadStreamBuffering = AllowReadStreamBuffering;
            }
            return request;
        }
        /// <summary>
        /// The budget is set only in Initialize and is shared by both operation types for the
        /// client's lifetime. Each scheduled retry uses one, and starting a new call does not
        /// refill it.
        /// </summary>
        public int RetriesRemaining { get; private set; }
        /// <summary>
        /// Set by the timeout callbacks and cleared only when a retry is scheduled. If the last
        /// allowed attempt times out, it is still true when subscribers see the cancelled result.
        /// </summary>
        public bool IsTimedOut { get; private set; }

        private bool disposed = false;

        /// <summary>
        /// Records which kind of call ran last, so OnDownloadProgressChanged re-arms the matching
        /// timeout timer.
        /// </summary>
        private DOWNLOADTYPE downloadtype = DOWNLOADTYPE.DOWNLOAD_STRING;
        private enum DOWNLOADTYPE
        {
            DOWNLOAD_STRING,
            OPEN_READ
        }

        [System.Security.SecuritySafeCritical]
        public MiroviaWebClient()
            : base()
        {
            // With these defaults, a request that keeps failing is tried four times: one initial
            // attempt plus three retries about 1000 ms apart. Each attempt may go 30000 ms without
            // progress before it is cancelled.
            this.c_TIME_BETWEEN_ATTEMPTS = c_DEFAULT_INTERVAL;
            this.c_NUMBER_OF_RETRIES = c_DEFAULT_RETRIES;
            this.c_TIME_OUT = c_DEFAULT_TIMEOUT;
            Initialize();
        }

        [System.Security.SecuritySafeCritical]
        public MiroviaWebClient(int i_interval, int i_attempts, int i_timeout)
            : base()
        {
            this.c_TIME_BETWEEN_ATTEMPTS = i_interval;
            this.c_NUMBER_OF_RETRIES = i_attempts;
            this.c_TIME_OUT = i_timeout;
            Initialize();
        }

        ~MiroviaWebClient()
        {
            // Dispose(false) releases nothing; it only sets the flag, so later CancelAsync calls
            // return early.
            this.CancelAsync();
            this.Dispose(false);
        }

        public new void DownloadStringAsync(Uri address)
        {
            downloadtype = DOWNLOADTYPE.DOWNLOAD_STRING;
            // The timeout is armed before the base call starts. The retry callback calls this same
            // method, so every retry gets a fresh timeout.
            this.m_downloadStringCompletedTimeOutTimer.Change(c_TIME_OUT, Timeout.Infinite);
            m_currentAddress = address;
            base.DownloadStringAsync(address);
        }

        public new void OpenReadAsync(Uri address)
        {
            downloadtype = DOWNLOADTYPE.OPEN_READ;
            this.m_openReadTimeOutTimer.Change(c_TIME_OUT, Timeout.Infinite);
            m_currentAddress = address;
            base.OpenReadAsync(address);
        }

        public new void CancelAsync()
        {
            // After Dispose the timers are null, and the base request is left alone.
            if (this.disposed == true)
            {
                return;
            }
            // Each timer is stopped in its own try block. If one throws ObjectDisposedException,
            // the remaining timers are still halted and the base request is still cancelled.
            try
            {
                if (this.m_downloadStringCompletedRetryTimer != null)
                {
                    this.m_downloadStringCompletedRetryTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            catch (ObjectDisposedException e) { }

            try
            {
                if (this.m_downloadStringCompletedTimeOutTimer != null)
                {
                    this.m_downloadStringCompletedTimeOutTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            catch (ObjectDisposedException e) { }

            try
            {
                if (this.m_openReadRetryTimer != null)
                {
                    this.m_openReadRetryTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            catch (ObjectDisposedException e) { }

            try
            {
                if (this.m_openReadTimeOutTimer != null)
                {
                    this.m_openReadTimeOutTimer.Change(Timeout.Infinite, Timeout.Infinite);
                }
            }
            catch (ObjectDisposedException e) { }

            // The base cancel raises the completion with Cancelled true. The completion overrides
            // then use IsTimedOut to tell a timeout from a caller's cancel.
            if (base.IsBusy == true)
            {
                base.CancelAsync();
            }
        }

        /// <summary>
        /// Each progress report pushes the timeout back by the full period, so the timeout measures
        /// time without progress rather than total time. For example, with a 30000 ms timeout, a
        /// slow but steady download can run well past 30 s.
        /// </summary>
        protected override void OnDownloadProgressChanged(DownloadProgressChangedEventArgs e)
        {
            if (downloadtype == DOWNLOADTYPE.OPEN_READ)
            {
                if (this.m_openReadTimeOutTimer != null)
                {
                    this.m_openReadTimeOutTimer.Change(c_TIME_OUT, Timeout.Infinite);
                }
            }
            else if (downloadtype == DOWNLOADTYPE.DOWNLOAD_STRING)
            {
                if (this.m_downloadStringCompletedTimeOutTimer != null)
                {
                    this.m_downloadStringCompletedTimeOutTimer.Change(c_TIME_OUT, Timeout.Infinite);
                }
            }

            base.OnDownloadProgressChanged(e);
        }

        protected override void OnDownloadStringCompleted(DownloadStringCompletedEventArgs e)
        {
            // Both timers are stopped first, so a pending timeout cannot cancel this completion or
            // the next attempt.
            if (this.m_downloadStringCompletedRetryTimer != null)
            {
                this.m_downloadStringCompletedRetryTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            if (this.m_downloadStringCompletedTimeOutTimer != null)
            {
                this.m_downloadStringCompletedTimeOutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            // Example: when the timeout cancels a request, Cancelled is true and IsTimedOut is
            // true. With RetriesRemaining at 2, the count drops to 1, the flag clears and the same
            // address is requested again after the interval, with no event raised. When the caller
            // cancels, Cancelled is true and IsTimedOut is false, so the result is passed on.
            if (e.Cancelled == false || this.IsTimedOut == true)
            {
                // A retry happens only when the completion was not cancelled or was cancelled by
                // the timeout, retries remain, and the attempt either failed or was flagged as
                // timed out. Otherwise the result goes to subscribers.
                if (this.RetriesRemaining > 0 && (e.Error != null || this.IsTimedOut == true))
                {
                    this.RetriesRemaining -= 1;
                    this.IsTimedOut = false;
                    if (this.m_downloadStringCompletedTimeOutTimer != null)
                    {
                        this.m_downloadStringCompletedRetryTimer.Change(c_TIME_BETWEEN_ATTEMPTS, Timeout.Infinite);
                    }
                    return;
                }
            }
            // Reached on success, on a caller's cancel, or once the budget is used up; only here
            // do subscribers see the outcome.
            base.OnDownloadStringCompleted(e);
        }

        protected override void OnOpenReadCompleted(OpenReadCompletedEventArgs e)
        {
            if (this.m_openReadRetryTimer != null)
            {
                this.m_openReadRetryTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
            if (this.m_openReadTimeOutTimer != null)
            {
                this.m_openReadTimeOutTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }

            // Same retry rule as the string path, applied with the open-read timers.
            if (e.Cancelled == false || this.IsTimedOut == true)
            {
                if (this.RetriesRemaining > 0 && (e.Error != null || this.IsTimedOut == true))
                {
                    this.RetriesRemaining -= 1;
                    this.IsTimedOut = false;
                    if (this.m_openReadRetryTimer != null)
                    {
                        this.m_openReadRetryTimer.Change(c_TIME_BETWEEN_ATTEMPTS, Timeout.Infinite);
                    }
                    return;
                }
            }
            base.OnOpenReadCompleted(e);
        }

        /// <summary>
        /// Timers start with due time Timeout.Infinite, so nothing fires until a call arms them.
        /// </summary>
        private void Initialize()
        {
            this.RetriesRemaining = c_NUMBER_OF_RETRIES;
            this.IsTimedOut = false;

            this.m_downloadStringCompletedRetryTimer = new Timer(new TimerCallback(this.retryDownloadStringAsync_Callback), null, Timeout.Infinite, Timeout.Infinite);
            this.m_downloadStringCompletedTimeOutTimer = new Timer(new TimerCallback(this.timeoutDownloadStringAsync_Callback), null, Timeout.Infinite, Timeout.Infinite);

            this.m_openReadRetryTimer = new Timer(new TimerCallback(this.retryOpenReadAsync_Callback), null, Timeout.Infinite, Timeout.Infinite);
            this.m_openReadTimeOutTimer = new Timer(new TimerCallback(this.timeoutOpenReadAsync_Callback), null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Runs on a thread-pool thread and calls the public method again, which re-arms the
        /// timeout and reissues the request to the stored address.
        /// </summary>
        private void retryDownloadStringAsync_Callback(object state)
        {
            DownloadStringAsync(m_currentAddress);
        }

        private void retryOpenReadAsync_Callback(object state)
        {
            OpenReadAsync(m_currentAddress);
        }

        /// <summary>
        /// The flag is set before cancelling, so the completion that the cancel triggers sees it
        /// and treats the attempt as a retryable failure.
        /// </summary>
        private void timeoutDownloadStringAsync_Callback(object state)
        {
            this.IsTimedOut = true;
            this.CancelAsync();
        }

        private void timeoutOpenReadAsync_Callback(object state)
        {
            this.IsTimedOut = true;
            this.CancelAsync();
        }

        /// <summary>
        /// Suppressing finalization keeps the finalizer from running after this call has released
        /// the timers.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (this.disposed == false)
            {
                if (disposing == true)
                {
                    this.m_downloadStringCompletedRetryTimer.Dispose();
                    this.m_downloadStringCompletedTimeOutTimer.Dispose();
                    this.m_openReadRetryTimer.Dispose();
                    this.m_openReadTimeOutTimer.Dispose();

                    // The fields are nulled after disposal, so the null checks in the completion
                    // and progress overrides skip the released timers.
                    this.m_downloadStringCompletedRetryTimer = null;
                    this.m_downloadStringCompletedTimeOutTimer = null;
                    this.m_openReadRetryTimer = null;
                    this.m_openReadTimeOutTimer = null;
                }
                this.disposed = true;
            }
        }
    }
}
