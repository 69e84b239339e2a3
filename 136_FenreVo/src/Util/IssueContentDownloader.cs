using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using Windows.Storage;
using FenreVo.Common;
using FenreVo.Model.Library;
using FenreVo.PdfRasterization;
using FenreVo.ViewModels;

namespace FenreVo.Util
{
    /// <summary>
    /// Fetches an issue's (or an excerpt's) files from its asset address into the issue's folder: the pages, one PDF
    /// each (page{number}.pdf, in reading order), then the articles' html. Progress is raised as NumPagesDownloaded and
    /// DownloadedArticle (the page number of the article just fetched), then ArticlesDownloaded. A whole issue whose
    /// every page arrived is marked with download_completed. Pages are opened with the issue's PDF password.
    /// </summary>
    public class IssueContentDownloader : BindableBase, IDisposable
    {
        public const string DownloadCompletedMarker = "download_completed";

        private static readonly HttpClient client = new HttpClient();

        private readonly Issue _issue;
        private readonly bool _isExcerpt;
        private readonly ReadingListItemViewModel _item;
        private readonly bool _downloadPages;
        private int _numPagesDownloaded;
        private int _downloadedArticle;

        /// <param name="downloadPages">false fetches only the articles' text (a preview read offline).</param>
        public IssueContentDownloader(Issue issue, bool isExcerpt, ReadingListItemViewModel item, bool downloadPages = true)
        {
            _issue = issue;
            _isExcerpt = isExcerpt;
            _item = item;
            _downloadPages = downloadPages;
        }

        /// <summary>Set to stop the download after the file in hand.</summary>
        public bool KillIt { get; set; }

        public StorageFolder LocalFolder
        {
            get
            {
                string path = (_issue.IssueDirectoryPrefix + "\\" + _issue.IssueDirectory).Replace('\\', Path.DirectorySeparatorChar);
                Directory.CreateDirectory(path);
                return StorageFolder.GetFolderFromPathAsync(path).AsTask().Result;
            }
        }

        public int NumPagesDownloaded
        {
            get { return _numPagesDownloaded; }
            private set { SetProperty(ref _numPagesDownloaded, value); }
        }

        public int DownloadedArticle
        {
            get { return _downloadedArticle; }
            private set { SetProperty(ref _downloadedArticle, value); }
        }

        public async Task DownloadAsync()
        {
            // the spreads for the landscape view, and their pages one by one for the portrait view
            if (_issue.BoundFolioPairs.Count == 0)
            {
                foreach (FolioPair fp in _issue.FolioPairs)
                {
                    _issue.BoundFolioPairs.Add(fp);
                    if (fp.LeftPage != null) _issue.PortraitFolioPairs.Add(fp);
                    if (fp.RightPage != null) _issue.PortraitFolioPairs.Add(FolioPair.SwitchPages(fp));
                }
            }

            bool complete = true;
            if (_downloadPages)
            {
                foreach (Page page in _issue.PortraitFolioPairs.Select(fp => fp.LeftPage).ToList())
                {
                    if (KillIt) return;
                    page.IsDownloaded = await Fetch(PageFileName(page));
                    complete &= page.IsDownloaded;
                    NumPagesDownloaded++;
                }
            }

            foreach (TextArticle article in _issue.PageNumberToArticlesMapping.Values.SelectMany(a => a).ToList())
            {
                if (KillIt) return;
                await Fetch(article.FileName);
                DownloadedArticle = article.PageNumber;
            }
            OnPropertyChanged("ArticlesDownloaded");

            if (_isExcerpt && _item != null && !SettingManager.Instance.Offline.Any(o => o.ExcerptId == _item.ExcerptId))
            {
                SettingManager.Instance.Offline.Add(_item);
            }
            if (!_isExcerpt && _downloadPages && complete)
            {
                File.WriteAllText(Path.Combine(LocalFolder.Path, DownloadCompletedMarker), DateTime.Now.ToString("o"));
            }
        }

        /// <summary>
        /// Fetches the page if it is not here yet and renders it: the page image 480 wide and a thumbnail at 30%
        /// (pthumb_{number}.jpg). False when the page can't be had or opened.
        /// </summary>
        public async Task<bool> ForceDownloadPageAndRender(Page page)
        {
            string name = PageFileName(page);
            if (!await Fetch(name))
            {
                return false;
            }
            using (PdfDocument pdf = await PdfDocument.CreatePdfDocument(Path.Combine(LocalFolder.Path, name), _issue.PdfPassword))
            {
                if (pdf == null)
                {
                    return false;
                }
                page.Width = pdf.PageWidth;
                page.Height = pdf.PageHeight;
                page.PageSource = await pdf.render(480, (int)(page.Height * 480.0 / page.Width));

                // The thumbnail is made once: a page shown again keeps it.
                if (page.RenderedThumbnail == null)
                {
                    WriteableBitmap thumb = await pdf.render((int)(page.Width * 0.3), (int)(page.Height * 0.3));
                    string thumbPath = Path.Combine(LocalFolder.Path, "pthumb_" + page.Number + ".jpg");
                    using (Stream stream = File.Create(thumbPath))
                    {
                        thumb.SaveJpeg(stream, thumb.PixelWidth, thumb.PixelHeight, 0, 100);
                    }
                    page.RenderedThumbnail = new BitmapImage(new Uri(thumbPath));
                }
                page.IsDownloaded = true;
                return true;
            }
        }

        private static string PageFileName(Page page)
        {
            return string.Format("page{0}.pdf", page.Number);
        }

        /// <summary>The file from the issue's asset address into the issue's folder, unless it is here already.</summary>
        private async Task<bool> Fetch(string name)
        {
            string path = Path.Combine(LocalFolder.Path, name);
            if (File.Exists(path) && new FileInfo(path).Length > 0)
            {
                return true;
            }
            try
            {
                byte[] bytes = await client.GetByteArrayAsync(_issue.IssueAssetUri + name);
                File.WriteAllBytes(path, bytes);
                return true;
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            KillIt = true;
        }
    }
}
