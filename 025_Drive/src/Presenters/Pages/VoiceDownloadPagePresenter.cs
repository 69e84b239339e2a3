using System;
using System.Windows.Navigation;
using Drive.Common.Assets.i18n;
using Drive.Controls;
using Drive.FrameworkExtensions;
using Drive.Pages.Interfaces;
using Drive.Services.Interfaces;
using Nokia.NMAA;

namespace Drive.Presenters.Pages
{
    /// <summary>
    /// Lists the voices that are not installed; the one tapped is downloaded with its progress
    /// (offline, after asking to go online) and leaves the list once installed.
    /// </summary>
    public class VoiceDownloadPagePresenter : ApplicationPagePresenter
    {
        private IVoiceDownloadPage voiceDownloadPage;
        private IVoiceService voices;
        private IAppSettingsService appSettings;

        public override void Setup(IPage page)
        {
            voiceDownloadPage = (IVoiceDownloadPage)page;
            voices = ApplicationContext.Services.Voice;
            appSettings = ApplicationContext.Services.AppSettings;

            voiceDownloadPage.NavigatedTo += OnNavigatedTo;
            voiceDownloadPage.NavigatedFrom += OnNavigatedFrom;
        }

        private void OnNavigatedTo(object sender, NavigationEventArgs e)
        {
            voiceDownloadPage.ClearVoiceList();
            foreach (var voice in voices.NotInstalledVoices)
            {
                string size = Math.Round(voice.Size / 1048576.0, 1) + " MB";
                var item = new NotInstalledVoiceItem { Id = voice.ID, Title = voice.LocalizedLanguage, SubTitle = size, InitialSubtitle = size, HasUpdate = voice.InstallationState == VoiceState.UpdateAvailable };
                item.Click += (s, args) => OnVoiceItemClicked(item.Id);
                voiceDownloadPage.AddVoiceItem(item);
            }
            voiceDownloadPage.ResetUI();
            voiceDownloadPage.UpdateScrolButtons();
            voiceDownloadPage.HideLoadingScreen();
            voices.InstallationEventChanged += OnInstallationEventChanged;
        }

        private void OnNavigatedFrom(object sender, NavigationEventArgs e)
        {
            voices.InstallationEventChanged -= OnInstallationEventChanged;
        }

        private void OnVoiceItemClicked(int voiceId)
        {
            // As on the settings page: offline, the download waits for the user's yes.
            if (!appSettings.Online)
            {
                voiceDownloadPage.ShowGoOnlineDialog(StringResources.wp7_drive_download_voice_go_online_dlg, () => Install(voiceId));
            }
            else
            {
                Install(voiceId);
            }
        }

        private void Install(int voiceId)
        {
            voiceDownloadPage.InstallationStarted(voiceId);
            voiceDownloadPage.UpdateItemSubtitle(voiceId, StringResources.wp_drive_PreparingDownload);
            voices.InstallVoice(voiceId);
        }

        private void OnInstallationEventChanged(object sender, IInstallationEventArgs e)
        {
            NotInstalledVoiceItem item = voiceDownloadPage.GetVoiceItemById(e.VoiceId);
            if (item == null)
                return;
            if (e.Event == VoiceList_InstallationEvent.InstallationProgress)
            {
                voiceDownloadPage.UpdateItemProgress(e.VoiceId, e.Progress);
            }
            else if (e.Event == VoiceList_InstallationEvent.InstallationFinished)
            {
                voiceDownloadPage.RemoveVoiceItem(item);
                voiceDownloadPage.ResetUI();
                voiceDownloadPage.UpdateScrolButtons();
            }
            else if (e.Event == VoiceList_InstallationEvent.InstallationFailed)
            {
                voiceDownloadPage.InstallationCancelled(e.VoiceId);
                voiceDownloadPage.ShowDialog(new Dialog
                {
                    Message = StringResources.wp7_drive_voice_installation_err,
                    FirstButtonText = StringResources.wp7_drive_yes_btn_short,
                    SecondButtonText = StringResources.wp7_drive_no_btn_short,
                    CloseCallback = reason =>
                    {
                        if (reason == CloseReason.FirstButton)
                            Install(e.VoiceId);
                    }
                });
            }
        }
    }
}
