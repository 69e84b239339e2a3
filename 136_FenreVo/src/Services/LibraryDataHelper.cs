/*
 * Turns library XML, from a response string or a file in isolated storage, into a Library of
 * IssueInfo entries, writes a Library back out in the same element layout, and keeps per-issue
 * state in step with the user's folder. Parsing always goes through Parse, which rejects a status
 * of "0", and then FromXml, which builds one IssueInfo for each libraryPublication from its first
 * issue and sorts the list by date. ToXml writes the shape that FromXml reads, which lets
 * MergeLibrary persist the union of a downloaded library and the existing one. The download flags
 * come from a "download_completed" marker file under CurrentUserDirectory\PubId\IssueId.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Windows.Storage;
using FenreVo.Model.Library;
using FenreVo.Util;

namespace FenreVo.Services
{
    /// <summary>
    /// Helper class to parse library XML into our app data structures
    /// </summary>
    public class LibraryDataHelper
    {
        /// <summary>
        /// Parses the whole string as one XML tree and hands its root to Parse. Malformed XML
        /// throws from XElement.Parse, and the catch rethrows it unchanged to the caller.
        /// </summary>
        internal static Library ParseLibraryContent(string strResponse)
        {
            try
            {
                XElement xElement = XElement.Parse(strResponse);
                return Parse(xElement);
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Opens filePath in the application's isolated store with FileMode.Open, so a missing file
        /// throws instead of being created. The result is returned from inside both using blocks,
        /// so the reader, the stream and the store are all disposed before the caller gets the
        /// Library.
        /// </summary>
        internal static Library ParseLibraryFile(string filePath)
        {
            try
            {
                using (var iStore = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    // The reader closes the stream, so the library file can be written again.
                    IsolatedStorageFileStream stream = new IsolatedStorageFileStream(
                        filePath,
                        System.IO.FileMode.Open,
                        iStore
                        );
                    using (System.IO.StreamReader sr = new System.IO.StreamReader(stream))
                    {
                    // The file is read into memory as one string before it is parsed.
                    XElement xElement = XElement.Parse(sr.ReadToEnd());

                    Library library = Parse(xElement);
                    return library;
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// A null collection is left alone. Each issue is checked one after another, with one
        /// awaited file lookup per issue. For example, user folder C:\U, PubId 12 and IssueId 345
        /// give the marker path C:\U\12\345\download_completed. IsDownloaded is set on every issue,
        /// both ways, so a flag read from the library XML is overwritten by what is on disk.
        /// </summary>
        internal static async Task UpdateIssueAssetStatus(ObservableCollection<IssueInfo> issueInfos)
        {
            if (null != issueInfos)
            {
                foreach (var issueInfo in issueInfos)
                {
                    string path = SettingManager.Instance.CurrentUserDirectory.Path + @"\" + issueInfo.PubId + @"\" + issueInfo.IssueId;
                    if (await Utils.DoesFileExistAsync(path + "\\" + "download_completed", true))
                    {
                        issueInfo.IsDownloaded = true;
                    }
                    else
                    {
                        issueInfo.IsDownloaded = false;
                    }
                }
            }
        }

        /// <summary>
        /// Single-issue form of the check above, using the same marker path. It expects a non-null
        /// issueInfo.
        /// </summary>
        internal static async Task UpdateIssueAssetStatus(IssueInfo issueInfo)
        {
            string path = SettingManager.Instance.CurrentUserDirectory.Path + @"\" + issueInfo.PubId + @"\" + issueInfo.IssueId;
            if (await Utils.DoesFileExistAsync(path + "\\" + "download_completed", true))
            {
                issueInfo.IsDownloaded = true;
            }
            else
            {
                issueInfo.IsDownloaded = false;
            }
        }

        /// <summary>
        /// Fetches the excerpt feed for each entry in library.IssueInfos in turn and flattens the
        /// articles of all pages into one Articles list. Articles is replaced with an empty list
        /// before the mapping is checked. An issue whose feed has no page mapping therefore ends
        /// with no articles, and its IsTOCDownloaded is left as it was.
        /// </summary>
        public static async Task DownloadPackingListsAndTOCContent(Library library)
        {
            StorageFolder userDirectory = SettingManager.Instance.CurrentUserDirectory;
            foreach (IssueInfo issueInfo in library.IssueInfos)
            {
                Issue issue = await WebServiceHelper.Instance.GetExcerptDataFeed(issueInfo.PubId.ToString(), issueInfo.IssueId, string.Empty);
                issueInfo.Articles = new List<TextArticle>();
                var currentIssue = issue;
                if (null != currentIssue.PageNumberToArticlesMapping && currentIssue.PageNumberToArticlesMapping.Count > 0)
                {
                    foreach (var kv in currentIssue.PageNumberToArticlesMapping)
                    {
                        var list = kv.Value;
                        foreach (var article in list)
                        {
                            issueInfo.Articles.Add(article);
                        }
                    }
                    issueInfo.IsTOCDownloaded = true;
                }
            }
        }

        /// <summary>
        /// Publication folders are opened or created with OpenIfExists, so existing content is
        /// kept. An issue folder is created only when none exists. Only then are LocalDirectory set
        /// and the download flags reset. Issues whose folder already exists keep their current
        /// values.
        /// </summary>
        public static async Task BuildIssueDirectories(Library library)
        {
            StorageFolder userDirectory = SettingManager.Instance.CurrentUserDirectory;

            foreach (Publication publication in library.Publications)
            {
                StorageFolder pubDirectory = await userDirectory.CreateFolderAsync(publication.PubId, CreationCollisionOption.OpenIfExists);
                foreach (IssueInfo issueInfo in publication.IssueInfos)
                {
                    //Try create dir for issue
                    string path = pubDirectory.Path + @"\" + issueInfo.IssueId;
                    if (!await Utils.DoesFolderExistAsync(path))
                    {
                        StorageFolder issueStorage = await pubDirectory.CreateFolderAsync(issueInfo.IssueId, CreationCollisionOption.OpenIfExists);
                        issueInfo.LocalDirectory = issueStorage.Path;
                        issueInfo.IsDownloaded = false;
                        issueInfo.IsPackingListDownloaded = false;
                    }
                }
                // This call sits inside the publication loop and walks all of library.IssueInfos
                // each time. With three publications, every issue's feed is therefore fetched
                // three times.
                await DownloadPackingListsAndTOCContent(library);
            }
        }

        /// <summary>
        /// The status element is looked for anywhere in the tree. Only the exact value "0" throws.
        /// A missing status or any other value goes on to FromXml.
        /// </summary>
        private static Library Parse(XElement xmlTree)
        {
            XElement status = xmlTree.Descendants("status").FirstOrDefault();
            if ((null != status) && (status.Value.Equals("0")))
            {
                //Throw up exception here
                throw new Exception("error from webservices..library was null");
            }
            return FromXml(xmlTree);
        }

        /// <summary>
        /// Accepts either a root named library or any tree that contains one, using the first
        /// library descendant. It returns null when the input is null or has no library element.
        /// </summary>
        private static Library FromXml(XElement xmlTree)
        {
            if (null != xmlTree)
            {
                if (!xmlTree.Name.LocalName.Equals("library"))
                {
                    xmlTree = xmlTree.Descendants("library").FirstOrDefault();
                }
                if (null != xmlTree)
                {
                    Library library = new Library();
                    // The query is deferred and runs when the ObservableCollection is built. Each
                    // libraryPublication yields exactly one IssueInfo, taken from its first issue
                    // descendant. First throws if there is no issue. The elements pubId,
                    // displayName, rating, thumbnailUrl, issueId, title, issueDate and year must
                    // be present, or Value is read from null. Tagline, description, the flags and
                    // fileSize default to empty or false when absent.
                    IEnumerable<IssueInfo> issueInfos =
                        from lp in xmlTree.Descendants("libraryPublication")
                        let p = lp.Element("publication")
                        let tag = p.Element("tagline") == null ? "" : p.Element("tagline").Value
                        let desc = p.Element("description") == null ? "" : p.Element("description").Value
                        let i = lp.Descendants("issue").First()
                        select new IssueInfo
                        {
                            // A missing month becomes 0, which ToXml then omits again.
                            // FileSizeVisibility falls back to "Collapsed" when its element is
                            // missing or empty.
                            PubId = p.Element("pubId").Value,
                            PublicationDisplayName = p.Element("displayName").Value,
                            Tagline = tag,
                            Description = desc,
                            Rating = Convert.ToInt32(p.Element("rating").Value),
                            PublicationThumbnailUrl = p.Element("thumbnailUrl").Value,
                            IssueId = i.Element("issueId").Value,
                            IssueTitle = i.Element("title").Value.ToUpper(),
                            IssueDate = i.Element("issueDate").Value,
                            CoverDateYear = Convert.ToInt32(i.Descendants("year").First().Value),
                            CoverDateMonth = Convert.ToInt32(i.Descendants("month").Count() != 0 ? i.Descendants("month").First().Value : "0"),
                            ThumbnailUrl = i.Element("thumbnailUrl").Value,
                            Thumbnail = i.Element("thumbnailUrl").Value,
                            IsDeleted = i.Descendants("isDeleted").FirstOrDefault() != null ? bool.Parse(i.Element("isDeleted").Value) : false,
                            IsArchived = i.Descendants("isArchived").FirstOrDefault() != null ? bool.Parse(i.Element("isArchived").Value) : false,
                            IsDownloaded = i.Descendants("isDownloaded").FirstOrDefault() != null ? bool.Parse(i.Element("isDownloaded").Value) : false,
                            FileSize = i.Descendants("fileSize").FirstOrDefault() != null ? i.Element("fileSize").Value : "",
                            FileSizeVisibility = i.Descendants("fileSizeVisibility").FirstOrDefault() != null && !string.IsNullOrEmpty(i.Element("fileSizeVisibility").Value)
                                ? i.Element("fileSizeVisibility").Value
                                : "Collapsed"
                        };

                    //sort by pub name and then by date
                    library.IssueInfos = new ObservableCollection<IssueInfo>(
                        issueInfos
                            .OrderBy(IssueInfo => IssueInfo.PublicationDisplayName)
                            .OrderByDescending(IssueInfo => Convert.ToDateTime(IssueInfo.IssueDate).Day)
                            .OrderByDescending(IssueInfo => Convert.ToDateTime(IssueInfo.IssueDate).Month)
                            .OrderByDescending(IssueInfo => Convert.ToDateTime(IssueInfo.IssueDate).Year));
                    // Each OrderBy or OrderByDescending call above starts a new sort rather than
                    // refining the previous one. LINQ sorting is stable, so the last call is the
                    // primary key: year descending, then month, then day, then display name
                    // ascending. For example, 2014-01-01 comes before 2013-12-31, and two issues
                    // dated 2013-05-02 come out as "A" before "B". IssueDate is parsed with
                    // Convert.ToDateTime under the current culture, and an unparseable date throws
                    // during the sort.
                    return library;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Writes one libraryPublication per IssueInfo, so the publication data is repeated for
        /// every issue of the same publication. This mirrors FromXml, which reads only the first
        /// issue of each libraryPublication. The issue is wrapped in libraryIssue, and FromXml
        /// still finds it because it searches descendants.
        /// </summary>
        public static XElement ToXml(Library library)
        {
            XElement xElement = new XElement("library");
            foreach (IssueInfo issueInfo in library.IssueInfos)
            {
                XElement xLP = new XElement("libraryPublication");
                xElement.Add(xLP);

                XElement xPub = new XElement("publication");
                xLP.Add(xPub);

                xPub.Add(new XElement("pubId", issueInfo.PubId));
                xPub.Add(new XElement("displayName", issueInfo.PublicationDisplayName));
                xPub.Add(new XElement("tagline", issueInfo.Tagline));
                xPub.Add(new XElement("description", issueInfo.Description));
                xPub.Add(new XElement("rating", issueInfo.Rating.ToString()));
                xPub.Add(new XElement("thumbnailUrl", issueInfo.PublicationThumbnailUrl));

                XElement xLI = new XElement("libraryIssue");
                xLP.Add(xLI);

                //Issue
                XElement xIssue = new XElement("issue");
                xLI.Add(xIssue);

                xIssue.Add(new XElement("issueId", issueInfo.IssueId));
                xIssue.Add(new XElement("title", issueInfo.IssueTitle));
                xIssue.Add(new XElement("issueDate", issueInfo.IssueDate));

                XElement xCoverDate = new XElement("coverDate");
                xIssue.Add(xCoverDate);
                xCoverDate.Add(new XElement("year", issueInfo.CoverDateYear));
                // A month of 0 means "no month" and is left out, so a round trip through FromXml
                // gives 0 again.
                if (issueInfo.CoverDateMonth != 0)
                {
                    xCoverDate.Add(new XElement("month", issueInfo.CoverDateMonth));
                }

                xIssue.Add(new XElement("thumbnailUrl", issueInfo.ThumbnailUrl));
                // Booleans are written as "true" or "false", which bool.Parse in FromXml accepts.
                xIssue.Add(new XElement("isDeleted", issueInfo.IsDeleted));
                xIssue.Add(new XElement("isDownloaded", issueInfo.IsDownloaded));
                xIssue.Add(new XElement("fileSize", issueInfo.FileSize));
                xIssue.Add(new XElement("fileSizeVisibility", issueInfo.FileSizeVisibility));
                xIssue.Add(new XElement("isArchived", issueInfo.IsArchived));
            }
            return xElement;
        }

        /// <summary>
        /// Merges downloaded library with existing library file and returns union of both
        /// </summary>
        /// <param name="downloadedLibrary"></param>
        /// <param name="libraryFile"></param>
        /// <returns></returns>
        internal static async Task<Library> MergeLibrary(Library downloadedLibrary, StorageFile libraryFile)
        {
            try
            {
                //If we cannot find a valid library fFile, just save this downloaded one and return it as union
                if (null == libraryFile)
                {
                    //first write it to file, created in the user's folder
                    libraryFile = await SettingManager.Instance.CurrentUserDirectory.CreateFileAsync(AppManager.LibraryFileName, CreationCollisionOption.OpenIfExists);
                    // With no existing file, a file named AppManager.LibraryFileName is opened or
                    // created in the user's folder and the downloaded library is written to it
                    // unmerged.
                    XElement library = LibraryDataHelper.ToXml(downloadedLibrary);
                    byte[] bytes = System.Text.Encoding.UTF8.GetBytes(library.ToString().ToCharArray());
                    await Utils.WriteToFile(libraryFile, bytes);

                    //Return downloaded library as union which would be the output anyway
                    return downloadedLibrary;
                }
                else
                {
                    // The existing library comes from AppManager, not from libraryFile. The file
                    // is used only as the target that the merged result is written to.
                    var existingLibrary = await AppManager.Instance.GetLibrary();
                    bool isNewIssuesFound = false;
                    // Check pubs
                    foreach (Publication downloadedPub in downloadedLibrary.Publications)
                    {
                        // Publications are matched by PubId. A new publication has all its issues
                        // appended to the flat IssueInfos list and is then added itself.
                        Publication existingPub = existingLibrary.Publications.FirstOrDefault(p => p.PubId.Equals(downloadedPub.PubId));
                        if (null == existingPub)
                        {
                            isNewIssuesFound = true;
                            foreach (IssueInfo downloadedIssueInfo in downloadedPub.IssueInfos)
                            {
                                existingLibrary.IssueInfos.Add(downloadedIssueInfo);
                            }
                            existingLibrary.Publications.Add(downloadedPub);
                        }
                        else
                        {
                            foreach (IssueInfo downloadedIssueInfo in downloadedPub.IssueInfos)
                            {
                                // Within a known publication, issues are matched by IssueId.
                                // Issues already present keep their existing values, and the
                                // downloaded copies of them are ignored. Issues missing from the
                                // download are never removed, so the result is a union.
                                IssueInfo existingIssue = existingPub.IssueInfos.ToList().Find(ii => ii.IssueId.Equals(downloadedIssueInfo.IssueId));
                                if (null == existingIssue)
                                {
                                    isNewIssuesFound = true;
                                    existingPub.IssueInfos.Add(downloadedIssueInfo);
                                    existingLibrary.IssueInfos.Add(downloadedIssueInfo);
                                }
                            }

                        }
                    }
                    // The list is re-sorted and the file rewritten only when something was added.
                    // Otherwise existingLibrary is returned in its current order and the file is
                    // left as it is. The nested query sorts like FromXml, with the outermost
                    // orderby (year descending) as the primary key.
                    if (isNewIssuesFound)
                    {
                        //merge and sort by pub name and then by date
                        existingLibrary.IssueInfos = (
                            from IssueInfo in
                                (from IssueInfo in
                                    (from IssueInfo in
                                        (from IssueInfo in existingLibrary.IssueInfos orderby IssueInfo.PublicationDisplayName select IssueInfo)
                                     orderby Convert.ToDateTime(IssueInfo.IssueDate).Day descending
                                     select IssueInfo)
                                 orderby Convert.ToDateTime(IssueInfo.IssueDate).Month descending
                                 select IssueInfo)
                            orderby Convert.ToDateTime(IssueInfo.IssueDate).Year descending
                            select IssueInfo).ToObservableCollection<IssueInfo>();

                        XElement library = LibraryDataHelper.ToXml(existingLibrary);
                        byte[] bytes = System.Text.Encoding.UTF8.GetBytes(library.ToString().ToCharArray());
                        await Utils.WriteToFile(libraryFile, bytes);
                    }
                    return existingLibrary;
                }
            }
            catch (Exception)
            {
                // Any exception in either branch falls back to writing and returning the
                // downloaded library on its own. The write is started without being awaited, so
                // the method returns before it completes.
                XElement library = LibraryDataHelper.ToXml(downloadedLibrary);
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(library.ToString().ToCharArray());
                Utils.WriteToFile(libraryFile, bytes);
                return downloadedLibrary;
            }
        }
    }
}
