

namespace com.tortatra.service
{
    using Context = com.tortatra.basis.Context;
    using Log = com.tortatra.basis.Log;
    using SyncCoreServices = com.tortatra.service.sync.SyncCoreServices;
    using PreferenceManager = com.tortatra.service.impl.PreferenceManager;
    using IPreferenceManager = com.tortatra.tools.IPreferenceManager;

    /// <summary>
    /// Constants shared by the service components.
    /// </summary>
    public struct IServiceComponent_Fields
    {
        /// <summary>
        /// The default version of a service.
        /// </summary>
        public static readonly int DEFAULT_SERVICE_VERSION = 5000;
    }
}
