namespace LorsaRex.ViewModels
{
    /// <summary>
    /// The APN's radio access technologies, numbered as the APN page's picker lists them.
    /// </summary>
    public enum RatTypeEnumerate
    {
        LTE = 0,
        eHRPD = 1
    }
}
