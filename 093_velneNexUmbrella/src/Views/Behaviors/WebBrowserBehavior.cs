/*
 * Attaches to a phone WebBrowser, shows bound string content in it either directly or through a
 * temporary isolated-storage file, and then filters the browser's later navigations. Setting
 * SourceString marks the next navigation as the behavior's own, so the filter set up in OnAttached
 * lets it through. After the first LoadCompleted, each Navigating event is cancelled unless it
 * targets the current temporary file; in External mode the cancelled target is passed to a
 * resolved IBrowser. The filename field links writing, filtering and cleanup: CreateNewFile
 * replaces any earlier file, and Dispose or the finalizer deletes the last one.
 */
namespace velneNex.Umbrella.Views.Behaviors
{
    using System;
    using System.IO;
    using System.IO.IsolatedStorage;
    using System.Reactive.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Interactivity;
    using System.Windows.Navigation;
    using Microsoft.Phone.Controls;
    using Microsoft.Practices.ServiceLocation;
    using velneNex.Umbrella.Extensions;
    using velneNex.Umbrella.Logging;
    using velneNex.Umbrella.Utilities.Tasks.Browser;

    public class WebBrowserBehavior : Behavior<WebBrowser>, IDisposable
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// The change callback only navigates once the behavior is attached, so a value set before
        /// attaching is not pushed to the browser by this callback.
        /// </summary>
        public static DependencyProperty SourceStringProperty =
            DependencyProperty.Register("SourceString",
                                        typeof(string),
                                        typeof(WebBrowserBehavior),
                                        new PropertyMetadata(OnSourceStringChanged));

        private IDisposable disposable;
        private string filename;
        /// <summary>
        /// One-shot flag: it is set before each navigation the behavior starts, and cleared by the
        /// first IsForeignNavigation check or the first LoadCompleted.
        /// </summary>
        private bool navigatingToSource;
        
        /// <summary>
        /// Gets/sets the content source.
        /// </summary>
        public string SourceString
        {
            get { return GetValue(SourceStringProperty) as string; }
            set { SetValue(SourceStringProperty, value); }
        }

        private static void OnSourceStringChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = d as WebBrowserBehavior;
            if (behavior != null && behavior.AssociatedObject != null)
            {
                WebBrowser browser = behavior.AssociatedObject;
                // The flag is also set for the about:blank branch, so that navigation passes the
                // filter too.
                behavior.navigatingToSource = true;

                if ((e.NewValue as string).HasValue())
                {
                    if (behavior.UseIsolatedStorage)
                    {
                        Uri uri;
                        // The store is held only while the file is written; the returned relative
                        // Uri names that file.
                        using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                        {
                            uri = behavior.CreateNewFile(store, (string)(e.NewValue));
                        }
                        browser.Navigate(uri);
                        // Returning here keeps the content from also being loaded through
                        // NavigateToString.
                        return;
                    }
                    browser.NavigateToString((string)(e.NewValue));
                }
                else
                {
                    // When HasValue rejects the new value, the browser is cleared to about:blank
                    // instead.
                    browser.Navigate(new Uri("about:blank", UriKind.RelativeOrAbsolute));
                }
            }
        }

        public enum NavigationModes
        {
            None,           // No navigation support by behavior
            External,       // Navigation to external websites invokes the standard browser
            Internal        // Navigation of internal links stomps current browser content
        }

        /// <summary>
        /// OnAttached reads this once, so changing it to or from Internal after attaching does not
        /// add or remove interception, but the External check inside the subscription reads the
        /// current value.
        /// </summary>
        public NavigationModes NavigationMode { get; set; }
        /// <summary>
        /// Read on each SourceString change, so switching it affects only later content.
        /// </summary>
        public bool UseIsolatedStorage { get; set; }

        public WebBrowserBehavior()
        {
            NavigationMode = NavigationModes.External;
        }

        /// <summary>
        /// Called after the behavior is attached to an AssociatedObject.
        /// </summary>
        /// <remarks>Override this to hook up functionality to the AssociatedObject.</remarks>
        protected override void OnAttached()
        {
            base.OnAttached();

            // In Internal mode nothing is subscribed, and the browser follows links itself.
            if (NavigationMode != NavigationModes.Internal)
            {
                var webBrowserNavigatingEvent = Observable.FromEventPattern<NavigatingEventArgs>(
                    handler => AssociatedObject.Navigating += handler,
                    handler => AssociatedObject.Navigating -= handler);

                var webBrowserDoneLoadingEvent = Observable.FromEventPattern<LoadCompletedEventHandler, NavigationEventArgs>(
                    handler => AssociatedObject.LoadCompleted += handler,
                    handler => AssociatedObject.LoadCompleted -= handler);

                // Interception starts only after the first LoadCompleted, so the initial load of
                // the bound content is never cancelled; that load no longer counts as the
                // behavior's own. Every Navigating event after that goes through the filter below.
                disposable = webBrowserDoneLoadingEvent.Take(1)
                    .Do(_ => navigatingToSource = false)
                    .SelectMany(_ => webBrowserNavigatingEvent)
                    .Where(args => IsForeignNavigation(args.EventArgs.Uri))
                    .Subscribe(
                        f =>
                        {
                            // Cancellation happens in both None and External modes; only External
                            // forwards the target.
                            f.EventArgs.Cancel = true;

                            // A null Uri is still cancelled but not forwarded.
                            if (NavigationMode == NavigationModes.External &&
                               f.EventArgs.Uri != null)
                            {
                                // Both catches log the failure and swallow it, so the exception
                                // never reaches the Rx pipeline and interception keeps running for
                                // later events.
                                try
                                {
                                    var browser = ServiceLocator.Current.GetInstance<IBrowser>();
                                    browser.NavigateTo(f.EventArgs.Uri);
                                }
                                catch (NullReferenceException)
                                {
                                    Log.Error("Cannot resolve IBrowser for external navigation.", null);
                                }
                                catch (Exception)
                                {
                                    Log.ErrorFormat("Error while navigating externaly! [{0}]", f.EventArgs.Uri.OriginalString);
                                }
                            }
                        });
            }
        }

        private bool IsForeignNavigation(Uri uri)
        {
            // For example, after SourceString is set, the first Navigating is let through and the
            // flag is consumed, so the next one is checked normally.
            if (navigatingToSource)
            {
                navigatingToSource = false;
                return false;
            }
            // With no temporary file every navigation counts as foreign; with a file, only a
            // navigation whose Uri equals that file's relative Uri passes.
            return filename == null || uri != new Uri(filename, UriKind.Relative);
        }

        private void DeleteFile(IsolatedStorageFile store)
        {
            // If deletion throws, filename keeps its value, so Dispose or the finalizer can try
            // again later.
            if (filename != null && store.FileExists(filename))
            {
                try
                {
                    store.DeleteFile(filename);
                    filename = null;
                }
                catch (Exception)
                {
                } // Ignore fails.
            }
        }

        private Uri CreateNewFile(IsolatedStorageFile store, string content)
        {
            DeleteFile(store);
            // Each call makes a fresh name from a GUID in "N" format, replacing the field before
            // the write.
            filename = string.Format("internalBrowser_{0}.tmp", Guid.NewGuid().ToString("N"));
            // FileMode.Create overwrites any existing file with the same name.
            using (var writer = new StreamWriter(store.OpenFile(filename, FileMode.Create, FileAccess.Write)))
            {
                writer.Write(content);
            }
            return new Uri(filename, UriKind.Relative);
        }

        /// <summary>
        /// Called when the behavior is being detached from its AssociatedObject
        /// </summary>
        /// <remarks>
        /// Override this to unhook functionality from the AssociatedObject.
        /// </remarks>
        protected override void OnDetaching()
        {
            Dispose();
            base.OnDetaching();
        }

        public void Dispose()
        {
            // Ending the subscription removes the Navigating and LoadCompleted handlers added in
            // OnAttached.
            disposable.Maybe(d => d.Dispose());

            // Clearing the field lets Dispose be called again without a second dispose of the
            // subscription.
            disposable = null;

            if (filename != null)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    DeleteFile(store);
                }
            }
        }

        /// <summary>
        /// Destroys the instance of the <see cref="WebBrowserBehavior" /> class.
        /// </summary>
        ~WebBrowserBehavior()
        {
            // Repeats Dispose's file cleanup for instances that are never disposed.
            if (filename != null)
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    DeleteFile(store);
                }
            }
        }
    }
}
