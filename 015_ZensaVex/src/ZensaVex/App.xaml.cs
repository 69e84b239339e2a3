using System;
using System.Collections.Generic;
using System.Net;
using System.Windows.Controls;
using BaseRadioControllers.Controller;
using Microsoft.Phone.Controls;
using Mirovia.Controller.Alerts;
using Mirovia.Controller.Menu;
using Mirovia.Radio;
using Mirovia.Radio.Pages;
using Platform;
using ZensaVex.Controller;
using ZensaVex.Controller.Alerts;

namespace ZensaVex
{
    /// <summary>
    /// The operator's radio app: the radio framework with this operator's controllers. It opens
    /// on the home panorama.
    /// </summary>
    public partial class App : BaseRadioApplication
    {
        private const string PAGES = "/BaseRadioControllers;component/Pages/";

        private RadioMenuController mFavorites;
        private RadioMenuController mRecentlyPlayed;

        public App()
        {
            UnhandledException += Application_UnhandledException;
            InitializeComponent();

            RootFrame = new PhoneApplicationFrame();
            RootFrame.Navigated += CompleteInitializePhoneApplication;
            RootFrame.NavigationFailed += RootFrame_NavigationFailed;
            Platform.Platform.RootFrame = RootFrame;
            Initialize_Radio_Application();
            RootFrame.Navigate(new Uri(PAGES + "HomePanorama.xaml", UriKind.Relative));
        }

        /// <summary>Kept in the app's store; missing on a first start, which gives an empty list.</summary>
        public override RadioMenuController getFavorites_Controller_Impl()
        {
            return mFavorites ?? (mFavorites = LoadList("favorites", "file://favorites.xml"));
        }

        public override RadioMenuController getRecentlyPlayed_Controller_Impl()
        {
            return mRecentlyPlayed ?? (mRecentlyPlayed = LoadList("recently played", "file://recentlyplayed.xml"));
        }

        private static RadioMenuController LoadList(string title, string url)
        {
            RadioMenuController list = new RadioMenuController(title, url, true);
            list.Activate();
            return list;
        }

        protected override BasePlayerController GetPlayerControllerImpl()
        {
            return new IXNOTIARadioPlayerController();
        }

        protected override BaseRadioSubscriptionController GetSubscriptionControllerImpl()
        {
            return new IXNOTIARadioSubscriptionController();
        }

        protected override BaseSubscriptionInfoController GetSubscriptionInfoControllerImpl()
        {
            return new IXNOTIASubscriptionInfoController();
        }

        protected override BaseRadioLaunchDataController GetLaunchDataControllerImpl()
        {
            return new IXNOTIARadioLaunchDataController();
        }

        public override PivotController GetNewPivotController()
        {
            return new IXNOTIAPivotController();
        }

        public override SubscriptionAlert GetNewSubscriptionAlert(bool IsTrial = false)
        {
            return new IXNOTIASubscriptionAlert(IsTrial);
        }

        /// <summary>A subscriber or a listener on trial may play; anyone else is offered the subscription.</summary>
        protected override CanDoResponse CanDo(MiroviaAction action)
        {
            BaseRadioLaunchDataController launch = GetLaunchDataController();
            return launch.IsSubscription() || launch.IsTrial() ? CanDoResponse.CAN : CanDoResponse.CANT;
        }

        public override bool CanPlayPersonalRadio()
        {
            if (CanDo(MiroviaAction.PLAYPERSONAL) == CanDoResponse.CAN)
                return true;
            DisplayAlert(GetNewSubscriptionAlert(GetLaunchDataController().IsTrial()));
            return false;
        }

        /// <summary>
        /// Starts the station (when one is given) and shows its player: the personal radio page
        /// for a personal station, else the player page. Without a station the current one is
        /// shown, if there is one. May be called off the UI thread.
        /// </summary>
        public override bool OpenPlayerPage(MiroviaAction action = MiroviaAction.PLAYGENRE, string urlParam = null, string stationParam = null, string formattypeParam = null, string metadataurlParam = null, string contenttypeParam = null, List<RadioStream> radioStreams = null)
        {
            BasePlayerController player = getPlayerController();
            if (urlParam == null && string.IsNullOrEmpty(player.CurrentStationURL))
                return false;
            UIThread.Invoke(() =>
            {
                string page = (urlParam != null ? formattypeParam : player.CurrentStationFormatType) == "http/personal" ? "MiroviaPersonalRadioPlayer.xaml" : "PlayerPage.xaml";
                if (urlParam != null)
                {
                    player.startPlaylist(action, urlParam, stationParam, formattypeParam, metadataurlParam, contenttypeParam, radioStreams, false);
                    page += "?newurl=" + HttpUtility.UrlEncode(urlParam);
                }
                DisplayPage(new Uri(PAGES + page, UriKind.Relative));
            });
            return true;
        }

        public override void OpenStationListPage(MiroviaAction action, string title, string url)
        {
            DisplayPage(new Uri(PAGES + "StationListPage.xaml?url=" + HttpUtility.UrlEncode(url) + "&title=" + Uri.EscapeDataString(title) + "&action=" + action, UriKind.Relative));
        }

        /// <summary>Stations in a list opened for a play action take that action; a plain menu's rows keep their own.</summary>
        public override void MenuListInheritAction(ItemCollection menuList, MiroviaAction parentMenuAction)
        {
            foreach (object entry in menuList)
            {
                RadioMenuItem item = entry as RadioMenuItem;
                if (item != null && !item.folder && parentMenuAction != MiroviaAction.OPENMENU)
                    item.action = parentMenuAction;
            }
        }
    }
}
