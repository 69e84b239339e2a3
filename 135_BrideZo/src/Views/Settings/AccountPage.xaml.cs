using System;
using System.Windows;
using Microsoft.Phone.Controls;
using BrideZo.Resources;
using FenreVo.Common;
using FenreVo.Services;
using FenreVo.Util;

namespace BrideZo.Views.Settings
{
    /// <summary>
    /// The account page that the library, the join page and the product page send the reader to: signs in with e-mail
    /// and password, then goes back to where the reader came from; a refused sign-in shows the service's message.
    /// </summary>
    public partial class AccountPage : PhoneApplicationPage
    {
        public AccountPage()
        {
            InitializeComponent();
        }

        private async void btnSignIn_Click(object sender, RoutedEventArgs e)
        {
            ProgressIndicatorHelper.ShowProgressIndicator(this, "");
            var response = await WebServiceHelper.Instance.SignIn(txtUser.Text, txtPassword.Password);
            ProgressIndicatorHelper.HideProgressIndicator(this);
            if (response.Succeeded)
            {
                await App.ReadingListViewModel.LoadData();
                txtError.Visibility = Visibility.Collapsed;
                if (NavigationService.CanGoBack) NavigationService.GoBack();
            }
            else
            {
                txtError.Text = response.HasNetworkException ? AppResources.No_Internet : response.ErrorMessage ?? AppResources.UNEXPECTED_ERROR;
                txtError.Visibility = Visibility.Visible;
            }
        }
    }
}
