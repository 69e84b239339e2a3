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
        // The services the operations read that share a host with one above (see
        // ApiConfiguration.GetUriBase).
        Content,
        Registration,
        subscriptionmanager,
        cdash,
        MediaSearch,
        Default,
        Other,
        None,
        idManager,
        accountmanager,
        LoginBridge,
        Data,
        FormApi,
        Download,
        // The services above under the names the operations read.
        ProperoApi = MobileLocker,
        Fulcrum = MobileFulcrum,
        TGuard = MobileTGuard,
        ContentEngine = UcmFsio,
    }
}
