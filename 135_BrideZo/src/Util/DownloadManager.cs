using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using FenreVo.Model.Library;
using FenreVo.Services;
using FenreVo.Util;

namespace TalnonoReaderWin8.Util
{
    /// <summary>
    /// Downloads the library's issues one at a time, in the order queued, into the user's folder (publication \
    /// issue); deletes, archives and restores them. An issue's state is kept in the device's copy of the library.
    /// </summary>
    public class DownloadManager
    {
        private static DownloadManager _instance;
        private bool _running;

        public static DownloadManager Instance
        {
            get
            {
                if (_instance == null) _instance = new DownloadManager();
                return _instance;
            }
        }

        private DownloadManager()
        {
            QueuedDownloads = new ObservableCollection<IssueInfo>();
        }

        /// <summary>The issues waiting for their download, the one in hand first.</summary>
        public ObservableCollection<IssueInfo> QueuedDownloads { get; private set; }

        /// <summary>Drops the issues still waiting; the one in hand goes on.</summary>
        public void Reset()
        {
            foreach (IssueInfo waiting in QueuedDownloads.Skip(_running ? 1 : 0).ToList())
            {
                QueuedDownloads.Remove(waiting);
            }
        }

        public void QueueForDownload(IssueInfo issueInfo)
        {
            if (!QueuedDownloads.Any(i => i.IsSameIssue(issueInfo)))
            {
                issueInfo.ProgressVisibility = "Visible";
                QueuedDownloads.Add(issueInfo);
            }
        }

        public void DownloadIssue(IssueInfo issueInfo)
        {
            QueueForDownload(issueInfo);
            Start();
        }

        /// <summary>Works through the queue unless it is already being worked through.</summary>
        public async void Start()
        {
            if (_running) return;
            _running = true;
            while (QueuedDownloads.Count > 0)
            {
                IssueInfo issueInfo = QueuedDownloads[0];
                await Download(issueInfo);
                QueuedDownloads.Remove(issueInfo);
            }
            _running = false;
        }

        private static string IssueFolder(IssueInfo issueInfo)
        {
            return Path.Combine(SettingManager.Instance.CurrentUserDirectory.Path, issueInfo.PubId, issueInfo.IssueId);
        }

        private async Task Download(IssueInfo issueInfo)
        {
            Issue issue = await WebServiceHelper.Instance.GetIssueWithArticleInfo(issueInfo.PubId, issueInfo.IssueId);
            if (issue != null)
            {
                IssueContentDownloader downloader = new IssueContentDownloader(issue, false, null);
                downloader.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == "NumPagesDownloaded") issueInfo.DownloadProgress = downloader.NumPagesDownloaded * 100 / issue.Pages.Count;
                };
                await downloader.DownloadAsync();
                issueInfo.PageCount = issue.Pages.Count;
            }
            UpdateState(issueInfo);
        }

        /// <summary>The issue is downloaded when its folder holds the download's completion marker; its size is the folder's.</summary>
        private static void UpdateState(IssueInfo issueInfo)
        {
            string folder = IssueFolder(issueInfo);
            issueInfo.LocalDirectory = folder;
            issueInfo.IsDownloaded = File.Exists(Path.Combine(folder, IssueContentDownloader.DownloadCompletedMarker));
            long size = Directory.Exists(folder) ? new DirectoryInfo(folder).EnumerateFiles().Sum(f => f.Length) : 0;
            issueInfo.FileSize = issueInfo.IsDownloaded ? string.Format("{0:0.#} KB", size / 1024.0) : string.Empty;
            issueInfo.FileSizeVisibility = issueInfo.IsDownloaded ? "Visible" : "Collapsed";
            issueInfo.ProgressVisibility = "Collapsed";
            AppManager.Instance.SaveLibrary();
        }

        /// <summary>Removes the issue's files from the phone; it stays in the library to be downloaded again.</summary>
        public async Task DeleteIssue(IssueInfo issueInfo)
        {
            string folder = IssueFolder(issueInfo);
            if (Directory.Exists(folder))
            {
                Directory.Delete(folder, true);
            }
            UpdateState(issueInfo);
        }

        public async Task ArchiveIssue(IssueInfo issueInfo)
        {
            issueInfo.IsArchived = true;
            AppManager.Instance.SaveLibrary();
        }

        public async Task RestoreIssue(IssueInfo issueInfo)
        {
            issueInfo.IsArchived = false;
            AppManager.Instance.SaveLibrary();
        }
    }
}
