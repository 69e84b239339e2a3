// Stands in for the native engine Nokia.NMAA's voices: a catalog of a few voices; installing one
// reports its progress and completion on the UI dispatcher. Installed voices are kept in the app's
// local folder (voices.txt), so they stay installed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Windows.Foundation;

namespace Nokia.NMAA
{
    public enum VoiceState { NotInstalled, Installing, Installed, UpdateAvailable }

    public enum GenderType { Male, Female }

    public enum VoiceList_InstallationEvent { CatalogDownloadStarted, CatalogDownloadFinished, InstallationStarted, InstallationProgress, InstallationFinished, InstallationFailed, Deleted }

    public interface IVoice
    {
        int ID { get; }
        string Name { get; }
        string LanguageCode { get; }
        string LocalizedLanguage { get; }
        bool TTS { get; }
        GenderType Gender { get; }
        VoiceState InstallationState { get; }
        /// <summary>Bytes.</summary>
        long Size { get; }
    }

    public interface IInstallationEventArgs
    {
        VoiceList_InstallationEvent Event { get; }
        int VoiceId { get; }
        int Progress { get; }
    }

    public interface IVoiceList
    {
        event TypedEventHandler<IVoiceList, IInstallationEventArgs> InstallationEventChanged;
        event PropertyChangedHandler PropertyChanged;
        IList<IVoice> Voices { get; }
        VoiceList_EngineState State { get; }
        int DownloadProgress { get; }
        void UpdateVoiceList();
        void InstallVoice(int voiceId);
        void DeleteVoice(int voiceId);
        void CancelAllAsyncVoiceRequests();
    }

    public class VoiceList : IVoiceList
    {
        private static readonly Voice[] Catalog =
        {
            new Voice { ID = 1001, Name = "English (UK)", LanguageCode = "en-GB", LocalizedLanguage = "English (UK)", Gender = GenderType.Male, TTS = true, Size = 9800000 },
            new Voice { ID = 1002, Name = "English (US)", LanguageCode = "en-US", LocalizedLanguage = "English (US)", Gender = GenderType.Female, TTS = true, Size = 9600000 },
            new Voice { ID = 1003, Name = "Beeps and vibrations", LanguageCode = "", LocalizedLanguage = "Beeps and vibrations", Size = 10000 },
            new Voice { ID = 1010, Name = "Deutsch", LanguageCode = "de-DE", LocalizedLanguage = "Deutsch", Gender = GenderType.Male, TTS = true, Size = 9900000 },
            new Voice { ID = 1020, Name = "Suomi", LanguageCode = "fi-FI", LocalizedLanguage = "Suomi", Gender = GenderType.Female, TTS = false, Size = 4100000 }
        };

        private readonly List<IVoice> voices = new List<IVoice>();
        private readonly string file = Path.Combine(Windows.Storage.ApplicationData.Current.LocalFolder.Path, "voices.txt");
        private int generation;

        public event TypedEventHandler<IVoiceList, IInstallationEventArgs> InstallationEventChanged;
        public event PropertyChangedHandler PropertyChanged;

        public IList<IVoice> Voices { get { return voices; } }
        public VoiceList_EngineState State { get; private set; }
        public int DownloadProgress { get; private set; }

        /// <summary>Fetches the catalog: the voices, with those installed before marked so.</summary>
        public void UpdateVoiceList()
        {
            var installed = File.Exists(file) ? File.ReadAllLines(file).Select(int.Parse).ToList() : new List<int>();
            voices.Clear();
            foreach (var v in Catalog)
                voices.Add(new Voice { ID = v.ID, Name = v.Name, LanguageCode = v.LanguageCode, LocalizedLanguage = v.LocalizedLanguage, Gender = v.Gender, TTS = v.TTS, Size = v.Size, InstallationState = installed.Contains(v.ID) ? VoiceState.Installed : VoiceState.NotInstalled });
            Raise(VoiceList_InstallationEvent.CatalogDownloadFinished, 0, 100);
        }

        public void InstallVoice(int voiceId)
        {
            var voice = voices.OfType<Voice>().FirstOrDefault(v => v.ID == voiceId);
            if (voice == null)
            {
                Raise(VoiceList_InstallationEvent.InstallationFailed, voiceId, 0);
                return;
            }
            int mine = ++generation;
            voice.InstallationState = VoiceState.Installing;
            State = VoiceList_EngineState.Installing;
            Raise(VoiceList_InstallationEvent.InstallationStarted, voiceId, 0);
            foreach (int progress in new[] { 50, 100 })
            {
                int p = progress;
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (mine != generation) return;
                    DownloadProgress = p;
                    if (p < 100)
                    {
                        Raise(VoiceList_InstallationEvent.InstallationProgress, voiceId, p);
                        return;
                    }
                    voice.InstallationState = VoiceState.Installed;
                    State = VoiceList_EngineState.Idle;
                    Save();
                    Raise(VoiceList_InstallationEvent.InstallationFinished, voiceId, p);
                    if (PropertyChanged != null) PropertyChanged("Voices");
                });
            }
        }

        public void DeleteVoice(int voiceId)
        {
            var voice = voices.OfType<Voice>().FirstOrDefault(v => v.ID == voiceId);
            if (voice == null) return;
            voice.InstallationState = VoiceState.NotInstalled;
            Save();
            Raise(VoiceList_InstallationEvent.Deleted, voiceId, 0);
        }

        public void CancelAllAsyncVoiceRequests()
        {
            generation++;
            foreach (var v in voices.OfType<Voice>().Where(v => v.InstallationState == VoiceState.Installing))
                v.InstallationState = VoiceState.NotInstalled;
            State = VoiceList_EngineState.Idle;
        }

        private void Save()
        {
            File.WriteAllLines(file, voices.Where(v => v.InstallationState == VoiceState.Installed).Select(v => v.ID.ToString()));
        }

        private void Raise(VoiceList_InstallationEvent e, int voiceId, int progress)
        {
            var args = new InstallationEventArgs { Event = e, VoiceId = voiceId, Progress = progress };
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                var handler = InstallationEventChanged;
                if (handler != null) handler(this, args);
            });
        }

        private class Voice : IVoice
        {
            public int ID { get; set; }
            public string Name { get; set; }
            public string LanguageCode { get; set; }
            public string LocalizedLanguage { get; set; }
            public bool TTS { get; set; }
            public GenderType Gender { get; set; }
            public VoiceState InstallationState { get; set; }
            public long Size { get; set; }
        }

        private class InstallationEventArgs : IInstallationEventArgs
        {
            public VoiceList_InstallationEvent Event { get; set; }
            public int VoiceId { get; set; }
            public int Progress { get; set; }
        }
    }
}
