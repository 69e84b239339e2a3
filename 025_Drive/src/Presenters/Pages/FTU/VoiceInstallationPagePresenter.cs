using System;
using System.Globalization;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Model;
using Drive.Pages.Interfaces.FTU;
using Drive.Services;
using Drive.Services.Interfaces;
using Nokia.NMAA;

namespace Drive.Presenters.Pages.FTU
{
    /// <summary>
    /// The first run's voice step: the voice chosen on the selection page (else the one for the
    /// phone's language) is downloaded with its progress and becomes the navigation voice; the left
    /// button skips the step, cancels a download, or, once done, goes on to the next step.
    /// </summary>
    public class VoiceInstallationPagePresenter : ApplicationPagePresenter
    {
        private IVoiceInstallationPage voicePage;
        private IVoiceService voices;
        private IVoice voice;

        public override void Setup(IPage page)
        {
            voicePage = (IVoiceInstallationPage)page;
            voices = ApplicationContext.Services.Voice;
            voicePage.PageTitleText = ApplicationService.ProductNameCapital;
            voicePage.SetPageState(VoiceInstallationPageState.Initial);
            voicePage.NavigatedTo += (s, e) => ShowSelectedVoice();
            voicePage.NavigatedFrom += (s, e) => voices.InstallationEventChanged -= OnInstallationEventChanged;
            voicePage.SelectVoiceButtonClick += (s, e) => NavigationHelper.Navigate("/Pages/FTU/VoiceSelectionPage.xaml");
            voicePage.RightButtonClick += (s, e) => Install();
            voicePage.RetryInstallation += (s, e) => Install();
            voicePage.LeftButtonClick += OnLeftButtonClick;
        }

        private void ShowSelectedVoice()
        {
            voices.InstallationEventChanged -= OnInstallationEventChanged;
            voices.InstallationEventChanged += OnInstallationEventChanged;
            int chosen = ApplicationModel.Instance.FTUSelectedVoice;
            voice = chosen != ApplicationModel.NO_FTU_VOICE ? voices.GetVoiceById(chosen) : voices.GetVoiceByLocale(CultureInfo.CurrentUICulture.Name);
            voicePage.ShowNoneTTSMessage = voice == null;
            voicePage.EnableDownloadButton(voice != null);
            if (voice == null)
                return;
            voicePage.SelectVoiceButtonTitleText = voice.LocalizedLanguage;
            voicePage.SelectVoiceButtonSubTitleText = voice.Gender.ToString();
            voicePage.SelectVoiceButtonSizeText = Math.Round(voice.Size / 1048576.0, 1) + " MB";
        }

        private void Install()
        {
            if (voice == null)
                return;
            voicePage.SetPageState(VoiceInstallationPageState.Download);
            voices.InstallVoice(voice.ID);
        }

        private void OnInstallationEventChanged(object sender, IInstallationEventArgs e)
        {
            if (voice == null || e.VoiceId != voice.ID || voicePage.CurrentState != VoiceInstallationPageState.Download)
                return;
            if (e.Event == VoiceList_InstallationEvent.InstallationProgress)
                voicePage.UpdateDownloadProgress(e.Progress, string.Format(StringResources.wp7_drive_downloading_persentage_voice_not, e.Progress));
            else if (e.Event == VoiceList_InstallationEvent.InstallationFinished)
            {
                ApplicationContext.Services.GuidanceSettings.NavigationVoice = voice.ID;
                voicePage.SetPageState(VoiceInstallationPageState.Completed);
            }
            else if (e.Event == VoiceList_InstallationEvent.InstallationFailed)
                voicePage.ShowInstalationErrorDialog();
        }

        private void OnLeftButtonClick(object sender, EventArgs e)
        {
            switch (voicePage.CurrentState)
            {
                case VoiceInstallationPageState.Initial:
                    voicePage.SetPageState(VoiceInstallationPageState.Skipped);
                    break;
                case VoiceInstallationPageState.Download:
                    voices.CancelAllAsyncVoiceRequests();
                    voicePage.SetPageState(VoiceInstallationPageState.Initial);
                    break;
                default:
                    ApplicationContext.Services.AppSettings.FTUVoiceDownloadDone = true;
                    NavigationHelper.NavigateToDefault(voicePage.Uri);
                    NavigationHelper.RemoveBackEntry();
                    break;
            }
        }
    }
}
