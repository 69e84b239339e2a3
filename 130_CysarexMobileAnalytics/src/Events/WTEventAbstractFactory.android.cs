/*
 * Returns the parameter factory: a WTParameterFactoryWP7 built from the given configuration and
 * key-value store.
 */
using Cysarex.Mobile.Analytics.Storeage;

namespace Cysarex.Mobile.Analytics.Events
{
    public class WTEventAbstractFactory
    {
        public static WTParameterFactoryBase CreateParamFactory(WTDCConfig dcsConfig, WTKeyValuePairStore KVPStore)
        {
            return new WTParameterFactoryWP7(dcsConfig, KVPStore);
        }
    }
}
