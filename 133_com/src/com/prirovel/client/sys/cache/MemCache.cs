/*
 * Keeps cache entries in an in-memory dictionary, so nothing outlives the object. Each
 * notification is invoked synchronously on the caller's thread before the method returns. A method
 * given a notification returns null in place of its result. status gives 0 for a present key and
 * -1 otherwise; avail and filesize always give 0.
 */
using System;
using System.Collections.Generic;


namespace com.prirovel.client.sys.cache
{
	public class MemCache : Cache
	{
		private Dictionary<string,ByteSegment> cache = new Dictionary<string, ByteSegment>();
		

        public virtual void clear(CacheNotification notification)
        {
            cache.Clear();
            if (notification!=null)
                notification.onCachePersist();
        }

        public virtual ByteSegment getValu(string key, CacheNotification notification)
        {
            ByteSegment value;
            // A missing key leaves value null, so the caller or onCacheGet receives null.
            cache.TryGetValue(key, out value);
            if (notification!=null) {
                notification.onCacheGet(key, value);
                return null;
            }
            return value;
        }

        public virtual string[] keys(CacheNotification notification)
        {
        	int l = cache.Keys.Count;
            string[] keys = new string[l];
            cache.Keys.CopyTo(keys,0);
            if (notification!=null) {
                notification.onCacheKeys(keys);
                return null;
            }
            return keys;
        }

        public virtual void put(string key, ByteSegment valu, CacheNotification notification)
        {
            // A null value is stored as an entry rather than removing the key, so status still
            // reports 0 for it.
            cache[key]=valu;
            if (notification!=null)
                notification.onCachePersist();
        }

	
		public virtual int status( String key ) {
            if (!cache.ContainsKey(key)) {
                return -1;
            } else {
            	return 0;
            }
		}
		
		public virtual int avail() {							
			return 0;
		}

		public virtual long filesize(string key) {
			return 0;
		}

	}
}
