using System;
using System.IO;
using System.Threading.Tasks;
using Windows.Storage;
using FenreVo.Common;
using FenreVo.Model.Explore;
using FenreVo.Model.Library;
using FenreVo.Services;

namespace FenreVo.Util
{
    /// <summary>
    /// Holds what the app reads from the service: the explore feed (read once for the newsstand in use) and the
    /// signed-in user's library, kept in library.xml of the user's folder and merged with the service's on each update.
    /// A read raises PropertyChanged named after it ("GetExplore", "GetLibrary").
    /// </summary>
    public class AppManager : BindableBase
    {
        internal const string LibraryFileName = "library.xml";

        private static AppManager _instance;
        private Explore _explore;

        public static AppManager Instance
        {
            get
            {
                if (_instance == null) _instance = new AppManager();
                return _instance;
            }
        }

        public Library Library { get; private set; }

        /// <summary>The explore feed of the newsstand in use; null when the service can't be read.</summary>
        public async Task<Explore> GetExplore()
        {
            if (_explore == null)
            {
                try
                {
                    if (SettingManager.Instance.Newsstands.Count == 0)
                    {
                        await WebServiceHelper.Instance.GetConfiguration();
                    }
                    _explore = await WebServiceHelper.Instance.GetExplore();
                }
                catch (Exception)
                {
                    return null;
                }
                OnPropertyChanged("GetExplore");
            }
            return _explore;
        }

        /// <summary>The signed-in user's library as last read (from the device's copy at first); null when no one is
        /// signed in or nothing was read yet.</summary>
        public async Task<Library> GetLibrary()
        {
            if (!SettingManager.Instance.IsUserSignIn)
            {
                return null;
            }
            if (Library == null)
            {
                string path = Path.Combine(SettingManager.Instance.CurrentUserDirectory.Path, LibraryFileName);
                try
                {
                    Library = LibraryDataHelper.ParseLibraryFile(path);
                    await LibraryDataHelper.UpdateIssueAssetStatus(Library.IssueInfos);
                }
                catch (Exception)
                {
                    Library = null;
                    return null;
                }
                OnPropertyChanged("GetLibrary");
            }
            return Library;
        }

        /// <summary>
        /// Reads the library from the service and merges it into the device's copy; the issues' download state
        /// comes from their folders.
        /// </summary>
        public async Task ForceUpdateLibrary()
        {
            if (!SettingManager.Instance.IsUserSignIn)
            {
                return;
            }
            Library downloaded;
            try
            {
                downloaded = await WebServiceHelper.Instance.GetLibrary();
            }
            catch (Exception)
            {
                return;
            }
            if (downloaded == null)
            {
                return;
            }
            StorageFile file = await SettingManager.Instance.CurrentUserDirectory.CreateFileAsync(LibraryFileName, CreationCollisionOption.OpenIfExists);
            // With no saved copy and nothing new (a new account's empty library) the merge gives no library.
            Library merged = await LibraryDataHelper.MergeLibrary(downloaded, file) ?? downloaded;
            await LibraryDataHelper.UpdateIssueAssetStatus(merged.IssueInfos);
            Library = merged;
            OnPropertyChanged("GetLibrary");
        }

        /// <summary>Writes the library's current state (downloads, archive) into the device's copy.</summary>
        public void SaveLibrary()
        {
            if (Library != null)
            {
                File.WriteAllText(Path.Combine(SettingManager.Instance.CurrentUserDirectory.Path, LibraryFileName), LibraryDataHelper.ToXml(Library).ToString());
            }
        }

        /// <summary>Forgets the library read for the previous user.</summary>
        public void Clear()
        {
            Library = null;
        }

        /// <summary>Forgets what was read for the previous newsstand.</summary>
        public async Task Reset()
        {
            _explore = null;
            Library = null;
            await WebServiceHelper.Instance.GetConfiguration();
        }
    }
}
