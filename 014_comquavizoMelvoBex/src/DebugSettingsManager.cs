/*
 * Reads and writes one row of debug settings: plain and Wifi server URLs per environment, SOAP
 * URLs and the current sync configuration. The settings live in a local database file that several
 * apps open. Every public method follows the same sequence. It takes one named system mutex, opens
 * its own SharedDataViewModel on the shared file and does a single query or update. The using
 * block then disposes the model, and a finally block releases the mutex. Getters return one column
 * of the first row read, or an empty string when nothing can be read; setters change one column of
 * the first row and submit. None of these methods creates the database, and exceptions from the
 * database work are logged rather than thrown.
 */
using com.quavizo.MelvoBex.model;
using com.quavizo.MelvoBex.ViewModel;
using Logging;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Threading;
namespace com.quavizo.MelvoBex
{
    /// <summary>
    /// All members are static and each call stands alone: it opens and disposes its own data model,
    /// so no connection or cached row survives from one call to the next.
    /// </summary>
    public class DebugSettingsManager
    {
        /// <summary>
        /// Prefix passed to LoggingHelper.LogMessage so each error logged here can be traced back
        /// to this class.
        /// </summary>
        private const string TAG = "DebugSettingsManager - ";

        /// <summary>
        /// Key name that goes with the build type values declared below.
        /// </summary>
        public const string BUILD_TYPE = "buildtype";

        //mAIN ENV
        public const string BUILD_TYPE_QA = "qa";
        /// <summary>
        /// One lowercase value per environment; qa, iot, prod and preprod each have plain, Wifi and
        /// SOAP URL pairs below, while manual matches only the SOAP pair.
        /// </summary>
        public const string BUILD_TYPE_IOT = "iot";
        public const string BUILD_TYPE_PROD = "prod";
        public const string BUILD_TYPE_PREPROD = "preprod";
        /// <summary>
        /// The terminating semicolon sits on the next line; this is still one ordinary constant
        /// declaration.
        /// </summary>
        public const string BUILD_TYPE_Manual = "manual"
;
        public const string BUILD_TYPE_NONE = "none";

        /// <summary>
        /// Integer codes for a stop-if-no-change option: 0 when deactivated, 1 when activated.
        /// </summary>
        public const int STOP_IF_NO_CHANGE_DESACTIVATED = 0;
        public const int STOP_IF_NO_CHANGE_ACTIVATED = 1;
        
        //mutex shared with all apps -> store only 1 database
        private static System.Threading.Mutex _mut;
        
        /// <summary>
        /// Runs once per process before the first use of the class, so every method below shares
        /// the same Mutex instance.
        /// </summary>
        static DebugSettingsManager()
        {
            // A named mutex is visible to every process that opens the same name, which is what
            // lets separate apps take turns on the one database file. Passing false means the
            // creating thread does not own it until it calls WaitOne.
            _mut = new System.Threading.Mutex(false, "mutex debug");
        }

        /// <summary>
        /// Returns the settings row as an object. Database absent: a new DebugSettings with default
        /// field values. Exactly one row: that row. Zero rows: null, because SingleOrDefault
        /// returns the default. Two or more rows: SingleOrDefault throws, the catch logs it, and
        /// the object created at the start is returned unchanged.
        /// </summary>
        public static DebugSettings load()
        {
            // Fallback returned when nothing replaces it, either because the database is missing
            // or because an exception occurs before the SingleOrDefault assignment.
            DebugSettings ds = new DebugSettings();
            try
            {
                //bloc lisant la database, si utilisé par plusieurs app en même temps differer
                try
                {
                    // Blocks with no timeout until no other thread or process holds the mutex. If
                    // a previous owner ended without releasing it, WaitOne throws
                    // AbandonedMutexException but still hands ownership to this thread. The empty
                    // catch therefore lets the work go on, and the release in finally stays
                    // balanced.
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                // Each call gets a fresh model and connection. The using block disposes them
                // before the finally releases the mutex, so the file is closed before another app
                // can get in. Every method here uses this same isolated-storage connection string.
                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    // Without the database the block is skipped and ds keeps its fallback; nothing
                    // is created here.
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        // The query is deferred; it runs when the ObservableCollection constructor
                        // enumerates it, loading every row into memory.
                        var settings = from retset in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select retset;
                        // Stores the rows on the model's AllDebugSettings property, which is read
                        // straight back; the model itself does not outlive this call.
                        sdvd.AllDebugSettings = new ObservableCollection<DebugSettings>(settings);
                        // Throws InvalidOperationException when more than one row exists; the
                        // method comment lists the result for each row count.
                        ds = sdvd.AllDebugSettings.SingleOrDefault<DebugSettings>();
                    }
                }
            }
            catch (Exception e)
            {
                // Logs and swallows any failure, including a second row or a missing table, so a
                // caller cannot tell a failure from a default result.
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "load : Failed writing to log file: " + e.Message);
            }
            finally
            {
                // Runs on every path, including after a caught exception, and pairs with the
                // WaitOne above.
                _mut.ReleaseMutex();
            }

            // May be null when the table exists but holds no row, so callers must check before
            // reading fields.
            return ds;
        }

        /// <summary>
        /// Inserts the given object as a new row and does not check for an existing one. Calling it
        /// twice leaves two rows. After that, load returns its fallback object and every getter
        /// reads whichever row the store returns first.
        /// </summary>
        public static void add(DebugSettings a_debugSetting)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    // When the database file is missing the object is dropped without a log entry;
                    // no database is created.
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        // InsertOnSubmit only queues the insert and SubmitChanges writes it; a
                        // failure at either step is caught and logged, and the row is not saved.
                        sdvd.SDContext.DebugSettings.InsertOnSubmit(a_debugSetting);
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "add : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Sets IotUrl on the first row and saves it; getIotUrl reads the same column back.
        /// </summary>
        public static void updateIotUrl(string a_IotUrl)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        // The query is deferred. FirstOrDefault runs it and returns a row the
                        // context tracks, so setting a property and calling SubmitChanges on the
                        // same context writes the change.
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        // With an empty table this is null, so the property assignment throws
                        // NullReferenceException. The catch logs it and nothing is saved.
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.IotUrl = a_IotUrl;
                        // The fetch and the submit happen under one mutex hold, so no other app
                        // using the same mutex can change the row in between.
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateIotUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }


        /// <summary>
        /// Returns IotUrl of the first row read. The result is an empty string when the database is
        /// missing, the table is empty or the read throws. A row whose IotUrl is null gives null,
        /// not an empty string.
        /// </summary>
        public static string getIotUrl()
        {
            // The empty string is the result on every path that never reaches a row.
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        // Loads all rows only to count them and take index 0. With no ordering
                        // clause, index 0 is whichever row the store returns first, the same row
                        // FirstOrDefault picks in the setters.
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        // Guards ElementAt, which would throw ArgumentOutOfRangeException on an
                        // empty collection.
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.IotUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getIotUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }


        /// <summary>
        /// Same steps as updateIotUrl but writes QaUrl. The value is stored as given, with no
        /// format check.
        /// </summary>
        public static void updateQaUrl(string a_QaUrl)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.QaUrl = a_QaUrl;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateqaUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads QaUrl from the first row, the column updateQaUrl writes. Both pick the first row
        /// from the same unordered query, so they agree as long as the store returns rows in the
        /// same order.
        /// </summary>
        public static string getQaUrl()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.QaUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getIotUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }

        /// <summary>
        /// Writes the given string into CurrSyncConfiguration on the first row as is, with no check
        /// against the build type values above.
        /// </summary>
        public static void updateCurrSyncConfig(string a_SyncPlatform)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.CurrSyncConfiguration = a_SyncPlatform;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "UpdateSyncPlatform : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns CurrSyncConfiguration, or an empty string when nothing can be read. In that case
        /// a caller comparing the result with the build type constants sees "" rather than
        /// BUILD_TYPE_NONE.
        /// </summary>
        public static string getCurrSyncConfig()
        {
            // Starts empty, so a missing database reports "" and not "none".
            string retCurrSyncConfig = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            // A stored null is passed through as null, unlike the missing-row
                            // case, which yields "".
                            retCurrSyncConfig = ds.CurrSyncConfiguration;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "CurrSyncConfig : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retCurrSyncConfig;
        }

        /// <summary>
        /// Writes ProdUrl on the first row. Like every setter here, it fetches the row again on
        /// each call, so two setters in a row cost two full open-query-submit cycles, each under
        /// its own mutex hold.
        /// </summary>
        public static void updateProdUrl(string a_ProdUrl)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.ProdUrl = a_ProdUrl;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateIotUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }


        /// <summary>
        /// Reads ProdUrl. Like every getter, it loads all rows although only the first is used, so
        /// the cost grows with the number of rows that repeated add calls leave behind.
        /// </summary>
        public static string getProdUrl()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.ProdUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getProdUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }

        /// <summary>
        /// Writes PreProdUrl. If the database has not been created, the call returns with no log
        /// entry, since the missing-database branch raises nothing.
        /// </summary>
        public static void updatePreProdUrl(string a_PreProdUrl)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.PreProdUrl = a_PreProdUrl;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updatepreProdUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads PreProdUrl. Each getter takes and releases the mutex on its own, so reading two
        /// URLs with two calls is not atomic: another app may update the row between them.
        /// </summary>
        public static string getPreProdUrl()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.PreProdUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getPreProdUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }



        /// <summary>
        /// Writes TempUrl, which has no matching build type constant above; updateTempUrlWifi
        /// writes a separate column.
        /// </summary>
        public static void updateTempUrl(string a_TempUrl)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.TempUrl = a_TempUrl;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateTempUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads TempUrl, returning "" under the same conditions as the other getters.
        /// </summary>
        public static string getTempUrl()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.TempUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getTempUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }
        /// <summary>
        /// Writes IotUrlWifi, a column separate from IotUrl. Updating one leaves the other
        /// unchanged, so both setters must be called if both are to change.
        /// </summary>
        public static void updateIotUrlWifi(string a_IotUrlWifi)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.IotUrlWifi = a_IotUrlWifi;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateIotUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }


        /// <summary>
        /// Reads IotUrlWifi. An empty result can mean the column holds an empty value or that
        /// nothing could be read; only the log tells them apart.
        /// </summary>
        public static string getIotUrlWifi()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.IotUrlWifi;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getIotUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }


        /// <summary>
        /// Writes QaUrlWifi on the first row, leaving QaUrl and every other column as they were.
        /// </summary>
        public static void updateQaUrlWifi(string a_QaUrlWifi)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.QaUrlWifi = a_QaUrlWifi;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateqaUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads QaUrlWifi, the column written by updateQaUrlWifi, from the first row the unordered
        /// query returns.
        /// </summary>
        public static string getQaUrlWifi()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.QaUrlWifi;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getIotUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }

        /// <summary>
        /// Writes ProdUrlWifi. Example: with one row whose ProdUrlWifi is empty,
        /// updateProdUrlWifi(value) followed by getProdUrlWifi() returns value. With an empty
        /// table, the update is logged as an error and the getter returns "".
        /// </summary>
        public static void updateProdUrlWifi(string a_ProdUrlWifi)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.ProdUrlWifi = a_ProdUrlWifi;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateIotUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }


        /// <summary>
        /// Reads ProdUrlWifi; a caller on a Wifi connection and one on another network read
        /// different columns, and either can be empty while the other is set.
        /// </summary>
        public static string getProdUrlWifi()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.ProdUrlWifi;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getProdUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }

        /// <summary>
        /// Writes PreProdUrlWifi; the mutex hold covers only this one column's update, so setting
        /// several Wifi URLs takes one full cycle per column.
        /// </summary>
        public static void updatePreProdUrlWifi(string a_PreProdUrlWifi)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.PreProdUrlWifi = a_PreProdUrlWifi;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updatepreProdUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads PreProdUrlWifi, the counterpart of updatePreProdUrlWifi, with the usual
        /// empty-string fallback.
        /// </summary>
        public static string getPreProdUrlWifi()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.PreProdUrlWifi;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getPreProdUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }



        /// <summary>
        /// Writes TempUrlWifi on the first row; TempUrl is a separate column and keeps its value.
        /// </summary>
        public static void updateTempUrlWifi(string a_TempUrlWifi)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.TempUrlWifi = a_TempUrlWifi;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateTempUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads TempUrlWifi; as with every getter, the row is read fresh from the file, so a value
        /// written a moment earlier by another app is seen once that app has released the mutex.
        /// </summary>
        public static string getTempUrlWifi()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.TempUrlWifi;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getTempUrlWifi : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }

        ///// ********************* Soap Url *****************************///
        public static void updateQASoapUrl(string a_QASoapUrl)
        {
            // updateQASoapUrl writes QASoapUrl on the first row. The SOAP URLs cover qa, prod,
            // preprod, iot and manual, with no temp or Wifi variants, and follow the same
            // first-row pattern as the URL pairs above.
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.QASoapUrl = a_QASoapUrl;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateQASoapUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads QASoapUrl; returns "" when the database is missing, the table is empty or the read
        /// throws.
        /// </summary>
        public static string getQASoapUrl()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.QASoapUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getQASoapUrl: Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }

        /// <summary>
        /// Writes ProdSoapUrl on the first row. With an empty table, the null row makes the
        /// assignment throw; the error is logged and nothing changes.
        /// </summary>
        public static void updateProdSoapUrl(string a_ProdSoapUrl)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.ProdSoapUrl = a_ProdSoapUrl;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateProdSoapUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads ProdSoapUrl from the first row that updateProdSoapUrl writes.
        /// </summary>
        public static string getProdSoapUrl()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.ProdSoapUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getProdSoapUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }

        /// <summary>
        /// Writes PreProdSoapUrl; the change is committed before the mutex is released, so the next
        /// caller reads the new value.
        /// </summary>
        public static void updatePreProdSoapUrl(string a_PreProdSoapUrl)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.PreProdSoapUrl = a_PreProdSoapUrl;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updatePreProdSoapUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads PreProdSoapUrl. It loads every row but uses only index 0.
        /// </summary>
        public static string getPreProdSoapUrl()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.PreProdSoapUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getPreProdSoapUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }

        /// <summary>
        /// Writes IOTSoapUrl, which is separate from both IotUrl and IotUrlWifi.
        /// </summary>
        public static void updateIOTSoapUrl(string a_IOTSoapUrl)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.IOTSoapUrl = a_IOTSoapUrl;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateIOTSoapUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads IOTSoapUrl, returning "" on any path that does not reach a row.
        /// </summary>
        public static string getIOTSoapUrl()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.IOTSoapUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getIOTSoapUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            return retUrl;
        }

        /// <summary>
        /// Writes ManualSoapUrl, the only column here that matches the manual build type.
        /// </summary>
        public static void updateManualSoapUrl(string a_ManualSoapUrl)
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

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var setting = from c in sdvd.SDContext.DebugSettings select c;
                        DebugSettings ds = setting.FirstOrDefault();
                        ds.ManualSoapUrl = a_ManualSoapUrl;
                        sdvd.SDContext.SubmitChanges();
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "updateManualSoapUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
        }
        /// <summary>
        /// Reads ManualSoapUrl from the first row, with the same empty-string fallback as every
        /// getter.
        /// </summary>
        public static string getManualSoapUrl()
        {
            string retUrl = "";
            try
            {
                try
                {
                    _mut.WaitOne();
                }
                catch (AbandonedMutexException)
                {
                }

                using (SharedDataViewModel sdvd = new SharedDataViewModel("Data Source=isostore:/IXNOTIASharedData.sdf"))
                {
                    if (sdvd.SDContext.DatabaseExists())
                    {
                        var settings = from debugSetting in sdvd.SDContext.DebugSettings.Cast<DebugSettings>() select debugSetting;
                        ObservableCollection<DebugSettings> tds = new ObservableCollection<DebugSettings>(settings);
                        if (tds.Count > 0)
                        {
                            DebugSettings ds = tds.ElementAt<DebugSettings>(0);
                            retUrl = ds.ManualSoapUrl;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_ERROR, TAG, "getManualSoapUrl : Failed writing to log file: " + e.Message);
            }
            finally
            {
                _mut.ReleaseMutex();
            }
            // Returns "" when nothing could be read, otherwise the stored value, which may itself
            // be null.
            return retUrl;
        }
    }
}
