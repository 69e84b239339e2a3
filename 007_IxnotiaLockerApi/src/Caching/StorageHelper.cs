/*
 * Caches HTTP responses in the application's user store as a pair of files per URI, the body as
 * .bin and the headers as XML in .hdr, both named from the cache key and the URI. Saving buffers
 * the body in memory, deletes any earlier pair, and writes the new pair only if
 * CacheManager.CheckSpace agrees. Reading serves a pair only when both files exist, the header
 * file is non-empty and the body file is younger than the given time to live. Otherwise it deletes
 * whatever part of the pair it found. Both methods log each outcome through CacheManager.Log and
 * run their storage work through Task.Run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.Api.Caching
{
    public static class StorageHelper
    {
        private const string CacheFolder = "CachedResponseStreams";

        public static async Task SaveStreamToCache(HttpWebResponse response, Stream stream, IStorageProviders storageProvider, int defaultTimeToLiveMinutes)
        {
            CacheManager.Log($"[..] Attempting to save to cache {response.ResponseUri}");
            // Copies the caller's stream into a private buffer before the background work, so the
            // task below reads only this buffer.
            var responseStream = new MemoryStream();
            // Rewinds first so the whole body is copied wherever the caller left the position,
            // which needs a seekable stream.
            stream.Position = 0;
            await stream.CopyToAsync(responseStream);

            await Task.Run(async () =>
            {
                using (var storage = storageProvider.UserStoreForApplication())
                {
                    var filePath = storage.GetUniqueTempPathFromUri(CacheFolder, InvalidatableItems.GetCacheKey(response.ResponseUri), response.ResponseUri, ".bin");
                    var headerPath = storage.GetUniqueTempPathFromUri(CacheFolder, InvalidatableItems.GetCacheKey(response.ResponseUri), response.ResponseUri, ".hdr");
                    // Both old files are deleted before the space check, so if saving is refused
                    // no stale pair stays behind for this URI.
                    if (storage.FileExists(filePath))
                    {
                        storage.DeleteFile(filePath);
                    }
                    if (storage.FileExists(headerPath))
                    {
                        storage.DeleteFile(headerPath);
                    }
                    var headerStream = new MemoryStream();
                    HeaderSerializer.Serialize(headerStream, new SerializableCachedHeaders(response.Headers));

                    // The size asked for is the body plus the serialized headers, since both files
                    // are written.
                    if (await CacheManager.CheckSpace(storageProvider, responseStream.Length + headerStream.Length, true, defaultTimeToLiveMinutes))
                    {
                            using (var fileStream = storage.CreateFile(filePath))
                            {
                                responseStream.Position = 0;
                                await responseStream.CopyToAsync(fileStream);
                            }
                            using (var headerFileStream = storage.CreateFile(headerPath))
                            {
                                headerStream.Position = 0;
                                await headerStream.CopyToAsync(headerFileStream);
                            }
                        CacheManager.Log($"[OK] Saved to cache {response.ResponseUri}");
                    }
                    else
                    {
                        CacheManager.Log($"[!!] Not saving to cache {response.ResponseUri}");
                    }
                }
            });
        }

        /// <summary>
        /// One serializer is shared by both methods, so the header format that is written matches
        /// the one read back.
        /// </summary>
        private static readonly XmlSerializer HeaderSerializer =
                new XmlSerializer(typeof(SerializableCachedHeaders));

        public static async Task<CachedResponse> GetCachedStreamFromUri(Uri uri, IStorageProviders storageProvider, int timeToLiveMinutes)
        {
            // Stays null on every path except a valid hit, and null tells the caller to fetch
            // afresh.
            CachedResponse cachedResponse = null;
            CacheManager.Log($"[..] Attempting to read from cache {uri}");
                await Task.Run(async () =>
                {
                    using (var storage = storageProvider.UserStoreForApplication())
                    {
                        var filePath = storage.GetUniqueTempPathFromUri(CacheFolder, InvalidatableItems.GetCacheKey(uri), uri, ".bin");
                        var headerPath = storage.GetUniqueTempPathFromUri(CacheFolder, InvalidatableItems.GetCacheKey(uri), uri, ".hdr");
                        var fileExists = storage.FileExists(filePath);
                        var headersExist = storage.FileExists(headerPath);
                        if (fileExists && headersExist)
                        {
                            long headersLength;
                            using (var headerStream = storage.OpenFile(headerPath))
                            {
                                headersLength = headerStream.Length;
                            }
                            // An entry is fresh only if the body was created after now minus the
                            // time to live. With 60 minutes, a file made 30 minutes ago is served,
                            // and one made 90 minutes ago is deleted. An empty header file also
                            // counts as invalid.
                            if (headersLength > 0 && storage.GetCreationTime(filePath) > DateTime.Now.AddMinutes(-timeToLiveMinutes))
                            {
                                byte[] byteArray;
                                using (var fileStream = storage.OpenFile(filePath))
                                {
                                    byteArray = new byte[fileStream.Length];
                                    await fileStream.ReadAsync(byteArray, 0, byteArray.Length);
                                }
                                using (var headerStream = storage.OpenFile(headerPath))
                                {
                                    var header = HeaderSerializer.Deserialize(headerStream) as SerializableCachedHeaders;
                                    cachedResponse = new CachedResponse(byteArray, header);
                                }
                                CacheManager.Log($"[OK] Read from cache {uri}");
                            }
                            else
                            {
                                cachedResponse = null;
                                CacheManager.Log($"[OK] [EXPIRED] Not reading from cache {uri}");
                                storage.DeleteFile(filePath);
                                storage.DeleteFile(headerPath);

                            }
                        }
                        else
                        {
                            CacheManager.Log($"[OK] [NOT_FOUND] Not reading from cache {uri}");
                            // A body without headers, or headers without a body, is an unusable
                            // half pair, so it is removed before the next save.
                            if (fileExists)
                            {
                                storage.DeleteFile(filePath);
                            }
                            if (headersExist)
                            {
                                storage.DeleteFile(headerPath);
                            }
                        }
                    }
                });
            return cachedResponse;
        }
    }
}
