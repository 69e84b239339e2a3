/*
 * Builds the Windows Phone API session by handing ApiSession a new Wp8ApiConfiguration, the shared
 * decorator and storage instances, and two ten-minute TTLs; InitDefault hands the base one new
 * session, only on its first successful call.
 */
using Ixnotia.Locker.Api;
using Ixnotia.Locker.Interfaces;
using Microsoft.Phone.Info;

namespace Ixnotia.Locker.WP8.Common
{
    public class WP8ApiSession : ApiSession
    {
        private const int WP8_NETWORKCACHE_TTL_MINS = 10;
        private const int WP8_DATACONSTNCY_TTL_MINS = 10;

        private static bool _inittedDefault;

        public WP8ApiSession() : base(new Wp8ApiConfiguration(), Ixnotia.Locker.WP8.Common.HttpRequestDecorator.Instance, Ixnotia.Locker.WP8.Common.StorageProviders.Instance, WP8_NETWORKCACHE_TTL_MINS, WP8_DATACONSTNCY_TTL_MINS) { }
        public override ISession CreateNew()
        {
            return new WP8ApiSession();
        }

        public static void InitDefault()
        {
            if (_inittedDefault)
                return;

            InitDefault(new WP8ApiSession());
            // The flag is set only after the base call returns, so a throw there lets a later call
            // retry.
            _inittedDefault = true;
        }
    }
}
