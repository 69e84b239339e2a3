using Ixnotia.Locker.Interfaces;

namespace Ixnotia.Locker.WP8.Common
{
    public interface IWp8LockerSettings : ILockerSettings
    {
        /// <summary>
        /// This value is used to detect wether it is the first run of the background agent
        /// </summary>
        bool HasCompletedAnotherBackgroundUpload { get; set; }
    }
}
