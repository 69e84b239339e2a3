/*
 * Base page whose constructor builds an application bar with call, message and refresh buttons,
 * each routing Click to a virtual handler. The handlers do nothing here, so derived pages supply
 * the behaviour by overriding them. The bar's opacity comes from the AppBarOpacity resource and
 * its colors from Constant.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Tasks;
using FamilyMap.Resources;
using Microsoft.Phone.Shell;
using System.Device.Location;
using Microsoft.Phone.Info;
using LLDataManager;
using DALVERO;
using LLFinderAPI;
using LLDataManager.Store;
using RenraVel;
using CyvoTro;
using LLDataManager.Parser;
using LLDataManager.Parser.Utils;
using static CyvoTro.Constants;
using Windows.Storage;

namespace FamilyMap.UI
{
    public class ApplicationSettingsPage : PhoneApplicationPage
    {
        public ApplicationSettingsPage()
        {
            // Runs in the base constructor, so the bar exists before the body of any derived
            // constructor runs.
            CreateAppSettings();
        }

        private void CreateAppSettings()
        {
            this.ApplicationBar = new ApplicationBar();
            this.ApplicationBar.Mode = ApplicationBarMode.Default;
            // The AppBarOpacity application resource must hold a double. Any other type makes this
            // unboxing cast throw, and the page then fails to construct.
            this.ApplicationBar.Opacity = (double)Application.Current.Resources["AppBarOpacity"];
            this.ApplicationBar.IsVisible = true;
            this.ApplicationBar.IsMenuEnabled = true;
            this.ApplicationBar.BackgroundColor = Constant.ApplicationBarBackgroundColor;
            this.ApplicationBar.ForegroundColor = Constant.ApplicationBarForegroundColor;

            // Buttons are added in call, message, refresh order, which fixes their positions in
            // the Buttons collection.
            ApplicationBarIconButton callButton = new ApplicationBarIconButton();
            callButton.IconUri = new Uri("/Assets/ApplicationBarIcons/appbar_call.png", UriKind.Relative);
            callButton.Text = FamilyMap.Resources.AppResources.settingBarButtonCall;
            callButton.Click += CallBarButtonTapped;
            ApplicationBar.Buttons.Add(callButton);

            ApplicationBarIconButton messageButton = new ApplicationBarIconButton();
            messageButton.IconUri = new Uri("/Assets/ApplicationBarIcons/appbar_text.png", UriKind.Relative);
            messageButton.Text = FamilyMap.Resources.AppResources.settingBarButtonMessage;
            messageButton.Click += MessageBarButtonTapped;
            ApplicationBar.Buttons.Add(messageButton);

            ApplicationBarIconButton refreshButton = new ApplicationBarIconButton();
            refreshButton.IconUri = new Uri("/Assets/ApplicationBarIcons/appbar_refresh.png", UriKind.Relative);
            refreshButton.Text = FamilyMap.Resources.AppResources.settingBarButtonRefresh;
            refreshButton.Click += RefreshBarButtonTapped;
            ApplicationBar.Buttons.Add(refreshButton);
        }

        /// <summary>
        /// Empty by default; a derived page overrides it to act when the call button is pressed.
        /// </summary>
        protected virtual void CallBarButtonTapped(object sender, EventArgs e)
        {
        }

        protected virtual void MessageBarButtonTapped(object sender, EventArgs e)
        {
        }

        protected virtual void RefreshBarButtonTapped(object sender, EventArgs e)
        {
        }
    }
}
