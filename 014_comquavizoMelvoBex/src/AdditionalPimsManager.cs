/*
 * Stores and reads rows of the AdditionalPims table in a local database file through
 * SharedDataViewModel, using only static members and no cached data. Every method takes the same
 * named mutex, opens a fresh SharedDataViewModel on one connection string, acts only when
 * DatabaseExists() is true, and releases the mutex in a finally block. Any exception is logged and
 * swallowed, so callers see a default result (an empty object, null or false) instead of an error.
 * Per-contact methods find a row by matching ID and take the first hit with FirstOrDefault.
 */
using System;
using System.Collections.Generic;
using com.quavizo.MelvoBex.model;
using Logging;
using com.quavizo.MelvoBex.ViewModel;
using System.Threading;
using System.Linq;
using System.Collections.ObjectModel;


namespace com.quavizo.MelvoBex
{
    public class AdditionalPimsManager
    {
        /// <summary>
        /// Prefix put before every log message written by this class.
        /// </summary>
        private const string TAG = "AdditionalPimsManager - ";

        public const int STOP_IF_NO_CHANGE_DESACTIVATED = 0;
        public const int STOP_IF_NO_CHANGE_ACTIVATED = 1;

        /// <summary>
        /// All methods open the same database file in isolated storage, so each call works on one
        /// shared store.
        /// </summary>
        private const string ConnectionString = "Data Source=isostore:/IXNOTIASharedData.sdf";

        /// <summary>
        /// A named mutex is known by name across the system, so any code that opens a mutex with
        /// this name waits on the same lock. It is created unowned and acquired per call.
        /// </summary>
        private static Mutex _mut = new Mutex(false, "mutex retry");

        /// <summary>
        /// Returns the single stored row, or a new empty AdditionalPims when the database is
        /// missing, the table is empty or the read fails. It never returns null.
        /// </summary>
        public static AdditionalPims load()
        {
            AdditionalPims additionalPim = new AdditionalPims();

            try
            {
                try
                {
                    // WaitOne with no timeout blocks until the lock is free, so a holder that
                    // never releases stalls every later call.
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    // When WaitOne throws AbandonedMutexException, the calling thread still
                    // becomes the owner, so going on with the work and releasing in finally keeps
                    // acquire and release balanced.
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "load AbandonedMutexException : Another thread crashed while holding the mutex " + e.Message);
                }

                using (var db = new SharedDataViewModel(ConnectionString))
                {
                    if (db.SDContext.DatabaseExists())
                    {
                        var addPim = from addpim in db.SDContext.AdditionalPims
                                         select addpim;
                        // Reads the whole table into memory before picking a row, so the
                        // at-most-one check runs on the loaded rows.
                        db.AllAdditionalPims = new ObservableCollection<AdditionalPims>(addPim);
                        // SingleOrDefault returns null when the table is empty, which keeps the
                        // empty object created at the start, and throws when it holds more than
                        // one row. A throw is caught below, and the caller then gets that empty
                        // object too. So this reads the table as holding at most one entry.
                        additionalPim = db.AllAdditionalPims.SingleOrDefault() ?? additionalPim;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "load Exception : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }

            return additionalPim;
        }

        /// <summary>
        /// Returns every row as an ObservableCollection, which is empty when the table has no rows.
        /// The result is null when the database file does not exist or the read throws, so callers
        /// must tell null apart from an empty list.
        /// </summary>
        public static IList<AdditionalPims> loadAll()
        {
            IList<AdditionalPims> additionalPims = null;

            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "loadAll AbandonedMutexException : Another thread crashed while holding the mutex " + e.Message);
                }

                using (var db = new SharedDataViewModel(ConnectionString))
                {
                    if (db.SDContext.DatabaseExists())
                    {
                        var addPims = from addpims in db.SDContext.AdditionalPims
                                       select addpims;
                        db.AllAdditionalPims = new ObservableCollection<AdditionalPims>(addPims);
                        // The collection also stays on the view model, but that view model is
                        // disposed when the using block ends; only the returned reference stays in
                        // use.
                        additionalPims = db.AllAdditionalPims;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "loadAll Exception : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            
            return additionalPims;
        }

        /// <summary>
        /// Inserts the given row and commits at once. If the database does not exist, nothing is
        /// stored and no error is logged. A failed commit is only logged, so the caller cannot tell
        /// whether the row was saved.
        /// </summary>
        public static void add(AdditionalPims a_additionaPim)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "add AbandonedMutexException : Another thread crashed while holding the mutex " + e.Message);
                }

                using (var db = new SharedDataViewModel(ConnectionString))
                {
                    if (db.SDContext.DatabaseExists())
                    {
                        db.SDContext.AdditionalPims.InsertOnSubmit(a_additionaPim);
                        db.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "add Exception : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Changes only the fields whose argument is non-null; for example, updateContact("7",
        /// null, "x", null) sets ContactType on the row with ID "7" and leaves UID and ProductType
        /// as they were. With no row for the ID, setting a field on the null result throws and ends
        /// up in the outer catch.
        /// </summary>
        public static void updateContact(
            string a_id,
            string a_uid,
            string a_contactType,
            string a_productType)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateContact AbandonedMutexException : Another thread crashed while holding the mutex " + e.Message);
                }

                using (var db = new SharedDataViewModel(ConnectionString))
                {
                    if (db.SDContext.DatabaseExists())
                    {
                        var query =
                             from addpim in db.SDContext.AdditionalPims
                             where addpim.ID.Equals(a_id)
                             select addpim;

                        // Only the first row with this ID is changed if several share it.
                        AdditionalPims oneAddPim = query.FirstOrDefault();

                        if (a_uid != null)
                        {
                            //Update the fields
                            oneAddPim.UID = a_uid;
                        }

                        if (a_productType != null)
                        {
                            //Update the fields
                            oneAddPim.ProductType = a_productType;
                        }

                        if (a_contactType != null)
                        {
                            //Update the fields
                            oneAddPim.ContactType = a_contactType;
                        }
                        // One SubmitChanges writes all the field changes together. With all three
                        // arguments null it runs with nothing to write.
                        db.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateContact Exception : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Deletes the first row whose ID matches; other rows with the same ID remain.
        /// </summary>
        public static void deleteContact(string a_id)
        {
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "deleteContact AbandonedMutexException : Another thread crashed while holding the mutex " + e.Message);
                }

                using (var db = new SharedDataViewModel(ConnectionString))
                {
                    if (db.SDContext.DatabaseExists())
                    {
                        var query =
                             from addpim in db.SDContext.AdditionalPims
                             where addpim.ID.Equals(a_id)
                             select addpim;

                        AdditionalPims oneAddPim = query.FirstOrDefault();

                        // DeleteOnSubmit only marks the row; SubmitChanges on the next line
                        // performs the delete.
                        db.SDContext.AdditionalPims.DeleteOnSubmit(oneAddPim);
                        db.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "deleteContact Exception : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns true only when a row with this ID is found. A missing database, no match or a
        /// failed query all give false, so false does not prove that the row is absent.
        /// </summary>
        public static bool isContactExsist(string a_id)
        {
            bool isExsit = false;

            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "isContactExsist AbandonedMutexException : Another thread crashed while holding the mutex " + e.Message);
                }

                using (var db = new SharedDataViewModel(ConnectionString))
                {
                    if (db.SDContext.DatabaseExists())
                    {
                        var query =
                             from addpim in db.SDContext.AdditionalPims
                             where addpim.ID.Equals(a_id)
                             select addpim;

                        AdditionalPims oneAddPim = query.FirstOrDefault();

                        // FirstOrDefault yields null when nothing matches, and that is the only
                        // test made here.
                        if (oneAddPim != null)
                        {
                            isExsit = true;
                        }
                        else
                        {
                            isExsit = false;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "isContactExsist Exception : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }

            return isExsit;
        }

        /// <summary>
        /// Returns the stored UID of the first row with this ID. The result is null when the
        /// database is missing, when the stored UID is null, or when no row matches, because
        /// reading UID from the null lookup result throws and the outer catch logs it.
        /// </summary>
        public static String getUid(string a_id)
        {
            String uid = null;

            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getUid AbandonedMutexException : Another thread crashed while holding the mutex " + e.Message);
                }

                using (var db = new SharedDataViewModel(ConnectionString))
                {
                    if (db.SDContext.DatabaseExists())
                    {
                        var query =
                             from addpim in db.SDContext.AdditionalPims
                             where addpim.ID.Equals(a_id)
                             select addpim;

                        AdditionalPims oneAddPim = query.FirstOrDefault();

                        // A missing row reaches here as null, and the property read throws before
                        // uid is set.
                        uid = oneAddPim.UID;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getUid Exception : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }

            return uid;
        }

        /// <summary>
        /// Same lookup as getUid, but returns ContactType, with null under the same conditions.
        /// </summary>
        public static String getContactType(string a_id)
        {
            String contactType = null;

            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getContactType AbandonedMutexException : Another thread crashed while holding the mutex " + e.Message);
                }

                using (var db = new SharedDataViewModel(ConnectionString))
                {
                    if (db.SDContext.DatabaseExists())
                    {
                        var query =
                             from addpim in db.SDContext.AdditionalPims
                             where addpim.ID.Equals(a_id)
                             select addpim;

                        AdditionalPims oneAddPim = query.FirstOrDefault();

                        // With no matching row this throws, and the method returns the initial
                        // null.
                        contactType = oneAddPim.ContactType;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getContactType Exception : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }

            return contactType;
        }

        /// <summary>
        /// Same lookup as getUid, but returns ProductType, with null under the same conditions.
        /// </summary>
        public static String getProductType(string a_id)
        {
            String productType = null;

            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException e)
                {
                    LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getProductType AbandonedMutexException : Another thread crashed while holding the mutex " + e.Message);
                }

                using (var db = new SharedDataViewModel(ConnectionString))
                {
                    if (db.SDContext.DatabaseExists())
                    {
                        var query =
                             from addpim in db.SDContext.AdditionalPims
                             where addpim.ID.Equals(a_id)
                             select addpim;

                        AdditionalPims oneAddPim = query.FirstOrDefault();

                        // With no matching row this throws, and the method returns the initial
                        // null.
                        productType = oneAddPim.ProductType;
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getProductType Exception : Failed writing to log file: " + e.Message);
            }
            finally
            {
                // Released in finally so the lock is freed even when the body throws, since the
                // lock is shared with every other method here.
                _mut.ReleaseMutex();
            }

            return productType;
        }
    }
}
