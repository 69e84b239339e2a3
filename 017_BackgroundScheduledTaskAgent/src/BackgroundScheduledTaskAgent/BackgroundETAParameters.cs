/*
 * Persists the home and work places, route settings and service URI as one XML-serialized object
 * in the service storage folder. A named Mutex orders reads and writes among all code opening that
 * name. SaveFile merges instead of replacing: a null or empty field in the given object keeps the
 * stored value, so fields cannot be cleared this way. All exceptions are swallowed, and ReadFile
 * yields null on any failure or when no file exists.
 */
using System;
using Alrovia.Service;
using Alrovia.Foundation.Primitives;
using System.Threading;

using Alrovia.Foundation;


namespace BackgroundScheduledTaskAgent
{
    public class BackgroundETAParameters
    {
        /// <summary>
        /// Stored under StorageFolders.Service.
        /// </summary>
        private const string BACKGROUND_ETADATA_FILE = "backgroundetadata.bin";

        private const string MUTEX_NAME = "BackgroundAgentMutex";

        public POI HomeAddress { get; set; }
        public POI WorkAddress { get; set; }
        public string AvoidSetting { get; set; }
        public string RouteStyle { get; set; }
        public string ETAServiceUri { get; set; }

        public BackgroundETAParameters()
        {
            HomeAddress = null;
            WorkAddress = null;

            AvoidSetting = string.Empty;
            RouteStyle = string.Empty;
            ETAServiceUri = string.Empty;
        }

        public static BackgroundETAParameters ReadFile()
        {
            BackgroundETAParameters data = null;

            // Created without initial ownership; WaitOne then blocks until the mutex is free.
            using (Mutex mutex = new Mutex(false, MUTEX_NAME))
            {
                try
                {
                    mutex.WaitOne();
                    data = ReadObjectFromFile();
                }
                catch (Exception)
                { }
                finally
                {
                    mutex.ReleaseMutex();
                    mutex.Close();
                }
            }

            return data;
        }

        /// <summary>
        /// ReadFile returns null for a missing file, which passes through here as null.
        /// </summary>
        private static BackgroundETAParameters ReadObjectFromFile()
        {
            object deserializedObj = StorageFolders.Service.ReadFile<BackgroundETAParameters>(BACKGROUND_ETADATA_FILE);
            return (deserializedObj != null) ?
                (BackgroundETAParameters)deserializedObj :
                null;
        }

        /// <summary>
        /// Example: stored Home=A, Work=B; given Home=null, Work=C; the saved result is Home=A,
        /// Work=C. A null argument writes nothing.
        /// </summary>
        public static void SaveFile(BackgroundETAParameters data)
        {
            using (Mutex mutex = new Mutex(false, MUTEX_NAME))
            {
                try
                {
                    mutex.WaitOne();
                    if (null != data)
                    {
                        // The stored data is read inside the same lock, so the read, merge and
                        // write happen as one step for all holders of the mutex.
                        BackgroundETAParameters tempData = ReadObjectFromFile();
                        if (null == tempData)
                        {
                            tempData = new BackgroundETAParameters();
                        }

                        if (null != data.HomeAddress)
                        {
                            tempData.HomeAddress = data.HomeAddress;
                        }

                        if (null != data.WorkAddress)
                        {
                            tempData.WorkAddress = data.WorkAddress;
                        }
                        if (!string.IsNullOrEmpty(data.RouteStyle))
                        {
                            tempData.RouteStyle = data.RouteStyle;
                        }
                        if (!string.IsNullOrEmpty(data.AvoidSetting))
                        {
                            tempData.AvoidSetting = data.AvoidSetting;
                        }
                        if (!string.IsNullOrEmpty(data.ETAServiceUri))
                        {
                            tempData.ETAServiceUri = data.ETAServiceUri;
                        }

                        // The merged object replaces the file in the service folder.
                        StorageFolders.Service.SaveFile<BackgroundETAParameters>(tempData, BACKGROUND_ETADATA_FILE);
                    }
                }
                catch (Exception)
                { }
                finally
                {
                    mutex.ReleaseMutex();
                    mutex.Close();
                }
            }
        }
   }
}
