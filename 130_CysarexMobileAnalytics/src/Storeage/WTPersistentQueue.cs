/*
 * Keeps a queue of items in which each item is serialized to its own file under a per-queue
 * folder, and only the file paths stay in memory. The constructor claims a process-wide unique
 * name, builds a binary serializer for T, creates the folder and reloads any file names already in
 * it, so items left on disk by an earlier run are queued again. Enqueue adds at the list's first
 * end and Dequeue takes from its last end; EnqueueAtHead adds at the last end, so that item is
 * taken next. Enqueue and Dequeue change the list and the files under SyncRoot.
 */
using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Cysarex.Mobile.Analytics.Utils;

namespace Cysarex.Mobile.Analytics.Storeage
{
    public class WTPersistentQueue<T> where T : IWTStoreable
    {    
        /// <summary>
        /// Paths of stored items in queue order; the last node is the next one Dequeue takes.
        /// </summary>
        protected LinkedList<string> FileNameList;

        private IWTFileSystemController FileSystemHelper;

        private Action<Exception, String> SerializationExceptionHandler = null;
        private readonly object padlock = new object();

        /// <summary>
        /// Names claimed by every queue built in this process; giving a second queue the same name
        /// throws.
        /// </summary>
        static Dictionary<String, bool> _UsedStoreNames = new Dictionary<String, bool>();
        
        public WTPersistentQueue(string UniqueQueueName)
        {
            FileNameList = new LinkedList<String>();
            if (_UsedStoreNames.ContainsKey(UniqueQueueName))
            {

                throw new Exception("WTPersistentQueue Exception: StoreName (" + UniqueQueueName + ") not unique!");
            }
            else
            {
                _UsedStoreNames.Add(UniqueQueueName, true);
            }

            if (!UniqueQueueName.EndsWith("/"))
            {
                UniqueQueueName = UniqueQueueName + "/";
            }
            this.QueuePath = UniqueQueueName;

            // StorageTypes tells the serializer that T is the only type it will store.
            Cysarex.Mobile.Analytics.Storage.Serialization.IWTSerializer wts = Analytics.Storage.Serialization.WTWTSerializerFactory.createBinarySerializer(this.StorageTypes);

            FileSystemHelper = WTFileSystemControllerFactory.createFSController(wts);
                        
            FileSystemHelper.MkDir(QueuePath);

            SerializationExceptionHandler = (lambdaError, lambdaFilename) =>
            {
                //here we'll try and delete the file so we don't repeatedly die on it
                FileSystemHelper.RmFile(lambdaFilename);
            };

            // Runs only after the helper exists and the folder has been made, because it lists
            // that folder.
            initQueue();

        }

        // --------Protected Members---------
        protected Type[] StorageTypes
        {
            get
            {
                return new Type[] { typeof(T) };
            }
        }

        //----------Private Members----------
        private string QueuePath { get; set; }
              
        private void initQueue()
        {
            if (FileNameList == null)
            {
                FileNameList = new LinkedList<String>();
            }
            List<String> fileList = FileSystemHelper.LsFiles(QueuePath , "*", false);

            // sorting is Syncronous because we want everything loaded from file before moving on
            IOrderedEnumerable<String> orderedFiles = from fileName in fileList.ToArray()
                                                      orderby fileName ascending
                                                      select fileName;

            WTLogger.i("Loading filenames from disk into our filename list. Number of " + typeof(T) + "=" + orderedFiles.Count(), null);
            // Names are sorted ascending and each is added at the front, so the smallest name ends
            // up last and is dequeued first; files a, b, c give the list c, b, a, and a comes out
            // first.
            foreach (String filename in orderedFiles)
            {
                FileNameList.AddFirst(this.QueuePath + "/" + filename);
            }
            WTLogger.i("Loading " + typeof(T) + " filenames from disk has finished.", null);
        }

        /// <summary>
        /// Returns default(T) both when the file yields no object and when the object is not a T; a
        /// failed cast is only logged.
        /// </summary>
        internal T DeserializeTobjFromFile(String filename, Action<Exception, String> exceptionHandler)
        {
            Object archivedObj = FileSystemHelper.DeserializeClassFromFile(filename, exceptionHandler);
            T TObjFromFile = default(T);
            if ( archivedObj == null)
            {
                return TObjFromFile;
            }
            try
            {
                TObjFromFile = (T)archivedObj;
            }
            catch (InvalidCastException e)
            {
                WTLogger.e("WTPersistentQueue:while casting queue object from file catch: InvalidCastException", e);
            }
            return TObjFromFile;
        }


        //Gets the number of elements contained in the LinkedList<T>.
        internal int Count { get { return FileNameList.Count; } }

        //Enqueue
        internal void EnqueueAtHead(T item)
        {
            string uniquename = this.QueuePath + "/" + item.uniqueName();
            lock (this.SyncRoot)
            {
                // Adds at the same end Dequeue reads from, so this item goes ahead of everything
                // already queued.
                FileNameList.AddLast(uniquename);
                FileSystemHelper.SerializeClassToFile(item, uniquename);
            }
        }

        // Enqueue
        internal void Enqueue(T item)
        {

            string uniquename = QueuePath + "/" + item.uniqueName();
            lock (this.SyncRoot)
            {
                FileNameList.AddFirst(uniquename);
                FileSystemHelper.SerializeClassToFile(item, uniquename);
            }
        }

        //Dequeue
        internal T Dequeue()
        {
            T item2Deque= default(T);
            lock (this.SyncRoot)
            {
                // On an empty queue, returns default(T) without touching the disk.
                if (FileNameList.Count > 0)
                {    
                    String tailFilename = FileNameList.Last.Value;
                    
                    // Reads the file before dropping it; the path is removed and the file deleted
                    // even when reading yields default(T), so a bad file is not read again.
                    item2Deque= DeserializeTobjFromFile(tailFilename, SerializationExceptionHandler);
                    FileNameList.RemoveLast();
                    FileSystemHelper.RmFile(tailFilename);
                }
                else
                {
                    item2Deque= default(T);
                }
            }
            return item2Deque;
        }

        //this is used to do a queue wide lock
        internal object SyncRoot
        {
            get
            {
                return this.padlock;
            }
        }
    }
}
