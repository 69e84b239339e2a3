// Stands in for the phone's System.Windows.Navigation.NavigationService (Silverlight): navigates a frame
// by URI to the page whose XAML has that path ("/Asm;component/Path.xaml?query" or app-relative), keeps
// the back stack (with its pages, which going back shows again) and raises the navigation events.
// Navigations run on the host's loop, as the phone runs them after the call returns; one still waiting
// there is stopped by StopLoading or by a newer navigation (NavigationStopped).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Threading;

namespace System.Windows.Navigation
{
    public sealed class NavigationService
    {
        private readonly Frame frame;
        private readonly List<JournalEntry> backStack = new List<JournalEntry>();
        private Uri pending;

        internal NavigationService(Frame frame)
        {
            this.frame = frame;
        }

        public event NavigatingCancelEventHandler Navigating;
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;

        public Uri Source { get; set; }

        public Uri CurrentSource { get; private set; }

        public bool CanGoBack { get { return backStack.Count > 0; } }

        public bool CanGoForward { get { return false; } }

        /// <summary>The back stack, most recent entry first.</summary>
        public IEnumerable<JournalEntry> BackStack
        {
            get
            {
                List<JournalEntry> entries = new List<JournalEntry>(backStack);
                entries.Reverse();
                return entries;
            }
        }

        public bool Navigate(Uri source)
        {
            if (source == null) throw new ArgumentNullException("source");
            Source = source;
            Uri request = Begin(source);
            DispatcherLoop.Current.Enqueue(delegate { if (End(request)) NavigateNow(source, NavigationMode.New, null); });
            return true;
        }

        public void GoBack()
        {
            if (!CanGoBack) throw new InvalidOperationException("There is no entry in the back stack.");
            Uri request = Begin(backStack[backStack.Count - 1].Source);
            DispatcherLoop.Current.Enqueue(delegate
            {
                if (!End(request) || backStack.Count == 0) return;
                JournalEntry entry = backStack[backStack.Count - 1];
                NavigateNow(entry.Source, NavigationMode.Back, entry);
            });
        }

        /// <summary>The host's return to a tombstoned app: its page is made again and entered as by the back key;
        /// the back stack comes back with the pages' addresses (oldest first), each page made again when gone back to.</summary>
        internal void Resume(Uri source, IEnumerable<Uri> back)
        {
            foreach (Uri entry in back) backStack.Add(new JournalEntry(entry, null));
            Uri request = Begin(source);
            DispatcherLoop.Current.Enqueue(delegate { if (End(request)) NavigateNow(source, NavigationMode.Back, null); });
        }

        public void GoForward()
        {
            throw new InvalidOperationException("There is no forward entry.");
        }

        public void StopLoading()
        {
            Uri stopped = pending;
            pending = null;
            if (stopped != null) frame.RaiseNavigationStopped(new NavigationEventArgs(null, stopped));
        }

        /// <summary>Queues a request on the loop; one still waiting there is stopped first.</summary>
        private Uri Begin(Uri source)
        {
            StopLoading();
            pending = new Uri(source.OriginalString, UriKind.RelativeOrAbsolute);
            return pending;
        }

        /// <summary>Whether the request is still the one to run (not stopped since).</summary>
        private bool End(Uri request)
        {
            if (!ReferenceEquals(pending, request)) return false;
            pending = null;
            return true;
        }

        public JournalEntry RemoveBackEntry()
        {
            if (backStack.Count == 0) return null;
            JournalEntry entry = backStack[backStack.Count - 1];
            backStack.RemoveAt(backStack.Count - 1);
            return entry;
        }

        private void NavigateNow(Uri uri, NavigationMode mode, JournalEntry backEntry)
        {
            UriMapperBase mapper = frame.UriMapper;
            Uri mapped = mapper != null ? mapper.MapUri(uri) ?? uri : uri;

            NavigatingCancelEventArgs navigating = new NavigatingCancelEventArgs(uri, mode);
            Page oldPage = frame.Content as Page;
            if (oldPage != null) oldPage.NavigatingFrom(navigating);
            if (!navigating.Cancel && Navigating != null) Navigating(frame, navigating);
            if (!navigating.Cancel) frame.RaiseNavigating(navigating);
            if (navigating.Cancel) return;

            object content;
            string query;
            if (backEntry != null && backEntry.Content != null)
            {
                content = backEntry.Content;
                query = QueryOf(mapped);
            }
            else
            {
                try
                {
                    content = CreatePage(mapped, out query);
                }
                catch (Exception e)
                {
                    if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                    NavigationFailedEventArgs failed = new NavigationFailedEventArgs(uri, e);
                    if (NavigationFailed != null) NavigationFailed(frame, failed);
                    frame.RaiseNavigationFailed(failed);
                    PhoneHostRuntime.HostRecords.Add("navigation", "failed " + uri.OriginalString + ": " + e.Message);
                    if (!failed.Handled && Application.Current != null) Application.Current.RaiseUnhandledException(e);
                    return;
                }
            }

            Page newPage = content as Page;
            if (newPage != null)
            {
                newPage.Attach(this, new NavigationContext(NavigationContext.Parse(query)));
            }

            NavigationEventArgs from = new NavigationEventArgs(content, uri, mode, true);
            if (oldPage != null) oldPage.NavigatedFrom(from);

            if (mode == NavigationMode.Back)
            {
                backStack.Remove(backEntry);
            }
            else if (frame.Content != null && CurrentSource != null)
            {
                backStack.Add(new JournalEntry(CurrentSource, frame.Content));
            }

            CurrentSource = uri;
            Source = uri;
            frame.SetPage(content, uri);

            NavigationEventArgs to = new NavigationEventArgs(content, uri, mode, true);
            if (Navigated != null) Navigated(frame, to);
            frame.RaiseNavigated(to);
            if (newPage != null) newPage.NavigatedTo(to);
            frame.PageShown(content);
            string fragment = FragmentOf(mapped);
            if (fragment != null) frame.RaiseFragmentNavigation(new FragmentNavigationEventArgs(fragment));
        }

        private static string FragmentOf(Uri uri)
        {
            string text = uri.OriginalString;
            int q = text.IndexOf('?');
            int hash = (q < 0 ? text : text.Substring(0, q)).IndexOf('#');
            return hash < 0 ? null : (q < 0 ? text : text.Substring(0, q)).Substring(hash + 1);
        }

        private static string QueryOf(Uri uri)
        {
            string text = uri.OriginalString;
            int q = text.IndexOf('?');
            return q < 0 ? "" : text.Substring(q + 1);
        }

        /// <summary>Finds the XAML that the URI names, and creates its x:Class.</summary>
        private static object CreatePage(Uri uri, out string query)
        {
            string text = uri.OriginalString;
            int q = text.IndexOf('?');
            query = q < 0 ? "" : text.Substring(q + 1);
            string path = q < 0 ? text : text.Substring(0, q);
            int hash = path.IndexOf('#');
            if (hash >= 0) path = path.Substring(0, hash);

            Assembly assembly;
            string resourcePath;
            XamlResources.Split(path, Application.StartAssembly, out assembly, out resourcePath);
            string className = XamlResources.ClassOf(assembly, resourcePath);
            if (className == null)
                throw new InvalidOperationException("No XAML at " + uri.OriginalString + ".");
            Type type = XamlResources.FindType(assembly, className);
            if (type == null)
                throw new InvalidOperationException("No class " + className + " for " + uri.OriginalString + ".");
            return Activator.CreateInstance(type, true);
        }
    }
}
