// Stands in for the phone's Microsoft.Phone.Controls.WebBrowser (Microsoft.Phone.dll): nothing is fetched or
// drawn; a navigation is recorded for the host to print and raises Navigating (which may cancel it), then,
// after the caller returns, Navigated and LoadCompleted. A page given as a string is kept as the page's text, as is
// the page of the app's isolated store that a relative address names (UTF-16 without a byte order mark is seen as such).
// No script runs: with scripts on and a ScriptNotify handler, a web page is fetched (a hash route, #/route, as the
// route's own path, which the page's script would ask for; the site's cookies kept), kept as the page's text, and each
// window.external.notify('...') in it raises ScriptNotify, as if its script had run. Through the phone's HTTP proxy
// (HTTP_PROXY, unless NO_PROXY passes the address by) every page is fetched, an https one asked by its whole address.
// A fetched page completes once it has arrived; one that can't be fetched raises NavigationFailed instead.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using PhoneHostRuntime;

namespace Microsoft.Phone.Controls
{
    public sealed class WebBrowser : Control
    {
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(WebBrowser), new PropertyMetadata(null, OnSourceChanged));

        private readonly List<Uri> history = new List<Uri>();
        private string page = string.Empty;
        private bool navigating;
        private System.Net.Http.HttpClient client;

        public event EventHandler<NavigatingEventArgs> Navigating;

        public event EventHandler<NavigationEventArgs> Navigated;

        public event LoadCompletedEventHandler LoadCompleted;

        public event NavigationFailedEventHandler NavigationFailed;

        public event EventHandler<NotifyEventArgs> ScriptNotify;

        public Uri Source
        {
            get { return (Uri)GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public bool IsScriptEnabled { get; set; }

        public bool IsGeolocationEnabled { get; set; }

        public bool CanGoBack
        {
            get { return history.Count > 1; }
        }

        public void Navigate(Uri uri)
        {
            // Uris that differ only in their fragment are equal, so Source would not change: navigate anyway.
            if (uri != null && uri.Equals(Source))
            {
                Go(uri);
                return;
            }
            Source = uri;
        }

        /// <summary>The post data and extra headers are not sent anywhere here: the browser shows no pages.</summary>
        public void Navigate(Uri uri, byte[] postData, string additionalHeaders)
        {
            Navigate(uri);
        }

        /// <summary>Drops the cookies that the fetched pages' sites set.</summary>
        public System.Threading.Tasks.Task ClearCookiesAsync()
        {
            client = null;
            return System.Threading.Tasks.Task.CompletedTask;
        }

        public void NavigateToString(string html)
        {
            if (Go(null))
            {
                page = html ?? string.Empty;
            }
        }

        public void GoBack()
        {
            if (!CanGoBack)
            {
                throw new InvalidOperationException("There is no page to go back to.");
            }
            history.RemoveAt(history.Count - 1);
            Uri previous = history[history.Count - 1];
            history.RemoveAt(history.Count - 1);
            Source = previous;
        }

        public string SaveToString()
        {
            return page;
        }

        // The stand-in runs no script and keeps no cookies.
        public object InvokeScript(string scriptName, params string[] args)
        {
            throw new NotSupportedException("The stand-in's browser runs no script.");
        }

        public System.Net.CookieCollection GetCookies()
        {
            return new System.Net.CookieCollection();
        }

        private static void OnSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            WebBrowser browser = (WebBrowser)d;
            if (!browser.navigating && e.NewValue != null && !browser.Go((Uri)e.NewValue))
            {
                browser.navigating = true;
                try
                {
                    browser.Source = (Uri)e.OldValue;
                }
                finally
                {
                    browser.navigating = false;
                }
            }
        }

        private async void Fetch(Uri uri)
        {
            string text;
            string address = uri.AbsoluteUri.Replace("#/", "");
            Uri proxy = ProxyFor(uri);
            try { text = uri.Scheme == "https" && proxy != null ? await GetThroughProxy(proxy, address) : await (client = client ?? new System.Net.Http.HttpClient()).GetStringAsync(address); }
            catch (Exception e) { if (uri.Equals(Source)) NavigationFailed?.Invoke(this, new NavigationFailedEventArgs(uri, e)); return; }
            if (!uri.Equals(Source)) return;
            page = text;
            Complete(uri);
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(text, @"window\.external\.notify\('([^']*)'\)"))
            {
                ScriptNotify?.Invoke(this, new NotifyEventArgs(m.Groups[1].Value));
            }
        }

        /// <summary>The phone's HTTP proxy for the address, or null when there is none or it passes the address by.</summary>
        private static Uri ProxyFor(Uri uri)
        {
            Uri plain = new UriBuilder(uri) { Scheme = "http" }.Uri;
            System.Net.IWebProxy proxy = System.Net.Http.HttpClient.DefaultProxy;
            return proxy.IsBypassed(plain) ? null : proxy.GetProxy(plain);
        }

        private static async System.Threading.Tasks.Task<string> GetThroughProxy(Uri proxy, string address)
        {
            using (System.Net.Sockets.TcpClient tcp = new System.Net.Sockets.TcpClient())
            {
                await tcp.ConnectAsync(proxy.Host, proxy.Port);
                System.IO.Stream stream = tcp.GetStream();
                byte[] request = System.Text.Encoding.ASCII.GetBytes("GET " + address + " HTTP/1.0\r\nHost: " + new Uri(address).Authority + "\r\n\r\n");
                await stream.WriteAsync(request, 0, request.Length);
                string answer = await new System.IO.StreamReader(stream).ReadToEndAsync();
                if (!System.Text.RegularExpressions.Regex.IsMatch(answer, @"^HTTP/1\.\d 200 ")) throw new System.Net.WebException(answer.Split('\r')[0]);
                return answer.Substring(answer.IndexOf("\r\n\r\n") + 4);
            }
        }

        // Raises Navigating; unless cancelled, records the page and completes the navigation later.
        private bool Go(Uri uri)
        {
            NavigatingEventArgs args = new NavigatingEventArgs(uri);
            EventHandler<NavigatingEventArgs> handler = Navigating;
            if (handler != null)
            {
                handler(this, args);
            }
            if (args.Cancel)
            {
                return false;
            }
            HostRecords.Add("browser", "Navigate " + (uri != null ? uri.OriginalString : "(string)"));
            if (uri != null)
            {
                history.Add(uri);
                page = string.Empty;
            }
            if (uri != null && !uri.IsAbsoluteUri)
                using (System.IO.IsolatedStorage.IsolatedStorageFile store = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                    if (store.FileExists(uri.OriginalString))
                    {
                        byte[] bytes = System.IO.File.ReadAllBytes(store.FullPath(uri.OriginalString));
                        page = (bytes.Length > 1 && bytes[1] == 0 ? System.Text.Encoding.Unicode : System.Text.Encoding.UTF8).GetString(bytes);
                    }
            if (uri != null && uri.IsAbsoluteUri && uri.Scheme.StartsWith("http") && (IsScriptEnabled && ScriptNotify != null || ProxyFor(uri) != null))
            {
                Fetch(uri);
                return true;
            }
            HostLoop.Post(() => Complete(uri));
            return true;
        }

        private void Complete(Uri uri)
        {
            NavigationEventArgs done = new NavigationEventArgs(null, uri);
            EventHandler<NavigationEventArgs> navigated = Navigated;
            if (navigated != null)
            {
                navigated(this, done);
            }
            LoadCompletedEventHandler loaded = LoadCompleted;
            if (loaded != null)
            {
                loaded(this, done);
            }
        }
    }
}
