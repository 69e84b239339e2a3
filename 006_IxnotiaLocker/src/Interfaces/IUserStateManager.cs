using System.Threading.Tasks;

namespace Ixnotia.Locker.Interfaces
{
    /// <summary>
    /// Storage-quota checks and prompts around sign-in and uploads.
    /// </summary>
    public interface IUserStateManager
    {
        bool ProfileInformationChangedLastAuthentication { get; set; }
        Task PerformLoginOutOfSpaceCheckAsync();
        Task PerformAfterUploadOutOfSpaceCheckAsync();
        Task PerformBeforeUploadSpaceCheckAsync();
        /// <summary>
        /// Returns false when bytesAttempting would not fit in the user's remaining space.
        /// </summary>
        Task<bool> PerformBeforeUploadSpaceAvailableCheckAsync(long bytesAttempting);
        /// <summary>
        /// The usage value is a percentage, as with ILockerUser.UsagePercentage.
        /// </summary>
        Task ShowSpaceUsageWarningAgainstPlanTier(int usage, bool highestPlanOnly);

        /// <summary>
        /// The return value indicates whetther to prompt the user with an error dialog.
        /// </summary>
        /// <returns>Return true to prompt user with an error dialog.</returns>
        bool NeedToConfirmIdentity();

        /// <summary>
        /// Prompts the user to use WiFi for the upload.<br />
        /// executeAction: bool = Whether the user wants to continue anyway.
        /// </summary>
        void PromptForWiFiRecommendation(decimal totalSize, System.Action<bool> executeAction);

        /// <summary>
        /// Gets the minimum files storage +meta/thumb over it which is recommended to trigger
        /// a prompt to use WiFi for upload.
        /// </summary>
        long WaitForWiFiWarningMinimumBytes { get; }
    }
}
