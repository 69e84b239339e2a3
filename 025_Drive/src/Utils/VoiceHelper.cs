using System.IO.IsolatedStorage;
using Nokia.NMAA;

namespace Drive.Utils
{
    /// <summary>
    /// The app's voice files: the silent "none" voice that is always there, the catalog kept for
    /// offline use, and how a voice is named in the settings.
    /// </summary>
    public static class VoiceHelper
    {
        private const string VoicesFolder = "voices";
        private const string NoneVoiceFolder = VoicesFolder + "/1055";
        private const string CatalogFolder = VoicesFolder + "/catalog";

        public static bool IsNoneVoiceInstalled()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                return store.DirectoryExists(NoneVoiceFolder);
        }

        public static void InstallNoneVoice()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.CreateDirectory(NoneVoiceFolder);
        }

        /// <summary>Makes the place the engine keeps its voice catalog, so it can be read before the first download.</summary>
        public static void CopyVoiceBackupCatalog()
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                store.CreateDirectory(CatalogFolder);
        }

        public static string GetLocalizedLanguage(IVoice voice)
        {
            return voice == null ? "" : voice.LocalizedLanguage;
        }

        /// <summary>The kind of voice: its gender, and whether it speaks street names (text to speech).</summary>
        public static string GetLocalizedType(IVoice voice)
        {
            return voice == null ? "" : voice.Gender + (voice.TTS ? " (TTS)" : "");
        }

        /// <summary>US imperial units (miles and feet) need a voice for English in the United States.</summary>
        public static bool SupportsImpUS(IVoice voice)
        {
            return voice != null && voice.LanguageCode == "en-US";
        }
    }
}
