using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Text;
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
    }
}
