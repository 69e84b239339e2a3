/*
 * Turns a publication XML message into a Publication object, filling in its offer, its current
 * issue and a list of other issues. Parse reads the required parts directly and wraps each
 * optional part (tagline, description, language, country) in its own try block, so a missing
 * optional part only leaves that property unset. An exception while reading a required part,
 * including one raised by the issue helpers, makes Parse return null instead of propagating.
 * ParseDetailedExcerptIssueInfo handles both the current issue and each entry under otherIssues,
 * so both get the same date, title and price handling.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Runtime.Serialization.Json;
using System.Threading.Tasks;
using FenreVo.Util;
using FenreVo.Model.Explore;
using FenreVo.Model.Shop;
using FenreVo.Model.Shared;
using FenreVo.Model.EarlyAccess;
using FenreVo.Services.Data;

namespace FenreVo.Services
{
    public class PublicationDataHelper
    {
        /// <summary>
        /// Parses XML message string
        /// </summary>
        public static async Task<Publication> Parse(string content)
        {
            try
            {
                XElement xmlTree = XElement.Parse(content);
                XNamespace atom = "http://www.w3.org/2005/Atom";

                // The type and id attributes and the displayName element are required; if any is
                // missing the access throws and the outer catch returns null.
                Publication publication = new Publication
                {
                    Type = xmlTree.Attribute("type").Value,
                    Id = xmlTree.Attribute("id").Value,
                    AtomLink = GenericDataHelper.ParseAtomLink(xmlTree),
                    DisplayName = xmlTree.Element("displayName").Value
                };

                try
                {
                    XElement tagline= xmlTree.Element("tagline");
                    if(tagline != null)
                        publication.Tagline = tagline.Value;
                }
                catch { /* no tagline */}
                try
                {
                    XElement description = xmlTree.Element("description");
                    if(description!=null)
                        publication.Description = description.Value;
                }
                catch { /* no description */ }

                try
                {
                    // A missing language element makes the chained Element calls throw, which the
                    // catch absorbs, leaving Language unset rather than half-filled.
                    publication.Language = new Language {  Name = xmlTree.Element("language").Element("name").Value,
                                                                 ISOCode = xmlTree.Element("language").Element("ISOCode").Value
                                                            };
                }
                catch { /*no language */ }

                try
                {
                    publication.Country = new Country { FlagIconAtomLink = GenericDataHelper.ParseAtomLink(xmlTree.Element("country")),
                                                            Name = xmlTree.Element("country").Element("name").Value,
                                                            ISOCode = xmlTree.Element("country").Element("ISOCode").Value
                                                            };
                }
                catch { /*no country */ }

                // Both the thumbnail and the cover image are required; a missing media element
                // throws here and the whole publication becomes null.
                publication.ThumbnailAtomLink = GenericDataHelper.ParseAtomLink(xmlTree.Element("media").Element("thumbnail"));
                publication.Thumbnail = new DisplayableThumbnail(publication.ThumbnailAtomLink.Href);

                publication.CoverImageAtomLink = GenericDataHelper.ParseAtomLink(xmlTree.Element("media").Element("coverImage"));
                publication.CoverImage = new DisplayableThumbnail(publication.CoverImageAtomLink.Href);

                // A missing or incomplete offer does not fail the publication, because ParseOffer
                // catches its own errors and returns null.
                publication.Offer = ParseOffer(xmlTree.Element("offer"));

                // Unlike offer, a missing issue element does fail the publication: the helper
                // throws on a null element and the outer catch returns null.
                publication.DetailedExcerptIssueInfo = ParseDetailedExcerptIssueInfo(xmlTree.Element("issue"));

                publication.OtherIssuesAtomLink = GenericDataHelper.ParseAtomLink(xmlTree.Element("otherIssues"));
                // A missing otherIssues element also makes the whole publication null, since
                // ParseOtherIssues throws on a null element.
                publication.OtherIssueInfos = ParseOtherIssues(xmlTree.Element("otherIssues"));

                return publication;
            }
            catch (Exception ) { }
            return null;
        }

        private static List<DetailedExcerptIssueInfo> ParseOtherIssues(XElement xml)
        {       
           // Descendants finds issue elements at any depth, not only direct children. Each one
           // passes the name check in ParseDetailedExcerptIssueInfo, so no null entries appear in
           // this list.
           return (from e in xml.Descendants("issue")
                    select ParseDetailedExcerptIssueInfo(e)).ToList();
        }

        private static DetailedExcerptIssueInfo ParseDetailedExcerptIssueInfo(XElement xml)
        {
            // Returns null for an element with any other name. A null element throws here, and
            // that exception goes up to the caller.
            if (xml.Name.LocalName.Equals("issue"))
            {
                // Each date part comes from the first matching descendant and becomes 0 when
                // absent. A non-numeric value throws a FormatException that this method does not
                // catch.
                int year = xml.Descendants("year").FirstOrDefault() != null ? int.Parse(xml.Descendants("year").First().Value) : 0;
                int month = xml.Descendants("month").FirstOrDefault() != null ? int.Parse(xml.Descendants("month").First().Value) : 0;
                int day = xml.Descendants("day").FirstOrDefault() != null? int.Parse(xml.Descendants("day").First().Value) : 0;
                string title = xml.Element("title").Value;

                DetailedExcerptIssueInfo detailedExcerptIssueInfo = new DetailedExcerptIssueInfo()
                {
                    Id = xml.Attribute("id").Value,
                    AtomLink = GenericDataHelper.ParseAtomLink(xml),
                    CoverDateYear = year,
                    CoverDateMonth = month,
                    CoverDateDay = day,
                    Title = title.ToUpper().Replace("-", " "),
                    DisplayedDate = Utils.ConvertIssueTitleForBackIssues(year, month, day),
                    IssueDate = xml.Element("issueDate").Value
                    };

                try
                {
                    // The thumbnail link is read from the media element itself, not from a
                    // thumbnail child; any failure leaves both thumbnail properties unset.
                    detailedExcerptIssueInfo.ThumbnailAtomLink = GenericDataHelper.ParseAtomLink(xml.Element("media"));
                    detailedExcerptIssueInfo.Thumbnail = new DisplayableThumbnail(detailedExcerptIssueInfo.ThumbnailAtomLink.Href);
                }
                catch 
                {
                  //return issue without thumbnail
                }
                
                try
                {
                    XElement priceXml = xml.Element("price");
                    if (priceXml != null)
                    {
                        // Invariant culture means "4.99" parses as 4.99 on any device locale. If
                        // the price fails to parse, FormattedPrice and CurrencyCode below are
                        // skipped too, because they share this try block.
                        detailedExcerptIssueInfo.Price = Convert.ToDouble(priceXml.Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat);
                    }

                    XElement formattedPriceXml = xml.Element("formattedPrice");
                    if (formattedPriceXml != null)
                    {
                        detailedExcerptIssueInfo.FormattedPrice = formattedPriceXml.Value;
                    }

                    XElement currencyCodeXml = xml.Element("currencyCode");
                    if (currencyCodeXml != null)
                    {
                        detailedExcerptIssueInfo.CurrencyCode = currencyCodeXml.Value;
                    }
                }
                catch
                {
                }

                return detailedExcerptIssueInfo;
            }
            return null;
        }

        /// <summary>
        /// Every child element is required and must convert. A missing element, a bad number, a
        /// boolean other than "true" or "false", or a null argument all give null.
        /// </summary>
        private static Offer ParseOffer(XElement xElement)
        {
            try
            {
                if (xElement.Name.LocalName.Equals("offer"))
                {
                    Offer offer = new Offer
                    {
                        Id = xElement.Attribute("id").Value,
                        AllowsAutoRenew = Convert.ToBoolean(xElement.Element("allowsAutoRenew").Value),
                        NumberOfIssues = Convert.ToInt32(xElement.Element("numberOfIssues").Value),
                        IsBundle = Convert.ToBoolean(xElement.Element("isBundle").Value),
                        IsFree = Convert.ToBoolean(xElement.Element("isFree").Value),
                        Price = Convert.ToDouble(xElement.Element("price").Value, System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                        FormattedPrice = xElement.Element("formattedPrice").Value,
                        IsOnSale = Convert.ToBoolean(xElement.Element("isOnSale").Value),
                        CurrencyCode = xElement.Element("currencyCode").Value,
                    };
                    return offer;
                }
            }
            catch (Exception )
            {
            }
            return null;
        }

        private static List<PaymentType> ParsePaymentTypes(XElement xml)
        {
            // Index must be an integer attribute and name must exist for every paymentType
            // element, or the whole query throws.
            return (from e in xml.Descendants("paymentType")
                    select new PaymentType
                    {
                        Id = e.Attribute("id").Value,
                        Index = Convert.ToInt32(e.Attribute("index").Value),
                        LogoAtomLink = GenericDataHelper.ParseAtomLink(e.Element("logo")),
                        Name = e.Element("name").Value
                    }).ToList();
        }
    }
}
