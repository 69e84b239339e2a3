using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Values are the raw HTTP codes returned by user creation, with no zero member.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum CreateUserStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Missing some or all of userName, email or password.
        /// </summary>
        MissingNameEmailOrPassword = 400,

        /// <summary>
        /// Duplicate username or email.
        /// </summary>
        DuplicateNameOrEmail = 409,
        BadRequest = MissingNameEmailOrPassword,
        UserExists = DuplicateNameOrEmail,
    }
}
