/*
 * Hosts an embedded web browser in a popup and keeps its own history of visited URIs, so the app
 * can step back through pages and persist them across deactivation. Navigate sends a URI straight
 * to the browser, or parks it until the browser's loaded event fires if the control has not loaded
 * yet. Each completed navigation pushes its URI onto the back stack, which GoBack,
 * PreserveUrlStack and RestoreState then read and rebuild. Script notifications carrying a tel:
 * link are logged and turned into a phone call.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;

namespace SelreNo.View
{
    public partial class MIPPopup : UserControl
    {
        /// <summary>
        /// Created lazily on the first push; while it is null, the read methods return empty
        /// results instead of touching it.
        /// </summary>
        private Stack<string> m_pUriBackStack = null;
        private IPopupParentPage m_ParentPage = null;
        /// <summary>
        /// Cleared whenever the popup closes, so a Navigate after reopening waits for the browser
        /// to load again.
        /// </summary>
        private bool m_bMIPBrowserLoaded = false;
        /// <summary>
        /// Holds at most one deferred URI; a second Navigate before loading replaces the first.
        /// </summary>
        private Uri m_uriPending = null;
        private bool m_bIsLoading = false;

        public MIPPopup()
        {
            InitializeComponent();
        }

        public void setParentPage( IPopupParentPage parentPage )
        {
            m_ParentPage = parentPage;
        }

        public bool IsOpen
        {
            get { return this.LayoutRoot.IsOpen; }
            set 
            { 
                this.LayoutRoot.IsOpen = value;
                if ( value == false )
                {
                    m_bMIPBrowserLoaded = false;
                }
            }
        }

        public bool IsLoading()
        {
            return m_bIsLoading;
        }

        private void OnMIPBrowserLoaded(object sender, RoutedEventArgs e)
        {
            m_bMIPBrowserLoaded = true;

            if (m_uriPending != null)
            {
                // The parked URI is sent with the same custom header a direct Navigate uses, then
                // dropped so it is not sent twice.
                mipBrowser.Navigate(m_uriPending, null, App.m_syndication.getWBCustomHeader());
                m_uriPending = null;
            }
        }

        private void OnMIPScriptNotify(object sender, NotifyEventArgs e)
        {
            if (e.Value != null && e.Value.StartsWith("tel:"))
            {
                string strImpressionId = "";
                string strListingId = "";
                // A failure while reading the listing data or logging the click is swallowed, so
                // the call below still happens.
                try
                {
                    strImpressionId = (string)mipBrowser.InvokeScript("get_impression_id");
                    strListingId = (string)mipBrowser.InvokeScript("get_listing_id");

                    App.m_syndication.submitClickLog(
                        "82",
                        strImpressionId, strListingId);
                }
                catch (Exception)
                {
                }

                // Skips the four characters of "tel:", so "tel:123" dials "123".
                string strPhoneNumber = e.Value.Substring(4);
                PhoneCallTask phoneCallTask = new Microsoft.Phone.Tasks.PhoneCallTask();
                phoneCallTask.PhoneNumber = strPhoneNumber;
                phoneCallTask.Show();
            }
        }

        public void Navigate(Uri mipUri)
        {
            if (m_bMIPBrowserLoaded == true)
            {
                mipBrowser.Navigate(mipUri, null, App.m_syndication.getWBCustomHeader());
            }
            else
            {
                m_uriPending = mipUri;
            }
            // Set in both branches; only OnBrowserNagivated clears it.
            m_bIsLoading = true;
        }

        private void OnBrowserNagivating(object sender, NavigatingEventArgs e)
        {
            this.loadingStatus.Visibility = System.Windows.Visibility.Visible;
            this.loadingProgress.IsIndeterminate = true;
        }
        private void OnBrowserNagivated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            this.loadingStatus.Visibility = System.Windows.Visibility.Collapsed;
            this.loadingProgress.IsIndeterminate = false;
            m_bIsLoading = false;

            if (e.Uri != null)
            {
                // Every completed navigation, including one started by GoBack, lands on the stack
                // here.
                PushToUriStack(e.Uri.ToString());
            }
        }

        public void PreserveUrlStack(IDictionary<string, object> State)
        {
            if (m_pUriBackStack == null)
            {
                return;
            }

            int i = 0;
            // Stack enumeration runs from top to bottom, so key "0" holds the most recent URI.
            foreach (var uri in m_pUriBackStack)
            {
                StateUtils.PreserveState(State, i.ToString(), uri);
                i++;
            }

            // Removes keys left over from an earlier, deeper save, so a later restore stops at the
            // right place.
            while(StateUtils.RemoveKey(State, i.ToString()) == true)
            {
                i++;
            }
        }

        public void RestoreState(IDictionary<string, object> State)
        {
            ClearBackStack();

            Stack<string> tempStack = new Stack<string>();

            int i = 0;
            string strUri = "";
            // Reads keys 0, 1, 2 and so on until one is missing or empty; pushing them onto a
            // temporary stack reverses their order.
            do
            {
                strUri = (string)StateUtils.RestoreState(State, i.ToString(), "");
                if (strUri.Length > 0)
                {
                    tempStack.Push(strUri);
                }
                i++;
            }
            while (strUri.Length > 0);

            // Popping the temporary stack until Pop throws on empty restores the original order:
            // saved 0=C, 1=B, 2=A gives a temporary top of A, so A, B, C are pushed back and C is
            // on top again.
            while (true)
            {
                try
                {
                    string strInvertedStackUri = tempStack.Pop();
                    PushToUriStack(strInvertedStackUri);
                }
                catch (InvalidOperationException)
                {
                    break;
                }
            }
        }

        public bool CanGoBack
        {
            get 
            {
                // Needs two entries, the current page and one before it, because GoBack pops both.
                if (m_pUriBackStack != null && m_pUriBackStack.Count > 1)
                {
                    return true;
                }

                return false;
            }
        }

        public void GoBack()
        {
            if (m_pUriBackStack != null)
            {
                // Pop the current uri out of the stack
                m_pUriBackStack.Pop();

                // Pop the previous uri; navigating to it pushes it again
                string strUri = m_pUriBackStack.Pop();
                if (strUri.Length > 0)
                {
                    mipBrowser.Navigate(new Uri(strUri, UriKind.Absolute));
                }
            }
        }

        public void ClearBackStack()
        {
            if (m_pUriBackStack != null )
            {
                m_pUriBackStack.Clear();
            }
        }

        public string PopUri()
        {
            if (m_pUriBackStack == null)
            {
                return "";
            }

            // Pop and Peek throw InvalidOperationException on a stack that exists but is empty;
            // only a never-created stack yields "".
            return m_pUriBackStack.Pop();
        }

        public string PeekUri()
        {
            if (m_pUriBackStack == null)
            {
                return "";
            }

            return m_pUriBackStack.Peek();
        }

        private void PushToUriStack(string strUri)
        {
            if (m_pUriBackStack == null)
            {
                m_pUriBackStack = new Stack<string>();
            }

            m_pUriBackStack.Push(strUri);
        }
    }
}
