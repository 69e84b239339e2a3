/*
 * Collects pipe-separated analytics records into named in-memory reports, groups them into
 * batches, and sends each batch to a server as HTTP headers from a background thread. The report
 * overloads build a record with formatReportString and pass it to addReport, which appends it to
 * the matching Report in sReports. Once the batch plus the new record would pass SIZE_LIMIT bytes,
 * the batch moves onto SubmissionsQueue, the queue is saved to isolated storage, and SendEvent
 * wakes SubmitReport. SubmitReport sends the queue head, and report_completed removes it only
 * after a successful response, so a failed batch is sent again later. QueueLock guards the queue
 * across the calling, worker and completion threads.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using System.IO.IsolatedStorage;
using Logger.Log;
using System.Collections.Generic;
using Platform;
using System.Net;

 
namespace Reporting.Report
{

    /// <summary>
    /// Every member is static, so all subclasses share one current batch, one queue and one sending
    /// thread.
    /// </summary>
    public abstract class BaseReporter 
    {
        /// <summary>
        /// The current batch, searched by name with getReport. Null means empty: every method that
        /// hands the batch off or clears it sets this to null, not to an empty array.
        /// </summary>
        internal static Report[] sReports { get; private set; }
        private const string REPORT_LIST_NAME = "BaseReporter";
        private const string LOG_TAG = "BaseReporter";
        /// <summary>
        /// These two names also serve as HTTP header names in SubmitReport and as isolated-storage
        /// keys in flushReports.
        /// </summary>
        public const string NAME_NAV = "X_MIROVIA_HLOG_NAV";
        public const string NAME_OTHER = "X_MIROVIA_HLOG_OTHER";

        // action types
        private const string ACTION_CLICK = "CL";
        private const string ACTION_WEB_LINK = "EX";
        protected const string ACTION_ERROR = "ER";
        protected const string ACTION_WARNING = "WR";

        /// <summary>
        /// Settings key under which the pending queue is stored as a List&lt;Report[]&gt;, the
        /// shape the static constructor reads back.
        /// </summary>
        private const string SUBMISSION_QUEUE = "ReportingSubmissionQueue";

        /// <summary>
        /// Limit in UTF-16 bytes that a batch plus its next record may not pass before the batch is
        /// queued.
        /// </summary>
        private const int SIZE_LIMIT = 8000; 
        /// <summary>
        /// The check is a strict greater-than made before each enqueue, so the queue holds at most
        /// 21 batches and drops its oldest one first.
        /// </summary>
        private const int QUEUE_LIMIT = 20;
        /// <summary>
        /// Pause in milliseconds after each send in SubmitReport, so a batch still at the head is
        /// retried at this pace.
        /// </summary>
        private const int TIME_TILL_NEXT_SUBMISSION = 20000;

        /// <summary>
        /// Server path appended to Platform.RadioServerUrl for every submission.
        /// </summary>
        private static readonly string pageURL;

        private static Thread ShippingThread = null;
        /// <summary>
        /// AutoResetEvent releases one wait per Set, and several Sets made while the worker is busy
        /// count as one.
        /// </summary>
        private static AutoResetEvent SendEvent = new AutoResetEvent(false);
        private static bool Continue = true;

        private static Queue<Report[]> SubmissionsQueue;
        private static readonly object QueueLock = new object();

        /// <summary>
        /// Client of the latest submission. report_completed reads IsTimedOut from this field, so
        /// it always refers to the most recent request.
        /// </summary>
        private static MiroviaWebClient mReportWebClient;

        /// <summary>
        /// Runs once before BaseReporter is first used. It starts the background worker and reloads
        /// any queue saved by addReport or report_completed. The worker waits on SendEvent before
        /// it touches the queue. Batches restored here stay idle until the next overflow in
        /// addReport sets the event.
        /// </summary>
        static BaseReporter()
        {            
            pageURL = PropertiesManager.GetProperty("ReportingPath") as string;
            
            if (ShippingThread == null)
            {
                ShippingThread = new Thread(SubmitReport);
            }
            
            if (!ShippingThread.IsAlive)
            {
                // Background, so the worker does not keep the process alive.
                ShippingThread.IsBackground = true;
                ShippingThread.Start();
            }

            SubmissionsQueue = new Queue<Report[]>();

            IsolatedStorageSettings Prefs = IsolatedStorageSettings.ApplicationSettings;
            if (Prefs.Contains(SUBMISSION_QUEUE))
            {
                List<Report[]> queue = new List<Report[]>();
                queue = Prefs[SUBMISSION_QUEUE] as List<Report[]>;
                foreach (Report[] r in queue)
                {
                    // Null batches in the stored list are skipped.
                    if (r != null)
                        SubmissionsQueue.Enqueue(r);
                }
            }
        }

        /// <summary>
        /// Sets Continue before signalling, so the woken worker sees false and returns instead of
        /// sending.
        /// </summary>
        ~BaseReporter()
        {
            Continue = false;
            SendEvent.Set();
        }

        /// <summary>
        /// Linear search by exact, case-sensitive name that returns the first match. Returns null
        /// for a null array or when nothing matches. Used on both the live batch and queued
        /// batches.
        /// </summary>
        public static Report getReport(String reportName, Report[] reports)
        {
            if (reports == null)
            {
                return null;
            }

            foreach (Report report in reports)
            {
                if (report != null && reportName == report.ReportName)
                {
                    return report;
                }
            }

            return null;
        }

        /// <summary>
        /// A missing from becomes an empty string, so it still takes up its field and to stays in
        /// the last position; a null to is dropped. With from "Home" and to "Player", the record is
        /// CL, the time, Home and Player joined by |.
        /// </summary>
        public static void reportNavigate(String from, String to)
        {
            report(NAME_NAV, ACTION_CLICK, unixTime(), !String.IsNullOrEmpty(from) ? from : string.Empty, to);
        }

        public static void reportWebLink(String url)
        {
            report(NAME_OTHER, ACTION_WEB_LINK, url, null, null);
        }

        /// <summary>
        /// from, classname and methodname are joined with spaces into one field, so the record is
        /// ER, time, error and location.
        /// </summary>
        public static void reportError(String from, String error, String classname, String methodname)
        {
            report(NAME_NAV, ACTION_ERROR, unixTime(), error, from + " " + classname + " " + methodname);
        }

        #region Report String Formatting
        /// <summary>
        /// Writes the action, then the timestamp only when it is positive, then each non-null
        /// parameter, all separated by |. Overloads pass -1 to leave out the timestamp. For
        /// example, ("SK", 5000, "Song", "Artist", null, null, null, null) gives
        /// "SK|5000|Song|Artist".
        /// </summary>
        public static String formatReportString(String action, long timestamp, object param1, object param2, object param3, object param4, object param5, object param6)
        {
            String report_buf = action;
            if (timestamp > 0)
            {
                report_buf += '|';
                report_buf += timestamp.ToString();
            }

            StringBuilder buf = new StringBuilder(report_buf);
            appendReportParam(buf, param1);
            appendReportParam(buf, param2); 
            appendReportParam(buf, param3);
            appendReportParam(buf, param4);
            appendReportParam(buf, param5);
            appendReportParam(buf, param6);

            return buf.ToString();
        }
        #endregion

        #region Report Clearing

        /// <summary>
        /// Removes the first entry named reportName from the current batch by rebuilding the array
        /// without that reference; a batch of one entry becomes null. Returns false when the batch
        /// is null or no entry matches.
        /// </summary>
        public static bool clearReport(String reportName)
        {
            if (sReports == null)
            {
                return false;
            }

            foreach (Report report in sReports)
            {
                if (report != null && reportName == report.ReportName)
                {
                    if (sReports.Length == 1)
                    {
                        sReports = null;
                    }
                    else
                    {
                        int newLength = sReports.Length - 1;
                        Report[] reports = new Report[newLength];
                        int j = 0;
                        // j < newLength keeps the copy inside the shorter array.
                        for (int i = 0; i < sReports.Length; i++)
                            if (sReports[i] != report && j < newLength)
                                reports[j++] = sReports[i];

                        sReports = reports;
                    }

                    return true;
                }
            }

            return false;
        }
        #endregion

        #region Storage

        /// <summary>
        /// Saves each report's text under its own name in isolated storage and empties the batch,
        /// so restoreReports can reload it later. Only the content is written, not the Size
        /// counter. Does nothing when the batch is null or empty.
        /// </summary>
        public static void flushReports()
        {
            WaitCallback savetask = null;
            IsolatedStorageSettings Prefs = IsolatedStorageSettings.ApplicationSettings;
            if (sReports != null && sReports.Length > 0 && Prefs != null)
            {
                foreach (Report report in sReports)
                {
                    if (report != null)
                    {
                        Prefs[report.ReportName] = report.Content;
                    }
                }

                if (savetask == null)
                {
                    // The save runs on a pool thread after a 200 ms pause. Storage errors are
                    // swallowed, so a failed save leaves the values unsaved and nothing reports
                    // it.
                    savetask = new WaitCallback(func =>
                    {
                        try
                        {
                            Thread.Sleep(200);
                            Prefs.Save();
                        }

                        catch (InvalidOperationException)
                        {

                        }
                        catch (IsolatedStorageException)
                        {

                        }
                    }
                        );
                }
                ThreadPool.QueueUserWorkItem(savetask);
                // Cleared right after the save is queued, because the settings object already
                // holds the values in memory.
                sReports = null;
            }
        }

        /// <summary>
        /// Feeds each stored text back through addReport. The text is appended with | to an
        /// existing entry of the same name, or becomes a new entry, and a large text can push the
        /// batch onto the queue. Names that are not stored are skipped, and stored keys stay in
        /// place.
        /// </summary>
        public static void restoreReports(string[] reportNames)
        {
            IsolatedStorageSettings Prefs = IsolatedStorageSettings.ApplicationSettings;
            if (Prefs != null && reportNames != null)
            {
                foreach (string rname in reportNames)
                {
                    if (Prefs.Contains(rname))
                    {
                        addReport(rname, Prefs[rname] as string);
                    }
                }
            }
        }

        /// <summary>
        /// Removes the named keys from storage and queues a delayed save. The current batch is
        /// cleared even when reportNames is null or empty.
        /// </summary>
        public static void deleteReports(string[] reportNames)
        {
            WaitCallback savetask = null;
            IsolatedStorageSettings Prefs = IsolatedStorageSettings.ApplicationSettings;
            if (Prefs != null && reportNames != null && reportNames.Length > 0)
            {
                foreach (string rname in reportNames)
                {
                    if (Prefs.Contains(rname))
                    {
                        Prefs.Remove(rname);
                    }
                }

                if (savetask == null)
                {
                    savetask = new WaitCallback(func =>
                    {
                        try
                        {
                            Thread.Sleep(200);
                            Prefs.Save();
                        }
                        catch (InvalidOperationException)
                        {
                        }
                        catch (IsolatedStorageException)
                        {
                        }
                    }
                        );
                }
                ThreadPool.QueueUserWorkItem(savetask);
            }
            sReports = null;
        }
        #endregion

        /// <summary>
        /// A null parameter adds nothing, not even a separator, so later values move one field
        /// left. A long is written in decimal. Any other type adds a separator followed by an empty
        /// field, because appending a null StringBuilder adds no text.
        /// </summary>
        private static void appendReportParam(StringBuilder buf, object param)
        {
            if (param != null)
            {
                // The length check avoids a leading separator when the action was empty.
                if (buf.Length > 0)
                    buf.Append('|');
                
                StringBuilder strBuf = null;
                if (param is long)
                {
                    strBuf = new StringBuilder(((long)param).ToString());
                }
                else if (param is string)
                {
                    string paramStr = param as string;

                    strBuf = new StringBuilder(paramStr);
                    // CR, LF and | become spaces, because | separates fields and the text ends up
                    // in an HTTP header value.
                    strBuf = strBuf.Replace('\r', ' ');
                    strBuf = strBuf.Replace('\n', ' ');
                    strBuf = strBuf.Replace('|', ' ');

                }

                buf.Append(strBuf);
            }
        }

        #region Report Submission

        /// <summary>
        /// Before adding a record, checks whether the batch plus the record would exceed
        /// SIZE_LIMIT. If it would, the batch goes to the queue first and the record starts a new
        /// batch. For example, entries totalling 7990 bytes plus a record counting 20 bytes give
        /// 8010, which is over 8000, so the batch is queued.
        /// </summary>
        private static void addReport(string reportName, string buf)
        {
            if (sReports != null)
            {
                // Counts name, space and text at two bytes per UTF-16 code unit; existing entries
                // add their running Size.
                int reportSize = Encoding.Unicode.GetByteCount(reportName + " " + buf);
                foreach (Report r in sReports)
                {
                    if (r != null)
                        reportSize += r.Size;

                }
                if (reportSize > SIZE_LIMIT)
                {

                    // One lock covers trimming, enqueueing and the snapshot, so the worker and
                    // report_completed see the same queue state.
                    lock (QueueLock)
                    {
                    if (SubmissionsQueue.Count > QUEUE_LIMIT)
                    {
                        SubmissionsQueue.Dequeue();

                    }
                    
                    // The array itself is queued and sReports is dropped, so later records go into
                    // a new array and leave the queued batch alone.
                    SubmissionsQueue.Enqueue(sReports);
                    sReports = null;
                    
                    IsolatedStorageSettings Prefs = IsolatedStorageSettings.ApplicationSettings;
                    // The queue is copied into a List because that is the type the static
                    // constructor reads back.
                    List<Report[]> queue = new List<Report[]>();
                    SubmissionsQueue.TrimExcess();
                    foreach (Report[] r in SubmissionsQueue)
                    {
                        queue.Add(r);
                    }

                    queue.TrimExcess();
                    Prefs[SUBMISSION_QUEUE] = queue;
                    ThreadPool.QueueUserWorkItem(func =>
                    {
                        try
                        {
                            Thread.Sleep(200);
                            Prefs.Save();
                        }
                        catch (InvalidOperationException)
                        {
                        }
                        catch (IsolatedStorageException)
                        {
                        }
                    }
                        );
                    }
                    // Wakes the worker to send the queued batches.
                    SendEvent.Set();
                }
            }
            // sReports may have just become null; then no match is found and a one-entry array is
            // created.
            var report = getReport(reportName, sReports);
            if (report != null)
            {
                // An existing entry gets the record after a |, so one header carries many records.
                report.Content += "|";
                report.Content += buf;
                return;
            }
            
            Report[] reports;
            if (sReports == null)
            {
                reports = new Report[1];
            }
            else
            {
                // The array grows by one and the new Report goes into the last slot.
                reports = new Report[sReports.Length + 1];
                sReports.CopyTo(reports, 0);
            }
            sReports = reports;

            sReports[sReports.Length - 1] = new Report(reportName, buf);
            
        }

        /// <summary>
        /// Each wake-up sends batches one at a time until the queue is empty, pausing after each
        /// request. The head is only peeked, and report_completed removes it after a success. A
        /// batch still at the head after the pause, because it failed or its answer has not
        /// arrived, is sent again. The lock is held only for the peek, not during the request or
        /// the pause.
        /// </summary>
        private static void SubmitReport()
        {
            while (SendEvent.WaitOne())
            {
                if (!Continue)
                {
                    return;
                }

                while (true)
                {
                    Report[] head;
                    lock (QueueLock)
                    {
                        if (SubmissionsQueue.Count == 0)
                            break;
                        head = SubmissionsQueue.Peek();
                    }

                    // Uses a new client for each batch; Reports records which header names were
                    // attached.
                    mReportWebClient = Platform.Platform.getWebClient();
                    mReportWebClient.Reports = new List<string>();                   
                    
                    // Each of the three known reports that has text becomes a request header
                    // holding its content. Entries with other names are not sent.
                    Report currReport = getReport("X_MIROVIA_HLOG_LISTEN", head);
                    if (currReport != null && !string.IsNullOrEmpty(currReport.Content) )
                    {
                        mReportWebClient.Headers["X_MIROVIA_HLOG_LISTEN"] = currReport.Content;
                        mReportWebClient.Reports.Add("X_MIROVIA_HLOG_LISTEN");
                    }
                    
                    currReport = getReport(NAME_NAV, head);
                    if (currReport != null && !string.IsNullOrEmpty(currReport.Content) )
                    {
                        mReportWebClient.Headers[NAME_NAV] =
                            currReport.Content;
                        mReportWebClient.Reports.Add(NAME_NAV);
                    }

                    currReport = getReport(NAME_OTHER, head);
                    if (currReport != null && !string.IsNullOrEmpty(currReport.Content) )
                    {
                        mReportWebClient.Headers[NAME_OTHER] =
                            currReport.Content;
                        mReportWebClient.Reports.Add(NAME_OTHER);
                    }
                    
                    // The response body is ignored; completion only controls when the head is
                    // removed.
                    mReportWebClient.DownloadStringCompleted += report_completed;
                    mReportWebClient.DownloadStringAsync(new Uri(Platform.Platform.RadioServerUrl + pageURL));

                    Thread.Sleep(TIME_TILL_NEXT_SUBMISSION);

                }
                
            }
        }

        /// <summary>
        /// An error, or a cancellation on a timed-out client, is logged and leaves the queue
        /// unchanged, so the head is retried. Any other outcome, including a cancellation without
        /// timeout, dequeues the head. The rest of the queue is then saved again, or its key is
        /// removed when the queue is empty.
        /// </summary>
        private static void report_completed(object sender, DownloadStringCompletedEventArgs args)
        {
            if (args.Error != null || (args.Cancelled && mReportWebClient.IsTimedOut))
            {
                Logger.Log.Logger.LogException(args.Error);
                return;
            }

            lock (QueueLock)
            {
            try
            {
                // Dequeue on an empty queue throws InvalidOperationException, which is ignored
                // here.
                SubmissionsQueue.Dequeue();
            }
            catch (InvalidOperationException)
            {
            }

            IsolatedStorageSettings Prefs = IsolatedStorageSettings.ApplicationSettings;
            if (SubmissionsQueue.Count > 0)
            {
                var queue = new List<Report[]>();
                SubmissionsQueue.TrimExcess();
                foreach (Report[] r in SubmissionsQueue)
                {
                    queue.Add(r);
                }
                queue.TrimExcess();
                Prefs[SUBMISSION_QUEUE] = queue;
                WaitCallback savetask = null;
                if (savetask == null)
                {
                    savetask = new WaitCallback(func =>
                    {
                        try
                        {
                            Thread.Sleep(200);
                            Prefs.Save();
                        }
                        catch (InvalidOperationException)
                        {
                        }
                        catch (IsolatedStorageException)
                        {
                        }
                    });
                }
                ThreadPool.QueueUserWorkItem(savetask);
            }
            else
            {
                Prefs.Remove(SUBMISSION_QUEUE);
            }
            }

            Logger.Log.Logger.Log("[Reporting]Logs Sent Successfully");
        }

        /// <summary>
        /// The three names SubmitReport sends, suitable as input to restoreReports and
        /// deleteReports.
        /// </summary>
        public static string[] getReportNames()
        {
            return new string[] { RadioReporter.NAME_LISTEN, NAME_NAV, NAME_OTHER };
        }

        #endregion

        #region debugging functions

        /// <summary>
        /// Conditional("DEBUG") removes calls to this method from builds that do not define DEBUG.
        /// </summary>
        [Conditional("DEBUG")]
        private static void registerNetworkDebuggingHandlers(MiroviaWebClient wc)
        {
            wc.DownloadStringCompleted += downloadCompleted;
        }

        /// <summary>
        /// Logs the completion, cancellation or error of a client's download.
        /// </summary>
        public static void downloadCompleted(object o, DownloadStringCompletedEventArgs args)
        {
            Logger.Log.Logger.Log(o.ToString() + " DLComplete");

            if (args.Cancelled)
            {
                Logger.Log.Logger.Log("Download Canceled");
                return;
            }

            if (args.Error != null)
            {
                Logger.Log.Logger.LogException(args.Error);
                return;
            }

            MiroviaWebClient wc = o as MiroviaWebClient;

            List<String> strs = wc.Reports;
        }

        /// <summary>
        /// Clears from the current batch each report the client recorded as attached.
        /// </summary>
        [Conditional("DEBUG")]
        private static void removeReports(MiroviaWebClient wc)
        {
            if (wc != null && wc.Reports != null)
            {
                for (int i = 0; i < wc.Reports.Count; i++)
                {
                    String reportName = wc.Reports[i];
                    clearReport(reportName);
                }
            }
        }

        #endregion
        
        #region Add Reports
        /// <summary>
        /// Every overload leads into the nine-argument form, passing -1 to leave out the timestamp
        /// and null for unused parameters, which appendReportParam drops.
        /// </summary>
        public static void report(string reportName, String action)
        {
            report(reportName, action, -1, null, null, null, null, null, null);
        }

        public static void report(string reportName, String action, long timestamp)
        {
            report(reportName, action, timestamp, null, null, null, null, null, null);
        }

        public static void report(string reportName, String action, long timestamp,
                                                                         object param1, object param2, object param3, object param4, object param5, object param6)
        {
            addReport(reportName, formatReportString(action, timestamp, param1, param2, param3, param4, param5, param6));
        }

        public static void report(string reportName, String action, long timestamp, object param1)
        {
            report(reportName, action, timestamp, param1, null, null, null, null, null);
        }

        public static void report(string reportName, String action, long timestamp, object param1, object param2)
        {
            report(reportName, action, timestamp, param1, param2, null, null, null, null);
        }

        /// <summary>
        /// Here the third argument is a plain parameter, not a timestamp; calls such as
        /// reportWebLink end up here.
        /// </summary>
        public static void report(string reportName, String action, object param1, object param2, object param3)
        {
            report(reportName, action, -1, param1, param2, param3, null, null, null);
        }

        public static void report(string reportName, String action, object param1, object param2, object param3,
                                                                         object param4, object param5, object param6)
        {
            report(reportName, action, -1, param1, param2, param3, param4, param5, param6);
        }
        #endregion
        #region Utility

        /// <summary>
        /// Whole seconds since the Unix epoch, scaled to milliseconds, so the last three digits are
        /// always zero: 90.7 s elapsed gives 90000.
        /// </summary>
        public static long unixTime()
        {
            return ((long)((DateTime.UtcNow) - (new DateTime(1970, 1, 1))).TotalSeconds) * 1000;
        }
        #endregion
    }
}
