namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// UploadPart response codes.
    /// </summary>
    public enum UploadPartStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,
    }
}
