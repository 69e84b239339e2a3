/*
 * Page shown when the platform isn't supported: on arrival it shows a splash image chosen for the
 * screen resolution and an asynchronous two-button message box worded with the product name. The
 * first button opens this application's marketplace details, the second terminates the app, and
 * navigating away from the page terminates it too.
 */
#region

using System;
using System.Windows;
using System.Windows.Media.Imaging;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Services;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using Microsoft.Xna.Framework.GamerServices;
using Drive.Common.Utils;

#endregion

namespace Drive.Pages
{
    public partial class UnsupportedPlatformPage : PhoneApplicationPage
    {
        #region Constructors

        /// <summary>
        /// The default constructor
        /// </summary>
        public UnsupportedPlatformPage()
        {
            this.InitializeComponent();
        }

        #endregion

        #region Overriden methods

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedTo(e);

            string imageFile;

            // Checked in the order 720p, WVGA, WXGA, with the generic splash image when none of
            // them match.
            if (ScreenResolutionHelper.Is720p)
            {
                imageFile = "/SplashScreenImage.screen-720p.jpg";
            }
            else if (ScreenResolutionHelper.IsWvga)
            {
                imageFile = "/SplashScreenImage.screen-WVGA.jpg";
            }
            else if (ScreenResolutionHelper.IsWxga)
            {
                imageFile = "/SplashScreenImage.screen-WXGA.jpg";
            }
            else
            {
                imageFile = "/SplashScreenImage.jpg";
            }

            this.BackgroundImage.Source = new BitmapImage(new Uri(imageFile, UriKind.Relative));
            var name = ApplicationService.ProductName;

            var downloadMsgBoxContent = string.Format(StringResources.wplegal_blue_download, name);
            var newVersionMsgBoxContent = string.Format(StringResources.wplegal_blue_new, name);
            var buttonText = new[] { StringResources.wplegal_btn_update, StringResources.wplegal_btn_close };
            // The new-version text is the title and the download text the body; button 0 is
            // update, button 1 is close, and the result comes back in OnButtonClick.
            Guide.BeginShowMessageBox(newVersionMsgBoxContent, downloadMsgBoxContent, buttonText, 0, MessageBoxIcon.None, this.OnButtonClick, null);
        }

        protected override void OnNavigatedFrom(System.Windows.Navigation.NavigationEventArgs e)
        {
            base.OnNavigatedFrom(e);

            Application.Current.Terminate();
        }

        #endregion

        #region EvenHandlers

        private void OnButtonClick(IAsyncResult result)
        {
            // A box closed without a button returns null, which becomes -1; it matches no case, so
            // nothing happens.
            var val = Guide.EndShowMessageBox(result) ?? -1;
            switch (val)
            {
                case 0:
                    this.OpenMarketPlace();
                    break;
                case 1:
                    this.CloseApp();
                    break;
            }
        }

        private void OpenMarketPlace()
        {
            // ApplicationId picks this application's own details page in the store.
            var task = new MarketplaceDetailTask
                       {
                           ContentIdentifier = ApplicationHelper.ApplicationId,
                           ContentType = MarketplaceContentType.Applications,
                       };
            task.Show();
        }

        private void CloseApp()
        {
            Application.Current.Terminate();
        }

        #endregion
    }
}
