using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using Xunit;

namespace Tests.MicrosoftPhone
{
    [Collection("PhoneHost")]
    public class WebBrowserTests
    {
        [Fact]
        public void ARelativeAddressShowsThePageThatTheAppWroteIntoItsIsolatedStore()
        {
            string name = "page-" + Guid.NewGuid().ToString("N") + ".html";
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                // UTF-16 without a byte order mark, as 016 writes its help page.
                using (Stream file = store.CreateFile(name))
                    file.Write(Encoding.Unicode.GetBytes("<html>Help</html>"));
                WebBrowser browser = new WebBrowser();
                browser.Navigate(new Uri(name, UriKind.Relative));
                store.DeleteFile(name);
                Assert.Equal("<html>Help</html>", browser.SaveToString());
            }
        }

        [Fact]
        public void APageThatCantBeFetched_FailsTheNavigationInsteadOfLoading()
        {
            // A port that nothing listens on, as 040's terms page is with no network.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            string events = "";
            WebBrowser browser = new WebBrowser { IsScriptEnabled = true };
            browser.ScriptNotify += (s, e) => events += "notify ";
            browser.LoadCompleted += (s, e) => events += "loaded ";
            browser.NavigationFailed += (s, e) => events += "failed ";

            browser.Navigate(new Uri("http://127.0.0.1:" + port + "/terms"));
            for (DateTime end = DateTime.UtcNow.AddSeconds(10); events.Length == 0 && DateTime.UtcNow < end; Thread.Sleep(10))
                DispatcherLoop.Current.Pump();

            Assert.Equal("failed ", events);
        }
    }
}
