using System;
using System.Windows;
using System.Windows.Navigation;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;
using Microsoft.Phone.Controls;
using Nokia.NMAA;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Lists the installed voices with the navigation voice checked; the one tapped becomes the
    /// navigation voice. "Download new" opens the list of voices that can be downloaded.
    /// </summary>
    public class VoiceListPagePresenter : ApplicationPagePresenter
    {
        private IVoiceListPage voiceListPage;
        private IVoiceService voices;
        private IGuidanceSettingsService guidanceSettings;

        public override void Setup(IPage page)
        {
            voiceListPage = (IVoiceListPage)page;
            voices = ApplicationContext.Services.Voice;
            guidanceSettings = ApplicationContext.Services.GuidanceSettings;

            voiceListPage.NavigatedTo += OnNavigatedTo;
            voiceListPage.NavigatedFrom += OnNavigatedFrom;
            voiceListPage.OrientationChanged += OnOrientationChanged;
            voiceListPage.DownloadNewButtonClick += OnDownloadNewButtonClicked;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            // Loaded on every visit, so a voice downloaded on the download page is listed on return.
            LoadVoiceList();
            voices.InstallationEventChanged += OnInstallationEventChanged;
        }

        private void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            voices.InstallationEventChanged -= OnInstallationEventChanged;
        }

        private void OnOrientationChanged(object sender, OrientationChangedEventArgs e)
        {
            voiceListPage.PageScrollableContainer.Orientation = e.Orientation;
        }

        private void LoadVoiceList()
        {
            voiceListPage.ClearVoiceList();
            foreach (var voice in voices.InstalledVoices)
            {
                var item = new InstalledVoiceItem { Id = voice.ID, Content = voice.LocalizedLanguage, IsChecked = voice.ID == guidanceSettings.NavigationVoice };
                item.Click += OnVoiceItemClicked;
                voiceListPage.AddVoiceItem(item);
            }
            if (voiceListPage.SelectedVoiceListItem != null)
            {
                voiceListPage.ScrollToVoiceItem(voiceListPage.SelectedVoiceListItem);
            }
        }

        private void OnVoiceItemClicked(object sender, RoutedEventArgs e)
        {
            var item = (InstalledVoiceItem)sender;
            voiceListPage.SelectedVoiceListItem = item;
            guidanceSettings.NavigationVoice = item.Id;
        }

        private void OnInstallationEventChanged(object sender, IInstallationEventArgs e)
        {
            // The catalog tells which voices are installed, so the list is made again once it has
            // come.
            if (e.Event == VoiceList_InstallationEvent.CatalogDownloadStarted)
            {
                voiceListPage.ShowUpdatingListMessage();
            }
            else if (e.Event == VoiceList_InstallationEvent.CatalogDownloadFinished)
            {
                voiceListPage.HideUpdatingListMessage();
                LoadVoiceList();
            }
        }

        private void OnDownloadNewButtonClicked(object sender, EventArgs e)
        {
            NavigationHelper.Navigate("/Pages/VoiceDownloadPage.xaml");
        }
    }
}
