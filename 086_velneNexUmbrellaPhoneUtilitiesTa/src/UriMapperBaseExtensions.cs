/*
 * Wraps an existing mapper so media hub mapping runs first and its result is passed to that
 * mapper.
 */
using System.Windows.Navigation;

namespace velneNex.Umbrella.Phone.Utilities.Tasks.MediaPlayer
{
    public static class UriMapperBaseExtensions
    {
        public static UriMapperBase MediaHubIntegration(this UriMapperBase mapperBase, string destination)
        {
            return new MediaHubIntegrationUriMapper(mapperBase, destination);
        }
        /// <summary>
        /// Without a destination, only a stored restore page changes the URI.
        /// </summary>
        public static UriMapperBase MediaHubIntegration(this UriMapperBase mapperBase)
        {
            return new MediaHubIntegrationUriMapper(mapperBase, null);
        }
    }
}
