/*
 * Keeps one retry-settings record in a local .sdf database in isolated storage, and reads or
 * changes its fields one at a time. Each public method waits on the static named mutex, opens its
 * own SharedDataViewModel on the same database file, works on the first RetrySettings row, and
 * releases the mutex in a finally block. This serializes database access by these methods across
 * threads and across processes that open a mutex with the same name. Nothing is cached between
 * calls, and failures are logged and swallowed, so getters fall back to 0 and updaters leave the
 * row unchanged.
 */
using System;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading;
using com.quavizo.MelvoBex.model;
using com.quavizo.MelvoBex.ViewModel;
using Logging;

namespace com.quavizo.MelvoBex
{
    /// <summary>
    /// Every member is static, and the class holds no state besides the mutex. Each call disposes
    /// its view model before returning, so the only data kept between calls is what sits in the
    /// database file.
    /// </summary>
    public class RetrySettingsManager
    {
        /// <summary>
        /// Prefix put in front of every message this class passes to LoggingHelper, so its log
        /// lines can be told apart.
        /// </summary>
        private const String TAG = "RetrySettingsManager - ";

        /// <summary>
        /// Guards every read and write of the RetrySettings table. It is created once, in the
        /// static constructor, and shared by all methods.
        /// </summary>
        private static Mutex _mut;

        public const int STOP_IF_NO_CHANGE_DESACTIVATED = 0;
        public const int STOP_IF_NO_CHANGE_ACTIVATED = 1;

        static RetrySettingsManager()
        {
            // The mutex is named, so any thread or process that opens "mutex retry" contends for
            // the same lock. Passing false means the constructing thread does not start as its
            // owner.
            _mut = new Mutex(false, "mutex retry");
        }

        /// <summary>
        /// Returns the stored record, or a fallback. If the database file is missing, the fresh
        /// instance from the first line is returned. If the table is empty, SingleOrDefault gives
        /// null. If it has two or more rows, SingleOrDefault throws before the assignment, the
        /// catch logs it, and the fresh instance is returned.
        /// </summary>
        public static RetrySettings load()
        {
            var lRetSet = new RetrySettings();
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    // Blocks with no timeout until the lock is free. Each method calls this before
                    // touching the database.
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    // In .NET, the thread that gets AbandonedMutexException still owns the mutex
                    // afterwards. So the method carries on, and the ReleaseMutex in finally stays
                    // balanced with this acquisition.
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "load AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                // A new view model is opened for each call and disposed on leaving the block, so
                // no data context outlives the mutex hold.
                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    // When the database file does not exist, the branch is skipped with no error,
                    // and the method returns whatever lRetSet already holds.
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        // The whole table is read into AllRetrySettings on this throwaway view
                        // model. It is only used for the SingleOrDefault on the next line.
                        viewModel.AllRetrySettings = new ObservableCollection<RetrySettings>(from retset in viewModel.SDContext.RetrySettings select retset);
                        lRetSet = viewModel.AllRetrySettings.SingleOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches any failure from the query or the view model. The record is then
                // whatever was last assigned, not an error.
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "load Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                // Runs on every path, including after an AbandonedMutexException or a failed
                // query, so the lock is released before the return.
                _mut.ReleaseMutex();
            }
            return lRetSet;
        }

        /// <summary>
        /// Inserts the given object as a new row. Nothing is written if the database file is
        /// missing. Nothing here checks whether a row already exists, and a second row makes load
        /// fall back as described there, while the getters and updaters keep using the first row
        /// returned by the query.
        /// </summary>
        public static void add(RetrySettings a_scheduleSetting)
        {
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "add AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        // The insert is only queued in the context. SubmitChanges on the next line
                        // writes it to the file while the mutex is still held.
                        viewModel.SDContext.RetrySettings.InsertOnSubmit(a_scheduleSetting);
                        viewModel.SDContext.SubmitChanges();
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "add Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Sets RetryTime1 on the first row and saves it. The updateRetryTime2, updateRetryTime3,
        /// updateCurrentCheck and updateCurErrorCount methods below follow the same steps for their
        /// own property.
        /// </summary>
        public static void updateRetryTime1(long a_RetryTime1)
        {
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateRetryTime1 AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from c in viewModel.SDContext.RetrySettings select c;
                        // Gives null when the table is empty. The assignment below then throws,
                        // the outer catch logs it, and nothing is saved. So add must have stored a
                        // row before any update takes effect.
                        RetrySettings qRetSet = lRetSet.FirstOrDefault();
                        qRetSet.RetryTime1 = a_RetryTime1;
                        // Writes the one changed property of the tracked row back to the database
                        // file before the view model is disposed.
                        viewModel.SDContext.SubmitChanges();
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateRetryTime1  Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns RetryTime1 from the first row. It returns 0 if the database is missing, the
        /// table is empty or anything throws, so a stored 0 and a failure look the same to callers.
        /// </summary>
        public static long getRetryTime1()
        {
            // The fallback result. It is only replaced when a row is actually read.
            long lRetryTime1 = 0;
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getRetryTime1 AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from retrySetting in viewModel.SDContext.RetrySettings select retrySetting;

                        // Copying the query into a collection runs it once and fixes the row set,
                        // so Count and ElementAt(0) below see the same rows.
                        var qRet = new ObservableCollection<RetrySettings>(lRetSet);

                        // Guards the empty-table case. With no rows, lRetryTime1 stays 0 and no
                        // exception is raised.
                        if (qRet.Count > 0)
                        {
                            RetrySettings lRetSett = qRet.ElementAt(0);
                            lRetryTime1 = lRetSett.RetryTime1;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getRetryTime1 Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return lRetryTime1;
        }

        /// <summary>
        /// Same steps as updateRetryTime1, but it stores the value in RetryTime2 of the first row.
        /// An empty table is logged as an exception.
        /// </summary>
        public static void updateRetryTime2(long a_RetryTime2)
        {
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateRetryTime2 AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from c in viewModel.SDContext.RetrySettings select c;
                        RetrySettings qRetSet = lRetSet.FirstOrDefault();
                        qRetSet.RetryTime2 = a_RetryTime2;
                        viewModel.SDContext.SubmitChanges();
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateRetryTime2 Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Same steps as getRetryTime1, for RetryTime2. It returns 0 when there is no database, no
        /// row, or an exception.
        /// </summary>
        public static long getRetryTime2()
        {
            long lRetryTime2 = 0;
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getRetryTime2 AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from retrySetting in viewModel.SDContext.RetrySettings select retrySetting;

                        var qRet = new ObservableCollection<RetrySettings>(lRetSet);

                        if (qRet.Count > 0)
                        {
                            RetrySettings lRetSett = qRet.ElementAt(0);
                            lRetryTime2 = lRetSett.RetryTime2;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getRetryTime2  Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return lRetryTime2;
        }

        /// <summary>
        /// Same steps as updateRetryTime1, but it stores the value in RetryTime3 of the first row.
        /// </summary>
        public static void updateRetryTime3(long a_RetryTime3)
        {
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateRetryTime3 AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from c in viewModel.SDContext.RetrySettings select c;
                        RetrySettings qRetSet = lRetSet.FirstOrDefault();
                        qRetSet.RetryTime3 = a_RetryTime3;
                        viewModel.SDContext.SubmitChanges();
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateRetryTime3 Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Same steps as getRetryTime1, for RetryTime3. Any failure yields 0.
        /// </summary>
        public static long getRetryTime3()
        {
            long lRetryTime3 = 0;
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getRetryTime3 AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from retrySetting in viewModel.SDContext.RetrySettings select retrySetting;

                        var qRet = new ObservableCollection<RetrySettings>(lRetSet);

                        if (qRet.Count > 0)
                        {
                            RetrySettings lRetSett = qRet.ElementAt(0);
                            lRetryTime3 = lRetSett.RetryTime3;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getRetryTime3 Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return lRetryTime3;
        }

        /// <summary>
        /// Stores the given int in CurrentCheck of the first row. With no row, nothing is saved and
        /// the exception is only logged.
        /// </summary>
        public static void updateCurrentCheck(int a_CurrentCheck)
        {
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateCurrentCheck AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from c in viewModel.SDContext.RetrySettings select c;
                        RetrySettings qRetSet = lRetSet.FirstOrDefault();
                        qRetSet.CurrentCheck = a_CurrentCheck;
                        viewModel.SDContext.SubmitChanges();
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateCurrentCheck Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns CurrentCheck from the first row, or 0 when the database is missing, the table is
        /// empty or the read fails.
        /// </summary>
        public static int getCurrentCheck()
        {
            int lCurrentCheck = 0;
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getCurrentCheck AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from retrySetting in viewModel.SDContext.RetrySettings select retrySetting;

                        var qRet = new ObservableCollection<RetrySettings>(lRetSet);

                        if (qRet.Count > 0)
                        {
                            RetrySettings lRetSett = qRet.ElementAt(0);
                            lCurrentCheck = lRetSett.CurrentCheck;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getCurrentCheck Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return lCurrentCheck;
        }

        /// <summary>
        /// The value passed in is written to the MaxErrorCount property of the first row.
        /// getCurErrorCount reads the same property back.
        /// </summary>
        public static void updateCurErrorCount(int a_CurErrorCount)
        {
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateCurErrorCount AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from c in viewModel.SDContext.RetrySettings select c;
                        RetrySettings qRetSet = lRetSet.FirstOrDefault();
                        // This is the only column this method changes. For example,
                        // updateCurErrorCount(3) followed by getCurErrorCount() returns 3, and
                        // load() then shows MaxErrorCount as 3.
                        qRetSet.MaxErrorCount = a_CurErrorCount;
                        viewModel.SDContext.SubmitChanges();
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateCurErrorCount Exception  : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns MaxErrorCount from the first row, the same column that updateCurErrorCount
        /// writes. It returns 0 on a missing database, an empty table or any exception.
        /// </summary>
        public static int getCurErrorCount()
        {
            int lCurErrorCount = 0;
            try
            {
                // Wait until it is safe to enter.
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException lEx)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getCurErrorCount AbandonedMutexException : Another thread crashed while holding the mutex " + lEx.Message);
                }

                using (
                    var viewModel = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf")
                    )
                {
                    if (viewModel.SDContext.DatabaseExists())
                    {
                        var lRetSet = from retrySetting in viewModel.SDContext.RetrySettings select retrySetting;

                        var qRet = new ObservableCollection<RetrySettings>(lRetSet);

                        if (qRet.Count > 0)
                        {
                            RetrySettings lRetSett = qRet.ElementAt(0);
                            // The value comes from MaxErrorCount, so callers of this getter and of
                            // load see one stored number under two names.
                            lCurErrorCount = lRetSett.MaxErrorCount;
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getCurErrorCount Exception : Failed writing to log file: " + ex.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            // Returned after the finally block has released the mutex, so the caller never holds
            // the lock.
            return lCurErrorCount;
        }
    }
}
