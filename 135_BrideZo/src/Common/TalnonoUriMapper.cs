using System;
using System.Windows.Navigation;

// Custom URI Mapper
//
// Handles jumping to and from pages via deep links: don't want to stay on them and create a back stack going nowhere
// Specifically, deep links to the app specify paths as talnono://PAGENAME
//   this class translates these URIs into actual app URIs, so they can then navigate to the proper pages within the app
namespace BrideZo.Common
{
    class TalnonoUriMapper : UriMapperBase
    {
        private string tempUri;

        public override Uri MapUri(Uri uri)
        {
            // Protocol launches carry the launching URI percent-encoded, so it is decoded before
            // the scheme is searched.
            tempUri = HttpUtility.UrlDecode(uri.ToString());

            if (tempUri.Contains("talnono://Library"))
            {
                return new Uri("/LibraryPage.xaml?fromweb", UriKind.Relative);
            }

            if (tempUri.Contains("talnono://"))
            {
                // any other deep link shows the interests page
                return new Uri("/InterestsPage.xaml", UriKind.Relative);
            }

            return uri;
        }
    }
}
