using System.Diagnostics.CodeAnalysis;

namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// A file size of 0 is rejected the same as a missing one, both with 400.
    /// </summary>
    public enum InitiateUploadStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Missing or 0 file size.
        /// </summary>
        MissingOr0FileSize = 400
    }
}
