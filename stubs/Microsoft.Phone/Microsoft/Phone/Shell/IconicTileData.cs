// Stands in for the phone's Microsoft.Phone.Shell.IconicTileData (Microsoft.Phone.dll): built from its
// properties or from a tile's notification XML (the wp:Tile element's children).
using System;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace Microsoft.Phone.Shell
{
    public class IconicTileData : ShellTileData
    {
        public IconicTileData()
        {
        }

        public IconicTileData(string xml)
        {
            XElement tile = XDocument.Parse(xml).Descendants().First(e => e.Name.LocalName == "Tile");
            foreach (XElement field in tile.Elements())
            {
                string value = field.Value.Trim();
                switch (field.Name.LocalName)
                {
                    case "Title": Title = value; break;
                    case "Count": Count = value.Length == 0 ? (int?)null : int.Parse(value); break;
                    case "IconImage": IconImage = new Uri(value, UriKind.RelativeOrAbsolute); break;
                    case "SmallIconImage": SmallIconImage = new Uri(value, UriKind.RelativeOrAbsolute); break;
                    case "WideContent1": WideContent1 = value; break;
                    case "WideContent2": WideContent2 = value; break;
                    case "WideContent3": WideContent3 = value; break;
                    case "BackgroundColor": BackgroundColorText = value; break;
                }
            }
        }

        public int? Count { get; set; }

        public Uri IconImage { get; set; }

        public Uri SmallIconImage { get; set; }

        public string WideContent1 { get; set; }

        public string WideContent2 { get; set; }

        public string WideContent3 { get; set; }

        // The background colour as the XML gives it (#AARRGGBB).
        internal string BackgroundColorText { get; set; }

        internal override void Describe(StringBuilder text)
        {
            base.Describe(text);
            Field(text, "Count", Count);
            Field(text, "IconImage", IconImage);
            Field(text, "SmallIconImage", SmallIconImage);
            Field(text, "WideContent1", WideContent1);
            Field(text, "WideContent2", WideContent2);
            Field(text, "WideContent3", WideContent3);
            Field(text, "BackgroundColor", BackgroundColorText);
        }
    }
}
