// Stands in for the phone's Microsoft.Phone.Maps.MapsSettings (Microsoft.Phone.Maps.dll): maps are not
// turned off on the host.
namespace Microsoft.Phone.Maps
{
    public static class MapsSettings
    {
        private static readonly MapsApplicationContext applicationContext = new MapsApplicationContext();

        public static MapsApplicationContext ApplicationContext
        {
            get { return applicationContext; }
        }

        public static bool IsMapsDisabled
        {
            get { return false; }
        }
    }
}
