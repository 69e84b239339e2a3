/*
 * Builds one radio menu entry from an XML element and derives the values the menu shows for it.
 * The constructor sorts each node into one of three kinds: subscription info, folder or playable
 * stream. The kind decides which child values are read and which action is assigned. The icon,
 * featuredOpacity, featuredMargin and trashIcon getters then compute their results from those
 * parsed fields and the shared BaseRadioApplication.DarkThemeUI flag.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Media.Playlist;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Controls;

namespace Mirovia.Radio.Pages
{
    public class RadioMenuItem
    {
        /// <summary>
        /// Stays null unless the node is neither a folder nor subscription info and has a streams
        /// child.
        /// </summary>
        public List<BaseRadioApplication.RadioStream> radioStreams;
        /// <summary>
        /// Set through the icon setter, but returned only for items whose action is OPENMENU or
        /// OPENEXTRAMENU.
        /// </summary>
        string _icon;
        
        public string id { get; set; }
        public string title { get; set; }
        public string uri { get; set; }
        public string skip { get; set; }
        public string adallow { get; set; }
        public string formattype { get; set; }
        public string contenttype { get; set; }
        public string uritype { get; set; }
        public string genre { get; set; }
        public string keyword { get; set; }
        public string description { get; set; }
        public string logo { get; set; }
        public string cover { get; set; }
        public bool folder { get; set; }
        public bool isSubInfo { get; set; }
        public string folderPrefix { get; set; }
        public string cost { get; set; }
        public string info { get; set; }
        public string renewaldate { get; set; }
        public string purchasedate { get; set; }
        public string metadataurl { get; set; }
        public string featured { get; set; }
        public string location { get; set; }
        public bool subscribed { get; set; }
        /// <summary>
        /// Action, from xml
        /// </summary>
        public BaseRadioApplication.MiroviaAction action { get; set; }
        
        /// <summary>
        /// The checks run in a fixed order and the first match wins. For example, a featured item
        /// with formattype "http/personal" gets mirovia.menu.png, because the personal check comes
        /// before the featured one.
        /// </summary>
        public string icon
        {
            get
            {
                if (title == "iheartradio")
                    return "/Images/iheartradio.png";
                if (!string.IsNullOrEmpty(_icon) &&
                    (action == BaseRadioApplication.MiroviaAction.OPENMENU || action == BaseRadioApplication.MiroviaAction.OPENEXTRAMENU))
                {
                    return _icon;
                }
                // Folders and subscription entries get an empty path unless the two checks above
                // already matched.
                if (folder || isSubInfo)
                    return "";
                if (formattype == "http/personal")
                    return "/Images/mirovia.menu.png";
                if (featured == "1")
                    return "/Images/menu.play.featured.png";
                if (BaseRadioApplication.DarkThemeUI)
                    return "/Images/menu.play.white.png";
                return "/Images/menu.play.black.png";
            }
            set { _icon = value; }
        }

        /// <summary>
        /// Only the exact text "1" counts as featured. The setter discards its value.
        /// </summary>
        public double featuredOpacity
        {
            get
            {
                if (featured == "1")
                    return 0.3;
                return 0.0;
            }
            set { }
        }

        /// <summary>
        /// A featured item gets a 10-unit top margin. All other items get zero margin.
        /// </summary>
        public Thickness featuredMargin
        {
            get
            {
                if (featured == "1")
                    return new Thickness(0, 10, 0, 0);
                return new Thickness(0, 0, 0, 0);
            }
            set { }
        }

        /// <summary>
        /// Picks the white trash image for the dark theme and the black one otherwise.
        /// </summary>
        public string trashIcon
        {
            get
            {
                if (BaseRadioApplication.DarkThemeUI)
                    return "/Images/trash.white.png";
                return "/Images/trash.black.png";
            }
            set { }
        }

        /// <summary>
        /// folderNode sets the folder flag. However, the presence of a subscribed child takes
        /// precedence over it when the branch is chosen below.
        /// </summary>
        public RadioMenuItem(XElement xe, bool folderNode)
        {
            folder = folderNode;
            id = xe.getValue("id");
            title = xe.getValue("title");

            location = xe.getValue("getloc");
            uri = xe.getValue("uri");
            // Both d[0] and d[1] are read, so when Location is set it needs at least two entries.
            double[] d = BaseRadioApplication.Location;
            if (location == "1" && d != null)
            {
                // The coordinates are appended with "&", so this assumes the uri already carries a
                // query string; an empty uri gets "&lat=..." alone. The numbers are formatted with
                // the invariant culture, so the decimal separator is always a dot.
                uri += string.Format(System.Globalization.CultureInfo.InvariantCulture, "&lat={0}&long={1}", d[0], d[1]);
            }

            description = xe.getValue("description");
            logo = xe.getValue("logo");
            cover = xe.getValue("cover");
            metadataurl = xe.getValue("metadatauri");
            // The element's presence alone marks the node as subscription info. subscribed becomes
            // true only when its text is "true", compared ignoring case.
            if (xe.Element("subscribed") != null)
            {
                isSubInfo = true;
                string sub = xe.getValue("subscribed");
                if (String.Compare(sub, "true", StringComparison.CurrentCultureIgnoreCase) == 0)
                    subscribed = true;
            }
            // This branch assigns no action, so action keeps its default enum value for
            // subscription entries.
            if (isSubInfo)
            {
                cost = xe.getValue("cost");
                info = xe.getValue("info");
                purchasedate = xe.getValue("purdate");
                renewaldate = xe.getValue("rendate");
            }
            else if (!folder)
            {
                skip = xe.getValue("skip");
                adallow = xe.getValue("adallow");
                formattype = xe.getValue("formattype");
                uritype = xe.getValue("uritype");
                genre = xe.getValue("genre");
                keyword = xe.getValue("keyword");
                featured = xe.getValue("featured");
                // menu item for genre, personal
                if (formattype.ToLower().Contains("personal"))
                {
                    action = BaseRadioApplication.MiroviaAction.PLAYPERSONAL;
                }
                else
                {
                    action = BaseRadioApplication.MiroviaAction.PLAYGENRE;
                }
                XElement streams = xe.Element("streams");
                if (streams != null)
                {
                    radioStreams = new List<BaseRadioApplication.RadioStream>();
                    foreach (XElement stream in streams.Elements("stream"))
                    {
                        string streamUri = stream.getValue("uri");
                        // Int32.Parse throws on score text that is not a valid integer. One bad
                        // stream entry therefore stops the whole item from being built.
                        int hq = Int32.Parse(stream.getValue("pscorehi"));
                        int lq = Int32.Parse(stream.getValue("pscorelow"));
                        BaseRadioApplication.RadioStream rs = new BaseRadioApplication.RadioStream(streamUri, hq, lq);
                        radioStreams.Add(rs);
                    }
                }
            }
            else
            {
                // Folder nodes open a submenu, which also makes a custom _icon visible through the
                // icon getter.
                action = BaseRadioApplication.MiroviaAction.OPENMENU;
            }
        }
        /// <summary>
        /// Creates an empty folder entry. Its title is "" and _icon is null, so the icon getter
        /// reaches the folder check and returns an empty path.
        /// </summary>
        public RadioMenuItem()
        {
            title = "";
            folder = true;
        }
    }
}
