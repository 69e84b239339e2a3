using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Phone.Info;
using Windows.Storage;
using FenreVo.Model.Library;
using FenreVo.Model.Reader;
using FenreVo.Model.Shared;
using FenreVo.Services;
using FenreVo.ViewModels;

namespace FenreVo.Util
{
    /// <summary>
    /// The reader's settings and state: the device's and installation's ids, the signed-in profile (kept in
    /// talnono.xml as TalnonoSettings), the newsstands of the configuration and the one chosen, the Wi-Fi download
    /// settings, the user's folders (issues, bookmarks) and bookmarks (bookmarks.xml in the bookmarks folder), and the
    /// excerpts kept offline for the session.
    /// </summary>
    public class SettingManager
    {
        private const string SettingsFileName = "talnono.xml";
        private const string BookmarksFileName = "bookmarks.xml";
        private const string UserSettingsKey = "UserSettings";
        private const string CurrentNewsstandKey = "CurrentNewsstandId";

        private static SettingManager _instance;

        public static SettingManager Instance
        {
            get
            {
                if (_instance == null) InitSettingManager();
                return _instance;
            }
        }

        /// <summary>
        /// Reads the saved state: ids, sign-in, chosen newsstand, Wi-Fi settings and the user's bookmarks.
        /// </summary>
        public static void InitSettingManager()
        {
            SettingManager sm = new SettingManager();
            _instance = sm;
            sm.DeviceId = Utils.InitDeviceId();
            sm.InstallationUUID = Utils.FetchInstallationUUID();
            sm.Locale = string.IsNullOrEmpty(CultureInfo.CurrentCulture.Name) ? "en-US" : CultureInfo.CurrentCulture.Name;
            sm.DeviceName = DeviceStatus.DeviceName;
            sm.OsVersion = Environment.OSVersion.Version.ToString();
            sm.Newsstands = new ObservableCollection<Newsstand>();
            sm.Offline = new ObservableCollection<ReadingListItemViewModel>();

            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (store.FileExists(SettingsFileName))
                {
                    using (Stream stream = store.OpenFile(SettingsFileName, FileMode.Open))
                    {
                        TalnonoSettings saved = (TalnonoSettings)new XmlSerializer(typeof(TalnonoSettings)).Deserialize(stream);
                        sm.IsUserSignIn = saved.IsUserSignIn;
                        sm.Profile = saved.IsUserSignIn ? saved.Profile : null;
                    }
                }
            }

            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (settings.Contains(CurrentNewsstandKey))
            {
                sm.DefaultNewsstandId = settings[CurrentNewsstandKey] as string;
            }
            if (settings.Contains(UserSettingsKey))
            {
                sm.UserSettings = settings[UserSettingsKey] as SettingsInfo;
            }
            sm.LoadBookmarks();
        }

        public string DeviceId { get; private set; }
        public string InstallationUUID { get; private set; }
        public string Locale { get; private set; }
        public string DeviceName { get; private set; }
        public string OsVersion { get; private set; }

        /// <summary>
        /// No OEM name is set on this reader, so requests carry the reader's own application name.
        /// </summary>
        public string OEMApplicationName { get; private set; }

        public Profile Profile { get; private set; }
        public bool IsUserSignIn { get; private set; }

        public string DefaultNewsstandId { get; private set; }
        public ObservableCollection<Newsstand> Newsstands { get; private set; }

        public SettingsInfo UserSettings { get; set; }

        public ObservableCollection<ReadingListItemViewModel> Bookmarks { get; private set; }
        public ObservableCollection<ReadingListItemViewModel> Offline { get; private set; }

        /// <summary>
        /// The commerce page of the newsstand in use, else the reader's default shop page.
        /// </summary>
        public string DefaultCommerceURL
        {
            get
            {
                Newsstand current = Newsstands.FirstOrDefault(n => n.Id.Equals(DefaultNewsstandId));
                return current != null ? current.CommerceURL : TalnonoServiceConstants.DefaultShopURL;
            }
        }

        /// <summary>
        /// The signed-in user's folder (a guest's before sign-in): the issues live below it by publication and issue.
        /// </summary>
        public StorageFolder CurrentUserDirectory
        {
            get { return LocalFolder("metadata\\users\\" + (Profile != null ? Profile.ProfileId : "guest")); }
        }

        public StorageFolder BookmarksFolder
        {
            get { return LocalFolder("metadata\\users\\" + (Profile != null ? Profile.ProfileId : "guest") + "\\Bookmarks"); }
        }

        public string BookmarksFolderPath
        {
            get { return BookmarksFolder.Path; }
        }

        public StorageFolder ExcerptsFolder
        {
            get { return LocalFolder("metadata\\excerpts"); }
        }

        public StorageFolder ExploreFolder
        {
            get { return LocalFolder("metadata\\explore"); }
        }

        private static StorageFolder LocalFolder(string relative)
        {
            string path = Path.Combine(ApplicationData.Current.LocalFolder.Path, relative.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(path);
            return StorageFolder.GetFolderFromPathAsync(path).AsTask().Result;
        }

        /// <summary>
        /// Keeps the signed-in profile (or none) in the settings file and reads that user's bookmarks.
        /// </summary>
        public void SetProfile(Profile profile)
        {
            Profile = profile;
            IsUserSignIn = profile != null;
            TalnonoSettings saved = new TalnonoSettings { InstallationUUID = InstallationUUID, IsUserSignIn = IsUserSignIn, Profile = profile, DeviceId = DeviceId };
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (Stream stream = store.OpenFile(SettingsFileName, FileMode.Create))
            {
                new XmlSerializer(typeof(TalnonoSettings)).Serialize(stream, saved);
            }
            LoadBookmarks();
        }

        /// <summary>
        /// Takes the newsstands of a configuration; the chosen one stays unless none was chosen yet, and a stored null
        /// marks that none was chosen.
        /// </summary>
        public void SetConfiguration(Configuration configuration)
        {
            Newsstands = configuration.Newsstands;
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            if (!settings.Contains(CurrentNewsstandKey))
            {
                settings[CurrentNewsstandKey] = null;
                settings.Save();
            }
            if (string.IsNullOrEmpty(DefaultNewsstandId))
            {
                DefaultNewsstandId = configuration.DefaultNewsstandId;
            }
        }

        /// <summary>
        /// Switches to another newsstand: it is kept as the user's choice, and what was read from the previous one
        /// (explore, library) is read again.
        /// </summary>
        public async Task ResetNewsstand(string newsstandId)
        {
            DefaultNewsstandId = newsstandId;
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            settings[CurrentNewsstandKey] = newsstandId;
            settings.Save();
            await AppManager.Instance.Reset();
        }

        public void SaveSettings()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            settings[UserSettingsKey] = UserSettings;
            settings.Save();
        }

        /// <summary>
        /// Reads the saved Wi-Fi download settings into UserSettings; null when none were saved.
        /// </summary>
        public static async Task<SettingsInfo> LoadSettingsInfo()
        {
            IsolatedStorageSettings settings = IsolatedStorageSettings.ApplicationSettings;
            SettingsInfo info = settings.Contains(UserSettingsKey) ? settings[UserSettingsKey] as SettingsInfo : null;
            Instance.UserSettings = info;
            return info;
        }

        /// <summary>
        /// Fills the shop's commerce URL: its [productId], [skuID], [categoryId], [email] and [userDeviceId] tokens.
        /// </summary>
        public static string ProcessCommerceUrl(string url, string email, string userDeviceId, string productId, string skuId, string categoryId)
        {
            return url.Replace("[productId]", Uri.EscapeDataString(productId ?? ""))
                      .Replace("[skuID]", Uri.EscapeDataString(skuId ?? ""))
                      .Replace("[categoryId]", Uri.EscapeDataString(categoryId ?? ""))
                      .Replace("[email]", Uri.EscapeDataString(email ?? ""))
                      .Replace("[userDeviceId]", Uri.EscapeDataString(userDeviceId ?? ""));
        }

        public void RemoveFromOffline(IEnumerable<ReadingListItemViewModel> items)
        {
            foreach (ReadingListItemViewModel item in items.ToList())
            {
                Offline.Remove(item);
            }
        }

        /// <summary>
        /// Writes the bookmarks, newest first, each in ReadingListItemViewModel's XML form.
        /// </summary>
        public void SaveBookmarks()
        {
            XElement root = new XElement("bookmarks", Bookmarks.Select(b => b.ToXmlElement("bookmark")));
            File.WriteAllText(Path.Combine(BookmarksFolder.Path, BookmarksFileName), root.ToString());
        }

        /// <summary>
        /// Reads the current user's bookmarks back from the form that SaveBookmarks writes.
        /// </summary>
        public void LoadBookmarks()
        {
            Bookmarks = new ObservableCollection<ReadingListItemViewModel>();
            string path = Path.Combine(BookmarksFolder.Path, BookmarksFileName);
            if (!File.Exists(path))
            {
                return;
            }
            foreach (XElement e in XElement.Parse(File.ReadAllText(path)).Elements("bookmark"))
            {
                Bookmarks.Add(new ReadingListItemViewModel(
                    int.Parse(e.Element("index").Value), e.Element("publicationId").Value, e.Element("issueId").Value,
                    e.Element("catId").Value, e.Element("catName").Value, e.Element("excerptId").Value,
                    bool.Parse(e.Element("isIssue").Value), false, e.Element("productUrl").Value,
                    e.Element("publicationName").Value, e.Element("blurb").Value, e.Element("displayDate").Value,
                    e.Element("coverDate").Value, e.Element("displayName").Value, e.Element("thumbnail").Value,
                    DateTime.ParseExact(e.Element("created").Value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                    int.Parse(e.Element("pageNum").Value), bool.Parse(e.Element("savedForOffline").Value)));
            }
        }
    }
}
