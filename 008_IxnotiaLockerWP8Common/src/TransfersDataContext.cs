/*
 * Keeps transfer state (agents, upload and download items, share batches, a token string and the
 * latest easy-upload timestamp) in one XML file per user in isolated storage, and guards access
 * with a semaphore of count one. Callers go through Using or UsingAsync, which wait up to a
 * timeout for the semaphore. They then load the saved file, or build and save a default holding
 * one Agent per AgentTypes value when the file is missing or unreadable. The action receives that
 * context, or null when the wait failed, and disposing the context afterwards releases the
 * semaphore, so the lock spans the whole load, change and SubmitChanges sequence. When
 * ReportCurrentEnabled is set, each successful load or save also publishes the instance in
 * Current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.WP8.Common
{
    [XmlRoot(Namespace = "")]
    public class TransfersDataContext : IDisposable
    {
        public const string SemaphoreName = "IxnotiaLockerTransfersDataContextSemaphore";
        public const string MutexName = "IxnotiaLockerTransfersDataContextMutex";
        /// <summary>
        /// A data file not tied to any user; DatabaseExists moves it to the user's path when the
        /// user's own file is missing.
        /// </summary>
        public const string DefaultDataFilePath = @"/Transfers.xml";
        /// <summary>
        /// When false, UpdateCurrent ignores loads and saves, so Current keeps whatever was last
        /// assigned.
        /// </summary>
        public static bool ReportCurrentEnabled = false;
        
        /// <summary>
        /// Each list serializes as an element named after the field, with one child per entry under
        /// the XmlArrayItem name.
        /// </summary>
        [XmlArray]
        [XmlArrayItem("Agent")]
        public List<Agent> Agents;

        [XmlArray]
        [XmlArrayItem("UploadItem")]
        public List<UploadItem> UploadItems;

        [XmlArray]
        [XmlArrayItem("ShareBatch")]
        public List<ShareBatch> ShareBatches;

        [XmlArray]
        [XmlArrayItem("DownloadItem")]
        public List<DownloadItem> DownloadItems;

        [XmlElement("InvalidAtsToken")]
        public string InvalidAtsToken;

        /// <summary>
        /// Holds the last instance loaded or saved while reporting was enabled, which may be one
        /// whose semaphore has already been released.
        /// </summary>
        public static TransfersDataContext Current { get; set; }

        /// <summary>
        /// Matches any character that is not an ASCII letter or digit, so replacing matches with
        /// empty strips them.
        /// </summary>
        private static readonly Regex UserDataFileRegex = new Regex("[^a-zA-Z0-9]");
        private static readonly XmlSerializer ContextSerializer = new XmlSerializer(typeof(TransfersDataContext));
        
        /// <summary>
        /// Count starts at one with a maximum of one, so only one context is held at a time; a
        /// named instance shares that count with other processes opening the same name.
        /// </summary>
        private static Semaphore _semaphore;

        /// <summary>
        /// Serialized form of LatestEasyUploadDateCreated, kept as a string so the round-trip "o"
        /// text, offset included, is written exactly.
        /// </summary>
        [XmlElement(ElementName = "LatestEasyUploadDateCreated")]
        public string LatestEasyUploadDateCreatedString { get; set; }

        [XmlIgnore]
        public DateTimeOffset LatestEasyUploadDateCreated
        {
            get
            {
                // A missing or empty string reads as DateTimeOffset.MinValue rather than failing.
                if (!String.IsNullOrEmpty(this.LatestEasyUploadDateCreatedString))
                {
                    // ParseExact with "o" accepts only the round-trip format the setter writes;
                    // other text throws FormatException.
                    return DateTimeOffset.ParseExact(this.LatestEasyUploadDateCreatedString, "o", null);
                }

                return DateTimeOffset.MinValue;
            }
            set
            {
                this.LatestEasyUploadDateCreatedString = value.ToString("o");
            }
        }

        static TransfersDataContext()
        {
            try
            {
                bool createdNew;
                // createdNew is false when the name already exists, in which case that semaphore's
                // current count is kept rather than reset to one.
                _semaphore = new Semaphore(1, 1, SemaphoreName, out createdNew);
                if (createdNew)
                {
                    TransferAgent.LogForTest(string.Format("TransfersDataContext Semaphore CreatedNew"));
                }
            }
            catch (Exception e)
            {
                TransferAgent.LogForTest(string.Format("TransfersDataContext Semaphore Exception {0}", e));
                // Where the system has no named semaphores, the lock holds within the process.
                _semaphore = new Semaphore(1, 1);
            }
        }

        /// <summary>
        /// Lowercases the settings user name, then strips everything but letters and digits, e.g.
        /// "Ab.C-1" becomes "ab.c-1", then "abc1", giving "/Transfers.abc1.xml"; names differing
        /// only in case or punctuation share a file.
        /// </summary>
        public static string GetUserDataFilePath()
        {
            // A null, empty or whitespace user name throws before any storage access; under Using
            // it propagates after LoadOrCreateHeld releases the semaphore.
            if (string.IsNullOrWhiteSpace(ServiceLocator.Get<ILockerSettings>().UserName))
                throw new ArgumentNullException("UserName required for TransfersDataContext");

            return String.Format("/Transfers.{0}.xml", UserDataFileRegex.Replace(ServiceLocator.Get<ILockerSettings>().UserName.ToLower(), String.Empty));
        }  

        private static bool DatabaseExists()
        {
            // Determine name of file that is unique to the user

            var userDataFilePath = GetUserDataFilePath();

            bool exists;
            using (IsolatedStorageFile myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                exists = myIsolatedStorage.FileExists(userDataFilePath);

                // Migration happens only when the user's file is absent, so an existing user file
                // is never replaced by the default one.
                if (!exists && myIsolatedStorage.FileExists(TransfersDataContext.DefaultDataFilePath))
                {
                    // Until version 1.3.3.5 the data file path was not unique to the user because the app did not create unique settings data files.
                    // When updating from a version earlier than 1.3.3.5 we have to migrate the data file to the unique name so that the app can migrate the settings data file.

                    TransferAgent.LogForTest(string.Format("TransfersDataContext Changing Data File from {0} to {1} in order support transition from version 1.3.3.4 and earlier.", TransfersDataContext.DefaultDataFilePath, userDataFilePath));

                    // Copy before delete, so the data exists at the new path before the old file
                    // goes away.
                    myIsolatedStorage.CopyFile(TransfersDataContext.DefaultDataFilePath, userDataFilePath);
                    myIsolatedStorage.DeleteFile(TransfersDataContext.DefaultDataFilePath);

                    exists = myIsolatedStorage.FileExists(userDataFilePath);
                }
            }

            if (!exists)
                TransferAgent.LogForTest(string.Format("TransfersDataContext User Data File {0} Does Not Exist", userDataFilePath));

            return exists;
        }

        /// <summary>
        /// Any failure to open or deserialize the user's file falls back to CreateDefault, which
        /// writes a fresh default file over it.
        /// </summary>
        private static TransfersDataContext LoadSaved()
        {
            var userDataFilePath = GetUserDataFilePath();

            using (var myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
            {
                TransfersDataContext loaded;

                try
                {
                    using (
                        var isolatedStorageFileStream = myIsolatedStorage.OpenFile(userDataFilePath, FileMode.OpenOrCreate,
                            FileAccess.Read))
                    {
                        loaded = (TransfersDataContext)ContextSerializer.Deserialize(isolatedStorageFileStream);
                        
                        UpdateCurrent(loaded);
                    }
                }
                catch (Exception e)
                {
                    // The read stream is already disposed here, because the using block ends
                    // before the catch runs, so CreateDefault can reopen the same file for
                    // writing.
                    TransferAgent.LogForTest(string.Format("TransfersDataContext LoadSaved Exception {0}", e));
                    loaded = CreateDefault();
                }

                return loaded;
            }
        }

        /// <summary>
        /// Called after a successful load and after each successful save.
        /// </summary>
        private static void UpdateCurrent(TransfersDataContext transfersDataContext)
        {
            if (!ReportCurrentEnabled)
                return;

            Current = transfersDataContext;
        }

        public bool SubmitChanges()
        {
            Stream stream = null;
            return this.SubmitChanges(ref stream);
        }

        /// <summary>
        /// A null stream opens the user's file with FileMode.Create, truncating old content, then
        /// writes and closes it; a non-null stream is written at its current position and left
        /// open. Returns false only when serialization fails; errors resolving the path or opening
        /// the file propagate.
        /// </summary>
        public bool SubmitChanges(ref Stream stream)
        {
            var userDataFilePath = GetUserDataFilePath();

            if (stream == null)
            {
                using (var myIsolatedStorage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var isolatedStorageFileStream = myIsolatedStorage.OpenFile(userDataFilePath, FileMode.Create))
                    {
                        // Copied to a local because a using variable is read-only and cannot be
                        // passed by ref.
                        Stream localStream = isolatedStorageFileStream;
                        return SerializeStream(ref localStream);
                    }
                }
            }
            
            return SerializeStream(ref stream);
        }

        private bool SerializeStream(ref Stream stream)
        {
            try
            {
                ContextSerializer.Serialize(stream, this);
                // Current changes only after the write succeeded.
                UpdateCurrent(this);
                return true;
            }
            catch (Exception e)
            {
                TransferAgent.LogForTest(string.Format("TransfersDataContext SubmitChanges Exception {0}", e));
                return false;
            }
        }

        private static TransfersDataContext CreateDefault()
        {
            Stream stream = null;
            return CreateDefault(ref stream);
        }

        /// <summary>
        /// Builds a context with empty lists plus one Agent per AgentTypes member, with Id set to
        /// the member's numeric value and Name to its name, then saves it to the user's file or to
        /// the given stream.
        /// </summary>
        private static TransfersDataContext CreateDefault(ref Stream stream)
        {
            var context = new TransfersDataContext();

            context.Agents = new List<Agent>();
            context.UploadItems = new List<UploadItem>();
            context.DownloadItems = new List<DownloadItem>();
            context.ShareBatches = new List<ShareBatch>();

            foreach (int value in Enum.GetValues(typeof(AgentTypes)))
            {
                var agentType = (AgentTypes)value;

                context.Agents.Add(new Agent()
                {
                    Id = value,
                    Name = agentType.ToString()
                });
            }


            if (stream == null)
            {
                // The save result is ignored, so the context is returned even when writing failed.
                context.SubmitChanges();
            }
            else
            {
                context.SubmitChanges(ref stream);
            }

            return context;
        }

        /// <summary>
        /// The wait runs on a thread-pool thread so the caller is not blocked; a Semaphore has no
        /// thread affinity, so the later release may run on any thread.
        /// </summary>
        private static async Task<TransfersDataContext> AcquireAsync(int timeoutMilliseconds, string id = "")
        {
            bool acquired = false;
            await Task.Run(() => 
            { 
                try 
                { 
                    // -1 waits without limit and 0 only tests the count; false means the timeout
                    // passed and no count is held.
                    acquired = _semaphore.WaitOne(timeoutMilliseconds); 
                } 
                catch (Exception exception) 
                { 
                    // This is a WaitOne exception and the semaphore needs is not reserved
                    TransferAgent.LogForTest(string.Format("TransfersDataContext: {0} : Acquire Type {1} with timeout {2} Exception {3}", TransferAgent.DateTimeNowLogTimestamp, id, timeoutMilliseconds, exception)); 
                } 
            });

            // Nothing to release: the wait either timed out or threw before taking a count.
            if (!acquired)
                return null;

            var context = LoadOrCreateHeld();

            // A null context goes back to the caller and is never disposed, so the count is
            // returned here instead.
            if (context == null && acquired)
            {
                // Ensure that the aquired semaphore is released
                TransferAgent.LogForTest(string.Format("TransfersDataContext: {0} : Acquire Type {1} Acquired but Context NULL...Semaphore.Release", TransferAgent.DateTimeNowLogTimestamp, id));
                _semaphore.Release();
            }

            return context;
        }

        // Loads or creates the context while the semaphore is held; a failure releases it again.
        private static TransfersDataContext LoadOrCreateHeld()
        {
            try
            {
                // Both branches may write the file: CreateDefault saves a new default, and
                // LoadSaved overwrites an unreadable one.
                return DatabaseExists() ? LoadSaved() : CreateDefault();
            }
            catch
            {
                // No context reaches a caller who could dispose it, so the count taken by the wait
                // is returned before rethrowing.
                _semaphore.Release();
                throw;
            }
        }

        /// <summary>
        /// Blocking form of AcquireAsync; a returned context owns one semaphore count until
        /// disposed.
        /// </summary>
        private static TransfersDataContext Acquire(int timeoutMilliseconds, string id = "")
        {
            bool acquired = false;
            try
            {
                acquired = _semaphore.WaitOne(timeoutMilliseconds);
            }
            catch (Exception exception)
            {
                // This is a WaitOne exception and the semaphore needs is not reserved
                TransferAgent.LogForTest(string.Format("TransfersDataContext: {0} : Acquire Type {1} with timeout {2} Exception {3}", TransferAgent.DateTimeNowLogTimestamp, id, timeoutMilliseconds, exception));
            }
            
            if (!acquired)
                return null;
            
            var context = LoadOrCreateHeld();

            if (context == null)
            {
                // A NULL context will prevent an Action<TransfersDataContext> or Func<TransfersDataContext> from doing anything.
                if (acquired)
                {
                    // Ensure that the aquired semaphore is released
                    TransferAgent.LogForTest(string.Format("TransfersDataContext: {0} : Acquire Type {1} Acquired but Context NULL...Semaphore.Release", TransferAgent.DateTimeNowLogTimestamp, id));
                    _semaphore.Release();
                }
                
            }
            return context;
        }

        /// <summary>
        /// Disposing the context releases the semaphore even when action throws; on a failed wait
        /// the action still runs with null, so every action must handle a null context.
        /// </summary>
        public static void Using(int acquisitionTimeoutMilliseconds, Action<TransfersDataContext> action, string id = "")
        {
            var context = Acquire(acquisitionTimeoutMilliseconds, id);
            if (context == null)
            {
                TransferAgent.LogForTest(string.Format("TransfersDataContext: {0} : Using Type {1} Context NULL", TransferAgent.DateTimeNowLogTimestamp, id));
                action(null);
            }
            else
            {
                // Disposing does not save; the action must call SubmitChanges itself for changes
                // to persist.
                using (context)
                {
                    action(context); // user method
                }
            }
        }

        /// <summary>
        /// The semaphore stays held across every await inside asyncAction and is released only once
        /// its task completes, whether it succeeds or faults.
        /// </summary>
        public static async Task UsingAsync(int acquisitionTimeoutMilliseconds, AsyncAction<TransfersDataContext> asyncAction, string id = "")
        {
            var context = await AcquireAsync(acquisitionTimeoutMilliseconds, id);
            if (context == null)
            {
                TransferAgent.LogForTest(string.Format("TransfersDataContext: {0} : Using Type {1} Context NULL", TransferAgent.DateTimeNowLogTimestamp, id));
                await asyncAction(null);
            }
            else
            {
                using (context)
                {
                    await asyncAction(context); // user method
                }
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseSemahore();
            }
        }

        /// <summary>
        /// A release while the count is already at its maximum of one throws
        /// SemaphoreFullException; this and any other error is logged and swallowed, so disposal
        /// never throws.
        /// </summary>
        protected void ReleaseSemahore()
        {
            try
            {
                _semaphore.Release();
            }
            catch (Exception e)
            {
                // Context.Dispose threw an exception, but do not propagate it.
                TransferAgent.LogForTest(string.Format("TransfersDataContext: {0} : ReleaseSemahore Exception {1}", TransferAgent.DateTimeNowLogTimestamp, e));
            }
        }

        /// <summary>
        /// Releases one count of the system semaphore by name without a context, and does nothing
        /// when no such name exists. It cannot reach _semaphore when the static constructor fell
        /// back to an unnamed one.
        /// </summary>
        public static void TryReleaseSemaphore()
        {
            try
            {
                Semaphore semaphore;
                if (System.Threading.Semaphore.TryOpenExisting(SemaphoreName, out semaphore))
                {
                    semaphore.Release();
                }
            }
            catch (Exception e)
            {
                // Context.Dispose threw an exception, but do not propagate it.
                TransferAgent.LogForTest(string.Format("TransfersDataContext: {0} : ReleaseSemahore Exception {1}", TransferAgent.DateTimeNowLogTimestamp, e));
            }
        }

        /// <summary>
        /// Current is set again only by a later load or save while ReportCurrentEnabled is true.
        /// </summary>
        public static void ResetCurrent()
        {
            Current = null;
        }
    }
}
