/*
 * Runs the main page's start-up work when its content loads. Tile reset and background agent
 * registration happen on every load. The launch steps run only on a new navigation: analytics
 * events, capturing the entry path, starting the audio preload, and the location calls. Routing
 * then shows the landing page for a fresh login, or otherwise runs the entry path's command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Alrovia.UI;
using Alrovia.UI.Application;
using EvmeVia;
using Alrovia.Service.User;

namespace GallaTo
{
    public partial class MainPage : AlroviaPhonePage
    {
        public MainPage()
        {
            InitializeComponent();

        }

        public override void OnLoadContent(NavigationEventArgs e)
        {         
            TilesHelper.ResetApplicationTile();
            TilesHelper.RegisterBackgroundAgent();
            // Only NavigationMode.New runs the launch steps, so returning to this page in any
            // other mode skips them.
            if (e.NavigationMode == NavigationMode.New)
            {
                // The analytics session starts with the launch, so the launch events below reach it.
                Renvario.StartSession(AlroviaApplication.AnalyticsApiKey);
                // The entry path is stored before the invoker check and before ExecuteEntryCommand
                // reads it.
                AlroviaApplication.Current.EntryPath = AppEntryPathCreator.Create(NavigationContext, NavigationService);
                if (AlroviaApplication.Current.EntryPath.Invoker == AppEntryPath.AppInvoker.PeopleHub)
                {
                    Renvario.CustomEvent("Application_Launch", "Connect", 1);
                }
                else
                {
                    Renvario.CustomEvent("Application_Launch", "Global", 1);
                }

                // The task is kept rather than awaited, so loading continues while the copy runs.
                AlroviaApplication.Current.CopyPreloadStaticAudioTask = AlroviaApplication.Current.CopyPreloadStaticAudioAsync();

                CreateLocationProvider();
                LandingApplication();
                UpdateLocationToSDK();
            }
            base.OnLoadContent(e);
        }

        private void LandingApplication()
        {
            // A fresh login goes to the landing page, and in that case the entry path's command
            // does not run.
            if (User.Current.IsFreshLogin)
            {
                NavigationService.Navigate(new Uri(PageUri.LandingPage, UriKind.Relative));
                Renvario.CustomEvent("Start_Page_Displayed", "FTUE", 1);
            }
            else
            {
                ExecuteEntryCommand();
            }
        }

        private void ExecuteEntryCommand()
        {
            // If EntryPath is null, nothing runs and the page stays where it is.
            if (AlroviaApplication.Current.EntryPath != null)
            {
                AlroviaApplication.Current.EntryPath.Command.Execute();
            }
        }
    }
}
