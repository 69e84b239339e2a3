namespace LorsaRex.ViewModels
{
    /// <summary>
    /// The APN's PDN types, numbered as the APN page's picker lists them.
    /// </summary>
    public enum PdnTypeEnumerate
    {
        IPv4 = 0,
        IPv6 = 1,
        IPv4v6 = 2
    }
}
