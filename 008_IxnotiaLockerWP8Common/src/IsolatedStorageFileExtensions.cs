/*
 * Extension helpers that check whether an isolated storage quota has room, or ask to enlarge it.
 */
using System.IO.IsolatedStorage;

namespace Ixnotia.Locker.WP8.Common
{
    public static class IsolatedStorageFileExtensions
    {
        public static bool HasRoomFor(this IsolatedStorageFile storage, long additionalSpaceRequired)
        {
            return (storage.AvailableFreeSpace >= additionalSpaceRequired);
        }

        public static bool RequestRoomFor(this IsolatedStorageFile storage, long additionalSpaceRequired)
        {
            try
            {
                // When the request exceeds free space, only the shortfall is added: needing 100
                // with 30 free raises the quota by 70. Otherwise the full amount is added.
                if (additionalSpaceRequired > storage.AvailableFreeSpace)
                {
                    additionalSpaceRequired -= storage.AvailableFreeSpace;
                }

                return storage.IncreaseQuotaTo(storage.Quota + additionalSpaceRequired);
            }
            catch (IsolatedStorageException)
            {
                // A failed quota increase reports false instead of propagating the exception.
                return false;
            }
        }
    }
}
