// Stands in for the phone's System.Windows.Controls.Page (Silverlight): a user control that a frame
// navigates to, told of its navigations and given the URI's query.
using System;
using System.Windows.Navigation;

namespace System.Windows.Controls
{
    public class Page : UserControl
    {
        public NavigationService NavigationService { get; private set; }

        public NavigationContext NavigationContext { get; private set; }

        public string Title { get; set; }

        protected virtual void OnNavigatedTo(NavigationEventArgs e) { }

        protected virtual void OnNavigatedFrom(NavigationEventArgs e) { }

        protected virtual void OnNavigatingFrom(NavigatingCancelEventArgs e) { }

        internal void Attach(NavigationService service, NavigationContext context)
        {
            NavigationService = service;
            NavigationContext = context;
        }

        internal void NavigatedTo(NavigationEventArgs e) { OnNavigatedTo(e); }

        internal void NavigatedFrom(NavigationEventArgs e) { OnNavigatedFrom(e); }

        internal void NavigatingFrom(NavigatingCancelEventArgs e) { OnNavigatingFrom(e); }
    }
}
