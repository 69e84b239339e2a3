// Stands in for the phone's Microsoft.Phone.Controls.WebBrowser (Microsoft.Phone.dll): nothing is fetched or
// drawn; a navigation is recorded for the host to print and raises Navigating (which may cancel it), then,
// after the caller returns, Navigated and LoadCompleted. A page given as a string is kept as the page's text, as is
// the page of the app's isolated store that a relative address names (UTF-16 without a byte order mark is seen as such).
// No script runs: with scripts on and a ScriptNotify handler, a web page is fetched (a hash route, #/route, as the
// route's own path, which the page's script would ask for; the site's cookies kept), kept as the page's text, and each
// window.external.notify('...') in it raises ScriptNotify, as if its script had run.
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
            try { text = await (client = client ?? new System.Net.Http.HttpClient()).GetStringAsync(uri.AbsoluteUri.Replace("#/", "")); }
            catch (Exception) { return; }
            if (!uri.Equals(Source)) return;
            page = text;
            foreach (System.Text.RegularExpressions.Match m in System.Text.RegularExpressions.Regex.Matches(text, @"window\.external\.notify\('([^']*)'\)"))
            {
                ScriptNotify?.Invoke(this, new NotifyEventArgs(m.Groups[1].Value));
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
            if (uri != null && uri.IsAbsoluteUri && uri.Scheme.StartsWith("http") && IsScriptEnabled && ScriptNotify != null)
            {
                Fetch(uri);
            }
            HostLoop.Post(() =>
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
            });
            return true;
        }
    }
}
