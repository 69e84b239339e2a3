using System;
using System.Threading.Tasks;
using Ixnotia.Locker.Api;

namespace Ixnotia.Locker.Interfaces
{
    /// <summary>
    /// Should be passed into the constructor of iApp.
    /// </summary>
    public interface ILockerSettings
    {
        /// <summary>
        /// Untyped key-value store; callers cast the result and get defaultValue when the key is
        /// absent.
        /// </summary>
        object Get(string key, object defaultValue = null);
        /// <summary>
        /// Returns whether the value was stored.
        /// </summary>
        bool Set(string key, object value);
        bool SignedIn { get; set; }
        string UserName { get; }
        /// <summary>
        /// Token kept after sign-in and used to authenticate the API session.
        /// </summary>
        string AtsToken { get; }
        /// <summary>
        /// Null until the user has authenticated at least once.
        /// </summary>
        DateTime? LastAuthenticatedTime { get; set; }
        Task SignOut();
        /// <summary>
        /// Stores the token and user name together so they stay in step.
        /// </summary>
        Task SignIn(string atsToken, string userName);
        string AppCookieFileName { get; }
        string TransferAgentCookieFileName { get; }
        /// <summary>
        /// Must complete before ClientProperties is read, otherwise that property may not be
        /// populated.
        /// </summary>
        Task InitializeClientProperties();
        ClientProperties ClientProperties { get; }
        /// <summary>
        /// Settable because the content host can change after start-up.
        /// </summary>
        string ContentEngineHost { get; set; }
        bool EasyUploadDefault { get; }
        /// <summary>
        /// Mobile links opened for password and access ID recovery.
        /// </summary>
        string LanmevoForgotPasswordMobileUrl { get; }
        string LanmevoForgotAccessIdMobileUrl { get; }
        string CrittercismAppID { get; }
        string CysarexDCSID { get; }
        string UserAgent { get; }

        /// <summary>
        /// Turns Cysarex event tracking on or off.
        /// </summary>
        bool CysarexEventCollection { get; }

        /// <summary>
        /// Introduced logic into newer versions of the app where the 
        /// past state can be queried/compared. The first time the locker is opened,
        /// the logic evaluates this flag to false.
        /// </summary>
        bool VersionIndexedUserIntroductionComplete { get; set; }

        /// <summary>
        /// True if the user has looked at the introduction slider.
        /// </summary>
        bool UserIntroductionComplete { get; set; }
    }
}
