/*
 * Lets callers configure a lock screen service through a callback, which fills a fresh builder
 * whose built configuration is then passed to the service.
 */
using System;

namespace velneNex.Umbrella.Utilities.LockScreen
{
    public static class ILockScreenServiceExtensions
    {
        public static void Configure(this ILockScreenService lockScreenService, Action<ILockScreenServiceConfigurationBuilder> configurationProvider)
        {
            var configurationBuilder = new LockScreenServiceConfigurationBuilder();
            configurationProvider(configurationBuilder);
            lockScreenService.Configure(configurationBuilder.Build());
        }
    }
}
