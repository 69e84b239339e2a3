/*
 * Ties NFC sharing on this page to the share view model's NfcPanelVisibility. On a new navigation
 * it watches that property, starting an NFC session from the video details view model while the
 * panel is visible and disposing it when the panel hides. Navigating back away disposes both the
 * NFC session and the property watch. The hardware back key first closes an open panel instead of
 * leaving the page.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Navigation;
using velneNex.Umbrella.Extensions;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Controls;
using Valraria.ViewModel;
using System.Device.Location;
using System.Windows.Input;

namespace Valraria.View.Sharing
{
    public partial class ShareVideoView : PhoneApplicationPage
    {
        /// <summary>
        /// Handle for the running NFC session; null when none is active.
        /// </summary>
        private IDisposable _nfcSubscription;
        private IDisposable _subscription;

        public ShareVideoView()
        {
            InitializeComponent();
        }

        protected override void OnNavigatedTo(NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);
            ViewModelLocator.ShareStatic.IsReady = true;

            // Only a new navigation subscribes, so returning to the page from a page further on
            // keeps the existing subscription instead of adding a second one.
            if (e.NavigationMode == NavigationMode.New)
            {
                _subscription = ViewModelLocator.ShareStatic.ObserveProperty("NfcPanelVisibility")
                    .Select(_ => ViewModelLocator.ShareStatic.NfcPanelVisibility == Visibility.Visible)
                    .Subscribe(shareActive =>
                    {
                        if (shareActive)
                        {
                            _nfcSubscription = ViewModelLocator.VideoDetailsStatic.StartNfc();
                        }
                        else
                        {
                            if (_nfcSubscription != null)
                            {
                                _nfcSubscription.Dispose();
                                _nfcSubscription = null;
                            }
                        }
                    }, ex => { });
            }
        }

        protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
        {
            base.OnNavigatingFrom(e);

            // Only a back navigation tears things down; navigating forward leaves the watch and
            // any NFC session running for when the page returns.
            if (e.NavigationMode == NavigationMode.Back)
            {
                if (_nfcSubscription != null)
                {
                    _nfcSubscription.Dispose();
                    _nfcSubscription = null;
                }
                if (_subscription != null)
                {
                    _subscription.Dispose();
                    _subscription = null;
                }
            }
        }

        protected override void OnBackKeyPress(System.ComponentModel.CancelEventArgs e)
        {
            if (ViewModelLocator.ShareStatic.NfcPanelVisibility == Visibility.Visible)
            {
                // Cancelling the back press and collapsing the panel makes the subscription
                // dispose the NFC session while the page stays open.
                e.Cancel = true;
                ViewModelLocator.ShareStatic.NfcPanelVisibility = Visibility.Collapsed;
            }
            base.OnBackKeyPress(e);
        }

        void ShareNfc_Click(object sender, System.Windows.Input.GestureEventArgs gestureEventArgs)
        {
            ViewModelLocator.ShareStatic.NfcPanelVisibility = Visibility.Visible;
        }
    }
}
