namespace Ixnotia.Locker.Interfaces
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Ixnotia.Locker.Models;
    using Ixnotia.Locker.Models.Account;
    using Ixnotia.Locker.Models.Security;
    using Ixnotia.Locker.Models.Subscription;

    /// <summary>
    /// Account, subscription and plan data for the signed-in user, loaded lazily from the services.
    /// </summary>
    public interface ILockerUser
    {
        CheckUser CheckUser { get; set; }
        AccountInfo AccountInfo { get; set; }
        SubscriptionDetails SubscriptionDetails { get; set; }
        IList<StorageOffer> AvailableStorageOffers { get; set; }
        
        /// <summary>
        /// With overwrite false, values already loaded are kept instead of fetched again.
        /// </summary>
        Task PopulateUser(bool overwrite = true);
        Task PopulateCheckUser(bool overwrite = true);
        Task PopulateAccountInfo(bool overwrite = true);
        Task PopulateSubscriptionDetails(bool overwrite = true);
        Task PopulateAvailableStorageOffers(bool overwrite = true);

        /// <summary>
        /// The handler receives the response status and error when a request fails, instead of an
        /// exception.
        /// </summary>
        Task<IList<StorageOffer>> GetAvailableStorageOffersAsync(Action<ResponseStatus, Error> errorHandler = null);
        Task<AccountInfo> GetAccountInfoAsync(Action<ResponseStatus, Error> errorHandler = null);
        Task<SubscriptionDetails> GetSubscriptionDetailsAsync(Action<ResponseStatus, Error> errorHandler = null);
        Task<CheckUser> GetCheckUserAsync(Action<ResponseStatus, Error> errorHandler = null);

        /// <summary>
        /// True when no larger storage plan can be offered.
        /// </summary>
        bool IsHighestPlan { get; }
        /// <summary>
        /// Storage used as a whole-number percentage of the plan, for example 45 for 4.5 of 10 GB.
        /// </summary>
        int UsagePercentage { get; }
        /// <summary>
        /// Free space remaining under the current plan.
        /// </summary>
        long SpaceAvailable { get; }

        /// <summary>
        /// Set to true when the user has clicked "Sign Up!" from the native "Manage Subscription" confirm identity dialog
        /// and is awaiting a response that may return space widget info.
        /// </summary>
        bool InReactivationFlow { get; set; }

        /// <summary>
        /// Set to true when the user cancels the "Manage Subscription" confirm identity dialog.
        /// </summary>
        bool IsConfirmIdentityFailed { get; set; }
    }
}
