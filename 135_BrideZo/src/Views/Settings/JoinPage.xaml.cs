/*
 * Registration page with a check button and a cancel button in the app bar. The check button runs
 * Join, which requires both password boxes to match, registers with the entered login and
 * password, then signs in with the same values. A registration failure shows a mapped error
 * message and keeps the user here. After registration, a successful sign-in reloads the reading
 * list and goes back; a failed sign-in opens the account page.
 */
using System;
using System.Windows;
using Microsoft.Phone.Controls;
using System.Windows.Controls;
using BrideZo.Resources;
using Microsoft.Phone.Net.NetworkInformation;
using FenreVo.Common;
using Microsoft.Phone.Shell;
using FenreVo.Util;
using FenreVo.Services;
using FenreVo.Model.Shared;

namespace BrideZo.Views.Settings
{
    public partial class JoinPage : PhoneApplicationPage
    {
        public JoinPage()
        {
            InitializeComponent();
            BuildLocalizedApplicationBar();
        }

        /// <summary>
        /// The bar is built in code so both button labels come from AppResources.
        /// </summary>
        private void BuildLocalizedApplicationBar()
        {
            // Set the page's ApplicationBar to a new instance of ApplicationBar.
            ApplicationBar = new ApplicationBar();

            // Add the Done button.
            ApplicationBarIconButton btnAdd = new ApplicationBarIconButton
                (new Uri("/Toolkit.Content/ApplicationBar.Check.png", UriKind.Relative));
            btnAdd.Text = AppResources.APPBAR_RESET;
            btnAdd.Click += new EventHandler(cmdJoin_Click);
            ApplicationBar.Buttons.Add(btnAdd);

            // Add the Cancel button.
            ApplicationBarIconButton btnCancel = new ApplicationBarIconButton
                (new Uri("/Toolkit.Content/ApplicationBar.Cancel.png", UriKind.Relative));
            btnCancel.Text = AppResources.APPBAR_CANCEL;
            btnCancel.Click += new EventHandler(cmdCancel_Click);
            ApplicationBar.Buttons.Add(btnCancel);
        }

        /// <summary>
        /// Called from the click handler without being awaited, so the click returns at the first
        /// await while the rest runs afterwards.
        /// </summary>
        private async void Join()
        {
            // The password match is checked before the network, so a mismatch is reported even
            // when offline.
            if (txtPassword.Password != txtPassword1.Password)
            {
                txtError.Visibility = Visibility.Visible;
                txtError.Text = AppResources.PASSWORDS_DO_NOT_MATCH;
                return;
            }

            if (DeviceNetworkInformation.IsNetworkAvailable)
            {
                // The progress indicator stays up across both the registration and sign-in calls;
                // each exit path below hides it.
                ProgressIndicatorHelper.ShowProgressIndicator(this, AppResources.JOINING);
                var talnonoRes = await WebServiceHelper.Instance.Register(string.Empty, string.Empty
                    , txtUser.Text, txtPassword.Password, false, false);
                if (talnonoRes.Succeeded)
                {
                    txtError.Visibility = Visibility.Collapsed;
                    AnalyticsTrackingEvent trEvent = new AnalyticsTrackingEvent() { EventName = "Join Talnono - Click Submit Button" };
                    AnalyticsManager.Instance.TrackEvent(trEvent);
                }
                else
                {
                    // The message comes from GetJoinErrorMessage, and the page stays open so the
                    // user can correct the input.
                    txtError.Text = GetJoinErrorMessage(talnonoRes.ErrorCode);
                    txtError.Visibility = Visibility.Visible;
                    ProgressIndicatorHelper.HideProgressIndicator(this);
                    return;
                }
                // Sign-in runs only after registration succeeded and reuses the same field values.
                var loginResponse = await WebServiceHelper.Instance.SignIn(txtUser.Text, txtPassword.Password);
                if (loginResponse.Succeeded)
                {
                    // The reading list is loaded before leaving, so it is ready when the previous
                    // page is shown again.
                    await App.ReadingListViewModel.LoadData();
                    
                    ProgressIndicatorHelper.HideProgressIndicator(this);
                    NavigationService.GoBack();
                }
                else
                {
                    ProgressIndicatorHelper.HideProgressIndicator(this);
                    // The account exists at this point but sign-in failed, so the user is sent to
                    // the account page instead of back.
                    NavigationService.Navigate(new Uri("/Views/Settings/AccountPage.xaml", UriKind.Relative));
                }
            }
            else
            {
                // Offline, no request is made and only the error text is updated.
                txtError.Text = AppResources.No_Internet;
            }
        }

        /// <summary>
        /// Maps a server error code to a localized message, for example "INVALID_NEW_PASSWORD"
        /// gives JOIN_ERROR2; any unlisted code, including null or empty, gives UNEXPECTED_ERROR.
        /// </summary>
        private string GetJoinErrorMessage(string ErrorCode)
        {
            if (ErrorCode == "LOGIN_EXISTS")//E - mail address already exists.
            {
                return AppResources.JOIN_ERROR1;
            }
            else if (ErrorCode == "INVALID_NEW_PASSWORD")
            {
                return AppResources.JOIN_ERROR2;
            }
            else if (ErrorCode == "INVALID_LOGIN")//E - mail is invalid. 
            {
                return AppResources.JOIN_ERROR3;
            }
            else//General Error
            {
                return AppResources.UNEXPECTED_ERROR;
            }
        }


        private void cmdJoin_Click(object sender, EventArgs e)
        {
            Join();
        }

        private void cmdCancel_Click(object sender, EventArgs e)
        {
            // Cancel leaves without registering or changing anything.
            NavigationService.GoBack();
        }

    }
}
