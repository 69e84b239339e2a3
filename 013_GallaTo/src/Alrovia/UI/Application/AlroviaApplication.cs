using System;
using System.IO;
using System.IO.IsolatedStorage;
using System.Threading.Tasks;
using Windows.Devices.Geolocation;

namespace Alrovia.UI.Application
{
    /// <summary>
    /// The state of the running application that its pages share.
    /// </summary>
    public class AlroviaApplication
    {
        public const string PreloadStaticAudioFolder = "Audio";

        /// <summary>The application's key at the analytics service (045's Renvario), whose session the launch starts.</summary>
        public const string AnalyticsApiKey = "GallaTo";

        private static readonly AlroviaApplication current = new AlroviaApplication();

        public static AlroviaApplication Current { get { return current; } }

        public AppEntryPath EntryPath { get; set; }

        public Task CopyPreloadStaticAudioTask { get; set; }

        public Geoposition Position { get; set; }

        // Copies the audio shipped with the application into its isolated store, once.
        public Task CopyPreloadStaticAudioAsync()
        {
            return Task.Run(() =>
            {
                string source = Path.Combine(AppContext.BaseDirectory, PreloadStaticAudioFolder);
                if (!Directory.Exists(source)) return;
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    store.CreateDirectory(PreloadStaticAudioFolder);
                    foreach (string file in Directory.GetFiles(source))
                    {
                        string target = PreloadStaticAudioFolder + "/" + Path.GetFileName(file);
                        if (store.FileExists(target)) continue;
                        using (Stream input = File.OpenRead(file))
                        using (Stream output = store.CreateFile(target))
                        {
                            input.CopyTo(output);
                        }
                    }
                }
            });
        }
    }
}
