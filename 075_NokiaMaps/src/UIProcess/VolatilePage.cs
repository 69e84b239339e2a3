using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using System;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;

namespace Nokia.Maps.UIProcess
{
    /// <summary>
    /// Class for pages that are not persisted in the history stack.
    /// </summary>
    public class VolatilePage : PhoneApplicationPage
    {
        private Uri redirectPath;

        /// <summary>
        /// Gets the redirect path to which the page should be navigating once considering the <see cref="PageType"/>.
        /// </summary>
        public Uri RedirectPath
        {
            get
            {
                return redirectPath;
            }
            protected set
            {
                if (Navigation.Mapper.NokiaUriMapper.EntryPoint != Navigation.Mapper.AppEntrypoint.Main)
                {
                    redirectPath = value;
                    return;
                }
                // Only on the Main entry point is the path run through the root frame's
                // NokiaUriMapper, so other entry points keep the raw value and a null value stays
                // null.
                redirectPath = value != null ? ((Navigation.Mapper.NokiaUriMapper)((Frame)Application.Current.GetRootFrame()).UriMapper).MapRouteUri(value) : null;
            }
        }

        /// <summary>
        /// Gets the message type to which this page is paired to.
        /// </summary>
        public Navigation.NavigationMessageType PageType { get;protected set;}

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            // A fresh message of this page's type wins and its path is saved under the PageType
            // key, so it can be restored after the app is resumed without the message.
            if (Navigation.NavigationMessage.Current != null && Navigation.NavigationMessage.Current.MessageType == PageType)
            {
                RedirectPath = (Uri)Navigation.NavigationMessage.Current.MessageData;
                Services.Storage.SetTombstoneKey(PageType.ToString(), RedirectPath != null ? RedirectPath.ToString() : null);
            }
            else
            {
                // With no matching message the path comes from the tombstone; an empty or missing
                // value leaves RedirectPath unchanged.
                string tombstonedValue = Services.Storage.GetTombstoneValue<string>(PageType.ToString(), string.Empty);
                if (!string.IsNullOrEmpty(tombstonedValue))
                {
                    RedirectPath = new Uri(tombstonedValue, UriKind.RelativeOrAbsolute);
                }
            }
        }

        protected override void OnNavigatedFrom(NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);
            PhoneApplicationFrame frame = Application.Current.GetRootFrame();
            // Leaving within the app in any direction drops the previous journal entry and this page's tombstone
            // key, so the page cannot be reached again with Back or restored with a stale path.
            if (!e.IsNavigationInitiator)
            {
                return;
            }
            frame.RemoveBackEntry();
            Services.Storage.ClearTombstoneKey(PageType.ToString());
        }                
    }
}
