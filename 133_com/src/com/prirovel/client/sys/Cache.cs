/*
 * Key-value store of ByteSegment values. Calls that take a CacheNotification report through it
 * with onCacheGet, onCacheKeys, onCachePersist or onCacheError, while status, avail and filesize
 * return their answer directly.
 */
namespace com.prirovel.client.sys
{
    public interface Cache
    {
        string[] keys(CacheNotification notification);
        ByteSegment getValu(string key, CacheNotification notification);
        void put(string key, ByteSegment valu, CacheNotification notification);
        int status(string key);
        void clear(CacheNotification notification);
        int avail();
        long filesize(string key);
    }

    public interface CacheNotification
    {
        void onCachePersist();
        void onCacheError(string description);
        void onCacheGet(string key, ByteSegment value);
        void onCacheKeys(string[] keys);
    }

    public struct Cache_Fields
    {
        /// <summary>
        /// Status codes for status(key), ordered from undefined at -1 up to persisted at 2.
        /// </summary>
        public const int STATUS_PERSISTED = 2;
        public const int STATUS_INMEMORY = 1;
        public const int STATUS_DEFINED = 0;
        public const int STATUS_UNDEFINED = -1;
        /// <summary>
        /// Operation codes. Error and success reuse -1 and 0 from the status values above, so only
        /// the context tells them apart.
        /// </summary>
        public const int CACHEOP_KEYS = 3;
        public const int CACHEOP_GET = 4;
        public const int CACHEOP_ERROR = -1;
        public const int CACHEOP_SUCCESS = 0;
    }
}
