// Stand-in for the phone's Windows.Storage.AccessCache.StorageApplicationPermissions (Windows Runtime).
namespace Windows.Storage.AccessCache
{
    public static class StorageApplicationPermissions
    {
        private static readonly StorageItemAccessList FutureAccess = new StorageItemAccessList("FutureAccessList.txt");

        public static StorageItemAccessList FutureAccessList
        {
            get { return FutureAccess; }
        }
    }
}
