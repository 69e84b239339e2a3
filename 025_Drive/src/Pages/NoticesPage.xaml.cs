/*
 * Notices page that exposes taps on its two hyperlinks as events and can ask the user to go online
 * before an action runs. The events keep no handler list of their own: add and remove forward to
 * each hyperlink's Click, so the handlers are attached to the XAML controls themselves.
 */
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Utils;
using System;
using Drive.Common.Assets.i18n;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Shell;

namespace Drive.Pages
{
    public partial class NoticesPage : ApplicationPage, INoticesPage
    {
        public event RoutedEventHandler SuppliersClick
        {
            add
            {
                SupplierNoticesHyperlink.Click += value;
            }
            remove
            {
                SupplierNoticesHyperlink.Click -= value;
            }
        }

        public event RoutedEventHandler OpenSourceClick
        {
            add
            {
                OpenSourceNoticesHyperlink.Click += value;
            }
            remove
            {
                OpenSourceNoticesHyperlink.Click -= value;
            }
        }

        /// <summary>
        /// Hands out the ScrollableContainer named in XAML, so callers can work with the page's
        /// scrolling content through the interface.
        /// </summary>
        public ScrollableContainer PageScrollableContainer
        {
            get { return ScrollableContainer; }
        }

        /// <summary>
        /// Constructor for the Notices Page
        /// </summary>
        public NoticesPage() :
            base()
        {            
            InitializeComponent();
        }

        #region INoticesPage Methods

        /// <summary>
        /// Show the go online dialog for open source page
        /// </summary>
        /// <param name="proceedAction">Function to be invoked after the user clicks YES on dialog</param>
        public void ShowGoOnlineDialog(Action proceedAction)
        {
            // The proceed action runs only when the dialog closes through its first (yes) button.
            // Any other close does nothing, because no cancel action is passed.
            CommonDialogHelper.ShowGoOnlineDialog(StringResources.wp7_drive_go_online_to_open_internet_dlg, proceedAction, this, closeCallbackAfterAnimation: true);
        }

        #endregion
    }
}
