/*
 * Decides when and what the app or background agent draws on the live tile and lock screen, and
 * keeps the isolated-storage caches that supply featured content. UpdateCacheTileAndLockScreen
 * first draws any tile data that an earlier low-memory run stored in tileData.bin and flagged
 * under the "TileDataUpdated" setting. Otherwise it picks a RenderMode from timestamps kept in
 * settings, fetches notifications and/or the next featured item, records the new timestamps, and
 * then either draws the tile or stores the data for the next run. Featured items come from
 * UpdateMultiFeatured, which refreshes a JSON cache at most every 8 hours or when the region
 * changes, and keeps each item's data under FeaturedCache/. Init sets the static Api that every
 * fetch here calls, so it runs before them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.BackgroundTask.MinimalApi;
using DraneNo.WindowsPhone8.Model.PartialClasses;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.IO;
using Microsoft.Phone.Info;
using DraneNo.WindowsPhone8.Updaters;

namespace DraneNo.WindowsPhone8.BackgroundTask.Updaters
{
    /// <summary>
    /// Used by both the application and BG spider to coordinate tile render
    /// </summary>
    public static class BackgroundTaskManager
    {
        #region const
        /// <summary>
        /// Upper limit on featured items kept per refresh. UpdateMultiFeatured drops surplus
        /// metadata items at random. The Dvlup refresh and LoadMultiFeatured drop them from the
        /// end.
        /// </summary>
        private const int FEATURED_ITEM_COUNT = 5;
        /// <summary>
        /// Upper limit on entries in a multi-featured cache's CacheUpdateDates. Entries beyond it
        /// are removed, along with their stored files, in the order Keys enumerates them.
        /// </summary>
        private const int FEATURED_ITEM_CACHE_COUNT = 35;
        #endregion
        #region fields
        private static bool isTileUpdatingInProgress;
        #endregion

        #region properties
        /// <summary>
        /// Client copied from InitializationManager by Init; every featured and notification
        /// request in this class goes through it.
        /// </summary>
        public static DraneNoAPIV3 Api { get; set; }
        #endregion
        #region ctor
        /// <summary>
        /// Static class constructor that initializes members
        /// </summary>
        static BackgroundTaskManager()
        {
        }
        #endregion

        #region public methods
        /// <summary>
        /// Initialize static members based on operation context.
        /// By calling this method agent will perform API updates.
        /// </summary>
        /// <param name="initFromApp">If set to True, initialization
        /// was performed from main application and not from background agent.</param>
        public static void Init(bool initFromApp)
        {
            // Only the agent path (initFromApp false) reapplies the stored "MostRecentRegion"
            // setting, which defaults to Global, to the request configuration.
            InitializationManager.InitApi(initFromApp);
            if (initFromApp == false)
                InitializationManager.UpdateRequestConfig(StorageHelper.GetValueOrDefaultFromSettings<VellaNexRegion>("MostRecentRegion", VellaNexRegion.Global));

            // Read after both initialization calls, so Api refers to whatever client
            // InitializationManager holds once they finish.
            Api = InitializationManager.Api;
        }

        /// <summary>
        /// Call HomeAPI and determines the latest live tile image that could be
        /// currently pinned
        /// </summary>
        /// <returns>True if the tile was updated, False if nothing was rendered</returns>
        public static async Task<bool> UpdateCacheTileAndLockScreen(bool force = false, bool lowmemory = true)
        {
            // Check if we have tile updated by BG from the previous run
            string storedTileDataType = StorageHelper.GetValueOrDefaultFromSettings<string>("TileDataUpdated", null);
            // A non-empty marker means an earlier low-memory run saved tile data without drawing
            // it. This run draws that data and returns true without fetching anything new.
            if (string.IsNullOrEmpty(storedTileDataType) == false)
            {
                // The marker is removed before loading, so an exception while loading or drawing
                // does not make every later run reload the same file.
                StorageHelper.DeleteKeyFromSettings("TileDataUpdated");

                // The stored string chooses the type used to read tileData.bin. Any other value
                // draws nothing but still returns true.
                if (storedTileDataType == "featured")
                {
                    FeaturedTileData featuredTileData = await LoadTileData<FeaturedTileData>();
                    await UpdateTileAndLockScreen(featuredTileData);
                }
                else if (storedTileDataType == "notification")
                {
                    var notificationTileData = await LoadTileData<NotificationTileData>();
                    await UpdateTileAndLockScreen(notificationTileData);
                }

                return true;
            }

            //Decide if we need to execute the agent yet again
            var lastApplicationRun = StorageHelper.ReadFromSettings<DateTime>("LastApplicationRun");
            // The code below treats default(DateTime) in these settings as "never happened".
            // "LastWasNotification" is set by the UpdateTileAndLockScreen overloads according to
            // what was last drawn.
            var lastFeatured = StorageHelper.ReadFromSettings<DateTime>("LastAgentUpdatedFeatured");
            var lastNotification = StorageHelper.ReadFromSettings<DateTime>("LastAgentUpdatedNotification");
            var lastWasNotification = StorageHelper.ReadFromSettings<bool>("LastWasNotification");

            // Holds the result of the scheduling logic below; Render and the fetch steps all read
            // it.
            RenderMode mode;

            if (force)
            {
                mode = RenderMode.Full;
            }
            else
            {
                // How recently the app was used sets how long a drawn notification stays fresh: 2
                // hours when used within a day, 12 hours within 7 days, and 24 hours beyond that.
                // Featured data always refreshes after 2 hours. Example: the app ran 3 days ago,
                // the notification is 5 hours old and featured is 1 hour old. This falls in the
                // 7-day tier, and 5 < 12, so the result is None, whether or not a notification was
                // drawn last.
                if (lastApplicationRun != default(DateTime))
                {
                    // Within an hour of using the app, notifications are always refetched.
                    // Featured is added only after 2 hours have passed since its last update; with
                    // lastFeatured 30 minutes ago the result is NotificationOnly.
                    if (lastApplicationRun.AddHours(1) > DateTime.Now) //App was used last hour
                        mode = (DateTime.Now < lastFeatured.AddHours(2)) ? RenderMode.NotificationOnly : RenderMode.Full;
                    else if (lastApplicationRun.AddDays(1) > DateTime.Now) //app was used in the last day
                    {
                        // While the notification is still fresh, a notification already on the
                        // tile blocks any redraw. Otherwise only featured can be redrawn, and only
                        // once it is 2 hours old.
                        if (DateTime.Now < lastNotification.AddHours(2))
                        {
                            if (lastWasNotification)
                                mode = RenderMode.None;
                            else
                                mode = (DateTime.Now < lastFeatured.AddHours(2)) ? RenderMode.None : RenderMode.FeaturedOnly;
                        }
                        else
                            mode = (DateTime.Now < lastFeatured.AddHours(2)) ? RenderMode.NotificationOnly : RenderMode.Full;
                    }
                    else if (lastApplicationRun.AddDays(7) > DateTime.Now) //app was used in the last 7 days
                    {
                        // Same decision as the one-day tier, with a 12-hour notification window.
                        if (DateTime.Now < lastNotification.AddHours(12))
                        {
                            if (lastWasNotification)
                                mode = RenderMode.None;
                            else
                                mode = DateTime.Now < lastFeatured.AddHours(2) ? RenderMode.None : RenderMode.FeaturedOnly;
                        }
                        else
                            mode = DateTime.Now < lastFeatured.AddHours(2) ? RenderMode.NotificationOnly : RenderMode.Full;
                    }
                    else //lastApplicationRun is more then 7 days before now
                    {
                        // Same decision again, with a 24-hour notification window.
                        if (DateTime.Now < lastNotification.AddHours(24))
                        {
                            if (lastWasNotification)
                                mode = RenderMode.None;
                            else
                                mode = DateTime.Now < lastFeatured.AddHours(2) ? RenderMode.None : RenderMode.FeaturedOnly;
                        }
                        else
                            mode = DateTime.Now < lastFeatured.AddHours(2) ? RenderMode.NotificationOnly : RenderMode.Full;
                    }
                }
                else if ((lastFeatured != default(DateTime)) || (lastNotification != default(DateTime)))
                {
                    // With no recorded app run, the featured timestamp is used when set, and the
                    // notification timestamp otherwise. Any agent update within the last 2 hours
                    // skips this run; an older one gives a full render.
                    DateTime lastAgent = (lastFeatured == default(DateTime)) ? lastNotification : lastFeatured;
                    if (lastAgent == default(DateTime))
                        mode = RenderMode.Full;
                    else
                        mode = (DateTime.Now < lastAgent.AddHours(2)) ? RenderMode.None : RenderMode.Full;
                }
                else
                    mode = RenderMode.Full;
            }
            // Ends the run before any API call or storage write.
            if (mode == RenderMode.None)
            {
                return false;
            }

            NotificationCache notifications = null;
            // Notifications are fetched only when LiveTileUpdater reports the live tile as set and
            // the mode includes them.
            if (LiveTileUpdater.IsLiveTileSet() && mode != RenderMode.FeaturedOnly)
                notifications = await GetCurrentNotifications();

            FeaturedResultV3 featured = null;
            // Featured is fetched for FeaturedOnly and Full. A null result later counts as no
            // featured data.
            if (mode != RenderMode.NotificationOnly)
                featured = await GetCurrentFeatured();

            // The two checks differ: featured only needs a non-null result, while notifications
            // need a count, at least one group and a known type for the first group.
            var hasNotifications = HasNotifications(notifications);
            var hasFeatured = HasFeatured(featured);

            // Returning here leaves both timestamps unchanged, so the next run schedules from the
            // previous times.
            if ((!hasNotifications) && (!hasFeatured))
            {
                return false;
            }
            else
            {
                // Each timestamp moves forward only for the source that delivered data, which
                // keeps the other source's 2-, 12- or 24-hour window running.
                if (hasFeatured)
                    StorageHelper.AddOrUpdateInSettings("LastAgentUpdatedFeatured", DateTime.Now);
                if (hasNotifications)
                    StorageHelper.AddOrUpdateInSettings("LastAgentUpdatedNotification", DateTime.Now);

                // Timestamps are already saved at this point, so if Render only stores the tile
                // data (lowmemory), the schedule still treats this run as done.
                await Render(notifications, featured, lowmemory, mode);

                return true;
            }
        }

        /// <summary>
        /// GetCurrentNotifications leaves NotificationNumber null on exceptions and when no group
        /// list came back, so those cases count as no notifications here.
        /// </summary>
        private static bool HasNotifications(NotificationCache notificationCache)
        {
            if ((notificationCache == null) ||
                (!notificationCache.NotificationNumber.HasValue) ||
                (notificationCache.Groups == null) ||
                (notificationCache.Groups.Count == 0) ||
                (notificationCache.Groups[0].EventType == EnumNotificationType.Unknown))
                return false;

            return true;
        }

        /// <summary>
        /// Any non-null result counts, even one whose content fields are all empty.
        /// </summary>
        private static bool HasFeatured(FeaturedResultV3 featuredCache)
        {
            if (featuredCache == null)
                return false;

            return true;
        }

        /// <summary>
        /// Converts the first notification group and the featured result into tile data. It then
        /// either stores one of them for a later run (lowmemory) or draws them according to mode.
        /// </summary>
        private static async Task Render(
            NotificationCache notifications,
            FeaturedResultV3 featured,
            bool lowmemory,
            RenderMode mode)
        {
            NotificationTileData notificationTileData = null;

            if (notifications != null && notifications.Groups != null)
            {
                // Only the first group is used, and it must also pass IsValid. A group whose first
                // moderation is accepted therefore gives no notification tile, even though
                // HasNotifications accepted it. A null count becomes 0.
                var lastNotificatoin = notifications.Groups.FirstOrDefault();
                if (lastNotificatoin != null && IsValid(lastNotificatoin))
                    notificationTileData = await NotificationTileData.Convert(
                        lastNotificatoin,
                        (notifications.NotificationNumber ?? 0));
            }

            FeaturedTileData featuredTileData = null;
            if (featured != null)
                featuredTileData = await FeaturedTileData.Convert(featured);

            // With lowmemory (the default, in the agent) nothing is drawn now: the tile data is
            // stored, and the next run draws it (see the start of UpdateCacheTileAndLockScreen).
            if (lowmemory)
            {
                // tileData.bin holds a single object, so only one kind is stored. Notification
                // wins unless the mode is FeaturedOnly; in Full mode the featured data is not kept
                // for the next run.
                if (mode != RenderMode.FeaturedOnly && notificationTileData != null)
                    await SaveTileData(notificationTileData);
                else if (featuredTileData != null)
                    await SaveTileData(featuredTileData);
                return;
            }

            switch (mode)
			{
                case RenderMode.None:
                    return;
                case RenderMode.FeaturedOnly:
                    if (featuredTileData != null)
                        await UpdateTileAndLockScreen(featuredTileData);
                    break;
                // In this mode featured was never fetched, so featuredTileData is null and the
                // lock screen shows the notification.
                case RenderMode.NotificationOnly:
                    if (notificationTileData != null)
                        await UpdateTileAndLockScreen(notificationTileData, featuredTileData);
                    break;
                // The notification goes on the tile and, when present, featured goes on the lock
                // screen. Without a notification tile, featured goes on both.
                case RenderMode.Full:
                    if (notificationTileData != null)
                        await UpdateTileAndLockScreen(notificationTileData, featuredTileData);
                    else
                        await UpdateTileAndLockScreen(featuredTileData);
                    break;
                default:
                    throw new ArgumentOutOfRangeException("mode");
            }
        }

        /// <summary>
        /// Rejects unknown groups, and user or app-list moderation groups whose first moderation is
        /// Accepted. Every other event type passes.
        /// </summary>
        private static bool IsValid(NotificationGroup notificationGroup)
        {
            if (notificationGroup.EventType == EnumNotificationType.Unknown)
                return false;

            if (notificationGroup.EventType == EnumNotificationType.UserModeration &&
                notificationGroup.UserModerationNotificationItem.Moderations.First().Status == ModerationStatus.Accepted)
                return false;

            if (notificationGroup.EventType == EnumNotificationType.AppListModeration &&
                notificationGroup.AppListModerationNotificationItem.Moderations.First().Status == ModerationStatus.Accepted)
                return false;

            return true;
        }

        /// <summary>
        /// Reads back what SaveTileData wrote, using the same schema version constant. T must match
        /// the type recorded under "TileDataUpdated".
        /// </summary>
        private static async Task<T> LoadTileData<T>() where T : IBinarySerializable, new()
        {
            using (Stream file = StorageHelper.OpenFromIsoStore("tileData.bin"))
            using (BinaryReader reader = new BinaryReader(file))
            {
                return reader.ReadGeneric<T>(BaseResultV3.CurrentSchemaVersion);
            }
        }

        private static async Task SaveTileData<T>(T data) where T : IBinarySerializable
        {
            // A full collection, waiting for finalizers, then a second collection also reclaims
            // objects freed by finalizers before the serialization buffer is allocated.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            byte[] content;

            // Serializes into memory first, then writes the whole byte array to tileData.bin with
            // one call.
            using (MemoryStream memStream = new MemoryStream())
            {
                using (BinaryWriter writer = new BinaryWriter(memStream))
                {
                    writer.WriteGeneric(data, BaseResultV3.CurrentSchemaVersion);
                }
                content = memStream.ToArray();
            }

            await StorageHelper.SaveToIsoStoreAsync("tileData.bin", content);

            // The marker is written only after the file has been saved, so a run that sees it
            // finds data there. Types other than the two tile data classes record null.
            StorageHelper.AddOrUpdateInSettings("TileDataUpdated", (data is FeaturedTileData) ? "featured" : (data is NotificationTileData) ? "notification" : null);
        }

        /// <summary>
        /// Featured-only drawing: both the tile and the lock screen show the featured item.
        /// </summary>
        private static async Task UpdateTileAndLockScreen(FeaturedTileData featured)
        {
            // False here lets the scheduler redraw featured while a fresh notification window is
            // still running.
            StorageHelper.AddOrUpdateInSettings("LastWasNotification", false);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            // Next(0, 2) returns 0 or 1, so the tile-first and lock-screen-first orders are
            // equally likely.
            var type = RandomHelper.Random.Next(0, 2);
            if (type == 0)
            {
                await LiveTileUpdater.UpdateMainTile(featured);
                await LockScreenUpdater.Update(featured);
            }
            else
            {
                await LockScreenUpdater.Update(featured);
                await LiveTileUpdater.UpdateMainTile(featured);
            }
        }

        /// <summary>
        /// The tile always shows the notification. The lock screen shows the featured item when one
        /// is given, and the notification otherwise.
        /// </summary>
        private static async Task UpdateTileAndLockScreen(NotificationTileData notification, FeaturedTileData featured = null)
        {
            // True here makes the scheduler skip runs until the current notification window ends.
            StorageHelper.AddOrUpdateInSettings("LastWasNotification", true);
            GC.Collect();
            GC.WaitForPendingFinalizers();
            GC.Collect();

            var type = RandomHelper.Random.Next(0, 2);
            if (type == 0)
            {
                await LiveTileUpdater.UpdateMainTile(notification);

                if (featured != null)
                    await LockScreenUpdater.Update(featured);
                else
                    await LockScreenUpdater.Update(notification);
            }
            else
            {
                if (featured != null)
                    await LockScreenUpdater.Update(featured);
                else
                    await LockScreenUpdater.Update(notification);

                await LiveTileUpdater.UpdateMainTile(notification);
            }
        }

        /// <summary>
        /// Call HomeAPIV3 to get latest featured item, downloads the image and put it to
        /// isolated storage (as background image)
        /// </summary>
        /// <returns>The featured cache, refreshed when the cached item was out of date</returns>
        public static async Task<FeaturedCache> UpdateFeatured()
        {
            // Single-item featured flow. It returns the cache as is when it was checked within 120
            // minutes. Otherwise it reuses the local JSON when the recorded date is at least the
            // server's update date, and downloads otherwise.
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var screenSize = await LockScreenUpdater.GetScreenSize();

                // LoadFeaturedCache returns a non-null cache, seeded from bundled data when no
                // saved file can be read.
                var cache = await LoadFeaturedCache(iso);

                DateTime minDateTime = DateTime.UtcNow.AddMinutes(-120);
                if (cache.LastCheckDate != null && cache.LastCheckDate.Value > minDateTime)
                {
                    return cache;
                }

                var metadata = await Api.Home.FeaturedMetadata(new RequestBaseV3());

                // Downloaded maps an entity id to the update date of the copy stored on disk.
                // Example: stored 10:00, server 09:00 means the local copy is reused.
                if (cache.Downloaded.ContainsKey(metadata.EntityId) &&
                    cache.Downloaded[metadata.EntityId] >= metadata.UpdateDate)
                {
                    cache.Current = LoadFeatured(metadata.EntityId);

                    // LoadFeatured returns null for a missing or unreadable file. In that case
                    // control falls through to the download below.
                    if (cache.Current != null)
                    {
                        cache.LastCheckDate = DateTime.UtcNow;
                        await SaveFeaturedCache(cache);
                        return cache;
                    }
                }

                // The download is stored both as its own JSON file and as Current, and the cache
                // is saved with the new check time.
                var result = await Api.Home.FeaturedWP8(new FeaturedRequest
                {
                    EntityId = metadata.EntityId
                });

                //Save to cache
                SaveFeatured(result);

                // Save complete cache
                cache.Downloaded[result.EntityId] = result.UpdateDate;
                cache.Current = result;
                cache.LastCheckDate = DateTime.UtcNow;
                await SaveFeaturedCache(cache);

                return cache;
            }
        }

        /// <summary>
        /// Returns a NotificationCache whose count is null and which has no groups when there is no
        /// signed-in user, when the first request returns null, or when anything throws.
        /// </summary>
        private static async Task<NotificationCache> GetCurrentNotifications()
        {
            NotificationCache result = new NotificationCache();
            try
            {
                // If reading the device property throws, the id stays "unknown". A value that is
                // not a string gives null.
                var uid = "unknown";
                try
                {
                    uid = UserExtendedProperties.GetValue("ANID2") as string;
                }
                catch { }

                UserDataStore user = null;
                // user.json holds the signed-in user. Without a username, no request is made.
                user = SerializationHelper.DeserializeJsonFromIsoStoreAsync<UserDataStore>("user.json");
                if ((user.UserModel != null) && (!string.IsNullOrEmpty(user.UserModel.Username)))
                {
                    var pageIndex = 0;
                    // PageSize 1 means each page holds a single group, so paging walks through
                    // groups one at a time.
                    NotificationsResult notifications = await BackgroundTaskManager.Api.Notification.List(new ListNotificationsRequest
                    {
                        UserId = user.UserModel.UserId,
                        Token = user.UserModel.Token,
                        UniqueId = uid,
                        PageIndex = pageIndex,
                        PageSize = 1
                    });

                    if (notifications == null)
                        return result;

                    // Fetches pages 1 to 3 in turn until one holds a valid group, which makes at
                    // most four requests. Example: pages 0 and 1 hold accepted moderations and
                    // page 2 is valid, so three requests are made. If none is valid, the last page
                    // fetched is used anyway.
                    while (((notifications.Groups == null) || (notifications.Groups.Count < 1) || (!IsValid(notifications.Groups[0]))) && (pageIndex < 3))
                    {
                        notifications = await BackgroundTaskManager.Api.Notification.List(new ListNotificationsRequest
                        {
                            UserId = user.UserModel.UserId,
                            Token = user.UserModel.Token,
                            UniqueId = uid,
                            PageIndex = ++pageIndex,
                            PageSize = 1
                        });
                    }

                    if (notifications.Groups != null)
                    {
                        // The count is the server's count of new notifications, not the number of
                        // groups returned.
                        result.NotificationNumber = notifications.NewNotificationsCount;
                        result.Groups = notifications.Groups;
                    }
                }
            }
            catch (Exception) { result.NotificationNumber = null; }
            return result;
        }

        /// <summary>
        /// Rotates through the cached multi-featured items by picking the entry after the one shown
        /// last, and wraps to the first. Example: with items A, B, C, a last id of B gives C. C
        /// gives index 3, which is reset to A. An unknown id leaves -1, which also gives A.
        /// </summary>
        private static async Task<FeaturedResultV3> GetCurrentFeatured()
        {
            FeaturedResultV3 result = null;

            try
            {
                var multiFeaturedCache = await BackgroundTaskManager.UpdateMultiFeatured();

                if (multiFeaturedCache != null && multiFeaturedCache.Current != null &&
                    multiFeaturedCache.Current.Items != null && multiFeaturedCache.Current.Items.Count > 0)
                {
                    var items = multiFeaturedCache.Current.Items;
                    var lastEntityId = StorageHelper.ReadFromSettings<string>("LastFeaturedEntityID");

                    int currentItem = -1;
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (items[i].EntityId == lastEntityId)
                        {
                            currentItem = i + 1;
                            break;
                        }
                    }
                    if (currentItem < 0 || currentItem >= items.Count)
                    {
                        currentItem = 0;
                    }
                    result = LoadFeatured(items[currentItem].EntityId);
                    // Saving the shown id is what moves the rotation forward on the next run.
                    StorageHelper.AddOrUpdateInSettings("LastFeaturedEntityID", result.EntityId);
                }

                // The multi-featured cache is written back even when it holds no items.
                if (multiFeaturedCache != null)
                {
                    await SaveMultiFeaturedCache(multiFeaturedCache);
                }
            }
            catch (Exception) { }

            return result;
        }

        /// <summary>
        /// Writes each featured result to FeaturedCache/&lt;EntityId&gt;.json, which LoadFeatured
        /// reads and DeleteFeatured removes.
        /// </summary>
        private static void SaveFeatured(FeaturedResultV3 featured)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                iso.CreateDirectory("FeaturedCache");
                SerializationHelper.SerializeJsonToIsoStoreAsync<FeaturedResultV3>(StringHelper.Complete("FeaturedCache/{0}.json", featured.EntityId), featured);
            }
        }

        /// <summary>
        /// Dvlup counterpart of SaveFeatured. It writes to FeaturedCacheDvlup/, which
        /// LoadFeaturable reads and DeleteFeatured with isDvlup removes.
        /// </summary>
        private static void SaveFeaturable(ApplicationV3 featurable)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                iso.CreateDirectory("FeaturedCacheDvlup");
                SerializationHelper.SerializeJsonToIsoStoreAsync<ApplicationV3>(StringHelper.Complete("FeaturedCacheDvlup/{0}.json", featurable.EntityId), featurable);
            }
        }

        /// <summary>
        /// Refreshes the regional multi-featured cache. It fetches metadata, filters out installed
        /// apps, keeps at most five items, downloads changed ones, trims old entries and saves. Any
        /// exception returns whatever cache had been loaded up to that point.
        /// </summary>
        public static async Task<MultiFeaturedCache> UpdateMultiFeatured()
        {
            MultiFeaturedCache cache = null;
            try
            {
                using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    var screenSize = await LockScreenUpdater.GetScreenSize();

                    // The loader substitutes an empty cache for a missing or unreadable file.
                    cache = LoadMultiFeaturedCache(iso);
                    var minDateTime = DateTime.UtcNow.AddHours(-8);
                    // A cache with no region string, or one that does not parse, counts as a
                    // different region and forces a refresh.
                    var isSameRegion = IsCacheRegionEqualsToCurrentRegion(cache);
                    var region = StorageHelper.GetValueOrDefaultFromSettings<VellaNexRegion>("MostRecentRegion", VellaNexRegion.Global);

                    // Both conditions are required: a cache checked 1 hour ago but saved for
                    // another region is still refreshed.
                    if (cache != null && cache.LastCheckDate != null && cache.LastCheckDate.Value > minDateTime && isSameRegion)
                    {
                        return cache;
                    }

                    // The current region is applied to the request configuration before the
                    // metadata call.
                    InitializationManager.UpdateRequestConfig(region);

                    var metadata = await Api.Home.MultiFeaturedMetadata(new RequestBaseV3());
                    // A null metadata response keeps the old cache without saving it.
                    if (metadata == null)
                    {
                        return cache;
                    }
                    if (cache == null)
                    {
                        return null;
                    }

                    await InstalledPackagesManager.Init();
                    if (InstalledPackagesManager.InstalledApps != null)
                    {
                        // Installed package IDs are compared as strings against each item's
                        // EntityId.
                        var ids = from p in InstalledPackagesManager.InstalledApps select p.ID.ToString();
                        List<MultiFeaturedMetadataItem> items = new List<MultiFeaturedMetadataItem>();
                        if (metadata.Items != null)
                        {
                            items = metadata.Items.Where(i => !ids.Contains(i.EntityId)).ToList<MultiFeaturedMetadataItem>();
                        }
                        // If filtering would remove every item, the unfiltered list is kept so
                        // that something is still featured. Example: 3 items, all installed, keeps
                        // all 3.
                        if (items.Any())
                        {
                            metadata.Items = items;
                        }
                    }

                    var currentFeatureIds = new List<string>();
                    var random = new Random();

                    if (metadata.Items != null)
                    {
                        // Removes random entries until five remain. Example: 8 items leads to
                        // three random removals.
                        while (metadata.Items.Count > FEATURED_ITEM_COUNT)
                        {
                            metadata.Items.RemoveAt(random.Next(metadata.Items.Count));
                        }

                        // currentFeatureIds collects every kept id, so the trimming below never
                        // deletes an item that is being featured now.
                        await UpdateFeatureCacheWithItems(currentFeatureIds, cache, metadata.Items);
                    }

                    #region remove old items from cache
                    // Deletes entries in the order Keys enumerates them and stops at the first
                    // current id, so the count can stay above 35. Example: 37 entries whose first
                    // key is stale and second is current end at 36.
                    while (cache.CacheUpdateDates.Count > FEATURED_ITEM_CACHE_COUNT)
                    {
                        var firstKey = cache.CacheUpdateDates.Keys.ElementAt(0);
                        if (currentFeatureIds.Contains(firstKey))
                        {
                            break;
                        }

                        await DeleteFeatured(firstKey);
                        cache.CacheUpdateDates.Remove(firstKey);
                    }
                    #endregion

                    var multiCurrentItems = new List<MultiFeaturedMetadataItem>();
                    if (metadata.Items != null)
                    {
                        multiCurrentItems.AddRange(metadata.Items);
                    }
                    // Current is rebuilt from the kept items only, so GetCurrentFeatured and
                    // LoadMultiFeatured see at most five.
                    cache.Current = new MultiFeaturedMetadata()
                    {
                        Items = multiCurrentItems
                    };
                    cache.LastCheckDate = DateTime.UtcNow;
                    cache.VellaNexRegion = region.ToString();
                    await SaveMultiFeaturedCache(cache);

                    return cache;
                }
            }
            catch
            {
                return cache;
            }
        }

        /// <summary>
        /// Downloads each item whose cached date is older than its metadata date, or that has no
        /// cached date. It writes the item's JSON, removes its stored tile and lock-screen images,
        /// and records the new date. Every id is added to currentFeatureIds, including skipped
        /// ones.
        /// </summary>
        private static async Task UpdateFeatureCacheWithItems(List<string> currentFeatureIds, MultiFeaturedCache cache, IEnumerable<MultiFeaturedMetadataItem> items)
        {
            foreach (var item in items)
            {
                currentFeatureIds.Add(item.EntityId);

                // Example: cached 12:00 and metadata 12:00 skips the download, because equal dates
                // count as current.
                if (cache.CacheUpdateDates.ContainsKey(item.EntityId) && cache.CacheUpdateDates[item.EntityId] >= item.UpdateDate)
                {
                    continue;
                }

                var featured = await Api.Home
                    .FeaturedWP8(new FeaturedRequest
                    {
                        EntityId = item.EntityId
                    });

                //Save to cache
                SaveFeatured(featured);
                await DeleteFeatureImages(featured.EntityId);

                cache.CacheUpdateDates[featured.EntityId] = featured.UpdateDate;
            }
        }

        /// <summary>
        /// Same flow as UpdateFeatured, but with a 60-minute window. It returns null instead of the
        /// cache when the cache was checked recently. After a download it returns the cache without
        /// saving it, while the reuse path does save.
        /// </summary>
        public static async Task<FeaturedCache> GetFeaturedOrNull()
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                var screenSize = await LockScreenUpdater.GetScreenSize();

                var cache = await LoadFeaturedCache(iso);
                var minDateTime = DateTime.UtcNow.AddMinutes(-60);

                if (cache.LastCheckDate != null && cache.LastCheckDate.Value > minDateTime)
                {
                    return null;
                }

                var metadata = await Api.Home.FeaturedMetadata(new RequestBaseV3());

                if (cache.Downloaded.ContainsKey(metadata.EntityId) &&
                    cache.Downloaded[metadata.EntityId] >= metadata.UpdateDate)
                {
                    cache.Current = LoadFeatured(metadata.EntityId);

                    if (cache.Current != null)
                    {
                        cache.LastCheckDate = DateTime.UtcNow;
                        await SaveFeaturedCache(cache);
                        return cache;
                    }
                }

                var result = await Api.Home.FeaturedWP8(new FeaturedRequest
                {
                    EntityId = metadata.EntityId
                });

                //Save to cache
                SaveFeatured(result);

                // Save complete cache
                cache.Downloaded[result.EntityId] = result.UpdateDate;
                cache.Current = result;
                cache.LastCheckDate = DateTime.UtcNow;

                return cache;
            }
        }

        /// <summary>
        /// Removes an item's JSON from the folder chosen by isDvlup; for regular items it also
        /// removes the rendered images. Any exception is swallowed, so callers still drop the cache
        /// entry.
        /// </summary>
        public static async Task DeleteFeatured(string entityId, bool isDvlup = false)
        {
            try
            {
                using (var storage = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    storage.DeleteFile(isDvlup ?
                        StringHelper.Complete("FeaturedCacheDvlup/{0}.json", entityId) :
                        StringHelper.Complete("FeaturedCache/{0}.json", entityId));

                    if (!isDvlup)
                    {
                        await DeleteFeatureImages(entityId);
                    }
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Image files live under Shared\ShellContent, the isolated-storage folder the platform
        /// reads tile images from.
        /// </summary>
        public static async Task DeleteFeatureImages(string entityId)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                string path = StringHelper.Complete("Shared\\ShellContent\\MainTile_small_{0}.png", entityId);
                // The square and wide tiles are deleted only when the small one exists. The lock
                // screen image is checked on its own.
                if (iso.FileExists(path))
                {
                    iso.DeleteFile(path);
                    iso.DeleteFile(StringHelper.Complete("Shared\\ShellContent\\MainTile_square_{0}.png", entityId));
                    iso.DeleteFile(StringHelper.Complete("Shared\\ShellContent\\MainTile_wide_{0}.png", entityId));
                }
                string lock_path = StringHelper.Complete("Shared\\ShellContent\\lockscreen_{0}.png", entityId);
                if (iso.FileExists(lock_path))
                {
                    iso.DeleteFile(lock_path);
                }
            }
        }

        /// <summary>
        /// Returns null when the file is missing or reading throws, and callers treat null as not
        /// cached.
        /// </summary>
        public static FeaturedResultV3 LoadFeatured(string entityId)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    // The id is lowercased to build the file name.
                    string filename = StringHelper.Complete("FeaturedCache/{0}.json", entityId.ToLower());
                    if (iso.FileExists(filename))
                    {
                        return SerializationHelper.DeserializeJsonFromIsoStoreAsync<FeaturedResultV3>(filename);
                    }
                }
                catch
                {
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Dvlup counterpart of LoadFeatured, reading ApplicationV3 data from FeaturedCacheDvlup/.
        /// </summary>
        private static ApplicationV3 LoadFeaturable(string entityId)
        {
            using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
            {
                try
                {
                    string filename = StringHelper.Complete("FeaturedCacheDvlup/{0}.json", entityId.ToLower());
                    if (iso.FileExists(filename))
                    {
                        return SerializationHelper.DeserializeJsonFromIsoStoreAsync<ApplicationV3>(filename);
                    }
                }
                catch
                {
                    return null;
                }

                return null;
            }
        }

        /// <summary>
        /// Same freshness and region rules as UpdateMultiFeatured, but the source is FeaturedV4 and
        /// only its Dvlup apps end up in the cache.
        /// </summary>
        public static async Task<MultiFeaturedCache> UpdateDvlupMultiFeaturedCache()
        {
            MultiFeaturedCache cache = null;
            try
            {
                using (var iso = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    cache = LoadMultiFeaturedCache(iso, true);
                }
                var minDateTime = DateTime.UtcNow.AddHours(-8);
                var isSameRegion = IsCacheRegionEqualsToCurrentRegion(cache);
                var region = StorageHelper.GetValueOrDefaultFromSettings<VellaNexRegion>("MostRecentRegion", VellaNexRegion.Global);

                if (cache != null && cache.LastCheckDate != null && cache.LastCheckDate.Value > minDateTime && isSameRegion)
                {
                    return cache;
                }

                InitializationManager.UpdateRequestConfig(region);

                var result = await Api.Home.FeaturedV4(new RequestBaseV3());
                if (result == null)
                {
                    return cache;
                }
                if (cache == null)
                {
                    return null;
                }

                await InstalledPackagesManager.Init();
                if (InstalledPackagesManager.InstalledApps != null)
                {
                    var installedApps = from p in InstalledPackagesManager.InstalledApps select p.ID.ToString();
                    List<MultiFeaturedMetadataItem> items = new List<MultiFeaturedMetadataItem>();
                    if (result.Items != null)
                    {
                        items = result.Items.Where(i => !installedApps.Contains(i.EntityId)).ToList<MultiFeaturedMetadataItem>();
                    }
                    List<DvlupFeaturedItem> dvlups = new List<DvlupFeaturedItem>();
                    if (result.Dvlup != null)
                    {
                        dvlups = result.Dvlup.Where(i => !installedApps.Contains(i.App.EntityId)).ToList<DvlupFeaturedItem>();
                    }
                    // When both filtered lists are empty, both unfiltered lists are kept. If
                    // either still has entries, both are replaced. Example: all Items are
                    // installed but one Dvlup app remains, so Items becomes empty and Dvlup has
                    // one entry.
                    if (items.Any() || dvlups.Any())
                    {
                        result.Items = items;
                    }
                    if (items.Any() || dvlups.Any())
                    {
                        result.Dvlup = dvlups;
                    }
                }

                // Regular items are discarded, because only Dvlup apps feed this cache.
                result.Items = null;

                if (result.Dvlup != null)
                {
                    // Trims trailing entries until five remain.
                    while (result.Dvlup.Count > FEATURED_ITEM_COUNT)
                    {
                        result.Dvlup.RemoveAt(result.Dvlup.Count - 1);
                    }
                    foreach (var app in result.Dvlup)
                    {
                        // Every kept app's JSON is rewritten on each refresh, regardless of its
                        // update date.
                        SaveFeaturable(app.App);
                        cache.CacheUpdateDates[app.App.EntityId] = app.UpdateDate;
                    }
                }

                #region remove old items from cache
                // Has no current-id check, so trimming continues until at most 35 entries remain.
                while (cache.CacheUpdateDates.Count > FEATURED_ITEM_CACHE_COUNT)
                {
                    var firstKey = cache.CacheUpdateDates.Keys.ElementAt(0);

                    await DeleteFeatured(firstKey, true);
                    cache.CacheUpdateDates.Remove(firstKey);
                }
                #endregion

                var multiCurrentItems = new List<MultiFeaturedMetadataItem>();
                if (result.Dvlup != null)
                {
                    // Dvlup apps are turned into metadata items, so LoadMultiFeatured can read
                    // both caches through Current.Items.
                    multiCurrentItems.AddRange(result.Dvlup.Select(dfi => new MultiFeaturedMetadataItem { EntityId = dfi.App.EntityId, UpdateDate = dfi.UpdateDate }));
                }
                cache.Current = new MultiFeaturedMetadata()
                {
                    Items = multiCurrentItems
                };
                cache.LastCheckDate = DateTime.UtcNow;
                cache.VellaNexRegion = region.ToString();
                await SaveMultiFeaturedCache(cache, true);

                return cache;
            }
            catch
            {
                return cache;
            }
        }

        /// <summary>
        /// Builds the list to display: Dvlup apps first, then regular items, cut to five. If that
        /// yields nothing, bundled JSON is used instead.
        /// </summary>
        public static async Task<List<IFeaturable>> LoadMultiFeatured(bool update)
        {
            var featured = new List<IFeaturable>();
            try
            {
                try
                {
                    MultiFeaturedCache cache;
                    // When update is true a refresh is forced. Otherwise the stored cache is used
                    // and refreshed only if its region differs from the current one.
                    if (update)
                    {
                        cache = await BackgroundTaskManager.UpdateMultiFeatured();
                    }
                    else
                    {
                        cache = BackgroundTaskManager.LoadMultiFeaturedCache();
                        var isSameRegion = IsCacheRegionEqualsToCurrentRegion(cache);
                        if (!isSameRegion)
                        {
                            cache = await BackgroundTaskManager.UpdateMultiFeatured();
                        }
                    }

                    // dvlup stuffs
                    var metadata = await BackgroundTaskManager.UpdateDvlupMultiFeaturedCache();
                    var items = metadata.Current.Items;
                    if (items != null && items.Any())
                    {
                        // Apps whose stored JSON cannot be read are dropped by the null filter.
                        featured.AddRange(items.Select(item => BackgroundTaskManager.LoadFeaturable(item.EntityId)).Where(f => f != null));
                    }

                    // multi and regionalized
                    items = cache.Current.Items;
                    if (items != null && items.Any())
                    {
                        // Each cached result contributes the first non-null of AppList, User and
                        // App, in that order. Results with none of them are skipped.
                        featured.AddRange(
                            items.Select(item => BackgroundTaskManager.LoadFeatured(item.EntityId))
                            .Select(cached => new IFeaturable[] { cached.AppList, cached.User, cached.App })
                            .Select(objs => objs.Where(o => o != null).ToArray())
                            .Where(objs => objs.Length > 0)
                            .Select(objs => objs[0]));
                    }

                    // Dvlup entries come first, so cutting from the end drops regular items first.
                    // Example: 3 Dvlup and 4 regular items lose the last two regular ones.
                    while (featured.Count > FEATURED_ITEM_COUNT)
                    {
                        featured.RemoveAt(featured.Count - 1);
                    }
                }
                catch { }

                // pad in unregionalized metadata
                if (featured.Count < 1)
                {
                    // Reached only when nothing was gathered, including when the block above
                    // threw. The Global region gets five bundled entries.
                    if (StorageHelper.GetValueOrDefaultFromSettings<VellaNexRegion>("MostRecentRegion", VellaNexRegion.Global) == VellaNexRegion.Global)
                    {
                        var appList = SerializationHelper.DeserializeJsonFromResourceAsync<AppListV3>("Assets/Json/feature1.json", UriKind.Relative);
                        featured.Add(appList);

                        var app = SerializationHelper.DeserializeJsonFromResourceAsync<ApplicationV3>("Assets/Json/feature2.json", UriKind.Relative);
                        featured.Add(app);

                        app = SerializationHelper.DeserializeJsonFromResourceAsync<ApplicationV3>("Assets/Json/feature3.json", UriKind.Relative);
                        featured.Add(app);

                        var user = SerializationHelper.DeserializeJsonFromResourceAsync<UserV3>("Assets/Json/feature4.json", UriKind.Relative);
                        featured.Add(user);

                        app = SerializationHelper.DeserializeJsonFromResourceAsync<ApplicationV3>("Assets/Json/feature5.json", UriKind.Relative);
                        featured.Add(app);
                    }
                    else
                    {
                        // Any other region gets a single bundled app.
                        var app = SerializationHelper.DeserializeJsonFromResourceAsync<ApplicationV3>("Assets/Json/feature2.json", UriKind.Relative);
                        featured.Add(app);
                    }
                }

                return featured;
            }
            catch
            {
                return featured;
            }
        }

        /// <summary>
        /// Returns false for a null cache, for a missing or unparsable region string, and for any
        /// exception.
        /// </summary>
        private static bool IsCacheRegionEqualsToCurrentRegion(MultiFeaturedCache multiFeaturedCache)
        {
            bool isSameRegion = false;
            try
            {
                var currentRegion = StorageHelper.GetValueOrDefaultFromSettings<VellaNexRegion>("MostRecentRegion", VellaNexRegion.Global);
                if (multiFeaturedCache != null)
                {
                    try
                    {
                        // Enum.Parse reads the name written by region.ToString() when the cache
                        // was saved.
                        var cacheRegion = (VellaNexRegion)Enum.Parse(typeof(VellaNexRegion), multiFeaturedCache.VellaNexRegion);
                        isSameRegion = cacheRegion == currentRegion;
                    }
                    catch
                    {
                        isSameRegion = false;
                    }
                }
            }
            catch (Exception)
            {
                isSameRegion = false;
            }

            return isSameRegion;
        }

        /// <summary>
        /// Writes featured-cache.json, which LoadFeaturedCache reads back.
        /// </summary>
        public static async Task SaveFeaturedCache(FeaturedCache cache)
        {
            SerializationHelper.SerializeJsonToIsoStoreAsync<FeaturedCache>("featured-cache.json", cache);
        }

        public static async Task SaveMultiFeaturedCache(MultiFeaturedCache metadata, bool isDvlup = false)
        {
            // The flag picks a separate file, so the regular and Dvlup multi caches never
            // overwrite each other.
            SerializationHelper.SerializeJsonToIsoStoreAsync<MultiFeaturedCache>(isDvlup ? "multifeatured-cache-dvlup.json" : "multifeatured-cache.json", metadata);
        }

        /// <summary>
        /// Returns a non-null cache. A missing or unreadable file gives a new cache seeded with the
        /// bundled featuredList.json app list, and other errors give an empty one. The storage is
        /// disposed in finally, including one passed in by the caller.
        /// </summary>
        public static async Task<FeaturedCache> LoadFeaturedCache(IsolatedStorageFile storage = null)
        {
            try
            {
                if (storage == null)
                    storage = IsolatedStorageFile.GetUserStoreForApplication();

                FeaturedCache cache = null;

                try
                {
                    if (storage.FileExists("featured-cache.json"))
                        cache = SerializationHelper.DeserializeJsonFromIsoStoreAsync<FeaturedCache>("featured-cache.json");
                }
                catch
                {
                    cache = null;
                }

                if (cache == null)
                {
                    // A new cache has no LastCheckDate, so the next UpdateFeatured call goes to
                    // the API.
                    cache = new FeaturedCache() { Current = new FeaturedResultV3() };
                    var appList = SerializationHelper.DeserializeJsonFromResourceAsync<AppListV3>("Assets/Json/featuredList.json", UriKind.Relative);
                    cache.Current.AppList = appList;
                }

                return cache;
            }
            catch (Exception)
            {
                return new FeaturedCache() { Current = new FeaturedResultV3() };
            }
            finally
            {
                if (storage != null) storage.Dispose();
            }
        }

        private static MultiFeaturedCache LoadMultiFeaturedCache(IsolatedStorageFile storage = null, bool dvlup = false)
        {
            try
            {
                if (storage == null)
                    storage = IsolatedStorageFile.GetUserStoreForApplication();

                MultiFeaturedCache cache = null;

                try
                {
                    var fileName = dvlup ? "multifeatured-cache-dvlup.json" : "multifeatured-cache.json";
                    if (storage.FileExists(fileName))
                        cache = SerializationHelper.DeserializeJsonFromIsoStoreAsync<MultiFeaturedCache>(fileName);
                }
                catch
                {
                    cache = null;
                }

                // The dvlup flag selects the file. A missing or unreadable file gives a new cache
                // with an empty Current and no region. The storage, including a caller's, is
                // disposed in finally.
                return cache ?? new MultiFeaturedCache()
                               {
                                   Current = new MultiFeaturedMetadata()
                               };
            }
            catch (Exception)
            {
                return new MultiFeaturedCache()
                       {
                           Current = new MultiFeaturedMetadata()
                       };
            }
            finally
            {
                if (storage != null) storage.Dispose();
            }
        }

        #endregion
        #region private fields
        /// <summary>
        /// Scheduling result of UpdateCacheTileAndLockScreen. It controls which sources are fetched
        /// and drawn, and None ends the run before any fetch.
        /// </summary>
        enum RenderMode
        {
            None,
            FeaturedOnly,
            NotificationOnly,
            Full,
        }
        #endregion
    }
}
