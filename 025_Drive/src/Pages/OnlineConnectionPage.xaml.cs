/*
 * Page view that exposes its controls to a presenter through IOnlineConnectionPage. Subtitle and
 * explanation text are write-only, the toggle's checked state is read and written, and the scroll
 * container is handed out for state saving and orientation.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Drive.Controls;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Microsoft.Phone.Controls;

namespace Drive.Pages
{
    public partial class OnlineConnectionPage : ApplicationPage, IOnlineConnectionPage
    {
        /// <summary>
        /// Forwards subscriptions straight to the toggle item's Click event, so the page keeps no
        /// handler list of its own.
        /// </summary>
        public event EventHandler<RoutedEventArgs> OnlineConnectionItemClick
        {
            add { OnlineConnectionItem.Click += value; }
            remove { OnlineConnectionItem.Click -= value; }
        }

        public ScrollableContainer PageScrollableContainer
        {
            get { return ScrollableContainer; }
        }

        public string OnlineConnectionSwitchSubtitle
        {
            set { SwitchSubtitle.Text = value; }
        }

        public string PageExplanationText
        {
            set { ExplanationText.Text = value; }
        }

        public bool? OnlineConnectionItemValue
        {
            get { return OnlineConnectionItem.IsChecked; }
            set { OnlineConnectionItem.IsChecked = value; }
        }

        public OnlineConnectionPage()
        {
            InitializeComponent();
        }
    }
}
