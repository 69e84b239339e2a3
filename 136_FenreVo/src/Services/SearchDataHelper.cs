/*
 * Parses search-result XML into publication lists grouped by their list element.
 * ParseSearchContent parses the string and passes the tree to Parse. Parse takes the first
 * descendant of the root and collects every publicationList under it, each with its publications.
 * Errors are not caught: XML or attribute-parsing failures reach the caller unchanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using FenreVo.Model.Entitlements;
using FenreVo.Model.Explore;
using FenreVo.Model.Search;
using FenreVo.Model.Shop;
using FenreVo.Model.Shared;
using System.Xml.Linq;
using FenreVo.Exceptions;

namespace FenreVo.Services
{
    public class SearchDataHelper
    {
        public static PubTitleSearchResult ParseSearchContent(string xmlContent)
        {
            try
            {
                XElement xmlTree = XElement.Parse(xmlContent);
                // If the root has no child element, Parse passes null down and a
                // NullReferenceException reaches the caller.
                return Parse(xmlTree);
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        private static PubTitleSearchResult Parse(XElement xmlTree)
        {
            PubTitleSearchResult publicationListsResult = new PubTitleSearchResult
            {
                PublicationLists = GetPublicationLists(xmlTree.Descendants().FirstOrDefault())
            };
            return publicationListsResult;
        }

        private static ObservableCollection<SearchPublicationList> GetPublicationLists(XElement xml)
        {
            ObservableCollection<SearchPublicationList> categoryLists = new ObservableCollection<SearchPublicationList>(
                    from ec in (from e in xml.Descendants("publicationList")
                                       select new { element = e, total = int.Parse(e.Attribute("total").Value) })
                                       .Select(d => new { element = d, type = d.element.Attribute("type").Value })
                                       .Select(d => new { element = d, index = int.Parse(d.element.element.Attribute("index").Value) })
                                       .Select(d => new { element = d, publicationInfo = GetSearchPublications(d.element.element.element)})
                                      select new SearchPublicationList
                                      {
                                          // Walks back through that nesting: ec is the infos
                                          // layer, then index, then type, then the layer that
                                          // holds total.
                                          Total = ec.element.element.element.total,
                                          Type = ec.element.element.type,
                                          Index = ec.element.index,
                                          PublicationInfos = ec.publicationInfo
                                      }
                );
            return categoryLists;
        }

        private static List<SearchPublicationInfo> GetSearchPublications(XElement xml)
        {
            return (from e in xml.Descendants("publication")
                    select new SearchPublicationInfo
                    {
                        // Every publication needs displayName, an integer index, id and
                        // media/thumbnail, or the query throws.
                        DisplayName = e.Element("displayName").Value,
                        Index = int.Parse(e.Attribute("index").Value),
                        PublicationId = e.Attribute("id").Value,
                        AtomLink = GenericDataHelper.ParseAtomLink(e),
                        ThumbnailAtomLink = GenericDataHelper.ParseAtomLink(e.Element("media").Element("thumbnail"))
                    }).ToList();
        }
    }
}
