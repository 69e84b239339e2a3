using ConfigurationParameters = com.tortatra.phonebackup.ConfigurationParameters;


namespace com.tortatra.service
{
    using Context = com.tortatra.basis.Context;
    using Dialog = com.tortatra.basis.Dialog;
    using Log = com.tortatra.basis.Log;
    using BConfig = com.tortatra.common.BConfig;
    using SyncCoreServices = com.tortatra.service.sync.SyncCoreServices;
    using PreferenceManager = com.tortatra.service.impl.PreferenceManager;
    using Strings = com.tortatra.service.sync.Strings;
    using PlatformLib = com.tortatra.util.PlatformLib;
    using StringUtils = com.tortatra.utils.StringUtils;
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
