// Replaces the usage-analytics SDK's ClientType: the kind of client reporting (the names the SDK's versions used).
namespace Nokia.Analytics
{
    public enum ClientType
    {
        Phone,
        ClientTypePhone,
        PublicClient,
        LmteClient
    }
}
