/*
 * Turns an explore feed XML document, given either as a string or as a file in isolated storage,
 * into an Explore model. Both public entry points parse the text into an XElement and pass it to
 * Parse. Parse builds one ExcerptCategoryPreview per excerptCategory element, plus a separate
 * featured-excerpt list taken from the first category only. Excerpt data comes from a chain of
 * helpers: ParseFeaturedExcerpts calls ParsePublicationInfo for each excerpt, which calls
 * ParseIssueInfo for that publication's issue element. Required attributes and elements are read
 * without checks, so a missing one throws an exception that reaches the caller.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using FenreVo.Model.Explore;
using FenreVo.Util;
using FenreVo.Model.Shared;
using System.Xml.Linq;
using System.IO;
using System.IO.IsolatedStorage;

namespace FenreVo.Services
{
    /// <summary>
    /// Holds only static methods and no fields, so calls share no state and can be made in any
    /// order.
    /// </summary>
    public class ExploreDataHelper
    {
        

        #region Explore

        /// <summary>
        /// Expects the full XML text. The root must contain an explore child, because Parse looks
        /// explore up below the root rather than treating the root as explore itself.
        /// </summary>
        public static Explore ParseExploreContent(string exploreContent)
        {
            try
            {
                XElement explore = XElement.Parse(exploreContent);
                return Parse(explore);
            }
            catch (Exception e)
            {
                // Rethrows the caught exception with its original stack trace. Syntax errors from
                // XElement.Parse and missing-element errors from Parse therefore reach the caller
                // unchanged.
                throw;
            }
        }

        /// <summary>
        /// filePath is relative to the application's isolated user store. FileMode.Open requires
        /// the file to exist already; otherwise opening it throws.
        /// </summary>
        public static Explore ParseExploreFile(string filePath)
        {
            try
            {
                using (IsolatedStorageFile appStorage = System.IO.IsolatedStorage.IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (IsolatedStorageFileStream fileStream = new IsolatedStorageFileStream(filePath, System.IO.FileMode.Open, appStorage))
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        // Reads the whole file into memory before parsing. The model is fully
                        // built before the using blocks close the stream and the store, because
                        // Parse copies every lazy query into a collection before returning.
                        XElement explore = XElement.Parse(streamReader.ReadToEnd());
                        Explore exploreContent = Parse(explore);

                        return exploreContent;
                    }
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }


        private static Explore Parse(XElement xmlTree)
        {
            // Each Select wraps the previous anonymous object in a new one, so the excerptCategory
            // element is reached as d.d.d.ec in the last step. The query is lazy and runs once,
            // when the ObservableCollection below copies it. Each category's own excerpts child
            // goes to ParseFeaturedExcerpts with the category id. A category with no excerpts
            // child gets an empty collection.
            var uncut =
                xmlTree.Element("explore").Element("excerptCategories").Descendants("excerptCategory")
                        .Select(ec => new { ec, atomLink = GenericDataHelper.ParseAtomLink(ec) })
                        .Select(
                                d => new { d, thumbnailAtomlink = GenericDataHelper.ParseAtomLink(d.ec.Element("media")) }
                            )
                        .Select(d => new { d, excerptPreviews = ParseFeaturedExcerpts(d.d.ec.Element("excerpts"), d.d.ec.Attribute("id").Value) })
                        .Select(d => new Model.Explore.ExcerptCategoryPreview()
                        {
                            Index = int.Parse(d.d.d.ec.Attribute("index").Value),
                            Id = d.d.d.ec.Attribute("id").Value,
                            AtomLink = d.d.d.atomLink,
                            DisplayName = d.d.d.ec.Element("displayName").Value,
                            Thumbnail = d.d.thumbnailAtomlink.Href,
                            Excerpts = d.excerptPreviews
                        });



            // FeaturedExcerpts comes only from the first excerptCategory in document order, and
            // First throws if there is none. The same nesting applies here: after four wrapping
            // Selects, the excerpt element sits at featured.d.d.d.d.e.
            Explore explore = new Model.Explore.Explore()
            {

                Categories = new ObservableCollection<Model.Explore.ExcerptCategoryPreview>(uncut),
                FeaturedExcerpts =
                    new ObservableCollection<FeaturedExcerpt>
                    (
                        (from featured in
                             xmlTree.Element("explore")
                                 .Element("excerptCategories")
                                 .Descendants("excerptCategory")
                                 .First().Element("excerpts").Descendants("excerpt")
                             .Select(
                                  e => new { e, categoryId = e.Parent.Parent.Attribute("id").Value })
                             .Select(
                                  d => new { d, thumbnailLink = GenericDataHelper.ParseAtomLink(d.e.Descendants("thumbnail").FirstOrDefault()) })
                             .Select(
                                  d => new { d, landscapeWallpaperLink = GenericDataHelper.ParseAtomLink(d.d.e.Descendants("landscapeWallpaper").FirstOrDefault()) })
                             .Select(
                                  d => new { d, spreadPageImageLink = GenericDataHelper.ParseAtomLink(d.d.d.e.Descendants("spreadPageImage").FirstOrDefault()) })
                             .Select(
                                  d => new { d, publicationInfo = ParsePublicationInfo(d.d.d.d.e.Descendants("publication").FirstOrDefault(), d.d.d.d.categoryId, d.d.d.d.e.Attribute("id").Value) })

                         select new Model.Explore.FeaturedExcerpt()
                         {
                             // Unlike ParseFeaturedExcerpts, this list also fills the plain
                             // Thumbnail, LandscapeWallpaper and SpreadPageImage strings by
                             // reading Href on each of the three parsed links. The category id
                             // passed to ParsePublicationInfo comes from the excerpt's
                             // grandparent, which is the excerptCategory when the excerpt sits
                             // directly under excerpts.
                             Index = int.Parse(featured.d.d.d.d.e.Attribute("index").Value),
                             Id = featured.d.d.d.d.e.Attribute("id").Value,
                             DisplayName = featured.d.d.d.d.e.Element("displayName").Value,
                             Lead = featured.d.d.d.d.e.Element("lead").Value,
                             UpsellURL = featured.d.d.d.d.e.Element("upsellURL") != null ? featured.d.d.d.d.e.Element("upsellURL").Value : string.Empty,    // Sometimes we have no upsellURL
                             ThumbnailURL = featured.d.d.d.thumbnailLink,
                             LandscapeWallpaperURL = featured.d.d.landscapeWallpaperLink,
                             SpreadPageImageURL = featured.d.spreadPageImageLink,
                             Thumbnail = featured.d.d.d.thumbnailLink.Href,
                             LandscapeWallpaper = featured.d.d.landscapeWallpaperLink.Href,
                             SpreadPageImage = featured.d.spreadPageImageLink.Href,
                             PublicationInfo = featured.publicationInfo
                         }
                        ).ToList()
                      )


            };


            return explore;

        }

        /// <summary>
        /// Returns an empty collection, not null, when xml is null or is not an excerpts element,
        /// so every category preview gets a usable Excerpts list. Only the three link objects are
        /// set here; the Thumbnail, LandscapeWallpaper and SpreadPageImage strings keep their
        /// defaults.
        /// </summary>
        private static ObservableCollection<FeaturedExcerpt> ParseFeaturedExcerpts(XElement xml, string categoryId)
        {


            if (xml != null && xml.Name.LocalName.Equals("excerpts"))
            {
                var xmlTree = xml;

                List<FeaturedExcerpt> excerpts =
                    (from featured in
                         xmlTree
                             .Descendants("excerpt")
                             .Select(e => new { e, thumbnailLink = GenericDataHelper.ParseAtomLink(e.Descendants("thumbnail").FirstOrDefault()) })
                             .Select(
                                  d => new { d, landscapeWallpaperLink = GenericDataHelper.ParseAtomLink(d.e.Descendants("landscapeWallpaper").FirstOrDefault()) })
                             .Select(
                                  d => new { d, spreadPageImageLink = GenericDataHelper.ParseAtomLink(d.d.e.Descendants("spreadPageImage").FirstOrDefault()) })
                             .Select(
                                  d => new { d, publicationInfo = ParsePublicationInfo(d.d.d.e.Descendants("publication").FirstOrDefault(), categoryId, d.d.d.e.Attribute("id").Value) })
                         select new Model.Explore.FeaturedExcerpt()
                         {
                             // Index and Id are required, and a missing attribute throws; Index
                             // must also parse as an integer. Descendants matches excerpt elements
                             // at any depth under excerpts, not only direct children.
                             Index = int.Parse(featured.d.d.d.e.Attribute("index").Value),
                             Id = featured.d.d.d.e.Attribute("id").Value,
                             DisplayName = featured.d.d.d.e.Element("displayName").Value,
                             Lead = featured.d.d.d.e.Element("lead").Value,
                             UpsellURL = featured.d.d.d.e.Element("upsellURL") != null ? featured.d.d.d.e.Element("upsellURL").Value : string.Empty,    // Sometimes we have no upsellURL
                             ThumbnailURL = featured.d.d.d.thumbnailLink,
                             LandscapeWallpaperURL = featured.d.d.landscapeWallpaperLink,
                             SpreadPageImageURL = featured.d.spreadPageImageLink,

                             PublicationInfo = featured.publicationInfo
                         }
                    ).ToList();

                return Utils.ToObservableCollection(excerpts);
            }

            return new ObservableCollection<FeaturedExcerpt>();
        }

        /// <summary>
        /// Returns null when the excerpt has no publication element, so
        /// FeaturedExcerpt.PublicationInfo may be null. The id attribute, displayName and rating
        /// are required, and rating must be an integer string. Description is optional and becomes
        /// an empty string when absent.
        /// </summary>
        private static ExcerptPublicationInfo ParsePublicationInfo(XElement xml, string categoryId, string excerptId)
        {
            if (xml != null && xml.Name.LocalName.Equals("publication"))
            {
                ExcerptPublicationInfo publicationInfo = new ExcerptPublicationInfo()
                {
                    Id = xml.Attribute("id").Value,
                    AtomLink = GenericDataHelper.ParseAtomLink(xml),
                    DisplayName = xml.Element("displayName").Value,
                    Rating = int.Parse(xml.Element("rating").Value),
                    IssueInfo = ParseIssueInfo(xml.Element("issue"), categoryId, excerptId, xml.Attribute("id").Value),
                    Description = xml.Element("description") != null ? xml.Element("description").Value : string.Empty
                };

                return publicationInfo;
            }
            return null;
        }

        /// <summary>
        /// Returns null when the publication has no issue element. Of the parameters, only xml is
        /// read in this method.
        /// </summary>
        private static ExcerptIssueInfo ParseIssueInfo(XElement xml, string categoryId, string excerptId, string pubId)
        {
            if (xml != null && xml.Name.LocalName.Equals("issue"))
            {
                // year, month and day are searched at any depth below issue, and each defaults to
                // 0 when absent. For example, an issue with year and month but no day element
                // yields CoverDateDay 0.
                int coverDateYear = xml.Descendants("year").FirstOrDefault() != null ? int.Parse(xml.Descendants("year").First().Value) : 0;
                int coverDateMonth = xml.Descendants("month").FirstOrDefault() != null ? int.Parse(xml.Descendants("month").First().Value) : 0;
                int coverDateDay = xml.Descendants("day").FirstOrDefault() != null ? int.Parse(xml.Descendants("day").First().Value) : 0;
                // title is required. Title is stored upper-cased with hyphens turned into spaces,
                // so winter-special becomes WINTER SPECIAL. ConvertIssueTitle receives the
                // original, unchanged title together with the three date parts.
                string title = xml.Element("title").Value;

                // CoverImage is the Href of the link parsed from the issue's media child, and the
                // id attribute is required here just as it is for publications.
                ExcerptIssueInfo issueInfo = new ExcerptIssueInfo()
                {
                    Id = xml.Attribute("id").Value,
                    AtomLink = GenericDataHelper.ParseAtomLink(xml),
                    CoverDateYear = coverDateYear,
                    CoverDateMonth = coverDateMonth,
                    CoverDateDay = coverDateDay,
                    Title = title.ToUpper().Replace("-", " "),
                    DisplayedDate = Utils.ConvertIssueTitle(title, coverDateYear, coverDateMonth, coverDateDay),
                    CoverImage = GenericDataHelper.ParseAtomLink(xml.Element("media")).Href
                };
                return issueInfo;
            }
            return null;
        }

        #endregion
    }
}
