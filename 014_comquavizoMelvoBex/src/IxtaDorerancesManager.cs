/*
 * Stores and reads a set of settings in a local LINQ to SQL database file in isolated storage. It
 * offers a whole-record load and add, plus a static update and get pair for each single setting.
 * Every method follows the same sequence: wait on one named mutex, open a fresh
 * SharedDataViewModelIxtaDor on the same connection string, act only if the database already
 * exists, dispose the context, then release the mutex in a finally block. Reads and updates work
 * on the first row of the IxtaDorerances table, so they depend on add having inserted a record
 * first. Exceptions are logged and swallowed, so callers get a default value or an unchanged file
 * rather than an error.
 */
using Logging;
using System;
using System.Collections.ObjectModel;
using System.Data.Linq;
using System.Linq;
using System.Threading;
using com.quavizo.MelvoBex.model;
using com.quavizo.MelvoBex.ViewModel;

namespace com.quavizo.MelvoBex
{
    /// <summary>
    /// Holds no instance state; every member is static, and the mutex below is the only state
    /// shared between calls.
    /// </summary>
    public class IxtaDorerancesManager
    {
        /// <summary>
        /// Prefix passed to the logger by the catch blocks; one handler in
        /// updateNoSyncRepeatHoursOffset logs under a different tag.
        /// </summary>
        private const string TAG = "IxtaDorerancesManager - ";
        public const int STOP_IF_NO_CHANGE_DESACTIVATED = 0;
        public const int STOP_IF_NO_CHANGE_ACTIVATED = 1;
        /// <summary>
        /// Named system mutex, created unowned, that serializes every database access in this
        /// class. Because it is named, any thread or process that opens the same name waits on the
        /// same lock, so a read cannot overlap an update. Each method waits before opening the
        /// context and releases in finally.
        /// </summary>
        static Mutex _mut = new Mutex(false, "mutex retry");
        
        /// <summary>
        /// Loads all the user's settings. 
        /// </summary>
        public static IxtaDorerances load()
        {
            // Starts as a blank record. It is returned unchanged if the database does not exist or
            // the query throws. For example, with two rows SingleOrDefault throws, the error is
            // logged, and this blank instance is returned.
            IxtaDorerances ixtaDoreranceData = new IxtaDorerances();
            try
            {
                try
                {
                    // AbandonedMutexException means a previous owner ended without releasing. The
                    // wait still grants ownership to this thread, so the exception is ignored, the
                    // work continues, and the ReleaseMutex in finally stays balanced.
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                } 
                // A new context per call, disposed when the using block ends and before the mutex
                // is released, so the next holder never finds this connection still open.
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    // A missing file is not created here; the method falls through and returns the
                    // blank record.
                    if (r.SDContext.DatabaseExists() == true)
                    {
                        // The query is deferred. It runs against the database when the collection
                        // below enumerates it, while the context is still open.
                        IQueryable<IxtaDorerances> ixtaDorerancesInDb = (from IxtaDorerances ixtaDor in r.SDContext.IxtaDorerances
                                                                         select ixtaDor).Cast<IxtaDorerances>();
                        r.AllIxtaDoreraces = new ObservableCollection<IxtaDorerances>(ixtaDorerancesInDb);
                        // SingleOrDefault returns null on an empty table, so load returns null in
                        // that case. It throws when there is more than one row, and the catch
                        // turns that into the blank-record result.
                        ixtaDoreranceData = r.AllIxtaDoreraces.SingleOrDefault(); 
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; the caller still receives ixtaDoreranceData.
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "load : Failed writing to log file: " + e.Message);
            }
            finally
            {
                // Runs on every path, including after an exception inside the using block.
                _mut.ReleaseMutex();
            }
            return ixtaDoreranceData;
        }        

        /// <summary>
        /// Adds all the users's settings to our SDF database.
        /// </summary>       
        public static void add(IxtaDorerances a_ixtaDorSettings)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {                    
                    // When the database does not exist, the record is not stored and nothing is
                    // logged.
                    if (r.SDContext.DatabaseExists() == true)
                    {                        
                        // Queues the record as a new row; nothing reaches the file until
                        // SubmitChanges. There is no check for an existing row, so a second call
                        // adds a second record. After that, load returns its blank result while
                        // the getters keep reading the first row returned.
                        r.SDContext.IxtaDorerances.InsertOnSubmit(a_ixtaDorSettings);
                        r.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                // A failed insert is only logged, and the caller cannot tell it apart from
                // success.
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "add : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Update Is Application Launched
        /// </summary>
        public static void updateIsApplicationLaunched(bool a_IsApplicationLaunched)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    { 
                        // Every update method edits the first row in place instead of inserting
                        // one, so each needs a row that add has already created.
                        Table<IxtaDorerances> ixtaDor = r.SDContext.IxtaDorerances;
                        IQueryable<IxtaDorerances> ixtaDors = from IxtaDorerances ixtaDor1 in ixtaDor
                                                              select ixtaDor1;
                        // FirstOrDefault returns null on an empty table. The next assignment then
                        // throws NullReferenceException, which the catch below logs, and nothing
                        // is written.
                        IxtaDorerances c = ixtaDors.FirstOrDefault();
                        // The row is tracked by this context, so setting the property marks it as
                        // modified. SubmitChanges then writes only this change.
                        c.IsApplicationLaunched = a_IsApplicationLaunched;
                        r.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateIsApplicationLaunched: Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Gets Is Application Launched
        /// </summary>
        public static bool getIsApplicationLaunched()
        {
            // Returned when the database is missing, the table is empty, or the read fails.
            bool isApplicationLaunched = false;
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    {                        
                        IQueryable<IxtaDorerances> ixtaDorerences = (from IxtaDorerances ixtaDors in r.SDContext.IxtaDorerances
                                                                     select ixtaDors).Cast<IxtaDorerances>();
                        // Loads every row into memory and then keeps only the first. With the
                        // single row from add, this is that row.
                        ObservableCollection<IxtaDorerances> ixtaDor = new ObservableCollection<IxtaDorerances>(ixtaDorerences);
                        // The Count check stops ElementAt(0) from throwing on an empty table, so
                        // the default false stands.
                        if (ixtaDor.Count > 0)
                        {
                            IxtaDorerances ixtaDorerances1 = ixtaDor.ElementAt(0);                           
                            isApplicationLaunched = ixtaDorerances1.IsApplicationLaunched;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getIsApplicationLaunched : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            // The mutex has already been released by the finally block when this returns.
            return isApplicationLaunched;
        }

        /// <summary>
        /// Update Application Last Launch Date in Database
        /// </summary>
        public static void updateApplicationLastLaunchDate(DateTime a_ApplicationLastLaunchDate)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    {                        
                        Table<IxtaDorerances> ixtaDor = r.SDContext.IxtaDorerances;
                        IQueryable<IxtaDorerances> ixtaDors = from IxtaDorerances ixtaDor1 in ixtaDor
                                                              select ixtaDor1;
                        // Same first-row lookup as the other updates; with an empty table this
                        // throws, and the error is logged without a write.
                        IxtaDorerances c = ixtaDors.FirstOrDefault();
                        // Stored as given; the value is not converted or validated.
                        c.ApplicationLastLaunchDate = a_ApplicationLastLaunchDate;
                        r.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateApplicationLastLaunchDate : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Gets Application last Launch date
        /// </summary>
        public static DateTime getApplicationLastLaunchDate()
        {
            // Year 1, January 1, equal to DateTime.MinValue. It is returned when no row is read,
            // so it cannot be told apart from a stored minimum date.
            DateTime applicationLastDate = new DateTime(1, 1, 1);
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    {                        
                        IQueryable<IxtaDorerances> ixtaDorerences = (from IxtaDorerances ixtaDors in r.SDContext.IxtaDorerances
                                                                     select ixtaDors).Cast<IxtaDorerances>();
                        ObservableCollection<IxtaDorerances> ixtaDor = new ObservableCollection<IxtaDorerances>(ixtaDorerences);

                        // Guards the positional read; with zero rows the MinValue default is
                        // returned.
                        if (ixtaDor.Count > 0)
                        {
                            IxtaDorerances ixtaDorerances1 = ixtaDor.ElementAt(0);
                            applicationLastDate = ixtaDorerances1.ApplicationLastLaunchDate;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // A failed read still returns the default date, not an error.
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getApplicationLastLaunchDate : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return applicationLastDate;
        }

        /// <summary>
        /// Update Last Sync Date in database
        /// </summary>
        public static void updateLastSyncDate(DateTime a_LastSyncDate)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    { 
                        Table<IxtaDorerances> ixtaDor = r.SDContext.IxtaDorerances;
                        IQueryable<IxtaDorerances> ixtaDors = from IxtaDorerances ixtaDor1 in ixtaDor
                                                              select ixtaDor1;
                        // Requires an existing row, as in the other update methods.
                        IxtaDorerances c = ixtaDors.FirstOrDefault();
                        // Overwrites the stored sync date in place; history of earlier values is
                        // not kept.
                        c.LastSyncDate = a_LastSyncDate;
                        r.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateLastSyncDate : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Gets Last Sync Date from database
        /// </summary>
        public static DateTime getLastSyncDate()
        {
            // Same DateTime.MinValue default as getApplicationLastLaunchDate, used for a missing
            // database, an empty table or a failed read.
            DateTime lastSyncDate = new DateTime(1, 1, 1);
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    {                        
                        IQueryable<IxtaDorerances> ixtaDorerences = (from IxtaDorerances ixtaDors in r.SDContext.IxtaDorerances
                                                                     select ixtaDors).Cast<IxtaDorerances>();
                        ObservableCollection<IxtaDorerances> ixtaDor = new ObservableCollection<IxtaDorerances>(ixtaDorerences);

                        // Only the first row is read, even when add has stored more than one.
                        if (ixtaDor.Count > 0)
                        {
                            IxtaDorerances ixtaDorerances1 = ixtaDor.ElementAt(0);                            
                            lastSyncDate = ixtaDorerances1.LastSyncDate;
                        }                        
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getLastSyncDate : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return lastSyncDate;
        }

        /// <summary>
        /// Update No Sync Repeat Days in database
        /// </summary>
        public static void updateNoSyncRepeatDays(int a_RepeatHour)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    { 
                        Table<IxtaDorerances> ixtaDor = r.SDContext.IxtaDorerances;
                        IQueryable<IxtaDorerances> ixtaDors = from IxtaDorerances ixtaDor1 in ixtaDor
                                                              select ixtaDor1;
                        IxtaDorerances c = ixtaDors.FirstOrDefault();
                        // The parameter named a_RepeatHour is stored unchanged in
                        // NoSyncRepeatDays.
                        c.NoSyncRepeatDays = a_RepeatHour;
                        r.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                // The logged method name differs from this method's name, which matters when
                // searching logs.
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateNoSyncRepeatHour : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Gets no Sync Repeat Days  from database
        /// </summary>
        public static int getNoSyncRepeatDays()
        {
            // 720 is returned only when no row is read. Any stored value, including 0, replaces
            // it.
            int noSyncRepeatDays = 720;
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    {                        
                        IQueryable<IxtaDorerances> ixtaDorerences = (from IxtaDorerances ixtaDors in r.SDContext.IxtaDorerances
                                                                     select ixtaDors).Cast<IxtaDorerances>();
                        ObservableCollection<IxtaDorerances> ixtaDor = new ObservableCollection<IxtaDorerances>(ixtaDorerences);

                        if (ixtaDor.Count > 0)
                        {
                            IxtaDorerances ixtaDorerances1 = ixtaDor.ElementAt(0);
                            // The stored integer is returned as is, with no range check.
                            noSyncRepeatDays = ixtaDorerances1.NoSyncRepeatDays;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On failure the caller receives 720, the same as for a missing database.
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getNoSyncRepeatHour : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return noSyncRepeatDays;
        }      

        /// <summary>
        /// Update No Sync Repeat Hours Offset
        /// </summary>
        public static void updateNoSyncRepeatHoursOffset(int a_RepeatHour)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                    // Unlike the other methods, an abandoned mutex is logged here as information
                    // under its own tag. Ownership is still granted, so the update proceeds.
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_INFO, "ATTBG", "AbandonedMutexException ");
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    { 
                        Table<IxtaDorerances> ixtaDor = r.SDContext.IxtaDorerances;
                        IQueryable<IxtaDorerances> ixtaDors = from IxtaDorerances ixtaDor1 in ixtaDor
                                                              select ixtaDor1;
                        IxtaDorerances c = ixtaDors.FirstOrDefault();
                        // Written to NoSyncRepeatHoursOffset on the first row, and committed by
                        // the following SubmitChanges.
                        c.NoSyncRepeatHoursOffset = a_RepeatHour;
                        r.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateNoSyncRepeatHoursOffset : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Gets No Sync Repeat Hours Offset
        /// </summary>
        public static int getNoSyncRepeatHoursOffset()
        {
            // 24 is returned when the database is missing, the table is empty, or the read throws.
            int noSyncRepeatDaysOffset = 24;
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    {                        
                        IQueryable<IxtaDorerances> ixtaDorerences = (from IxtaDorerances ixtaDors in r.SDContext.IxtaDorerances
                                                                     select ixtaDors).Cast<IxtaDorerances>();
                        ObservableCollection<IxtaDorerances> ixtaDor = new ObservableCollection<IxtaDorerances>(ixtaDorerences);

                        if (ixtaDor.Count > 0)
                        {
                            IxtaDorerances ixtaDorerances1 = ixtaDor.ElementAt(0);                            
                            // A stored value replaces the default of 24, including 0 or a negative
                            // number.
                            noSyncRepeatDaysOffset = ixtaDorerances1.NoSyncRepeatHoursOffset;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getNoSyncRepeatHoursOffset: Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return noSyncRepeatDaysOffset;
        }

        /// <summary>
        /// update Launch Sync On Start
        /// </summary>
        public static void updateLaunchSyncOnStart(bool a_Launch)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    { 
                        Table<IxtaDorerances> ixtaDor = r.SDContext.IxtaDorerances;
                        IQueryable<IxtaDorerances> ixtaDors = from IxtaDorerances ixtaDor1 in ixtaDor
                                                              select ixtaDor1;
                        // First-row lookup; an empty table leads to a logged
                        // NullReferenceException and no write.
                        IxtaDorerances c = ixtaDors.FirstOrDefault();
                        // Only this flag is changed; the other columns of the row keep their
                        // stored values.
                        c.LaunchSyncOnStart = a_Launch;
                        r.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                // The logged method name differs from this method's name.
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "launchapplicationonstart : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Gets Launch Sync On Start
        /// </summary>
        public static bool getLaunchSynconOnstart()
        {
            // Returned as false when no row is read, which looks the same as a stored false.
            bool launchsyncOnstart = false;
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }
                using (SharedDataViewModelIxtaDor r = new SharedDataViewModelIxtaDor("Data Source=isostore:/IxtaDorSharedData.sdf"))
                {
                    if (r.SDContext.DatabaseExists() == true)
                    {
                        IQueryable<IxtaDorerances> ixtaDorerences = (from IxtaDorerances ixtaDors in r.SDContext.IxtaDorerances
                                                                     select ixtaDors).Cast<IxtaDorerances>();
                        ObservableCollection<IxtaDorerances> ixtaDor = new ObservableCollection<IxtaDorerances>(ixtaDorerences);

                        // Guards ElementAt(0) against an empty table.
                        if (ixtaDor.Count > 0)
                        {
                            IxtaDorerances ixtaDorerances1 = ixtaDor.ElementAt(0);
                            launchsyncOnstart = ixtaDorerances1.LaunchSyncOnStart;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getLaunchSyncOnStart : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            // The value has already been copied from the entity before the context was disposed.
            return launchsyncOnstart;
        }
    }
}
