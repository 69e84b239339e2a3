/*
 * Decides once per process which spam-filter features the app may offer, from the version of the
 * RPC service interface and from whether the device is a China variant. The first use of the
 * feature manager runs its static constructor, which reads the packed version constants. Reading
 * those in turn runs the version struct's static constructor, which connects the RPC client and
 * queries the service. Each feature's flag is then fixed in a dictionary and not updated
 * afterwards. Separate helpers map the OS build number onto GDR levels.
 */
using System;
using System.Collections.Generic;
using Microsoft.Phone.Info;
using Nokia.SpamFilter.Win32Prt;
using Nokia.SpamFilter.RpcClientPrt;

namespace Nokia.SpamFilter
{
    /// <summary>
    /// A member added here must also be assigned in the manager's static constructor, or
    /// IsFeatureSupported throws KeyNotFoundException for it.
    /// </summary>
    public enum SpamFilterFeature
    {
        FeatureDefaultLiveTile,//live tile feature, default on
        FeatureBlockCallLiveTile, //live tile feature for block call
        FeatureBlockMessageLiveTile, //live tile feature for block message

        FeatureBlockMessageByKeywords, //block or filter message by keywords
        FeatureMunualUpdateKeywordsDB, //update keywords database manually
        FeatureAutoUpdateKeywordsDB, //update keywords database through auto-update service

        FeatureShowBockMessageAndBlockCallCount,//show block message and block call count in Application List
        FeatureAllowList, //allow list feature to for unblock contacts
        FeatureAddBlacklistFromContacts, //add blacklist by selecting from contacts, need allow list feature
        FeatureProfile, //profile feature used a list to select setting a list to use
        FeatureBlackListDefaultOn,//black-list enabled by default
        FeatureOBAVersionNotMapMessageBox,//Handle ButtonA click in GDR1 but not GDR2
        FeaturePrivacyPageChinaVersionNote,//add backup/restore privacy notes for China variant
    }

    /// <summary>
    /// Four-part interface version whose static fields hold packed, comparable forms of the known
    /// releases and of the service actually running.
    /// </summary>
    public struct RpcInterfaceVersion
    {
        public int Major;
        public int Minor;
        public int Build;
        public int Revision;

        public static readonly int PRC_INTERFACE_VERSION_1DOT0;
        public static readonly int PRC_INTERFACE_VERSION_1DOT1;
        public static readonly int PRC_INTERFACE_VERSION_1DOT5;
        public static readonly int PRC_INTERFACE_VERSION_CURRENT;

        public static int MakeVersion(RpcInterfaceVersion version)
        {
            // Packs one byte per part with Major highest, so packed values compare in version
            // order while each part stays within 0 to 255. For example, 1.5 gives (1<<24)|(5<<16)
            // = 16,777,216 + 327,680 = 17,104,896.
            int ret = (version.Major << 24) | (version.Minor << 16) | (version.Build << 8) | (version.Revision);
            return ret;
        }

        static RpcInterfaceVersion()
        {
            // Queries the live service, so the first touch of any version constant connects over
            // RPC. A failure there surfaces as a TypeInitializationException.
            PRC_INTERFACE_VERSION_CURRENT = MakeVersion(GetRpcInterfaceVersion());
            PRC_INTERFACE_VERSION_1DOT0 = MakeVersion(new RpcInterfaceVersion() { Major = 1, Minor = 0 });
            PRC_INTERFACE_VERSION_1DOT1 = MakeVersion(new RpcInterfaceVersion() { Major = 1, Minor = 1 });
            PRC_INTERFACE_VERSION_1DOT5 = MakeVersion(new RpcInterfaceVersion() { Major = 1, Minor = 5 });
        }

        private static RpcInterfaceVersion GetRpcInterfaceVersion()
        {
            RpcClient rpcClient = RpcClient.Instance();
            rpcClient.Connect();
            VersionInfo versionInfo = rpcClient.GetRpcInterfaceVersionEx();

            // Only an extended answer of exactly 1.0 triggers the second query; any other answer
            // is used as is.
            if (versionInfo.Major == 1 && versionInfo.Minor == 0)
            {
                // old service does not support extended version info
                versionInfo = rpcClient.GetRpcInterfaceVersion();
            }

            // Only Major and Minor are carried over, leaving Build and Revision zero in every
            // packed value.
            RpcInterfaceVersion version = new RpcInterfaceVersion() { Major = versionInfo.Major, Minor = versionInfo.Minor };
            return version;
        }
    }

    public class SpamFilterFeatureManager
    {
        private enum GDRVersion
        {
            GDR0OrBelow,
            GDR1,
            GDR2,
            GDR3OrAbove,
        }

        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        private static Dictionary<SpamFilterFeature, bool> _supportedFeatures;

        public static bool IsFeatureSupported(SpamFilterFeature feature)
        {
            // The indexer throws KeyNotFoundException for any feature the static constructor did
            // not assign.
            return _supportedFeatures[feature];
        }

        static SpamFilterFeatureManager()
        {
            _supportedFeatures = new Dictionary<SpamFilterFeature, bool>();
            // Version gates compare packed ints. A 1.1 service (16,842,752) passes the 1.1 gate
            // but fails the 1.5 gate (17,104,896).
            _supportedFeatures[SpamFilterFeature.FeatureDefaultLiveTile] =
                RpcInterfaceVersion.PRC_INTERFACE_VERSION_CURRENT >= RpcInterfaceVersion.PRC_INTERFACE_VERSION_1DOT1;
            _supportedFeatures[SpamFilterFeature.FeatureBlockCallLiveTile] =
                RpcInterfaceVersion.PRC_INTERFACE_VERSION_CURRENT >= RpcInterfaceVersion.PRC_INTERFACE_VERSION_1DOT5;
            _supportedFeatures[SpamFilterFeature.FeatureBlockMessageLiveTile] =
                RpcInterfaceVersion.PRC_INTERFACE_VERSION_CURRENT >= RpcInterfaceVersion.PRC_INTERFACE_VERSION_1DOT5;
            _supportedFeatures[SpamFilterFeature.FeatureBlockMessageByKeywords] =
                IsChinaVariant();
            _supportedFeatures[SpamFilterFeature.FeatureMunualUpdateKeywordsDB] =
                (RpcInterfaceVersion.PRC_INTERFACE_VERSION_CURRENT >= RpcInterfaceVersion.PRC_INTERFACE_VERSION_1DOT1) && IsChinaVariant();
            _supportedFeatures[SpamFilterFeature.FeatureAutoUpdateKeywordsDB] = IsChinaVariant();
            _supportedFeatures[SpamFilterFeature.FeatureShowBockMessageAndBlockCallCount] =
                RpcInterfaceVersion.PRC_INTERFACE_VERSION_CURRENT >= RpcInterfaceVersion.PRC_INTERFACE_VERSION_1DOT5;
            // Switched off regardless of version or variant.
            _supportedFeatures[SpamFilterFeature.FeatureAllowList] = false;
            _supportedFeatures[SpamFilterFeature.FeatureAddBlacklistFromContacts] = false;
            _supportedFeatures[SpamFilterFeature.FeatureProfile] = IsChinaVariant();
            _supportedFeatures[SpamFilterFeature.FeatureBlackListDefaultOn] = RpcInterfaceVersion.PRC_INTERFACE_VERSION_CURRENT >= RpcInterfaceVersion.PRC_INTERFACE_VERSION_1DOT1;
            // Inverted gate: on only for services older than 1.5.
            _supportedFeatures[SpamFilterFeature.FeatureOBAVersionNotMapMessageBox] = RpcInterfaceVersion.PRC_INTERFACE_VERSION_CURRENT < RpcInterfaceVersion.PRC_INTERFACE_VERSION_1DOT5;
            _supportedFeatures[SpamFilterFeature.FeaturePrivacyPageChinaVersionNote] =
                IsChinaVariant();
        }

        public static bool IsChinaVariant()
        {
            // A null or false result both count as not China; only true counts.
            return (bool?)CWin32Prt.IsChinaVariant() == true;
        }

        /// <summary>
        /// Maps the OS build number onto GDR levels: 10211 gives GDR1, 10327 gives GDR2 and
        /// anything higher gives GDR3OrAbove. Every other build, including ones in between such as
        /// 10300, falls to GDR0OrBelow.
        /// </summary>
        private static GDRVersion GetGDRVersion()
        {
            int akVersion = GetAKVersion();
            GDRVersion gdrVersion = GDRVersion.GDR0OrBelow;

            if (akVersion == 10211)
            {
                gdrVersion = GDRVersion.GDR1;
            }
            else if (akVersion == 10327)
            {
                gdrVersion = GDRVersion.GDR2;
            }
            else if (akVersion > 10327)
            {
                gdrVersion = GDRVersion.GDR3OrAbove;
            }

            return gdrVersion;
        }

        private static int GetAKVersion()
        {
            // Uses only the Build component of the OS version, ignoring major and minor.
            int akVersion = System.Environment.OSVersion.Version.Build;
            return akVersion;
        }
    }
}
