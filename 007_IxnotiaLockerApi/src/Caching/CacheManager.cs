using Ixnotia.Locker.Interfaces;
using System;
using System.Threading.Tasks;

namespace Ixnotia.Locker.Api.Caching
{
    public static class CacheManager
    {
        private const string CacheFolder = "CachedResponseStreams";

        public static async Task ClearList(IStorageProviders storageProviders, string cacheKey)
        {
            await Task.Run(() =>
            {
                Log(string.Format("[..] Invalidating {0}", cacheKey));
                
                using (var userFileStorageProvider = storageProviders.UserStoreForApplication())
                {
                    userFileStorageProvider.DeleteCommonListFiles(CacheFolder, cacheKey);
                    Log(string.Format("[OK] Invalidated {0}", cacheKey));
                }
            });
        }

        public static async Task ClearList(IStorageProviders storageProviders, Ixnotia.Locker.InvalidatableItems.ItemType type)
        {
            await Task.Run(() =>
            {
                return ClearList(storageProviders, InvalidatableItems.GetCacheKey(type));
            });
        }


        public static async Task<bool> CheckSpace(IStorageProviders storageProvider, double desiredSpace, bool makeSpace, int timeToLiveMinutes)
        {
            return await Task.Run(async () =>
            {
                Log("[..] Checkspace requested - needs " + desiredSpace);
                using (var userFileStorageProvider = storageProvider.UserStoreForApplication())
                {
                    if (userFileStorageProvider.HasRoomFor(desiredSpace))
                    {
                        Log("[OK] There is enough space");
                        return true;
                    }
                    Log("[!!] There is not enough space");

                    if (makeSpace)
                    {
                        Log("[..] Make space requested - clearing expired items");
                        await ClearOlderThanAsync(storageProvider, timeToLiveMinutes);
                        
                        if (userFileStorageProvider.HasRoomFor(desiredSpace))
                        {
                            Log("[OK] There is enough space");
                            return true;
                        }                 
                        Log("[!!] There is not enough space");

                        Log("[..] Make space requested - clearing all items");
                        await ClearAllAsync(storageProvider);
                        
                        if (userFileStorageProvider.HasRoomFor(desiredSpace))
                        {
                            Log("[OK] There is enough space");
                            return true;
                        }
                        Log("[!!] There is not enough space");
                        return false;
                    }                    
                    Log("[!!] There is not enough space");
                    return false;
                }
            });
        }

        public static async Task ClearOlderThanAsync(IStorageProviders storageProvider, int timeToLiveMinutes)
        {
            await Task.Run(() =>
            {
                ClearOlderThan(storageProvider, timeToLiveMinutes);
            });
        }

        public static void ClearOlderThan(IStorageProviders storageProvider, int timeToLiveMinutes)
        {
            Log("[..] ClearUp requested");
            using (var userFileStorageProvider = storageProvider.UserStoreForApplication())
            {
                userFileStorageProvider.DeleteDeadFiles(CacheFolder, timeToLiveMinutes);
                Log("[OK] Cached cleaned up");
            }
        }

        public static async Task ClearAllAsync(IStorageProviders storageProvider)
        {
            await Task.Run(() =>
            {
                ClearAll(storageProvider);
            });
        }

        public static void ClearAll(IStorageProviders storageProvider)
        {
            Log("[..] ClearAll requested");
            using (var userFileStorageProvider = storageProvider.UserStoreForApplication())
            {
                userFileStorageProvider.DeleteDirectory(CacheFolder);
                Log("[OK] Cache cleared");
            }
        }

        #region Debug
#if DEBUG

        public static void Log(string message)
        {
            System.Diagnostics.Debug.WriteLine("[LOCKER][CACHE][" + DateTime.UtcNow.ToString() + "] " + message);
        }
#else

        public static void Log(string message)
        {
        }
#endif
        #endregion
    }
}
