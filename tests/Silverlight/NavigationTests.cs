using System;
using System.Net;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Xunit;

namespace Tests.Silverlight
{
    [Collection("PhoneHost")]
    public class NavigationTests
    {
        [Fact]
        public void AQueryValueEncodedAsTheAppsDo_ReadsWithItsSpaces()
        {
            // 018's text page is opened with HttpUtility.UrlEncode, which writes a space as +.
            PhoneApplicationFrame frame = new PhoneApplicationFrame();
            frame.Navigate(new Uri("/Tests;component/UmbrellaPhone/Pages/DetailsPage.xaml?content=" + HttpUtility.UrlEncode("Tuned in, 1 + 1"), UriKind.Relative));
            for (DateTime end = DateTime.UtcNow.AddSeconds(10); !(frame.Content is PhoneApplicationPage) && DateTime.UtcNow < end; Thread.Sleep(10))
                DispatcherLoop.Current.Pump();

            Assert.Equal("Tuned in, 1 + 1", ((PhoneApplicationPage)frame.Content).NavigationContext.QueryString["content"]);
        }
    }
}
