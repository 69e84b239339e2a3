using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// A 400 here means the request carried neither Facebook ids nor contact emails.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum PartitionFriendsStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Returned when none of facebookUserIds or devicedContacstEmails is not empty.
        /// </summary>
        NotFacebookIdsOrContacts = 400,
    }
}
