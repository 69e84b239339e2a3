/*
 * Builds key-value stores keyed by a UID string; the int overload passes the version's decimal
 * text as that UID.
 */
using System;
using System.Linq.Expressions;

namespace Cysarex.Mobile.Analytics.Storeage
{
    public class WTKeyValuePairFactory
    {
        public static WTKeyValuePairStore getWTKVPStore(int Version)
        {
           return getWTKVPStore(Version.ToString());
        }

        public static WTKeyValuePairStore getWTKVPStore(string UID)
        {
            return new WTKeyValuePairStore(UID);
        }
    }
}
