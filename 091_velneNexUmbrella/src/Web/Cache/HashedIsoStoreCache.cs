/*
 * Keeps a disk cache of byte streams in isolated storage. Each entry is a data file named by a
 * GUID plus a metadata file with the same GUID and the .info2 extension, kept in a folder named
 * from an 8-digit hex hash of the key. WriteStream and GetStream find entries through
 * GetCacheEntry, which keeps a parsed metadata list per folder in _fileLists, so a lookup reads
 * only one folder. GetStream takes _syncLock shared, while WriteStream, Remove and the scavenger
 * take it exclusively. A background pass started by the constructor walks the hash folders and
 * deletes entries whose creation time plus time-to-live has passed, then drops that folder's
 * cached list.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using velneNex.Umbrella.Collections;
using velneNex.Umbrella.Extensions;
using velneNex.Umbrella.Logging;
using velneNex.Umbrella.Services.Contract.Persistence;
using velneNex.Umbrella.Services.Diagnostics;

namespace velneNex.Umbrella.Web.Cache
{
    public class HashedIsoStoreCache
    {
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Root folder of the cache; every hash folder sits directly beneath it.
        /// </summary>
        private const string CacheDirectoryName = "«c";
        /// <summary>
        /// Prefix form used with Path.Combine, so DirectoryHash yields paths like «c\000000FF.
        /// </summary>
        private const string CacheDirectoryPrefix = CacheDirectoryName + "\\";
        /// <summary>
        /// Attempts for each metadata or data file operation; each IsolatedStorageException is
        /// logged and followed by a 50 ms pause, so a busy file is tried for about 150 ms.
        /// </summary>
        private const int CacheFileAccessTries = 3;

        private IIsolatedStorageService _isoStore;
        /// <summary>
        /// Supplies both timing and the clock: the scavenging delay, its stages, the creation time
        /// of new entries and the expiry check all use it.
        /// </summary>
        private readonly IScheduler _cleanupScheduler;
        /// <summary>
        /// Taken shared by GetStream and exclusively by WriteStream, Remove and DeleteCacheEntry,
        /// so an entry is not read while its files are rewritten or deleted.
        /// </summary>
        private ReaderWriterLockSlim _syncLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Parsed metadata per hash folder, keyed by folder path; an entry is dropped whenever a
        /// file in that folder is added or deleted, so the next lookup lists the folder again.
        /// </summary>
        private SynchronizedDictionary<string, CacheFile[]> _fileLists = new SynchronizedDictionary<string, CacheFile[]>();

        // From the point of view of an application using the IsoStore, the names of
        // the folders which contain the data files of the cache is of no significance.
        // We take advantage of that fact to make cache lookups faster by storing the
        // files of the cache into folders that are named using the hashes of the entries'
        // original names.  This way we can enumerate the directory for a particular entry
        // rather than having to enumerate the whole cache directory.
        private SynchronizedDictionary<string, object> _directoryExists = new SynchronizedDictionary<string, object>();

        public HashedIsoStoreCache(IIsolatedStorageService isoStorage, IScheduler cleanupScheduler, bool scavengingEnabled = true)
        {
            _cleanupScheduler = cleanupScheduler;
            _isoStore = isoStorage;

            // The first scavenging pass runs 20 seconds after construction; its outcome is only
            // logged, so a failure there never reaches the caller.
            if (scavengingEnabled)
                _cleanupScheduler.Schedule(TimeSpan.FromSeconds(20), () => ScavengeEntries().Subscribe(_ =>
                {
                    this.Log().Info("Scavenging done.");
                },
                e =>
                {
                    this.Log().Error("Scavenging failed", e);
                }));
        }

        /// <summary>
        /// In-memory form of one .info2 metadata file: the key, when it was written, how long it
        /// lives, and the GUID that names both of the entry's files.
        /// </summary>
        public class CacheFile
        {
            private IIsolatedStorageService _isoStore;

            public CacheFile(IIsolatedStorageService isoStore)
            {
                if (isoStore == null)
                    throw new ArgumentNullException("isoStore");
                this._isoStore = isoStore;
            }

            /// <summary>
            /// When the file is empty, keeps failing, or fails with anything other than an
            /// IsolatedStorageException, the properties keep their defaults; GetCacheEntry filters
            /// such results out by their Guid.Empty UniqueId.
            /// </summary>
            public CacheFile(IIsolatedStorageService isoStore, string infoFileName)
                : this(isoStore)
            {
                for (int i = 0; i < CacheFileAccessTries; i++)
                {
                    try
                    {
                        using (var file = _isoStore.OpenFile(infoFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            if (file.Length == 0)
                            {
                                _log.DebugFormat("WARNING: File " + infoFileName + " length is zero.");
                                break;
                            }

                            using (var reader = new BinaryReader(file))
                            {
                                // Skips the format version that Save writes as the first field.
                                reader.ReadInt16();
                                CacheKey = reader.ReadString();
                                // Ticks are stored as UTC; the DateTime converts implicitly to the
                                // DateTimeOffset property.
                                CreationTime = new DateTime(reader.ReadInt64(), DateTimeKind.Utc);
                                TimeToLive = new TimeSpan(reader.ReadInt64());
                                // The GUID comes from the file name, not the contents: the name
                                // without extension is split at '_' and the part before it is
                                // parsed.
                                UniqueId = new Guid(Path.GetFileNameWithoutExtension(infoFileName).Split('_')[0]);
                                break;
                            }
                        }
                    }
                    catch (IsolatedStorageException e)
                    {
                        _log.DebugFormat(e);
                        Thread.Sleep(50);
                    }
                    catch (Exception e)
                    {
                        // Any other failure, such as a truncated record, ends the retries at once.
                        _log.DebugFormat(e);
                        break;
                    }
                }
            }

            /// <summary>
            /// Overwrites the metadata file in the field order the reading constructor expects:
            /// version 1, key, creation ticks, time-to-live ticks. Only IsolatedStorageException is
            /// retried; the folder must already exist.
            /// </summary>
            public void Save()
            {
                for (int i = 0; i < CacheFileAccessTries; i++)
                {
                    try
                    {
                        using (var file = _isoStore.OpenFile(InfoFileName, FileMode.Create, FileAccess.Write, FileShare.None))
                        using (var writer = new BinaryWriter(file, Encoding.UTF8))
                        {
                            writer.Write((short)1);
                            writer.Write(CacheKey);
                            writer.Write(CreationTime.Ticks);
                            writer.Write(TimeToLive.Ticks);
                            break;
                        }
                    }
                    catch (IsolatedStorageException e)
                    {
                        _log.DebugFormat(e);
                        Thread.Sleep(50);
                    }
                }
            }

            /// <summary>
            /// Recomputed from CacheKey on each use, so the key must be set before the file is
            /// saved or deleted.
            /// </summary>
            public string InfoFileName { get { return Path.Combine(DirectoryHash(CacheKey), UniqueId + MetadataExtension); } }

            public Guid UniqueId { get; set; }

            public string CacheKey { get; set; }

            public DateTimeOffset CreationTime { get; set; }

            public TimeSpan TimeToLive { get; set; }
        }

        /// <summary>
        /// Builds one clearing step per two-hex-digit prefix from 00* to FF*, which together cover
        /// every 8-digit hash folder; index 171, for example, formats as AB*. Ordering by random
        /// GUIDs visits the prefixes in a different sequence on each call.
        /// </summary>
        public IAsyncValue<Unit> ScavengeEntries()
        {
            // Creates the root so the prefix listings search an existing folder.
            EnsureFolder(CacheDirectoryName);

            return Enumerable.Range(0, 256)
                .OrderBy(_ => Guid.NewGuid())
                .Select(index => ClearItems("{0:X2}*".InvariantCultureFormat(index)))
                .Concat()
                .ToArray()
                .SelectValueUnit();
        }

        /// <summary>
        /// Returns null when no entry matches. The whole data file is copied into a MemoryStream,
        /// so the storage file is closed and the read lock released before the caller reads the
        /// result. Expiry is not checked here; an expired entry stays readable until scavenged.
        /// </summary>
        public CacheItem<Stream> GetStream(string key)
        {
            using (Performance.Measure("Hashed_isoStoreCache.GetStream"))
            {
                try
                {
                    using (Performance.Measure("Hashed_isoStoreCache.GetStream.AcquireLock"))
                        _syncLock.EnterReadLock();

                    string dir = DirectoryHash(key);
                    var file = GetCacheEntry(key, dir);
                    if (file != null)
                    {
                        using (Stream fileStream = _isoStore.OpenFile(Path.Combine(dir, file.UniqueId.ToString()), FileMode.Open, FileAccess.Read, FileShare.Read))
                        {
                            var buffer = new byte[fileStream.Length];
                            fileStream.Read(buffer, 0, (int)fileStream.Length);
                            return new CacheItem<Stream>(file.CreationTime, new MemoryStream(buffer));
                        }
                    }
                    return null;
                }
                catch (Exception e)
                {
                    // Errors are logged and rethrown; the finally block still releases the lock.
                    _log.DebugFormat(e);
                    throw;
                }
                finally
                {
                    _syncLock.ExitReadLock();
                }
            }
        }

        /// <summary>
        /// Deletes both files of the entry under the write lock and drops the folder's cached list.
        /// Any error is logged rather than thrown to the caller.
        /// </summary>
        public void Remove(string key)
        {
            string dir = DirectoryHash(key);
            try
            {
                _syncLock.EnterWriteLock();
                var file = GetCacheEntry(key, dir);

                if (this.Log().IsDebugEnabled)
                    this.Log().DebugFormat("Removing [{0}] from the cache", key);

                _isoStore.DeleteFile(file.InfoFileName);
                // The data file sits beside the metadata file and is named by the bare GUID.
                _isoStore.DeleteFile(Path.Combine(Path.GetDirectoryName(file.InfoFileName), file.UniqueId.ToString()));
                _fileLists.Remove(DirectoryHash(file.CacheKey));
            }
            catch (Exception e)
            {
                this.Log().Error("Failed to remove [{0}] from the cache.".InvariantCultureFormat(key), e);
            }
            finally
            {
                _syncLock.ExitWriteLock();
            }


        }

        /// <summary>
        /// Different keys can hash to the same folder, so the folder's list is searched for the
        /// exact key stored in each metadata file. The first delegate reads any cached list into
        /// cacheFiles and reports whether one was found; the second lists the folder's .info2
        /// files, parses them, drops failed reads and stores the array.
        /// </summary>
        private CacheFile GetCacheEntry(string key, string directory)
        {
            CacheFile[] cacheFiles = null;
            _fileLists.Lock.Write(
                dictionary => null != (cacheFiles = dictionary.GetValueOrDefault(directory)),
                dictionary =>
                {
                    EnsureFolder(directory);
                    // GetFileNames returns bare names, so each is joined back to the folder before
                    // parsing.
                    var files = _isoStore.GetFileNames(Path.Combine(directory, "*"));
                    cacheFiles = files
                        .Where(fileName => fileName.EndsWith(MetadataExtension, StringComparison.OrdinalIgnoreCase))
                        .Select(fileName => new CacheFile(_isoStore, Path.Combine(directory, fileName)))
                        .Where(cf => cf.UniqueId != Guid.Empty)
                        .ToArray();
                    dictionary[directory] = cacheFiles;
                });

            // Comparison is ordinal and case-sensitive; null when the key has no entry.
            return cacheFiles.FirstOrDefault(file => file.CacheKey == key);
        }

        /// <summary>
        /// Creates or replaces the entry for key, then copies stream from its current position into
        /// the data file.
        /// </summary>
        public void WriteStream(string key, Stream stream, TimeSpan timeToLive)
        {
            using (Performance.Measure("Hashed_isoStoreCache.WriteStream"))
            {
                try
                {
                    using (Performance.Measure("Hashed_isoStoreCache.WriteStream.AcquireLock"))
                        _syncLock.EnterWriteLock();

                    string dir = DirectoryHash(key);
                    var file = GetCacheEntry(key, dir);

                    if (file == null)
                    {
                        file = new CacheFile(_isoStore)
                            {
                                UniqueId = Guid.NewGuid(),
                                CacheKey = key,
                                CreationTime = _cleanupScheduler.Now.ToUniversalTime(),
                                TimeToLive = timeToLive
                            };
                        // A new entry adds files to the folder, so its cached list is dropped and
                        // re-read on the next lookup.
                        _fileLists.Remove(dir);
                    }
                    else
                    {
                        // An existing entry keeps its GUID, so both files are overwritten in
                        // place; the cached CacheFile object is updated directly, so the folder's
                        // list stays current.
                        file.CreationTime = DateTime.UtcNow;
                        file.TimeToLive = timeToLive;
                    }

                    var path = Path.Combine(dir, file.UniqueId.ToString());

                    // The folder must exist before the metadata and data files are opened;
                    // metadata is written first, then data.
                    EnsureFolder(dir);
                    file.Save();
                    // Failures other than IsolatedStorageException go to the outer catch, where
                    // they are logged and rethrown.
                    for (int i = 0; i < CacheFileAccessTries; i++)
                    {
                        try
                        {
                            using (Stream dest = _isoStore.OpenFile(path, FileMode.Create, FileAccess.Write, FileShare.None))
                            {
                                stream.CopyTo(dest);
                                break;
                            }
                        }
                        catch (IsolatedStorageException e)
                        {
                            _log.DebugFormat(e);
                            Thread.Sleep(50);
                        }
                    }
                }
                catch (Exception e)
                {
                    _log.DebugFormat(e);
                    throw;
                }
                finally
                {
                    _syncLock.ExitWriteLock();
                }
            }
        }

        /// <summary>
        /// One scavenging step for a prefix such as AB*: list the matching hash folders under the
        /// root, collect their metadata files, then try to delete each one, passing the cleanup
        /// scheduler to every stage.
        /// </summary>
        private IAsyncValue<Unit> ClearItems(string prefix)
        {
            return AsyncValue.DeferredStart(() => Performance.Measure("ClearItems.GetDirectoryNames",
                            () => _isoStore.GetDirectoryNames(Path.Combine(CacheDirectoryPrefix, prefix))), _cleanupScheduler)
                .SelectValue(GetFilesForFolders)
                .SelectValue(RemoveFiles);
        }

        /// <summary>
        /// Chains one DeleteCacheEntry step per metadata path; DeleteCacheEntry logs its own errors
        /// instead of throwing, so one bad entry does not fail the rest.
        /// </summary>
        private IAsyncValue<Unit> RemoveFiles(string[] files)
        {
            return files
                .Select(f => AsyncValue.DeferredStart(() => Performance.Measure("HashedIsoStore.DeleteCacheEntry",
                    () => DeleteCacheEntry(f)), _cleanupScheduler))
                .Concat()
                .ToArray()
                .SelectValueUnit();
        }

        /// <summary>
        /// Directory names come back without their parent, so the root is added to list *.info2
        /// files in each folder and again to turn each bare file name into a full path. The
        /// per-folder arrays are flattened into one.
        /// </summary>
        private IAsyncValue<string[]> GetFilesForFolders(string[] directories)
        {
            return directories
                .Select(directory =>
                        AsyncValue.DeferredStart(
                            () => Performance.Measure("HashedIsoStore.GetFilesForFolders",
                                                        () => _isoStore.GetFileNames(Path.Combine(Path.Combine(CacheDirectoryPrefix, directory), "*.info2"))
                                                            .Select(file => Path.Combine(Path.Combine(CacheDirectoryPrefix, directory), file))
                                                            .ToArray()),
                    _cleanupScheduler)
                ).Concat()
                .SelectMany(a => a)
                .ToArray()
                .AsAsyncValue();
        }

        /// <summary>
        /// Takes the write lock separately for each entry, so readers can run between deletions. An
        /// entry created at 10:00 with a one-hour time-to-live is deleted by a pass at 11:00:01 but
        /// kept at 10:59. An unreadable metadata file leaves both values at their defaults and so
        /// counts as expired.
        /// </summary>
        private void DeleteCacheEntry(string file)
        {
            try
            {
                _syncLock.EnterWriteLock();
                var cf = new CacheFile(_isoStore, file);
                if (cf.CreationTime + cf.TimeToLive < _cleanupScheduler.Now.ToUniversalTime())
                {
                    if (this.Log().IsDebugEnabled)
                        this.Log().DebugFormat("Deleting [{0}] from the cache", file);

                    _isoStore.DeleteFile(file);
                    _isoStore.DeleteFile(Path.Combine(Path.GetDirectoryName(file), cf.UniqueId.ToString()));
                    _fileLists.Remove(DirectoryHash(cf.CacheKey));
                }
            }
            catch (Exception e)
            {
                this.Log().Error("Failed to delete [{0}] from the cache.".InvariantCultureFormat(file), e);
            }
            finally
            {
                _syncLock.ExitWriteLock();
            }
        }

        /// <summary>
        /// Maps a key to its folder under the root; a key whose hash is 255 goes to «c\000000FF.
        /// </summary>
        private static string DirectoryHash(string uniqueName)
        {
            return Path.Combine(CacheDirectoryPrefix, GetHashCode(uniqueName));
        }

        /// <summary>
        /// Creates folderName if missing and records it in _directoryExists, so later calls skip
        /// the storage check. The loop walks from the folder up through each parent until
        /// Path.GetDirectoryName gives an empty string, for example «c\000000FF then «c, creating
        /// any not yet recorded; only folderName itself is recorded.
        /// </summary>
        private void EnsureFolder(string folderName)
        {
            _directoryExists.Lock.Write(dictionary => dictionary.ContainsKey(folderName), dictionary =>
            {
                if (!_isoStore.DirectoryExists(folderName))
                {
                    for (var directory = folderName; directory != ""; directory = Path.GetDirectoryName(directory))
                    {
                        if (!dictionary.ContainsKey(directory)) _isoStore.CreateDirectory(directory);
                    }
                }
                dictionary[folderName] = null;
            });
        }

        /// <summary>
        /// Extension of metadata files; data files have none. GetFilesForFolders repeats it as a
        /// literal pattern.
        /// </summary>
        private const string MetadataExtension = ".info2";

        private static string GetHashCode(string key)
        {
            // Formats the 32-bit string hash as eight uppercase hex digits, so -1 becomes
            // FFFFFFFF; ScavengeEntries enumerates the first two digits of these names.
            return key.GetHashCode().ToString("X8", CultureInfo.InvariantCulture);
        }
    }
}
