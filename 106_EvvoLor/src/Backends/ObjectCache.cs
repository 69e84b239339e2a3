/*
 * Maps string keys to weak references to MelsanorObject instances, so an entry does not keep its
 * object alive. An entry whose object has been collected is removed on the next lookup of that
 * key. Adding under an existing key replaces the old entry, and null or empty keys are ignored by
 * Add, Remove and GetObject.
 */
using System;
using System.Collections.Generic;
using EvvoLor.DataModel;
using EvvoLor.Utils;

namespace EvvoLor.Backends
{
    internal class ObjectCache
    {
        Dictionary<string, WeakReference<MelsanorObject>> cache;

        public ObjectCache()
        {
            cache = new Dictionary<string, WeakReference<MelsanorObject>>();
        }

        public void Add(string key, MelsanorObject value)
        {
            if (string.IsNullOrEmpty(key))
                return;

            // Replacing means removing the old entry first, because Dictionary.Add throws on a
            // duplicate key.
            if (cache.ContainsKey(key))
            {
                var objectInCache = GetObject(key);
                Remove(key);
            }

            try
            {
                cache.Add(key, new WeakReference<MelsanorObject>(value));
            }
            catch (ArgumentException)
            {
            }
        }

        public bool Remove(string key)
        {
            if (string.IsNullOrEmpty(key))
                return false;

            return cache.Remove(key);
        }

        MelsanorObject GetObject(string key)
        {
            if (string.IsNullOrEmpty(key))
                return null;

            WeakReference<MelsanorObject> obj;

            if (!cache.TryGetValue(key, out obj))
                return null;

            MelsanorObject actualObject;

            // The target was collected, so the stale entry is removed and the lookup reports a
            // miss.
            if (!obj.TryGetTarget(out actualObject))
            {
                Remove(key);
                return null;
            }
            else
                return actualObject;
        }

        /// <summary>
        /// A cached object of another type makes this cast throw InvalidCastException. A miss
        /// returns null.
        /// </summary>
        public T GetObject<T>(string key) where T : MelsanorObject, new()
        {
            return (T)GetObject(key);
        }

        public void Clear()
        {
            cache.Clear();
        }
    }
}
