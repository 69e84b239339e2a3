/*
 * RequestBaseV3 is the base of the V3 request types. It carries the device, culture, version and
 * format values they share, plus derived views: parsed OS and client versions and a market chosen
 * from the platform. A static, type-keyed registry of configurator actions lets callers adjust
 * every new request. The constructor runs each action whose registered type the new instance is
 * assignable to.
 */
namespace DraneNo.WindowsPhone8.Model.Models.Requests {
    using DraneNo.WindowsPhone8.Model.REST;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Xml.Serialization;

    /// <summary>
    /// Base class of all V3 request classes. The class holds the 
    /// common properties for all V3 requests.
    /// </summary>   
    public class RequestBaseV3 {
        /// <summary>
        /// These attributes only describe defaults and do not assign them. The constructor sets
        /// Format, CompanionApp and NoCache, so the others start at their CLR defaults unless a
        /// configurator sets them.
        /// </summary>
        [Optional, DefaultParameterValue("US")]
        public string CountryCode { get; set; }
        [Optional, DefaultParameterValue("8.0.0.0")]
        public string OsVersion { get; set; }
        [Optional, DefaultParameterValue("1.0.0.0")]
        public string ClientVersion { get; set; }
        [Optional, DefaultParameterValue("en")]
        public string CurrentUICulture { get; set; }
        [Optional, DefaultParameterValue("en")]
        public string CurrentCulture { get; set; }
        [Optional, DefaultParameterValue(8)]
        public int SchemaVersion { get; set; }
        [Optional, DefaultParameterValue(false)]
        public bool Compressed { get; set; }
        [Optional, DefaultParameterValue(DataFormat.Json)]
        public DataFormat Format { get; set; }
        [Optional, DefaultParameterValue(false)]
        public bool Statistics { get; set; }
        [Optional, DefaultParameterValue(false)]
        public bool NoCache { get; set; }
        [Optional, DefaultParameterValue(false)]
        public bool CompanionApp { get; set; }
        [Optional, DefaultParameterValue(false)]
        public bool PreviewMode { get; set; }
        /// <summary>
        /// Platform is nullable even though it is marked Required; when it is null, Market returns
        /// EnumMarket.None.
        /// </summary>
        [DefaultParameterValue(EnumPlatform.iOS), Required]
        public EnumPlatform? Platform { get; set; }
        public string DeviceId { get; set; }
        [Optional]
        public EnumNetworkInterfaceType? NetworkInterfaceType { get; set; }
        [Optional]
        public int ScreenPixelHeight { get; set; }
        [Optional]
        public int ScreenPixelWidth { get; set; }
        public VellaNexRegion Region { get; set; }
        public EnumPlatform? PlatformFilter { get; set; }
        public bool? IsAutomatedTest { get; set; }
        public bool? SkipDefaultLists { get; set; }
        public EnumPlatform? ClientPlatform { get; set; }
        public Guid? ClientAppId { get; set; }

        /// <summary>
        /// Registers a function that will be called for each request instance to allow setting or changing properties.
        /// </summary>
        /// <typeparam name="TRequest">Request type to which the registered action should be called.</typeparam>
        public static void SetRequestConfigurator<TRequest>(Action<TRequest> setup) {
            // The lock guards the shared registry while the list for TRequest is created on first
            // use and then appended to.
            lock (requestInitializers) {
                if (!requestInitializers.ContainsKey(typeof(TRequest))) {
                    requestInitializers.Add(typeof(TRequest), new List<Action<object>>());
                }
                // Actions registered more than once for the same type accumulate, and they run in
                // registration order. The cast adapts the typed action to the object-based list.
                requestInitializers[typeof(TRequest)].Add(req => setup((TRequest)req));
            }
        }

        /// <summary>
        /// Removes the registered action for the given request type.
        /// </summary>
        /// <typeparam name="TRequest">Request type for which the request initializer should be removed.</typeparam>
        public static void RemoveRequestConfigurator<TRequest>() {
            lock (requestInitializers) {
                // Drops every action registered for TRequest. If none is registered, Remove
                // returns false and nothing happens.
                requestInitializers.Remove(typeof(TRequest));
            }
        }

        /// <summary>
        /// Removes the registered action for the given request type without locking.
        /// </summary>
        /// <typeparam name="TRequest">Request type for which the request initializer should be removed.</typeparam>
        public static void RemoveThreadStaticRequestConfigurator<TRequest>() {
            requestInitializers.Remove(typeof(TRequest));
        }

        [Newtonsoft.Json.JsonIgnore, XmlIgnore]
        public Version VersionOsVersion
        {
            get
            {
                Version osVersion;
                if (Version.TryParse(OsVersion, out osVersion))
                    return osVersion;
                else
                    return MangoVersion;
            }
        }

        public static readonly Version NodoVersion = new Version("7.0");
        public static readonly Version MangoVersion = new Version("7.1");

        [Newtonsoft.Json.JsonIgnore, XmlIgnore]
        public Version VersionClientVersion
        {
            get
            {
                var clientVersion = new Version("2.4.0.0");
                // When ClientVersion is null or can't be parsed, the getter returns 1.0.0.0.
                if (Version.TryParse(ClientVersion, out clientVersion))
                    return clientVersion;
                else
                    return new Version(1, 0, 0, 0);
            }
        }

        [Newtonsoft.Json.JsonIgnore, XmlIgnore]
        public bool IsMango
        {
            get
            {
                return this.VersionOsVersion >= MangoVersion;
            }
        }
        public EnumMarket Market {
            get {
                // iOS and Android both map to AppStore, the four Windows 8 platforms map to
                // WindowsStore, and any other value maps to None.
                if (this.Platform.HasValue) {
                    switch (this.Platform.Value) {
                        case EnumPlatform.Web:
                            return EnumMarket.Web;
                        case EnumPlatform.WP7:
                            return EnumMarket.WP7Marketplace;
                        case EnumPlatform.WP80:
                            return EnumMarket.WP8Store;
                        case EnumPlatform.iOS:
                        case EnumPlatform.Android:
                            return EnumMarket.AppStore;
                        case EnumPlatform.Windows8:
                        case EnumPlatform.Windows8_ARM:
                        case EnumPlatform.Windows8_x86:
                        case EnumPlatform.Windows8_x64:
                            return EnumMarket.WindowsStore;
                        default:
                            return EnumMarket.None;
                    }
                } else {
                    return EnumMarket.None;
                }
            }
        }
        /// <summary>
        /// The registry is static, so its configurators apply to every request instance in the
        /// process. It is keyed by the type each configurator was registered for.
        /// </summary>
        private static Dictionary<Type, List<Action<object>>> requestInitializers = new Dictionary<Type, List<Action<object>>>();
        [Required]
        public string DeviceType { get; set; }

        public RequestBaseV3() {
            Format = DataFormat.Json;
            CompanionApp = false;
            NoCache = false;
            // initializeRequest is looked up by name, so renaming it makes GetMethod return null,
            // and construction then fails once any configurator is registered.
            var initializeMethod = typeof(RequestBaseV3).GetMethod("initializeRequest", BindingFlags.Instance | BindingFlags.NonPublic);
            // The configurators run inside this base constructor, after the three defaults above
            // and before the bodies of derived constructors. Values set in a derived constructor,
            // such as AppDetailsRequest's page sizes, therefore override them.
            foreach(var x in requestInitializers.ToList()) {
                var closedInitializeMethod = initializeMethod.MakeGenericMethod(x.Key);
                closedInitializeMethod.Invoke(this, new object[] { x.Value });
            }
        }

        private void initializeRequest<TRequest>(List<Action<object>> setup) {
            // An action registered for a base type also runs for derived requests. For example,
            // one registered for PersonalizedRequest runs for every request type that inherits
            // from it.
            if(this is TRequest)
                setup.ForEach(a => a(this));
        }

        public Guid? UserIdInternal { get; set; }
    }
    /// <summary>
    /// PersonalizedRequest adds a token, a unique ID and an optional user ID to the shared request
    /// values.
    /// </summary>
    public class PersonalizedRequest : RequestBaseV3 {
        public string Token { get; set; }
        public string UniqueId { get; set; }
        [Optional]
        public Guid? UserId { get; set; }
    }
}
