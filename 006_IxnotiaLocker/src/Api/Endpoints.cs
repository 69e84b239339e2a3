namespace Ixnotia.Locker.Api
{
    /// <summary>
    /// Selects which service base address GetUriBase returns; each value names one remote service.
    /// </summary>
    public enum Endpoints
    {
        MobileLocker,
        MobileFulcrum,
        MobileTGuard,
        UcmFsio,
        PropertiesApi,
    }
}
