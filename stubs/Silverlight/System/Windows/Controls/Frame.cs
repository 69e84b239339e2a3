// Stands in for the phone's System.Windows.Controls.Frame (Silverlight): a content control that shows
// the page its NavigationService navigates to.
using System;
using System.Collections.Generic;
using System.Windows.Markup;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Frame : ContentControl
    {
        private readonly NavigationService navigationService;

        static Frame()
        {
            // A HyperlinkButton with a NavigateUri navigates the frame it is in.
            HyperlinkButton.Navigator = delegate(HyperlinkButton button, Uri uri)
            {
                for (UIElement element = button; element != null; element = element.TreeParent)
                    if (element is Frame) { ((Frame)element).Navigate(uri); return; }
            };
        }

        public Frame()
        {
            navigationService = new NavigationService(this);
        }

        public event NavigatingCancelEventHandler Navigating;
        public event NavigatedEventHandler Navigated;
        public event NavigationFailedEventHandler NavigationFailed;
        public event NavigationStoppedEventHandler NavigationStopped;
        public event FragmentNavigationEventHandler FragmentNavigation;

        public UriMapperBase UriMapper { get; set; }

        public Uri Source
        {
            get { return navigationService.Source; }
            set { if (value != null) navigationService.Navigate(value); }
        }

        public Uri CurrentSource { get { return navigationService.CurrentSource; } }

        public bool CanGoBack { get { return navigationService.CanGoBack; } }

        public bool CanGoForward { get { return navigationService.CanGoForward; } }

        internal NavigationService NavigationService { get { return navigationService; } }

        public bool Navigate(Uri source) { return navigationService.Navigate(source); }

        public void GoBack() { navigationService.GoBack(); }

        public void GoForward() { navigationService.GoForward(); }

        public void StopLoading() { navigationService.StopLoading(); }

        internal void RaiseNavigating(NavigatingCancelEventArgs e)
        {
            if (Navigating != null) Navigating(this, e);
        }

        internal void RaiseNavigated(NavigationEventArgs e)
        {
            if (Navigated != null) Navigated(this, e);
        }

        internal void RaiseNavigationFailed(NavigationFailedEventArgs e)
        {
            if (NavigationFailed != null) NavigationFailed(this, e);
        }

        internal void RaiseNavigationStopped(NavigationEventArgs e)
        {
            if (NavigationStopped != null) NavigationStopped(this, e);
        }

        internal void RaiseFragmentNavigation(FragmentNavigationEventArgs e)
        {
            if (FragmentNavigation != null) FragmentNavigation(this, e);
        }

        /// <summary>Shows the page the navigation arrived at.</summary>
        internal virtual void SetPage(object content, Uri uri)
        {
            arriving = content;
            Content = content;
        }

        private object arriving;

        /// <summary>A page is loaded once its OnNavigatedTo has run (PageShown), as on the phone, not when it becomes the content.</summary>
        internal override bool DefersLoadOf(FrameworkElement child) { return child == arriving; }

        /// <summary>Called once the new page's OnNavigatedTo has run: it is loaded now.</summary>
        internal void PageShown(object content)
        {
            arriving = null;
            FrameworkElement element = content as FrameworkElement;
            if (element != null) element.RaiseLoaded();
        }
    }
}
