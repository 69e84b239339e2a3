/*
 * Builds Category objects from category XML: the string overload parses text into an element tree,
 * and the element overload reads the category's own attributes, then builds its publication lists,
 * child categories and merchandising assets through the collection builders below. A passed
 * existing Category supplies fallbacks: its nonzero Index and its AtomLink take precedence over
 * the XML, and its Thumbnail is used when the XML has no media element. The collection builders
 * catch any exception and return an empty collection, while the single-category parsers rethrow.
 * So a malformed root fails the call, but a malformed list item only empties its own list. Every
 * method is static and no state is shared.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.ObjectModel;
using FenreVo.Model.Shop;
using FenreVo.Model.Shared;

namespace FenreVo.Services
{
    public class CategoryDataHelper
    {
        /// <summary>
        /// Delegates to the string overload of ParseCategory with the content and existing
        /// category.
        /// </summary>
        public static Category GetCategory(string catId, string categoryContent,Category existingCategory)
        {
            return ParseCategory(categoryContent, existingCategory);
        }

        public static Category ParseCategory(string categoryContent, Category existingCategory)
        {
            try
            {
                // XElement.Parse throws an XmlException on text that is not well-formed XML. The
                // catch below rethrows it with `throw;`, which keeps the original stack trace.
                XElement xmlTree = XElement.Parse(categoryContent);
                XNamespace nsAtom = "http://www.w3.org/2005/Atom";
                return ParseCategory(xmlTree, existingCategory);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static Category ParseCategory(XElement xmlTree, Category existingCategory = null)
        {
            try
            {
                // The id attribute, the displayName element and the type attribute are required. A
                // missing one makes Attribute or Element return null, and the .Value access
                // throws, which is rethrown. Type maps only the exact string "parent" to Parent,
                // so "sub", "promo" or any other value becomes Sub. Because PublicationLists uses
                // Descendants, it also gathers publicationList elements nested inside child
                // categories.
                Category category = new Category
                {
                    Id = xmlTree.Attribute("id").Value,
                    Index = ParseCategoryIndex(xmlTree, existingCategory),
                    DisplayName = xmlTree.Element("displayName").Value,
                    Type = xmlTree.Attribute("type").Value.Equals("parent") ? CategoryType.Parent : CategoryType.Sub,
                    AtomLink = existingCategory != null && existingCategory.AtomLink != null ?existingCategory.AtomLink: GenericDataHelper.ParseAtomLink(xmlTree),
                    Thumbnail =  xmlTree.Element("media") !=null? GenericDataHelper.ParseAtomLink(xmlTree.Element("media")).Href : (existingCategory != null && existingCategory.Thumbnail != null ? existingCategory.Thumbnail : null),
                    HeaderImage = xmlTree.Element("media") != null && xmlTree.Element("media").Element("header") != null? GenericDataHelper.ParseAtomLink(xmlTree.Element("media").Element("header")).Href:null,
                    PublicationLists = GetPublicationLists(xmlTree),

                    ChildCategories = GetChildCategories(xmlTree),
                    MerchandisingAssets = xmlTree.Descendants("merchandisingAssets").Count() > 0 ? GetMerchandisingAssets(xmlTree.Descendants("merchandisingAssets").FirstOrDefault()) : null

                };
                // This is the last thumbnail fallback, after the XML media and the existing
                // category: the first publication of the first list. Example: with no media, no
                // existing thumbnail, and lists[0] holding publications A and B, the result is A's
                // ThumbnailAtomLink.Href. Both counts are checked, so an empty list, or a first
                // list with no publications, leaves Thumbnail unchanged.
                if (String.IsNullOrEmpty(category.Thumbnail) && category.PublicationLists.Count > 0 && category.PublicationLists[0].PublicationInfos.Count > 0)
                {
                    category.Thumbnail = category.PublicationLists[0].PublicationInfos[0].ThumbnailAtomLink.Href;
                }


                return category;
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        private static int ParseCategoryIndex(XElement xmlTree, Category existingCategory)
        {
            try
            {
                // A nonzero Index on the existing category takes precedence over the XML, and zero
                // counts as unset. Example: existing Index 3 with index="7" returns 3. Existing
                // Index 0 with index="5" returns 5. With no existing category and no index
                // attribute, the result is 0. A non-numeric index makes int.Parse throw a
                // FormatException, which is rethrown.
                if (existingCategory != null && existingCategory.Index != 0)
                {
                    return existingCategory.Index;
                }
                else
                {
                    if (xmlTree.Attribute("index") != null)
                    {
                        return int.Parse(xmlTree.Attribute("index").Value);
                    }
                    return 0;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public static ObservableCollection<Category> GetChildCategories(XElement xml)
        {
            try
            {
                // The ObservableCollection constructor enumerates the query at once, so an
                // exception from any child is raised inside this try and turns the whole result
                // into the empty collection below. Descendants matches category elements at any
                // depth under childCategories, so grandchildren land in the same flat list. Unlike
                // the root, each child needs an index attribute, because reading Value from a
                // missing attribute throws. A child without media takes the first publication
                // thumbnail of its first list.
                ObservableCollection<Category> childCategories = new ObservableCollection<Category>(
                    from e in xml.Descendants("childCategories").Descendants("category")
                    let displayName = e.Element("displayName").Value
                    let atomLink = GenericDataHelper.ParseAtomLink(e)
                    let publicationLists = GetPublicationLists(e)
                    let thumbnail = e.Element("media") != null ? GenericDataHelper.ParseAtomLink(e.Element("media")).Href : null
                    select new Category
                    {
                        DisplayName = displayName,
                        AtomLink = atomLink,
                        Type = e.Attribute("type").Value.Equals("parent") ? CategoryType.Parent : CategoryType.Sub,
                        Index = int.Parse(e.Attribute("index").Value),
                        Id = e.Attribute("id").Value,
                        PublicationLists = publicationLists,
                        Thumbnail = thumbnail == null ? (publicationLists.Count > 0 && publicationLists[0].PublicationInfos.Count > 0 ? publicationLists[0].PublicationInfos[0].ThumbnailAtomLink.Href : null) : thumbnail,
                    });

 

                return childCategories;
            }
            catch (Exception ex)
            {
            }
            return new ObservableCollection<Category>();
        }

        public static ObservableCollection<MerchandisingAsset> GetMerchandisingAssets(XElement xml)
        {
            try
            {
                // Each merchandisingAsset needs an id attribute. A missing one throws and empties
                // the whole collection. Publication and category are each filled only when the
                // asset holds that element, and stay null otherwise.
                ObservableCollection<MerchandisingAsset> assets = new ObservableCollection<MerchandisingAsset>(
                    from e in xml.Descendants("merchandisingAsset")
                    let id = e.Attribute("id").Value
                    let type = ParseMerchandisingAssetType(e)
                    let publication = ParseMerchandisingAssetPub(e)
                    let category = ParseMerchandisingAssetCat(e)
                    let imageLink = GenericDataHelper.ParseAtomLink(e.Element("image"))
                    select new MerchandisingAsset
                    {
                        Publication = publication,
                        Id = id,
                        ImageAtomLink = imageLink,
                        category = category,
                        Type = type
                    }
                    );
                return assets;
            }
            catch (Exception ex)
            {
            }
            return new ObservableCollection<FenreVo.Model.Shop.MerchandisingAsset>();
        }

        static String ParseMerchandisingAssetType(XElement xml)
        {
            // category is tested before publication, so an asset holding both is typed "category".
            // An asset holding neither gets the empty string.
            if (xml.Descendants("category").Count() > 0)
            {
                return "category";
            }
            else if (xml.Descendants("publication").Count() > 0)
            {
                return "publication";
            }
            return "";
        }

        static Publication ParseMerchandisingAssetPub(XElement xmlTree)
        {
            if (xmlTree.Descendants("publication").Count() > 0)
            {
                XElement element = xmlTree.Element("publication");

                // Reads the first direct publication child, which needs id and type attributes or
                // the call throws.
                return new Publication()
                {

                    Id = element.Attribute("id").Value,
                    Type = element.Attribute("type").Value,
                    AtomLink = GenericDataHelper.ParseAtomLink(element),

                };
            }
            return null;
        }

        static Category ParseMerchandisingAssetCat(XElement xmlTree)
        {
            if (xmlTree.Descendants("category").Count() > 0)
            {
                XElement element = xmlTree.Element("category");

                // Only Id, Type and AtomLink are filled, so this Category has no display name,
                // lists or children.
                return new Category()
                {

                    Id = element.Attribute("id").Value,
                    Type = ParseCategoryType(element),
                    AtomLink = GenericDataHelper.ParseAtomLink(element),

                };
            }
            return null;
        }

        static CategoryType ParseCategoryType(XElement xmlTree)
        {
            // Unlike ParseCategory, which treats everything but "parent" as Sub, this maps "sub"
            // to Sub, "promo" to Promo, and any other value, including "parent", to Parent. A
            // missing type attribute throws.
            if (xmlTree.Attribute("type").Value.Equals("sub"))
            {
                return CategoryType.Sub;
            }
            if (xmlTree.Attribute("type").Value.Equals("promo"))
            {
                return CategoryType.Promo;
            }
            return CategoryType.Parent;

        }

        public static ObservableCollection<PublicationList> GetPublicationLists(XElement xml)
        {
            try
            {
                // Optional attributes get defaults: total and index become 0, and type and
                // displayName become the empty string. A present but non-numeric total or index
                // throws and empties the whole collection.
                ObservableCollection<PublicationList> lists = new ObservableCollection<PublicationList>(
                    from e in xml.Descendants("publicationList")
                    let total = e.Attribute("total") != null ? int.Parse(e.Attribute("total").Value) : 0
                    let type = e.Attribute("type") != null ? e.Attribute("type").Value : ""
                    let index = e.Attribute("index") != null ? int.Parse(e.Attribute("index").Value) : 0
                    let publicationInfo = GetPublications(e)
                    let displayName = e.Element("displayName") != null ? e.Element("displayName").Value : ""
                    select new PublicationList
                    {
                        DisplayName = displayName,
                        Total = total,
                        Type = type,
                        Index = index,
                        PublicationInfos = publicationInfo
                    });



                return lists;
            }
            catch (Exception ex)
            {
            }
            return new ObservableCollection<PublicationList>();
        }

        public static ObservableCollection<CategoryPublicationInfo> GetPublications(XElement xml)
        {
            try
            {
                // The inner query pairs each publication element with its parsed media/thumbnail
                // link, so one parsed link serves both ThumbnailAtomLink and Thumbnail. A
                // publication at any depth without a media element, displayName, id or type
                // throws, and that empties the whole result. Index defaults to 0 when absent. Id
                // and PublicationId both hold the id attribute.
                ObservableCollection<CategoryPublicationInfo> pubs = new ObservableCollection<CategoryPublicationInfo>(from d in (from e in xml.Descendants("publication") select new { e = e, atomLink = GenericDataHelper.ParseAtomLink(e.Element("media").Element("thumbnail")) }) select new CategoryPublicationInfo
                {
                    DisplayName = d.e.Element("displayName").Value,
                    Index = d.e.Attribute("index") != null ? int.Parse(d.e.Attribute("index").Value) : 0,
                    Id = d.e.Attribute("id").Value,
                    PublicationType = d.e.Attribute("type").Value,
                    AtomLink = GenericDataHelper.ParseAtomLink(d.e),
                    PublicationId = d.e.Attribute("id").Value,
                    ThumbnailAtomLink = d.atomLink,
                    Thumbnail = new DisplayableThumbnail(d.atomLink.Href)
                });

                return pubs;

            }
            catch (Exception ex)
            {
            }
            return new ObservableCollection<CategoryPublicationInfo>();
        }
    }
}
