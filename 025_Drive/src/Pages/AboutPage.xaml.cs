/*
 * Code-behind for the about page: it exposes taps on four list items as events, fills in the app
 * and map version texts, toggles two optional items and shows a go-online prompt, leaving what
 * happens to whoever holds it through IAboutPage.
 */
using System;
using System.Windows;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Utils;
using Microsoft.Phone.Controls;

namespace Drive.Pages
{
    public partial class AboutPage : ApplicationPage, IAboutPage
    {
        /// <summary>
        /// Add and remove pass the handler straight to the list item's Tap event, so subscribing
        /// needs InitializeComponent to have run and unsubscribing detaches from the control
        /// itself.
        /// </summary>
        public event EventHandler<System.Windows.Input.GestureEventArgs> SupportTapped
        {
            add {SupportListItem.Tap += value; }
            remove {SupportListItem.Tap -= value; }
        }

        public event EventHandler<System.Windows.Input.GestureEventArgs> ImprovementTapped
        {
            add {ImprovementListItem.Tap += value; }
            remove { ImprovementListItem.Tap -= value; }
        }

        public event EventHandler<System.Windows.Input.GestureEventArgs> TermsAndPrivacyTapped
        {
            add {TermsListItem.Tap += value; }
            remove {TermsListItem.Tap -= value; }
        }

        public event EventHandler<System.Windows.Input.GestureEventArgs> CreditsTapped
        {
            add {CreditsListItem.Tap += value; }
            remove {CreditsListItem.Tap -= value; }
        }

        public ScrollableContainer PageScrollableContainer
        {
            get { return this.ScrollableContainer;}
        }

        public AboutPage()
        {
            InitializeComponent();
        }

        public void SetVersionText(string version)
        {
            // The version is inserted into a localized format string, so the string resource
            // decides the wording around it.
            AppVersionTextBlock.Text = string.Format(StringResources.wp_drive_about_version, version);
        }

        public void SetMapVersionText(string mapVersion)
        {
            this.MapVersionRun.Text = mapVersion;
        }

        public void SetImprovementItemVisibility(Visibility visiblity)
        {
            ImprovementListItem.Visibility = visiblity;
        }

        public void SetCreditsItemVisibility(Visibility visiblity)
        {
            CreditsListItem.Visibility = visiblity;
        }

        /// <summary>
        /// The page is passed to the shared dialog helper together with the localized message, and
        /// proceedAction is handed on unchanged.
        /// </summary>
        public void ShowGoOnlineDialog(Action proceedAction)
        {            
            CommonDialogHelper.ShowGoOnlineDialog(StringResources.wp7_drive_go_online_to_open_internet_dlg, proceedAction, this);
        }
    }
}
