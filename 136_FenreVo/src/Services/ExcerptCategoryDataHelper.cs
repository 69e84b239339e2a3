/*
 * Parses category XML, which holds excerpts that each carry publication and issue details, into
 * ExcerptCategory objects. The XML comes either from a file path or from downloaded text that is
 * checked against the copy cached under the explore folder. For downloaded text, the cached
 * catId.xml is read first and the new text is parsed. When the new text yields at least one
 * excerpt, subfolders of the category folder are deleted if their names match no excerpt Id among
 * the new and cached excerpts. All parsing goes through ParseExcerptCategory, which turns any
 * exception raised while reading elements into a null result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Windows.Storage.Streams;
using FenreVo.Model.Explore;
using Windows.Storage;
using FenreVo.Util;
using System.IO;

namespace FenreVo.Services
{
    public class ExcerptCategoryDataHelper
    {
        /// <summary>
        /// XElement.Load errors, such as a missing file or malformed XML, reach the caller. Parse
        /// errors in the loaded element give null, because it is serialized back to a string and
        /// reparsed.
        /// </summary>
        public static async Task<ExcerptCategory> GetExcerptCategory(string filePath)
        {
            
            try
            {
                var content = XElement.Load(filePath);
                var excerptCategory = ParseExcerptCategory(content.ToString());
                content = null;
                return excerptCategory;

            }
            catch (Exception ex)
            {
                throw ex;
            }
            
        }

        /// <summary>
        /// Returns the freshly parsed category, or null if categoryContent fails to parse. The
        /// merged list only decides which excerpt folders survive. Example: new ids {a,b} and
        /// cached ids {b,c} merge to a,b,c, so a subfolder named d is deleted.
        /// </summary>
        public static async Task<ExcerptCategory> GetExcerptCategory(string catId, string categoryContent)
        {
            // excerpt file path
            var excerptOuterFolderPath = Path.Combine(SettingManager.Instance.ExploreFolder.Path, catId);
            var excerptCatFilePath = Path.Combine(excerptOuterFolderPath, catId + ".xml");
            // load cached/old excerpts
            var oldExcerpts = await LoadCachedExcerpts(excerptCatFilePath);

            // parse new excerpt
            var newExcerptCategory = ProcessDownloadCatgory(categoryContent);
            // A failed parse and an empty excerpt list are both treated as "no new excerpts", so
            // the cache folders stay untouched.
            var newExcerpts = newExcerptCategory != null ? newExcerptCategory.Excerpts : null;
            if (newExcerpts == null)
            {
                newExcerpts = new List<Excerpt>();
            }
            var combinedExcerpts = new List<Excerpt>();
            // if there are no new excerpts, keep the cached ones
            if (newExcerpts.Count == 0)
            {
                combinedExcerpts.AddRange(oldExcerpts);
            }
                // otherwise combine new and cached excerpts and clean up the rest
            else
            {
                combinedExcerpts.AddRange(newExcerpts);
                foreach (var excerpt in oldExcerpts)
                {
                    // Deduplicates by Id so that a cached excerpt is only added when no new
                    // excerpt has the same Id.
                    if (!CheckExcerpt(combinedExcerpts, excerpt.Id))
                    {
                        combinedExcerpts.Add(excerpt);
                    }
                }
                // This call is not awaited, so folder deletion may still be running after the
                // category has been returned.
                CleanupOldExcerpts(catId, combinedExcerpts);
            }
            // process final results
            return newExcerptCategory;
        }

        /// <summary>
        /// Each subfolder name under ExploreFolder/catId is compared to the excerpt Ids with
        /// case-sensitive string Equals. A folder with no matching Id is deleted permanently,
        /// bypassing the recycle bin. Any exception, such as a missing category folder, silently
        /// stops the loop, and the remaining folders are left as they are.
        /// </summary>
        private static async void CleanupOldExcerpts(string catId, List<Excerpt> newExcerpts)
        {
            try
            {
                StorageFolder excerptFolder = await SettingManager.Instance.ExploreFolder.GetFolderAsync(catId);
                var subFolders = await excerptFolder.GetFoldersAsync();

                foreach (var subFolder in subFolders)
                {
                    var folderName = Path.GetFileName(subFolder.Path);
                    var exist = false;
                    foreach (var excerpt in newExcerpts)
                    {
                        if (excerpt.Id.Equals(folderName))
                        {
                            exist = true;
                            break;
                        }
                    }
                    if (!exist)
                    {
                        await subFolder.DeleteAsync(StorageDeleteOption.PermanentDelete);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// A linear scan, so merging m cached excerpts into n excerpts costs about n·m comparisons.
        /// </summary>
        private static bool CheckExcerpt(List<Excerpt> excerpts, string excerptId)
        {
            foreach (Excerpt excerpt in excerpts)
            {
                if (excerpt.Id.Equals(excerptId))
                {
                    return true;
                }
            }
            return false;
        }

        private static ExcerptCategory ProcessDownloadCatgory(string categoryContent)
        {
            var excerptCategory = ParseExcerptCategory(categoryContent);
            return excerptCategory;
        }

        /// <summary>
        /// A missing file makes GetFileFromPathAsync throw, and that exception is swallowed, so an
        /// empty list is returned. Unparseable content also yields an empty list.
        /// </summary>
        private static async Task<List<Excerpt>> LoadCachedExcerpts(string catFilePath)
        {
            var excerpts = new List<Excerpt>();
            StorageFile file = null;
            try
            {
                file = await StorageFile.GetFileFromPathAsync(catFilePath);
            }
            catch { }
            if (file != null)
            {
                var xml = "";
                IRandomAccessStream readStream = await file.OpenReadAsync();
                using (var stream = readStream.AsStreamForRead((int)readStream.Size))
                {
                    // The whole file is read into one buffer sized to the stream length and
                    // decoded as UTF-8.
                    var buffer = new byte[stream.Length];
                    await stream.ReadAsync(buffer, 0, (int)stream.Length);
                    xml = System.Text.Encoding.UTF8.GetString(buffer, 0, buffer.Length);
                }

                var excerptCategory = ParseExcerptCategory(xml);
                if (excerptCategory != null)
                {
                    excerpts = excerptCategory.Excerpts;
                }
            }
            return excerpts;
        }

        /// <summary>
        /// The id attribute, displayName and excerpts elements are required. A missing element
        /// throws inside the initializer, and the catch turns that into null. A single malformed
        /// excerpt therefore discards the whole category.
        /// </summary>
        private static ExcerptCategory ParseExcerptCategory(string categoryContent)
        {
            try
            {
                var xml = XElement.Parse(categoryContent);
                XNamespace ns = "http://www.w3.org/2005/Atom";
                return new ExcerptCategory
                {
                    Id = xml.Attribute("id").Value,
                    DisplayName = xml.Element("displayName").Value,
                    Excerpts = ParseExcerpts(xml.Element("excerpts"), xml.Attribute("id").Value)
                };


            }
            catch (Exception)
            {
            }
            return null;
        }

        private static List<Excerpt> ParseExcerpts(XElement xml, string categoryId)
        {
            XNamespace xmlns = "http://www.w3.org/2005/Atom";

            // Descendants picks up excerpt elements at any depth under excerpts. Each excerpt
            // needs displayName, lead, an id attribute, and media with categoryThumbnail and
            // spreadPageImage, each holding a namespace-qualified link with an href.
            return (from excerpt in xml.Descendants("excerpt")
                    let publicationInfo = ParsePublicationInfo(excerpt.Descendants("publication").FirstOrDefault(), categoryId, excerpt.Attribute("id").Value)
                    select new { excerpt, publicationInfo })
                    .Select(
                        d => new Excerpt()
                        {
                            DisplayName = d.excerpt.Element("displayName").Value,
                            Lead = d.excerpt.Element("lead").Value,
                            Id = d.excerpt.Attribute("id").Value,
                            Thumbnail = d.excerpt.Element("media").Element("categoryThumbnail").Element(xmlns + "link").Attribute("href").Value,
                            SpreadPageImage = d.excerpt.Element("media").Element("spreadPageImage").Element(xmlns + "link").Attribute("href").Value,
                            PublicationInfo = d.publicationInfo
                        }).ToList();
        }

        private static ExcerptPublicationInfo ParsePublicationInfo(XElement xml, string categoryId, string excerptId)
        {
            // The publication element is optional, so an excerpt without one gets a null
            // PublicationInfo. When it is present, rating must parse as an int, otherwise
            // int.Parse throws and the whole category parse returns null.
            if (xml != null && xml.Name.LocalName.Equals("publication"))
            {
                var info = new ExcerptPublicationInfo
                {
                    Id = xml.Attribute("id").Value,
                    AtomLink = GenericDataHelper.ParseAtomLink(xml),
                    DisplayName = xml.Element("displayName").Value,
                    Rating = int.Parse(xml.Element("rating").Value),
                    IssueInfo = ParseIssueInfo(xml.Element("issue"), categoryId, excerptId, xml.Attribute("id").Value),
                    Description = xml.Element("description") != null ? xml.Element("description").Value : string.Empty
                };
                return info;
            }
            return null;
        }

        private static ExcerptIssueInfo ParseIssueInfo(XElement xml, string categoryId, string excerptId, string pubId)
        {
            // When an issue element is absent, xml is null and this line throws, so a publication
            // without an issue makes the category parse return null.
            if (xml.Name.LocalName.Equals("issue"))
            {
                // Each date part comes from the first matching descendant and defaults to 0 when
                // absent. Example: with no month element, CoverDateMonth is 0 and
                // ConvertIssueTitle receives month 0.
                var year = xml.Descendants("year").FirstOrDefault() != null ? int.Parse(xml.Descendants("year").First().Value) : 0;
                var month = xml.Descendants("month").FirstOrDefault() != null ? int.Parse(xml.Descendants("month").First().Value) : 0;
                var day = xml.Descendants("day").FirstOrDefault() != null ? int.Parse(xml.Descendants("day").First().Value) : 0;
                var title = xml.Element("title").Value;
                var info = new ExcerptIssueInfo
                {
                    Id = xml.Attribute("id").Value,
                    AtomLink = GenericDataHelper.ParseAtomLink(xml),
                    CoverDateYear = year,
                    CoverDateMonth = month,
                    CoverDateDay = day,
                    Title = title.ToUpper().Replace("-", " "),
                    DisplayedDate = Utils.ConvertIssueTitle(title, year, month, day),
                    CoverImage = GenericDataHelper.ParseAtomLink(xml.Element("media")).Href
                };
                return info;
            }
            return null;
        }
    }
}
