/*
 * Contract over navigation voices: installed and not-installed lists, lookup by id or locale,
 * install and delete by id, and list refresh. It also reports download progress and engine state,
 * with events for catalog download, installation changes and property changes.
 */
using System.Collections.Generic;
using Nokia.NMAA;

namespace Drive.Services.Interfaces
{
    public interface IVoiceService
    {
        event System.EventHandler<IInstallationEventArgs> CatalogDownloadFinished;
        event System.EventHandler<IInstallationEventArgs> InstallationEventChanged;
        event PropertyChangedHandler PropertyChanged;

        bool IsEmpty { get; }
        bool HasInstalledVoices { get; }
        VoiceList_EngineState State { get; }
        IEnumerable<IVoice> InstalledVoices { get; }
        IEnumerable<IVoice> NotInstalledVoices { get; }
        int DownloadProgress { get; }

        IVoice GetVoiceById(int voiceId);
        IVoice GetVoiceByLocale(string locale);

        void UpdateVoiceList();
        /// <summary>
        /// Install and delete take an int id, the same key that GetVoiceById uses.
        /// </summary>
        void InstallVoice(int voiceId);
        void CancelAllAsyncVoiceRequests();
        void DeleteVoice(int voiceId);
    }
}
