/*
 * Lists the apps that the standby screen API reports as graphic providers. On first navigation the
 * page creates the shared App.StandbyScreenApi if it is missing. It then fetches the provider list
 * on a background worker. Back on the UI thread it builds a paragraph containing a lock screen
 * settings link and adds one text block per app name.
 */
using LumiaStandbyScreen;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using Nokia.StandbySettings;
using Nokia.StandbySettings.Model;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Windows.System;
using System.ComponentModel;

namespace StandbySettings.Pages
{
    public partial class GlanceAppsPage : PhoneApplicationPage
    {
        /// <summary>
        /// Set only once an API object exists, so a failed creation leaves it false and the next
        /// navigation to this page tries again.
        /// </summary>
        private bool _initialized = false;

        private const string API_AUTHENTICATION_TOKEN = "YOUR_API_AUTHENTICATION_TOKEN";

        public GlanceAppsPage()
        {
            InitializeComponent();
            ResizeElements();
        }

        /// <summary>
        /// Applies the display's raw scale factor to both zoom controls only when it exceeds 1; the
        /// null checks skip a control that is absent.
        /// </summary>
        private void ResizeElements()
        {
            var scaleFactor = ScreenSizeSupport.DisplayInformationEx.Default.AbsoluteScaleFactorBeforeNormalizing;
            if (scaleFactor > 1)
            {
                if (ZoomFactor != null)
                {
                    ZoomFactor.ZoomFactor = scaleFactor;
                }
                if (ZoomFactorHeader != null)
                {
                    ZoomFactorHeader.ZoomFactor = scaleFactor;
                }
            }
        }

        /// <summary>
        /// Tags later analytics events with this page's name, then runs the one-time setup; the
        /// progress bar stays visible until the list is rendered or setup fails.
        /// </summary>
        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            Logging.LogInfo("GlanceAppsPage.OnNavigatedTo().");
            AppAnalytics.Instance.CurrentScreen = "GlanceAppsPage";

            if (!_initialized)
            {
                BackgroundAppProgressbar.Visibility = Visibility.Visible;

                if (App.StandbyScreenApi == null)
                {
                    try
                    {
                        App.StandbyScreenApi = new StandbyScreen(StandbyScreen.GetCurrentApplicationGuid(), API_AUTHENTICATION_TOKEN);
                        _initialized = true;
                    }
                    catch (StandbyScreenIncompatibleVersionException ex)
                    {
                        Logging.LogError("MyTextPage.OnNavigatedTo(): Glance version incompatible", ex);
                    }
                    catch (StandbyScreenNotAvailableException ex)
                    {
                        Logging.LogError("MyTextPage.OnNavigatedTo(): Glance not available", ex);
                    }
                    catch (Exception ex)
                    {
                        Logging.LogError("MyTextPage.OnNavigatedTo(): Failed to initialize Glance API", ex);
                    }
                }
                else
                {
                    _initialized = true;
                }

                // Also reached after each catch branch; with no API object there is nothing to
                // list, so the progress bar is hidden and setup stops.
                if (App.StandbyScreenApi == null)
                {
                    BackgroundAppProgressbar.Visibility = Visibility.Collapsed;
                    return;
                }

                Logging.LogInfo("MainPage.OnNavigatedTo(): starting background worker for populating app graphic provider list.");
                // The list is fetched off the UI thread, and every control change is posted back
                // through the dispatcher because page elements may only be touched on the UI
                // thread.
                var appGraphicProviderWorker = new BackgroundWorker();
                appGraphicProviderWorker.DoWork += (sender, @param) =>
                {
                    // This runs only after creation above succeeded, so StandbyScreenApi is set
                    // here.
                    var apps = App.StandbyScreenApi.GetAppGraphicProviderList();
                    Deployment.Current.Dispatcher.BeginInvoke(() =>
                    {
                        InitializeBackgroundAppLaunchParagraph(apps.Any());
                        BackgroundAppText.Visibility = Visibility.Visible;

                        foreach (var app in apps)
                        {
                            BackgroundAppProgressbar.Visibility = Visibility.Collapsed;
                            var appTextBlock = new TextBlock();
                            appTextBlock.Style = Resources["PhoneTextLargeStyle"] as Style;
                            appTextBlock.Foreground = Resources["PhoneSubtleBrush"] as SolidColorBrush;
                            appTextBlock.Margin = new System.Windows.Thickness(12, 0, 12, 30);
                            appTextBlock.Text = app.Name;
                            ContentPanel.Children.Add(appTextBlock);
                        }

                        // Hides the progress bar even when the list is empty and the loop body
                        // never runs.
                        BackgroundAppProgressbar.Visibility = Visibility.Collapsed;
                    });
                };
                appGraphicProviderWorker.RunWorkerAsync();
            }
        }

        /// <summary>
        /// With no apps the paragraph holds only the no-applications text; otherwise the localized
        /// note is split at its literal {0} marker and the link takes the marker's place.
        /// </summary>
        private void InitializeBackgroundAppLaunchParagraph(bool appsAvailable)
        {
            if (!appsAvailable)
            {
                var notAvailable = new Run { Text = L10n.Resx.AppResources.NLGlance30NoApplicationsTXT };
                BackgroundAppLaunchParagraph.Inlines.Add(notAvailable);
                return;
            }

            string emptyText = L10n.Resx.AppResources.NLGlance30ApplicationsNoteTXt;
            string firstText = string.Empty;
            string secondText = string.Empty;

            string[] tmpSplitArray = null;
            // Example: "Open {0} to pick apps" gives "Open ", then the link, then " to pick apps".
            // With no marker, the whole note comes first and the link follows it; text after a
            // second marker is dropped.
            tmpSplitArray = Regex.Split(emptyText, @"\{0}");

            if (tmpSplitArray.Length > 0)
            {
                firstText = tmpSplitArray[0];
            }

            if (tmpSplitArray.Length > 1)
            {
                secondText = tmpSplitArray[1];
            }

            var availableAppsFirstPart = new Run() { Text = firstText };
            var availableAppsSecondPart = new Run() { Text = secondText };
            var availableAppsLink = new Hyperlink();
            availableAppsLink.Click += LockscreenSettingsLinkClicked;
            availableAppsLink.Inlines.Add(L10n.Resx.AppResources.NLGlance30LockScreenlinkTXT);
            // A new brush is built from the theme accent colour for the link's hover state.
            availableAppsLink.MouseOverForeground = new SolidColorBrush((Application.Current.Resources["PhoneAccentBrush"] as SolidColorBrush).Color);

            BackgroundAppLaunchParagraph.Inlines.Add(availableAppsFirstPart);
            BackgroundAppLaunchParagraph.Inlines.Add(availableAppsLink);
            BackgroundAppLaunchParagraph.Inlines.Add(availableAppsSecondPart);
        }

        /// <summary>
        /// Leaves this page first when there is back history, then opens lock screen settings
        /// through the ms-settings-lock: URI.
        /// </summary>
        private async void LockscreenSettingsLinkClicked(object sender, RoutedEventArgs e)
        {
            if (this.NavigationService.CanGoBack) { this.NavigationService.GoBack(); }

            //navigate
            await Launcher.LaunchUriAsync(new Uri("ms-settings-lock:"));
        }
    }
}
