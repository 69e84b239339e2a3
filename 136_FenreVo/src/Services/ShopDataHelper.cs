/*
 * Builds a Shop from shop XML, given either as a string or as a file path. Both entry points load
 * the tree and share Parse, and neither catches errors. Parse only builds a shop when the first
 * status element reads "1". Category parsing and the publication-list and merchandising parts are
 * handed to CategoryDataHelper.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using FenreVo.Model.Entitlements;
using FenreVo.Model.Explore;
using FenreVo.Model.Shop;
using FenreVo.Model.Shared;
using System.Xml.Linq;
using FenreVo.Exceptions;

namespace FenreVo.Services
{
    public class ShopDataHelper
    {
        public static Shop ParseShopContent(string exploreContent)
        {
            try
            {
                XElement xmlTree = XElement.Parse(exploreContent);
                return Parse(xmlTree);             
            }
            catch (Exception)
            {
                throw;
            }
        }

        public static Shop ParseShopFile(string filePath)
        { 
            try
            {
                // XElement.Load reads from the path, so file-access errors also reach the caller.
                XElement xmlTree = XElement.Load(filePath);
                Shop shop = Parse(xmlTree);               
                return shop;
            }
            catch (Exception)
            {
                throw;
            }
        }
        
        private static Shop Parse(XElement xmlTree)
        {
            XElement status = xmlTree.Descendants("status").FirstOrDefault();
            // A missing status element, or any value other than "1", gives null rather than an
            // exception.
            if (status != null && status.Value.Equals("1"))
            {
                Shop shop = new Shop
                {
                    ChildCategories = new ObservableCollection<Category>((from ec in (from e in xmlTree.Element("shop").Element("childCategories").Descendants("category")
                                                                                      select new { element = e, category = CategoryDataHelper.ParseCategory(e) })
                                                                         select ec.category)),
                    PromotionalCategories = new ObservableCollection<Category>((from ec in (from e in xmlTree.Element("shop").Element("promotionalCategories").Descendants("category")
                                                                                            select new { element = e, category = CategoryDataHelper.ParseCategory(e) })
                                                                         select ec.category)),
                    PublicationLists =  CategoryDataHelper.GetPublicationLists(xmlTree),
                    MerchandisingAssets = CategoryDataHelper.GetMerchandisingAssets(xmlTree)
                };
                return shop;
            }
            return null;
        }
    }
}
