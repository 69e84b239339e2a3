/*
 * Static helpers shared across the app. They cover pinning reading-list items as secondary Start
 * tiles, checking whether files and folders exist and how large or old they are (through both the
 * StorageFile APIs and isolated storage), deleting directories recursively, keeping per-install
 * identifiers in application settings, comparing versions, formatting issue dates and reading the
 * status of server XML replies. PinExists and CreatePin both build their navigation URI with
 * GetPinUri, so a pin is found again only while every field that feeds that URI stays the same.
 * The identifier helpers store values with EncryptString and read them back with DecryptString, so
 * those two must stay a matching pair. Many of the file checks catch exceptions and turn them into
 * a fixed result (false, 0, or "expired") instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.Phone.Info;
using Microsoft.Phone.Shell;
using Windows.Storage;
using Windows.Storage.Streams;
using Windows.Storage.FileProperties;
using FenreVo.Common;
using FenreVo.Model;
using FenreVo.Model.Library;
using FenreVo.ViewModels;

namespace FenreVo.Util
{
    public static class Utils
    {
        public static readonly string COVER_FOLIO = "Cover";

        /// <summary>
        /// Single comma separator used by StringToDoubleArray; kept as a char array because
        /// String.Split takes a char array.
        /// </summary>
        private static char[] Delimiters = ",".ToCharArray();

        public static async Task WriteToFile(StorageFile file, byte[] bytes)
        {
            // The file is opened for writing through the StorageFile and truncated, so it must
            // already exist and its old content is discarded.
            using (var fs = await file.OpenStreamForWriteAsync())
            {
                // Truncating first means a shorter new payload leaves no trailing bytes from the
                // previous content.
                fs.SetLength(0);
                fs.Write(bytes, 0, bytes.Length);
            }
        }

        /// <summary>
        /// A tile counts as existing only if its navigation URI string equals the freshly built one
        /// exactly, so any change in the item's fields makes an older pin invisible here.
        /// </summary>
        public static bool PinExists(ReadingListItemViewModel issueInfo)
        {
            string uriString = GetPinUri(issueInfo);
            var tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Equals(uriString));
            return tile != null;
        }

        /// <summary>
        /// Builds the Reader.xaml navigation URI that identifies a pinned item; index is always 0
        /// and pageNum always 1. Issues get showPage=true, while articles carry category, excerpt,
        /// title and product fields instead.
        /// </summary>
        public static string GetPinUri(ReadingListItemViewModel issueInfo)
        {
            var sb = new StringBuilder();

            sb.Append("/Reader.xaml");
            // Ids are appended as they are, without encoding, so an issue with PublicationId 12
            // and IssueId 34 yields
            // "/Reader.xaml?pubId=12&blurb=...&index=0&issueId=34&showPage=true&pubName=...".
            sb.Append("?pubId=" + issueInfo.PublicationId);
            sb.Append("&blurb=" + System.Net.HttpUtility.UrlEncode(issueInfo.Blurb));
            sb.Append("&index=" + 0);
            sb.Append("&issueId=" + issueInfo.IssueId);
            // Parameter order is part of the URI's identity, because PinExists and CreatePin
            // compare whole strings; reordering these appends makes existing pins unmatched.
            if (!issueInfo.IsIssue)
            {
                sb.Append("&catId=" + issueInfo.CatId);
                sb.Append("&catName=" + System.Net.HttpUtility.UrlEncode(issueInfo.CatName));
                sb.Append("&excerptId=" + issueInfo.ExcerptId);
                // Commas are stripped from the free-text fields going into the tile URI. The blurb,
                // names, title and productUrl are URL-encoded; in the dates reserved characters
                // such as '&' or '=' pass through unchanged.
                sb.Append("&articleTitle=" + System.Net.HttpUtility.UrlEncode(issueInfo.DisplayName.Replace(",", "")));
                sb.Append("&productUrl=" + System.Net.HttpUtility.UrlEncode(issueInfo.ProductUrl));
            }
            else
            {
                sb.Append("&showPage=true");
            }

            sb.Append("&pubName=" + System.Net.HttpUtility.UrlEncode(issueInfo.PublicationName.Replace(",", "")));
            sb.Append("&pubDate=" + issueInfo.DisplayDate.Replace(",", ""));
            sb.Append("&coverDate=" + issueInfo.CoverDate.Replace(",", ""));
            // The thumbnail value is appended without encoding.
            sb.Append("&thumbnail=" + issueInfo.Thumbnail);
            int pageNum = 1;
            sb.Append("&pageNum=" + pageNum);

            return sb.ToString();
        }

        /// <summary>
        /// Declared async void, so callers cannot await it or see whether the tile was created; it
        /// does nothing when a tile with the same URI is already pinned.
        /// </summary>
        public static async void CreatePin(ReadingListItemViewModel issueInfo)
        {
            string uriString = GetPinUri(issueInfo);

            var tile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Equals(uriString));
            if (tile == null)
            {
                string title;
                string backTitle;
                string wideTileBack;

                // Issues are labelled by publication name and date, and articles by their display
                // name. backTitle ends up in BackContent, while BackTitle below reuses the front
                // title.
                if (issueInfo.IsIssue)
                {
                    title = "Talnono | " + issueInfo.PublicationName + " " + issueInfo.DisplayDate;
                    backTitle = "In Your Library - " + issueInfo.PublicationName + " " + issueInfo.DisplayDate;
                    wideTileBack = "Read in your Talnono Library - " + issueInfo.PublicationName + " " + issueInfo.DisplayDate;
                }
                else
                {
                    title = "Talnono | " + issueInfo.DisplayName;
                    backTitle = "Read " + issueInfo.DisplayName;
                    wideTileBack = "Read " + issueInfo.DisplayName + ", an article from " + issueInfo.PublicationName + " magazine";
                }

                string smallImageName = "pinnedtile_{0}_small";
                // Image names are keyed by IssueId for issues and ExcerptId for articles; for
                // example IssueId "34" gives pinnedtile_34_small and pinnedtile_34_wide, which
                // differ only by suffix.
                string idLow = issueInfo.IsIssue ? issueInfo.IssueId : issueInfo.ExcerptId;
                var smallImageNameToDraw = string.Format(smallImageName, idLow);

                string wideImageName = "pinnedtile_{0}_wide";
                string idWide = issueInfo.IsIssue ? issueInfo.IssueId : issueInfo.ExcerptId;
                var wideImageNameToDraw = string.Format(wideImageName, idWide);

                // Download and Save the Tiles Images
                try
                {
                    // Both sizes are made from the same thumbnail, 336x336 for the medium tile and
                    // 691x336 for the wide one.
                    await TalnonoImageProcessor.Instance.DownloadAndProcessSecondaryTileImage(issueInfo.Thumbnail, smallImageNameToDraw, 336, 336);
                    await TalnonoImageProcessor.Instance.DownloadAndProcessSecondaryTileImage(issueInfo.Thumbnail, wideImageNameToDraw, 691, 336);
                }
                catch
                {
                }

                // Points at Shared/ShellContent in isolated storage, the folder Windows Phone
                // tiles can load local images from, with .jpg appended to the names passed to the
                // image processor. Since download errors were swallowed above, the tile is created
                // even if these files were not written.
                string backgroundUri = string.Format("isostore:/Shared/ShellContent/{0}.jpg", smallImageNameToDraw);
                string wideBackgroundUri = string.Format("isostore:/Shared/ShellContent/{0}.jpg", wideImageNameToDraw);

                var data = new FlipTileData()
                {
                    Title = title,
                    BackTitle = title,
                    BackContent = backTitle,
                    WideBackContent = wideTileBack,
                    Count = 0,
                    BackgroundImage = new Uri(backgroundUri, UriKind.RelativeOrAbsolute),
                    WideBackgroundImage = new Uri(wideBackgroundUri, UriKind.RelativeOrAbsolute),
                };

                // The third argument true allows the tile to be resized to the wide format, which
                // uses WideBackgroundImage and WideBackContent.
                ShellTile.Create(new Uri(uriString, UriKind.RelativeOrAbsolute), data, true);
            }
        }

        /// <summary>
        /// Generic extension method for observable
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="coll"></param>
        /// <returns></returns>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> coll)
        {
            // Copies items in enumeration order; a lazy LINQ query is evaluated once here, and a
            // null source throws at the foreach.
            var c = new ObservableCollection<T>();
            foreach (var e in coll)
                c.Add(e);
            return c;
        }

        /// <summary>
        /// String to Double
        /// </summary>
        /// <param name="doubleString"></param>
        /// <returns></returns>
        public static double[] StringToDoubleArray(string doubleString)
        {
            var strings = doubleString.Split(Delimiters);
            double[] converted = new double[strings.Length];
            for (int i = 0; i < converted.Length; i++)
                converted[i] = Convert.ToDouble(strings[i]);
            return converted;
        }

        /// <summary>
        /// Find file size for storage file
        /// </summary>
        /// <param name="absolutePath"></param>
        /// <returns></returns>
        public static async Task<long> FileSizeInBytes(string absolutePath)
        {
            try
            {
                StorageFile file = await StorageFile.GetFileFromPathAsync(absolutePath);
                return await FileSizeInBytes(file);
            }
            catch (Exception ex)
            {
            }
            return 0;
        }

        /// <summary>
        /// Find file size for storage file
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        public static async Task<long> FileSizeInBytes(StorageFile file)
        {
            try
            {
                if (file != null)
                {
                    BasicProperties prop = await file.GetBasicPropertiesAsync();
                    // BasicProperties.Size is unsigned and is cast to long for callers.
                    return (long)prop.Size;
                }
                else
                {
                    return 0;
                }
            }
            catch (Exception ex)
            {
            }

            return 0;
        }


        /// <summary>
        /// Validate email
        /// </summary>
        /// <param name="strIn"></param>
        /// <returns></returns>
        public static bool IsValidEmail(string strIn)
        {
            // The local part is either a quoted string or runs of allowed symbols that start and
            // end with an alphanumeric and contain no consecutive dots. The domain is either a
            // bracketed dotted-number literal or dot-separated labels ending in a 2 to 6 letter
            // suffix. A null argument makes Regex.IsMatch throw ArgumentNullException.
            return Regex.IsMatch(strIn, @"^(?(\"")(\"".+?\""@)|(([0-9a-zA-Z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-zA-Z])@))(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-zA-Z][-\w]*[0-9a-zA-Z]\.)+[a-zA-Z]{2,6}))$");
        }

        /// <summary>
        /// Creates a random GUID on first call and stores it as bytes under "DeviceID"; later calls
        /// return the stored value, including one set by ResetDeviceId. No Save call is made here,
        /// so the new entry is written to disk only when the settings are saved.
        /// </summary>
        public static string InitDeviceId()
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            if (!settings.Contains("DeviceID"))
            {
                var guid = Guid.NewGuid().ToString();
                byte[] enc = EncryptString(guid);
                settings["DeviceID"] = enc;
            }
            // If the key holds something other than a byte array, the cast gives null and
            // DecryptString then throws.
            var devicedIdByte = settings["DeviceID"] as byte[];
            var uid = DecryptString(devicedIdByte);

            return uid;
        }

        /// <summary>
        /// Overwrites the stored id; the next InitDeviceId call returns newId instead of generating
        /// one.
        /// </summary>
        public static void ResetDeviceId(string newId)
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            byte[] enc = EncryptString(newId);
            settings["DeviceID"] = enc;
        }

        /// <summary>
        /// Same lazy-create pattern as InitDeviceId but under its own key, so ResetDeviceId never
        /// changes this value.
        /// </summary>
        public static string FetchInstallationUUID()
        {
            var settings = IsolatedStorageSettings.ApplicationSettings;
            if (!settings.Contains("InstallationUUID"))
            {
                var guid = Guid.NewGuid().ToString();
                byte[] enc = EncryptString(guid);
                settings["InstallationUUID"] = enc;
            }
            var uuidByte = settings["InstallationUUID"] as byte[];
            var uid = DecryptString(uuidByte);

            return uid;
        }

        /// <summary>
        /// Check expiry of the path file.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="expiryMin"></param>
        /// <returns></returns>
        public static async Task<bool> IsFileExpired(string filePath, int expiryMin, bool isFolder = false)
        {
            if (expiryMin == 0)
            {
                return true;
            }
            else if (expiryMin == -1)
            {
                return false;
            }

            try
            {
                BasicProperties properties = null;

                if (isFolder)
                {
                    StorageFolder file = await StorageFolder.GetFolderFromPathAsync(filePath);
                    properties = await file.GetBasicPropertiesAsync();
                }
                else
                {
                    StorageFile file = await StorageFile.GetFileFromPathAsync(filePath);
                    properties = await file.GetBasicPropertiesAsync();
                }

                // The modified time is used here, not the creation time.
                DateTimeOffset dateTimeCreated = properties.DateModified;
                properties = null;
                if ((DateTimeOffset.Now - dateTimeCreated).TotalMinutes >= expiryMin)
                {
                    return true;
                }
                return false;
            }
            catch (FileNotFoundException e)
            {
                return true;
            }
            catch (Exception e)
            {
                return true;
            }
        }

        /// <summary>
        /// Returns the zero-based position of the first entry equal to folio; for example
        /// ["Cover","2","3"] with "2" gives 1. When there is no match, pageNum is Int32.MaxValue
        /// and the result is false.
        /// </summary>
        public static bool LookupPageNum(List<string> collection, string folio, out int pageNum)
        {
            for (int i = 0; i < collection.Count; i++)
            {
                if (collection[i].Equals(folio))
                {
                    pageNum = i;
                    return true;
                }
            }
            pageNum = Int32.MaxValue;
            return false;
        }

        /// <summary>
        /// Unlike LookupPageNum, this returns the matching page's own Number rather than its
        /// position in the collection; a page with a null Folio throws.
        /// </summary>
        public static bool LookupIssuePageNum(ObservableCollection<Page> pages, string folio, out int pageNum)
        {
            foreach (var page in pages)
            {
                if (page.Folio.Equals(folio))
                {
                    pageNum = page.Number;
                    return true;
                }
            }
            pageNum = Int32.MaxValue;
            return false;
        }

        /// <summary>
        /// Encrypt string
        /// </summary>
        /// <param name="plainText">convert string to byte</param>
        /// <returns></returns>
        public static byte[] EncryptString(string plainText)
        {
            byte[] unencryptedMessageBytes = (new UTF8Encoding(false)).GetBytes(plainText);
            return unencryptedMessageBytes;
        }

        /// <summary>
        /// Decrypt string
        /// </summary>
        /// <param name="encryptedContent">convert byte to string</param>
        /// <returns></returns>
        public static string DecryptString(byte[] encryptedContent)
        {
            string s = (new UTF8Encoding(false)).GetString(encryptedContent, 0, encryptedContent.Length);
            return s;
        }

        /// <summary>
        /// Delete from isolated storage
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <returns></returns>
        public static async Task<bool> DeleteFromIsolatedStorage(string filePath)
        {
            using (var store = IsolatedStorageFile.GetUserStoreForApplication())
            {
                if (!store.DirectoryExists(filePath))
                {
                    return false;
                }
                foreach (var f in store.GetFileNames(filePath))
                {
                    store.DeleteFile(filePath + f);
                }
                foreach (var f in store.GetDirectoryNames(filePath))
                {
                    await DeleteFromIsolatedStorage(filePath + f + "\\");
                }
                // IsolatedStorageFile.DeleteDirectory needs an empty directory, which is why the
                // contents are removed first; the trailing separator is trimmed before the call.
                store.DeleteDirectory(filePath.TrimEnd('\\'));
            }
            return true;
        }

        /// <summary>
        /// Extension that deletes depth-first: subdirectories, then files, then the directory. A
        /// missing directory counts as success. Any exception returns false, possibly after a
        /// partial deletion.
        /// </summary>
        public static bool DeleteDirectory(this IsolatedStorageFile store, string dir, bool recursive = true)
        {
            try
            {
                if (store.DirectoryExists(dir))
                {
                    if (recursive)
                    {
                        // The "*" pattern lists only the names of immediate children, so each name
                        // is combined with dir again before use.
                        foreach (var d in store.GetDirectoryNames(Path.Combine(dir, "*")))
                        {
                            DeleteDirectory(store, Path.Combine(dir, d), true);
                        }
                        foreach (var f in store.GetFileNames(Path.Combine(dir, "*")))
                        {
                            store.DeleteFile(Path.Combine(dir, f));
                        }
                    }
                    // With a single argument, the instance method
                    // IsolatedStorageFile.DeleteDirectory is chosen over this extension of the
                    // same name, so this call does not recurse.
                    store.DeleteDirectory(dir);
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Check if file exist and non-zero size
        /// </summary>
        /// <param name="filePath">file path</param>
        /// <returns>file exist or not</returns>
        public static async Task<bool> DoesFileExistAsync(string filePath, bool sizeCheck = true)
        {
            try
            {
                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    if (!store.FileExists(filePath))
                    {
                        return false;
                    }
                    else if (sizeCheck)
                    {
                        using (var isoFileStream = new IsolatedStorageFileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read, store))
                        {
                            if (isoFileStream.Length <= 0)
                            {
                                return false;
                            }
                        }
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Read all bytes in the storage file
        /// </summary>
        /// <param name="storageFile">storage file</param>
        /// <returns>bytes</returns>
        public static async Task<byte[]> ReadAllBytes(StorageFile storageFile)
        {
            using (IRandomAccessStreamWithContentType stream = await storageFile.OpenReadAsync())
            using (DataReader reader = new DataReader(stream))
            {
                // Load the file into the Data Reader
                uint size = (uint)stream.Size;
                byte[] data = new byte[size];
                await reader.LoadAsync(size);

                // Read the data from the file
                reader.ReadBytes(data);
                // Detaching keeps the reader's disposal from closing the stream, which the outer
                // using then disposes on its own.
                reader.DetachStream();
                return data;
            }
        }

        /// <summary>
        /// Compare version number
        /// </summary>
        /// <param name="versionA"></param>
        /// <param name="versionB"></param>
        /// <returns>-1 if a<b,0 if a==b,1 if a>b</returns>
        public static int CompareVersionNumbers(string versionA, string versionB)
        {
            var a = versionA.Split('.');
            var b = versionB.Split('.');

            var tempA = a.ToList();
            var tempB = b.ToList();

            while (tempA.Count < tempB.Count) tempA.Add("0");
            while (tempB.Count < tempA.Count) tempB.Add("0");

            var threshold = tempA.Count;

            for (int i = 0; i < threshold; i++)
            {
                if (int.Parse(tempA[i]) > int.Parse(tempB[i]))
                    return 1;
                if (int.Parse(tempB[i]) > int.Parse(tempA[i]))
                    return -1;
            }

            return 0;
        }

        /// <summary>
        /// Create child folders under parent folder
        /// </summary>
        /// <param name="parentFolder">parent folder</param>
        /// <param name="relFolders">child folder names separated by \</param>
        /// <returns>created child folder</returns>
        public static async Task<StorageFolder> EnsureChildFolderExists(StorageFolder parentFolder, string relFolders)
        {
            var currentFolder = parentFolder;
            // Splitting the folder-names string using '\' as the seperator
            foreach (var foldername in relFolders.Split('\\'))
            {
                currentFolder = await currentFolder.CreateFolderAsync(foldername, CreationCollisionOption.OpenIfExists);
            }
            return currentFolder;
        }

        /// <summary>
        /// Any exception, not only "not found", returns false, so an access error also counts as
        /// not existing.
        /// </summary>
        public static async Task<bool> DoesFolderExistAsync(string folderPath)
        {
            try
            {
                StorageFolder value = await StorageFolder.GetFolderFromPathAsync(folderPath);
                return true;
            }
            catch(Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// Resolves an application URI such as ms-appx or ms-appdata; any failure returns false.
        /// </summary>
        public static async Task<bool> DoesAppFileExistAsync(Uri fileURI)
        {
            try
            {
                StorageFile value = await StorageFile.GetFileFromApplicationUriAsync(fileURI);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Valid months 1 to 12 use the current culture's month name. Otherwise the first part of
        /// issueTitle before a '-' or space is used, uppercased. For example, month 3 and day 15
        /// give "March 15, " followed by the year, and with day 0 the day and comma are left out. A
        /// negative month skips the fallback, and GetMonthName then throws.
        /// </summary>
        public static string ConvertIssueTitle(string issueTitle, int year, int month, int day)
        {
            string date;
            string monthStr;
            if (month == 0 || month > 12)
            {
                char[] delimiters = { '-', ' ' };
                var strArray = issueTitle.Split(delimiters);
                monthStr = strArray[0].ToUpper();
            }
            else
            {
                monthStr = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
            }

            if (day > 0)
            {
                date = String.Format("{0} {1}, {2}", monthStr, day, year);
            }
            else
            {
                date = String.Format("{0} {1}", monthStr, year);
            }

            return date;
        }

        /// <summary>
        /// Numeric form without zero padding: month 7 and day 4 give "7/4/" followed by the year,
        /// and day 0 gives month/year only.
        /// </summary>
        public static string ConvertIssueTitleForBackIssues(int year, int month, int day)
        {
            string date;

            if (day > 0)
            {
                date = String.Format("{0}/{1}/{2}", month, day, year);
            }
            else
            {
                date = String.Format("{0}/{1}", month, year);
            }

            return date;
        }

        /// <summary>
        /// Success means the first "status" element anywhere in the XML is "1". On failure,
        /// APP_VERSION_NOT_SUPPORTED is passed through as the error so callers can detect it.
        /// Otherwise the first "message" text is used, or the code when there is no message.
        /// Malformed XML, or a missing status or code element, throws instead of returning false.
        /// </summary>
        public static bool CheckServerResponse(string response, out string error)
        {
            var xElement = XElement.Parse(response);
            var status = xElement.Descendants("status").FirstOrDefault().Value;
            if (status.Equals("1"))
            {
                error = string.Empty;
                return true;
            }
            else
            {
                var messageCode = xElement.Descendants("code").FirstOrDefault().Value;
                if (messageCode.Equals("APP_VERSION_NOT_SUPPORTED"))
                {
                    error = "APP_VERSION_NOT_SUPPORTED";
                }
                else
                {
                    error = xElement.Descendants("message").FirstOrDefault() != null ? xElement.Descendants("message").FirstOrDefault().Value : messageCode;
                }
            }
            return false;
        }

        /// <summary>
        /// A working-set limit at or below 188743680 bytes counts as low memory. If the property is
        /// not available, GetValue throws ArgumentOutOfRangeException, and the device is then
        /// treated as low memory.
        /// </summary>
        public static bool IsLowMemDevice()
        {
            try
            {
                var limit = (long)DeviceExtendedProperties.GetValue("ApplicationWorkingSetLimit");
                return limit <= 188743680;
            }
            catch (ArgumentOutOfRangeException e)
            {
                return true;
            }
        }
    }
}
