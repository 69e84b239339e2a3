/*
 * Turns an XML ad response into an AdDefinition. Deserialize finds the first ad element and
 * requires a recognised type attribute. It then walks every later element in the document, filling
 * the definition from known element names. Pixel and image blocks go to helper readers over a
 * subtree. Unknown elements are logged and stepped into rather than rejected.
 */
namespace velneNex.Umbrella.Utilities.Ads.Providers
{
    using velneNex.Umbrella.Logging;
    using velneNex.Umbrella.Services.Diagnostics;
    using velneNex.Umbrella.Utilities.Core.Ads.Entity;
    using velneNex.Umbrella.Web.Query;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;

    internal static class AdMarvelDeserializer
    {
        private static readonly ILog Log = LogManager.GetLogger("AdMarvelDeserializer");

        public static IQueryEntity<AdDefinition> DeserializeAdDefinition(this IQuery query)
        {
            return query
                .Select(response => Deserialize(response.Stream))
                .AsQueryEntity(query);
        }

        public static AdDefinition Deserialize(Stream stream)
        {
            using (Performance.Measure("AdMarvelDeserializer.Deserialize()"))
            using (var reader = XmlReader.Create(stream))
            {
                // ReadToFollowing stops on the first ad element at any depth, and a response
                // without one is rejected.
                if (!reader.ReadToFollowing("ad"))
                {
                    throw new FormatException("XML for response not formatted properly. 'ad' element missing.");
                }


                var ad = new AdDefinition();
                // The type is read while the reader sits on the attribute. The loop below treats
                // that attribute node as a non-element and reads on into the content.
                if (reader.MoveToAttribute("type"))
                {
                    ad.Type = ReadType(reader.ReadContentAsString());
                }

                // ReadType maps unrecognised values to None, so type="banner" is rejected here.
                if (ad.Type == AdType.None)
                {
                    throw new FormatException("XML for response doesn't contain a 'type' attribute.");
                }

                // The loop runs to the end of the whole document, not just the ad element. Every
                // branch must advance the reader, or the loop would never end.
                while (!reader.EOF)
                {
                    if (reader.NodeType != XmlNodeType.Element)
                    {
                        reader.Read();
                        continue;
                    }

                    switch (reader.Name)
                    {
                        case "errorCode":
                        case "errorReason":
                            reader.Skip();
                            break;
                        case "clickurl":
                            // ReadElementContentAsString consumes the element through its end tag,
                            // so these branches need no extra Read.
                            ad.ClickUrl = reader.ReadElementContentAsString();
                            break;
                        case "xhtml":
                            ad.Content = reader.ReadElementContentAsString();
                            break;
                        case "text":
                            ad.LiteralContent = reader.ReadElementContentAsString();
                            break;
                        case "pixels":
                            // The helper gets a subtree reader so it cannot run past this element.
                            // Closing the subtree reader leaves the outer reader on the element's
                            // end tag, which the Read below steps over.
                            using (var pixelsReader = reader.ReadSubtree())
                            {
                                // ToArray runs the lazy iterator while the subtree reader is still
                                // open.
                                ad.Pixels = ReadPixels(pixelsReader).ToArray();
                            }
                            reader.Read();
                            break;
                        case "image":
                            using (var imageReader = reader.ReadSubtree())
                            {
                                ad.Image = ReadImage(imageReader);
                            }
                            reader.Read();
                            break;
                        default:
                            // The reader moves into the unknown element's children, and this same
                            // loop then handles them.
                            Log.ErrorFormat("Unknown node name {0}", reader.Name);
                            reader.Read();
                            break;
                    }
                }
                return ad;
            }
        }

        private static AdType ReadType(string type)
        {
            // Lower-casing makes the match case-insensitive, so "XHTML" and "xhtml" both give Web.
            type = type.ToLowerInvariant();
            switch (type)
            {
                case "text":
                    return AdType.Literal;
                case "image":
                    return AdType.Image;
                case "xhtml":
                    return AdType.Web;
                case "error":
                    return AdType.Error;
                default:
                    return AdType.None;
            }
        }

        /// <summary>
        /// Lazily yields the text of each pixel element in order. The first Read moves the fresh
        /// subtree reader onto its first node.
        /// </summary>
        private static IEnumerable<string> ReadPixels(XmlReader reader)
        {
            reader.Read();
            while (!reader.EOF)
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }

                switch (reader.Name)
                {
                    case "pixel":
                        yield return reader.ReadElementContentAsString();
                        break;
                    default:
                        Log.ErrorFormat("Unknown PIXEL node name {0}", reader.Name);
                        reader.Read();
                        break;
                }
            }
        }

        /// <summary>
        /// Width and height must parse as integers, or ReadElementContentAsInt throws and ends the
        /// whole deserialization. Elements that are absent leave their AdImage property unset.
        /// </summary>
        private static AdImage ReadImage(XmlReader reader)
        {
            reader.Read();
            var image = new AdImage();
            while (!reader.EOF)
            {
                if (reader.NodeType != XmlNodeType.Element)
                {
                    reader.Read();
                    continue;
                }

                switch (reader.Name)
                {
                    case "url":
                        image.Uri = reader.ReadElementContentAsString();
                        break;
                    case "alt":
                        image.AlternateText = reader.ReadElementContentAsString();
                        break;
                    case "width":
                        image.Width = reader.ReadElementContentAsInt();
                        break;
                    case "height":
                        image.Height = reader.ReadElementContentAsInt();
                        break;
                    default:
                        Log.ErrorFormat("Unknown IMAGE node name {0}", reader.Name);
                        reader.Read();
                        break;
                }
            }
            return image;
        }
    }
}
