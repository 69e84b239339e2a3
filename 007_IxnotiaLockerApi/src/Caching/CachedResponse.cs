/*
 * Rebuilds a cached response from stored bytes and serialized headers, exposing the bytes as a
 * readable stream and the headers keyed by lower-cased name.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Ixnotia.Locker.Api.Caching
{
    public class CachedResponse
    {
        public Stream Stream { get; private set; }
        public Dictionary<string, string> CachedHeaders { get; private set; }

        public CachedResponse(byte[] rawData, SerializableCachedHeaders headers)
        {
            Stream = new MemoryStream(rawData);
            CachedHeaders = new Dictionary<string, string>();
            foreach (var item in headers.CachedHeaders)
            {
                // Keys that differ only by case collide here, and Dictionary.Add throws.
                CachedHeaders.Add(item.Key.ToLowerInvariant(), item.Value);
            }
        }
    }
}
