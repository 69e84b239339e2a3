/*
 * Wraps a voice list created from ApplicationContext.Nmaa and hides the IDs
 * BEEBS_AND_VIBRATIONS_ID and OWN_VOICE_ID, plus TTS voices when the TTS feature is off, before
 * offering lookups and installed or not-installed views. The constructor creates the list, reads
 * the feature switch, installs the none voice through VoiceHelper if it is missing, subscribes to
 * installation events, and asks for a catalog update if the list is empty. Install, delete, update
 * and cancel calls go straight to the list, and its installation events are raised again with this
 * service as sender.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Drive.Services.Interfaces;
using Drive.Utils;
using Nokia.NMAA;

namespace Drive.Services
{
    public class VoiceService : IVoiceService
    {
        private const int BEEBS_AND_VIBRATIONS_ID = 1003;
        private const int OWN_VOICE_ID = 1004;

        public event EventHandler<IInstallationEventArgs> CatalogDownloadFinished;
        public event EventHandler<IInstallationEventArgs> InstallationEventChanged;
        /// <summary>
        /// Handlers are attached to the underlying list itself, so the sender they receive is that
        /// list, not this service.
        /// </summary>
        public event PropertyChangedHandler PropertyChanged
        {
            add { voiceList.PropertyChanged += value; }
            remove { voiceList.PropertyChanged -= value; }
        }

        private readonly bool isTTSEnabled;
        private IVoiceList voiceList;

        /// <summary>
        /// A voice in any state other than Installed or NotInstalled passes both this filter and
        /// the one in NotInstalledVoices, so it shows up in both.
        /// </summary>
        public IEnumerable<IVoice> InstalledVoices
        {
            get
            {
                return
                    Voices().Where(v => v.InstallationState != VoiceState.NotInstalled)
                        .OrderBy(v => v.LocalizedLanguage);
            }
        }

        public IEnumerable<IVoice> NotInstalledVoices
        {
            get
            {
                return Voices().Where(v => v.InstallationState != VoiceState.Installed).OrderBy(v => v.LocalizedLanguage);
            }
        }

        /// <summary>
        /// Counts the unfiltered list, so this can be false while Voices() yields nothing.
        /// </summary>
        public bool IsEmpty
        {
            get { return voiceList.Voices.Count <= 0; }
        }

        public bool HasInstalledVoices
        {
            get { return InstalledVoices.Any(); }
        }

        public int DownloadProgress
        {
            get { return voiceList.DownloadProgress; }
        }

        public VoiceList_EngineState State
        {
            get { return voiceList.State; }
        }

        public VoiceService()
        {
            voiceList = ApplicationContext.Nmaa.CreateVoiceList();
            isTTSEnabled = FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.TTS);

            if (!VoiceHelper.IsNoneVoiceInstalled())
            {
                VoiceHelper.InstallNoneVoice();
            }

            // Subscribing before UpdateVoiceList means events raised by that first update are
            // forwarded.
            voiceList.InstallationEventChanged += OnInstallationEventChanged;
            if (IsEmpty)
            {
                UpdateVoiceList();
            }
        }

        public IVoice GetVoiceById(int voiceId)
        {
            // Returns null for 1055 without searching; IDs removed by FilterVoice also give null.
            if (voiceId == 1055)
            {
                return null;
            }
            return Voices().FirstOrDefault(v => v.ID == voiceId);
        }

        public IVoice GetVoiceByLocale(string locale)
        {
            // This is a lazy query, so each Any or FirstOrDefault below runs the filter again. For
            // example, "en-AU" with no exact match falls back to en-GB voices. The pick order is
            // male TTS, then any TTS, then male, then the first match.
            var apolloVoice = Voices().Where(v => v.LanguageCode == locale);
            //for english unrecognized accents, instead of none we're getting GB voice
            if (!apolloVoice.Any() && locale.StartsWith("en-"))
            {
                apolloVoice = Voices().Where(v => v.LanguageCode == "en-GB");
            }
            IVoice selectedVoice = null;
            if (apolloVoice.Any())
            {
                var voice = apolloVoice.FirstOrDefault(v => v.TTS && v.Gender == GenderType.Male);
                if (voice == null)
                {
                    voice = apolloVoice.FirstOrDefault(v => v.TTS) ?? 
                        apolloVoice.FirstOrDefault(v => v.Gender == GenderType.Male) ?? 
                        apolloVoice.First();
                }
                selectedVoice = voice;
            }
            return selectedVoice;
        }

        public void UpdateVoiceList()
        {
            voiceList.UpdateVoiceList();
        }

        public void InstallVoice(int voiceId)
        {
            voiceList.InstallVoice(voiceId);
        }

        public void CancelAllAsyncVoiceRequests()
        {
            voiceList.CancelAllAsyncVoiceRequests();
        }

        public void DeleteVoice(int voiceId)
        {
            voiceList.DeleteVoice(voiceId);
        }

        private bool FilterVoice(IVoice v)
        {
            // && binds tighter than ||, so TTS voices are excluded only when the feature is off.
            return v.ID == BEEBS_AND_VIBRATIONS_ID || v.ID == OWN_VOICE_ID || !isTTSEnabled && v.TTS;
        }

        private IEnumerable<IVoice> Voices()
        {
            return voiceList.Voices.Where(v => !FilterVoice(v));
        }

        private void OnInstallationEventChanged(IVoiceList sender, IInstallationEventArgs args)
        {
            // Copying the delegate to a local keeps an unsubscribe between the null check and the
            // call from causing a null invocation.
            var installationEventChanged = InstallationEventChanged;
            if (installationEventChanged != null)
            {
                installationEventChanged(this, args);
            }
            // For a catalog-finished event both events fire, with InstallationEventChanged first.
            if (args.Event == VoiceList_InstallationEvent.CatalogDownloadFinished)
            {
                var catalogDownloadFinished = CatalogDownloadFinished;
                if (catalogDownloadFinished != null)
                {
                    catalogDownloadFinished(this, args);
                }
            }
        }
    }
}
