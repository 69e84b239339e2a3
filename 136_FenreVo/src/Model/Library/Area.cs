/*
 * Describes a rectangular region on a page: its coordinates, links, the kind of content it opens,
 * an optional page-load effect and a control. Static converters turn attribute text into AreaType,
 * PageLoadEffectType and a Rect. HitTest checks a point against Coords, and Execute raises the
 * Excuted event. Relative links resolve against IssueDirectory.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using Windows.Foundation;
using System.IO;
using Rect = System.Windows.Rect;
using Point = Windows.Foundation.Point;

namespace FenreVo.Model.Library
{
    /// <summary>
    /// None is what ConvertToPageLoadEffectType returns for null or unrecognized text.
    /// </summary>
    public enum PageLoadEffectType{
        None,
        Inline,
        WhiteBallGlow,
        BlueGlow,
        LightweightRect
    }

    /// <summary>
    /// Area type
    /// </summary>
    public class Area
    {
        public Rect Coords { get; internal set; }

        public String Href { get; internal set; }

        public String OfflineHref { get; internal set; }

        public String IssueDirectory { get; internal set; }

        public AreaType Type { get; internal set; }
        
        public PageLoadEffectType OnPageLoadEffect { get; internal set; }

        public Control Control { get; internal set; }

        /// <summary>
        /// Raised at the end of Execute for every area type, with this area as sender and
        /// EventArgs.Empty.
        /// </summary>
        public event EventHandler Excuted;

        public String Img { get; internal set; }

        /// <summary>
        /// Maps a type string to AreaType by exact, case-sensitive comparison: folio, text/html,
        /// two MP4 video spellings and three audio types. Anything else becomes Unknown. A null
        /// value throws, because Equals is called on it.
        /// </summary>
        public static AreaType ConvertToAreaType(String value)
        {
            if (value.Equals("folio"))
            {
                return AreaType.Folio;
            }
            else if (value.Equals("text/html"))
            {
                return AreaType.Html;
            }
            else if (value.Equals("video/mp4") || value.Equals("video/x-mp4"))
            {
                return AreaType.Video;
            }
            else if (value.Equals("audio/mp3") || value.Equals("audio/aac") || value.Equals("audio/mp4"))
            {
                return AreaType.Audio;
            }

            return AreaType.Unknown;
        }

        /// <summary>
        /// Unlike ConvertToAreaType, this checks for null first and returns None. Other unmatched
        /// text, including a different letter case, also gives None.
        /// </summary>
        public static PageLoadEffectType ConvertToPageLoadEffectType(String value)
        {
            if (value == null)
            {
                return PageLoadEffectType.None;
            }
            else if (value.Equals("WhiteBallGlow"))
            {
                return PageLoadEffectType.WhiteBallGlow;
            }
            else if (value.Equals("BlueGlow"))
            {
                return PageLoadEffectType.BlueGlow;
            }
            else if (value.Equals("LightweightRect"))
            {
                return PageLoadEffectType.LightweightRect;
            }
            else if (value.Equals("Inline"))
            {
                return PageLoadEffectType.Inline;
            }

            return PageLoadEffectType.None;
        }

        /// <summary>
        /// Expects comma-separated x,y,width,height parsed with the invariant culture, so
        /// "10.5,20,300,150" yields X 10.5, Y 20, Width 300 and Height 150. Fewer than four parts
        /// throws IndexOutOfRangeException, and parts beyond the fourth are ignored.
        /// </summary>
        public static Rect ConvertToCoordsRect(String coords)
        {
            var v = coords.Split(',');
            Rect rect = new Rect
            {
                X = Convert.ToDouble(v[0], System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                Y = Convert.ToDouble(v[1], System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                Width = Convert.ToDouble(v[2], System.Globalization.CultureInfo.InvariantCulture.NumberFormat),
                Height = Convert.ToDouble(v[3], System.Globalization.CultureInfo.InvariantCulture.NumberFormat)
            };

            return rect;
        }

        /// <summary>
        /// Edges are inclusive. With Coords 0,0,100,50, the point (100,50) hits and (100.1,50) does
        /// not.
        /// </summary>
        public bool HitTest(Point point)
        {
            Rect rect = Coords;

            if (point.X >= rect.Left && point.X <= rect.Right && point.Y >= rect.Top && point.Y <= rect.Bottom)
                return true;
            else
                return false;
        }

        public void Execute()
        {
            switch (Type)
            {
                case AreaType.Folio:
                    break;

                case AreaType.Html:
                    break;

                case AreaType.Video:
                    break;

                case AreaType.Audio:
                    break;
            }

            // The sender is this area, so one handler can serve many areas and tell them apart.
            if (Excuted != null)
            {
                Excuted(this, EventArgs.Empty);
            }
        }

        public Uri GetUriFromHref(String href){
            if (href.StartsWith("http://") || href.StartsWith("mailto:"))
                return new Uri(href);
            else
                return new Uri(Path.Combine(IssueDirectory, href));
        }
    }
}
