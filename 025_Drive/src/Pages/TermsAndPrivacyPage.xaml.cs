/*
 * Page listing terms, privacy and notices entries, with each entry's Click exposed as an event by
 * forwarding add and remove to that list item. Subscribers therefore attach directly to the XAML
 * controls. The page also exposes its scroll container and can show the go-online prompt before
 * running an action the caller supplies.
 */
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.Controls.Interfaces;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Utils;
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Drive.Pages
{
    public partial class TermsAndPrivacyPage : ApplicationPage, ITermsAndPrivacyPage
    {
        public event RoutedEventHandler TermsClick
        {
            add
            {
                TermsListItem.Click += value;
            }
            remove
            {
                TermsListItem.Click -= value;
            }
        }

        public event RoutedEventHandler PrivacyClick
        {
            add
            {
                PrivacyListItem.Click += value;
            }
            remove
            {
                PrivacyListItem.Click -= value;
            }
        }

        public event RoutedEventHandler NoticesClick
        {
            add
            {
                NoticesListItem.Click += value;
            }
            remove
            {
                NoticesListItem.Click -= value;
            }
        }

        /// <summary>
        /// Constructor for Terms and privacy page
        /// </summary>
        public TermsAndPrivacyPage() :
            base()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the ScrollableContainer defined in XAML; that field is set only once
        /// InitializeComponent has run in the constructor.
        /// </summary>
        public ScrollableContainer PageScrollableContainer
        {
            get { return ScrollableContainer; }
        }

        /// <summary>
        /// Show the go online dialog for terms and privacy page
        /// </summary>
        /// <param name="proceedAction">Function to be invoked after the user clicks YES on dialog</param>
        public void ShowGoOnlineDialog(Action proceedAction)
        {
            // Passing closeCallbackAfterAnimation as true sets the dialog's
            // CloseCallbackAfterAnimation flag. proceedAction still runs only when the first
            // button is chosen.
            CommonDialogHelper.ShowGoOnlineDialog(StringResources.wp7_drive_go_online_to_open_internet_dlg, proceedAction, this, closeCallbackAfterAnimation: true);
        }
    }
}
