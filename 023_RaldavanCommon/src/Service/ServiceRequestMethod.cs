namespace Raldavan.Common.Service
{
    /// <summary>
    /// The HTTP method a service request is sent with.
    /// </summary>
    public enum ServiceRequestMethod
    {
        GET,
        POST
    }
}
