namespace Telnezo.Api.Response.StatusCodes
{
    /// <summary>
    /// StartSource response codes.
    /// </summary>
    public enum StartSourceStatusCodes
    {
        /// <summary>
        /// Returned if successful.
        /// </summary>
        OK = 200,

        /// <summary>
        /// Null or missing location, times or localId. 
        /// </summary>
        MissingOrInvalidLocationTimesOrLocalId = 400,

        /// <summary>
        /// Returned when sourceid is not null but the source does not exits.
        /// </summary>
        SourceIdentifiedInIdDoesNotExists = 404
    }
}
