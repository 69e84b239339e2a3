using System;
using System.Linq;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.Maps.Navigation;
using Nokia.Maps.Services;
using Nokia.Maps.OneWorld;

namespace Nokia.Maps.UIProcess
{
    /// <summary>
    /// Base of the app's map pages: takes the navigation message meant for the page, shows its map view, binds
    /// the page's events while it is shown, and keeps its message over a tombstone.
    /// </summary>
    public class AppBasePage : PhoneApplicationPage
    {
        public enum PageType
        {
            /// <summary>A page of the map context, over the one map of the app.</summary>
            Context,
            Standalone
        }

        public AppBasePage()
            : this(PageType.Standalone)
        {
        }

        public AppBasePage(PageType type)
        {
            Type = type;
        }

        /// <summary>When set, a page reached with pages behind it becomes the root of the back stack.</summary>
        public static bool ApplyNormalBackStackHandling { get; set; }

        public PageType Type { get; private set; }

        /// <summary>The message this page was opened with.</summary>
        public NavigationMessage NavigationMessage { get; protected set; }

        protected EventHandler<InfoBubbleStatusEventArgs> ClosedBubbleHandler { get; set; }

        protected virtual string PageTombStoneId
        {
            get { return GetType().Name; }
        }

        protected virtual string PageUri
        {
            get { return null; }
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            if (NavigationMessage.Current != null)
            {
                NavigationMessage = NavigationMessage.Current;
                NavigationMessage.Current = null;
            }
            else if (e.NavigationMode != NavigationMode.New && IsStateRestorable())
            {
                NavigationMessage = Storage.GetState();
            }

            var mapMessage = NavigationMessage as MapNavigationMessage;
            if (Type == PageType.Context && mapMessage != null)
            {
                MapService.Current.ShowMapView(mapMessage);
            }
            BindEvents();
            HandleFavoriteInfoBubble();
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            UnbindEvents();
            if (IsStateStorable(e))
            {
                Storage.SetState(NavigationMessage);
            }
            if (e.IsNavigationInitiator && e.NavigationMode == NavigationMode.New)
            {
                HandlePageNavigationChanged(false);
            }
        }

        /// <summary>The page shows the application bar as its own.</summary>
        protected void HandleApplicationBar(IApplicationBar appBar)
        {
            ApplicationBar = appBar;
        }

        protected virtual void BindEvents()
        {
        }

        protected virtual void UnbindEvents()
        {
        }

        protected virtual bool IsStateStorable(NavigationEventArgs e)
        {
            return false;
        }

        protected virtual bool IsStateRestorable()
        {
            return false;
        }

        protected virtual void HandleFavoriteInfoBubble()
        {
        }

        protected virtual void HandlePageNavigationChanged(bool backStackWillBeCleared)
        {
        }
    }
}
