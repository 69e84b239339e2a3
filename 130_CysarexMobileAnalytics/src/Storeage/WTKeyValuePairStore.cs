/*
 * Keeps string key/value pairs in an in-memory dictionary and mirrors each write to a platform
 * storage controller, so reads never reach storage. The constructor names the store from a fixed
 * prefix plus its argument, gets the controller from a factory, and loads every saved pair once.
 * Writes take padlock, which SyncRoot also exposes, and update the dictionary before saving. Reads
 * and enumeration go straight to the dictionary without locking.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Cysarex.Mobile.Analytics.Storage.FileSystem;

namespace Cysarex.Mobile.Analytics.Storeage
{
    public class WTKeyValuePairStore : ICollection, IEnumerable
    {
        /// <summary>
        /// The store name is this prefix followed by the constructor argument, so argument "A"
        /// gives "Cysarex_SDK_KEY.UID_A".
        /// </summary>
        const string KVP_STORE_BASE_NAME = "Cysarex_SDK_KEY.UID_";


        private readonly object padlock = new object();
        public object SyncRoot
        {
            get { return padlock; }
        }//for locking from the outside scope

        IWTKVPController KVPController;

        /// <summary>
        /// All reads use this map. The constructor fills it from the controller, and each write
        /// updates it just before SaveKey.
        /// </summary>
        Dictionary<string,string> KVP_Internal ;
        
        public WTKeyValuePairStore(string AppendToName)
        {
            string useKVPName = KVP_STORE_BASE_NAME + AppendToName;

                //create the correct storage class (platform based)
                KVPController = WTFileSystemControllerFactory.createKVPController(useKVPName);

                //we have to do this because .Contains throws and exception isolated storage versus regular storage? 
                //regular storage is Dictionary style so you can just access even if hte item isn't there and you'll
                //get a null reference exception. Or you can just cal contains..
                KVP_Internal = KVPController.GetAllKeyValues();
            
        }



        /// <summary>
        /// Removing first lets Add succeed on an existing key, so this overwrites. If SaveKey
        /// throws, memory already holds the new value.
        /// </summary>
        public void AddOrReplace(string key, string value)
        {
            lock (padlock)
            {
                //try and remove it!
                if (KVP_Internal.ContainsKey(key))
                {
                    KVP_Internal.Remove(key);
                }
                KVP_Internal.Add(key,value);
                KVPController.SaveKey(key, value);
            }
        }

        /// <summary>
        /// A duplicate key makes Dictionary.Add throw ArgumentException before SaveKey runs, so
        /// nothing is saved.
        /// </summary>
        internal void Add(string key, string value)
        {
            lock (padlock)
            {
                KVP_Internal.Add(key, value);
                KVPController.SaveKey(key, value);
            }
        }

        /// <summary>
        /// On a miss, this returns false and sets value to null.
        /// </summary>
        internal bool TryGet(string key,out string value)
        {
            bool ret;
            lock (padlock)
            {
                ret = KVP_Internal.TryGetValue(key, out value);
            }
            return ret;
        }

        public bool ContainsKey(string key)
        {
            return KVP_Internal.ContainsKey(key);
        }


        public ICollection<string> Keys
        {
            get { return KVP_Internal.Keys; }
        }

        public ICollection Values
        {
            get { return  KVP_Internal.Values;; }
        }

        public string this[string key]
        {
            get
            {
                // A missing key throws KeyNotFoundException; TryGet avoids that.
                return (KVP_Internal[key]);
            }
            set
            {
                lock (padlock)
                {
                    // Assigning through the indexer inserts or overwrites, like AddOrReplace.
                    KVP_Internal[key] = value;
                    KVPController.SaveKey(key, value);
                }
            }
        }

        public int Count
        {
            get { return KVP_Internal.Count;  }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        public void CopyTo(System.Array array, int index)
        {
            ((ICollection)KVP_Internal).CopyTo(array, index);
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return (System.Collections.IEnumerator)KVP_Internal.GetEnumerator();
        }

        public IEnumerable<KeyValuePair<string, string>> AllKVPs
        {
            get
            {
                // The iterator is lazy, so it walks the live dictionary. A write made before
                // enumeration ends makes the next step throw InvalidOperationException.
                foreach (KeyValuePair<string,string> item in KVP_Internal)
                    yield return new KeyValuePair<string,string>(item.Key, item.Value);
            }

        }
    }
}
