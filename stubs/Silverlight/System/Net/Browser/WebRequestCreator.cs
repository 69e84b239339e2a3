// Stands in for the phone's System.Net.Browser.WebRequestCreator (System.Windows.dll): both HTTP
// stacks hand on to .NET's own HttpWebRequest.
namespace System.Net.Browser
{
    public static class WebRequestCreator
    {
        private static readonly IWebRequestCreate creator = new HttpCreator();

        public static IWebRequestCreate ClientHttp { get { return creator; } }

        public static IWebRequestCreate BrowserHttp { get { return creator; } }

        private sealed class HttpCreator : IWebRequestCreate
        {
            public WebRequest Create(Uri uri)
            {
                return WebRequest.CreateHttp(uri);
            }
        }
    }
}
