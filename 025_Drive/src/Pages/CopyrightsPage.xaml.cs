using System;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Presenters.Pages.Interfaces;
using Drive.Controls;
using Microsoft.Phone.Controls;
using Drive.Pages.Interfaces;
using Drive.Presenters.Pages;
using System.Windows;
using Drive.Utils;

namespace Drive.Pages
{
    public partial class CopyrightsPage : ApplicationPage, ICopyrightsPage
    {
        private ICopyrightsPagePresenter presenter;

        public ScrollableContainer PageScrollableContainer {get { return this.ScrollableContainer; }}

        public CopyrightsPage()
        {
            InitializeComponent();
            // The presenter is built after InitializeComponent, so the named controls already
            // exist when it receives the page.
            presenter = new CopyrightsPagePresenter(this);
        }


        public void ShowGoOnlineDialog(Action action)
        {
            CommonDialogHelper.ShowGoOnlineDialog(StringResources.wp7_drive_go_online_to_open_internet_dlg, action, this);
        }

        /// <summary>
        /// The tap handlers hold no logic of their own; what each link opens is decided by the
        /// presenter method it calls.
        /// </summary>
        private void OnSRTMLinkTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            presenter.NavigateToSRTMSite();
        }

        private void OnOpenSourceLinkTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            presenter.NavigateToOpenSourcePage();
        }

        private void OnPlanetaryLinkTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            presenter.NavigateToOnPlanetarySite();
        }

        private void OnNavInfoLinkTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            presenter.NavigateToNavInfoSite();
        }

        private void OnNavTeqLinkTapped(object sender, System.Windows.Input.GestureEventArgs e)
        {
            presenter.NavigateToNavTeqSite();
        }
    }
}
