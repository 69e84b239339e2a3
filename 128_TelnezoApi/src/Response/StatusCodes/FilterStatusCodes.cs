/*
 * Filter status with one member, OK equal to 200, so a default value of zero has no name.
 */
using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// Suppresses the rule that asks for a zero member.
    /// </summary>
    [SuppressMessageAttribute("Microsoft.Design", "CA1008:EnumsShouldHaveZeroValue")]
    public enum FilterStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,
    }
}
