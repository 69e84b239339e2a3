/*
 * Turns table rows into pinned Start screen tiles. Setting Data reads each row into this control's
 * fields, by fixed column position when no templates are set or by column name from the row's
 * template. It then copies those fields into a fresh instance and calls createSecondarytile on it.
 * That instance draws a 173×173 front grid, and once the front image (or its fallback) loads, it
 * saves the rendering as a JPEG in isolated storage and builds the back grid the same way. When
 * the back image loads or fails, it creates a new tile or updates the one whose link carries the
 * same Id, so the order of steps is set by image callbacks rather than by the Data setter.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;
using System.IO;
using System.IO.IsolatedStorage;
using com.prirovel.client.luaj;
using System.Windows.Resources;
using System.Collections.Generic;
using Microsoft.Phone.Shell;

namespace dorledex.CustomControls
{
    public partial class ElranexPinToStart : CustomBase
    {
        #region "ElranexPinToStart Unique Properties"
        string _title = "";
        public string Title { get { return _title; } set { _title = value; } }

        string _info = "Front Info";
        public string Info { get { return _info; } set { _info = value; } }

        int _count = 0;
        public int Count { get { return _count; } set { _count = value; } }

        string _backgroundImage = "";
        public string BackgroundImage { get { return _backgroundImage; } set { _backgroundImage = value; } }

        string _backTitle = "";
        public string BackTitle { get { return _backTitle; } set { _backTitle = value; } }

        string _backContent = "";
        public string BackContent { get { return _backContent; } set { _backContent = value; } }

        string _backBackgroundImage = "";
        public string BackBackgroundImage { get { return _backBackgroundImage; } set { _backBackgroundImage = value; } }

        string _deepLinkUrl = "";
        public string DeepLinkUrl { get { return _deepLinkUrl; } set { _deepLinkUrl = value; } }

        SolidColorBrush backgroundBrushWhite;
        SolidColorBrush backgroundBrushPink;
        SolidColorBrush backgroundBrushGray;
        SolidColorBrush backgroundBrushGreen;
        SolidColorBrush backgroundBrushBlue;
        List<Brush> backGroundBrushes;

        /// <summary>
        /// Defaults to the phone's accent brush; a color column replaces it with a brush parsed
        /// from an "A,R,G,B" string.
        /// </summary>
        SolidColorBrush _backgroundColor = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];
        public SolidColorBrush BackgroundColor { get { return _backgroundColor; } set { _backgroundColor = value; } }

        SolidColorBrush _titleBackgroundColor = (SolidColorBrush)Application.Current.Resources["PhoneAccentBrush"];
        public SolidColorBrush TitleBackgroundColor { get { return _titleBackgroundColor; } set { _titleBackgroundColor = value; } }

        /// <summary>
        /// Front image used when the background image fails to load; a row whose value for it is
        /// empty keeps the current path.
        /// </summary>
        string _defaultImage = "/skins/Default_Tile_Front_Image.png";
        public string DefaultImage { get { return _defaultImage; } set { _defaultImage = value; } }

        string _defaultBackImage = "/skins/Default_Tile_Back_Image.png";
        public string DefaultBackImage { get { return _defaultBackImage; } set { _defaultBackImage = value; } }

        /// <summary>
        /// When true, the bottom strip of the front shows a fixed live-channel image instead of the
        /// title text.
        /// </summary>
        bool _live =false;
        public bool Live { get { return _live; } set { _live = value; } }

        /// <summary>
        /// When empty, the pin step takes the tile's Id from the query part of DeepLinkUrl instead.
        /// </summary>
        string _id = "";
        public string Id { get { return _id; } set { _id = value; } }

        string _deepLinkParms = "";
        public string DeepLinkParms { get { return _deepLinkParms; } set { _deepLinkParms = value; } }

        #endregion
        
        #region "ElranexPinToStart Custom Properties & Constructor"
        /// <summary>
        /// Builds a white brush and a list of four brushes in the order pink, gray, green, blue.
        /// </summary>
        public ElranexPinToStart()
        {
            InitializeComponent();
            backgroundBrushWhite = new SolidColorBrush(Colors.White);
            backgroundBrushPink = new SolidColorBrush(new Color { R = 232, G = 22, B = 139, A = 255 });
            backgroundBrushGray = new SolidColorBrush(new Color { R = 65, G = 64, B = 66, A = 255 });
            backgroundBrushGreen = new SolidColorBrush(new Color { R = 142, G = 196, B = 73, A = 255 });
            backgroundBrushBlue = new SolidColorBrush(new Color { R = 21, G = 141, B = 166, A = 255 });
            backGroundBrushes = new System.Collections.Generic.List<Brush>();
            backGroundBrushes.Add(backgroundBrushPink);
            backGroundBrushes.Add(backgroundBrushGray);
            backGroundBrushes.Add(backgroundBrushGreen);
            backGroundBrushes.Add(backgroundBrushBlue);
        }
        #endregion
        #region "ElranexPinToStart CustomBase Methods"
        #region "Various properties/Methods"

        /// <summary>
        /// Column descriptions of the current row's template; a column's position in this array is
        /// the index passed to valueAt.
        /// </summary>
        private SysUINamedAttributeID[] attributes;
        private int i;
        private int j;

        private IDictionary<string, IElranexTableTemplate> templates;
        /// <summary>
        /// Must be set before Data for columns to be read by name; while it is null, Data falls
        /// back to fixed column positions.
        /// </summary>
        override public IDictionary<string, IElranexTableTemplate> Templates
        {
            set
            {
                templates = value;
            }
        }

        private IElranexTableRow[] rows;
        /// <summary>
        /// Reading and pinning both happen inside this setter, so each assignment pins one tile per
        /// row. Before each row only the title, images, count, back text and link are cleared;
        /// colors, default images, Live, Id and DeepLinkParms keep the previous row's value when
        /// the next row leaves them null.
        /// </summary>
        public override IElranexTableRow[] Data
        {
            set
            {
                rows = value;
                
                if (templates == null)
                {
                    foreach (IElranexTableRow r in rows)
                    {

                        _title = "";
                        _backgroundImage = "";
                        _count = 0;
                        _backTitle = "";
                        _backContent = "";
                        _backBackgroundImage = "";
                        _deepLinkUrl = "";
                        // Fixed layout: 0 title, 1 background image, 2 count, 3 back title, 4 back
                        // content, 5 back image, 6 link, 7 background color, 8 title color, 9 and
                        // 10 default images, 11 live flag, 12 id, 13 link parameters.
                        if (r.valueAt(0) != null)
                        {
                            _title = r.valueAt(0).ToString();
                        }
                        if (r.valueAt(1) != null)
                        {
                            _backgroundImage = r.valueAt(1).ToString();
                        }
                        if (r.valueAt(2) != null && r.valueAt(2) != "")
                        {
                            // Convert.ToInt32 throws FormatException for text that is not a whole
                            // number, which ends the loop for this row and all later rows.
                            _count = Convert.ToInt32(r.valueAt(2).ToString());
                        }
                        if (r.valueAt(3) != null)
                        {
                            _backTitle = r.valueAt(3).ToString();
                        }
                        if (r.valueAt(4) != null)
                        {
                            _backContent = r.valueAt(4).ToString();
                        }
                        if (r.valueAt(5) != null)
                        {
                            _backBackgroundImage = r.valueAt(5).ToString();
                        }
                        if (r.valueAt(6) != null)
                        {
                            _deepLinkUrl = r.valueAt(6).ToString();
                        }
                        if (r.valueAt(7) != null)
                        {
                            _backgroundColor = convertColorToBrush(r.valueAt(7).ToString());
                        }
                        if (r.valueAt(8) != null)
                        {
                            _titleBackgroundColor = convertColorToBrush(r.valueAt(8).ToString());
                        }
                        if (r.valueAt(9) != null && r.valueAt(9) != "")
                        {
                            _defaultImage = r.valueAt(9).ToString();
                        }
                        if (r.valueAt(10) != null && r.valueAt(10) != "")
                        {
                            _defaultBackImage = r.valueAt(10).ToString();
                        }
                        if (r.valueAt(11) != null)
                        {
                            // The value must be a boxed bool; any other type throws
                            // InvalidCastException.
                            _live = (bool)r.valueAt(11);
                        }
                        if (r.valueAt(12) != null)
                        {
                            _id = r.valueAt(12).ToString();
                        }
                        if (r.valueAt(13) != null)
                        {
                            _deepLinkParms = r.valueAt(13).ToString();
                        }
                        // Each row builds and pins its own tile from its own copy of the row's
                        // values, so a table of several rows pins several tiles in turn.
                        rowTile().createSecondarytile();

                    }
                    return;
                }


                // A templates dictionary without a "default" entry throws KeyNotFoundException
                // here before any row is read; the value is then replaced by each row's own
                // template.
                attributes = templates["default"].columns();

                foreach (IElranexTableRow r in rows)
                {
                    String template = r.template();
                    // The row names its template, whose column list maps each position to a
                    // property name; an unknown template name throws KeyNotFoundException.
                    attributes = templates[template].columns();

                    _title = "";
                    _backgroundImage = "";
                    _count = 0;
                    _backTitle = "";
                    _backContent = "";
                    _backBackgroundImage = "";
                    _deepLinkUrl = "";

                    i = 0;
                    foreach (SysUINamedAttributeID a in attributes)
                    {
                        // Names are matched exactly and case-sensitively; a column with any other
                        // name is skipped but still advances i, so positions stay aligned with
                        // valueAt.
                        if (a.Name == "Title" && r.valueAt(i) != null)
                        {
                            Title = r.valueAt(i).ToString();
                            
                        }
                        else if (a.Name == "BackgroundImage" && r.valueAt(i) != null)
                        {
                            _backgroundImage = r.valueAt(i).ToString();
                        }
                        else if (a.Name == "Count" && r.valueAt(i) != null)
                        {
                            if (r.valueAt(i) != null && r.valueAt(i) != "")
                            {
                                _count = Convert.ToInt32(r.valueAt(i).ToString());
                            }
                        }
                        else if (a.Name == "BackTitle" && r.valueAt(i) != null)
                        {
                            _backTitle = r.valueAt(i).ToString();
                        }
                        else if (a.Name == "BackContent" && r.valueAt(i) != null)
                        {
                            _backContent = r.valueAt(i).ToString();
                        }
                        else if (a.Name == "BackBackgroundImage" && r.valueAt(i) != null)
                        {
                            _backBackgroundImage = r.valueAt(i).ToString();

                        }
                        else if (a.Name == "DeepLinkUrl" && r.valueAt(i) != null)
                        {
                            _deepLinkUrl = r.valueAt(i).ToString();
                        }
                        else if (a.Name == "BackgroundColor" && r.valueAt(i) != null)
                        {
                            _backgroundColor = convertColorToBrush(r.valueAt(i).ToString());
                        }
                        else if (a.Name == "TitleBackgroundColor" && r.valueAt(i) != null)
                        {
                            _titleBackgroundColor = convertColorToBrush(r.valueAt(i).ToString());
                        }
                        else if (a.Name == "DefaultImage" && r.valueAt(i) != null)
                        {
                            _defaultImage = r.valueAt(i).ToString();
                        }
                        else if (a.Name == "DefaultBackImage" && r.valueAt(i) != null)
                        {
                            _defaultBackImage = r.valueAt(i).ToString();
                        }
                        else if (a.Name == "Live" && r.valueAt(i) != null && (r.valueAt(i)).ToString() != "template")
                        {
                            // A Live value whose text is "template" is skipped and the previous
                            // value kept; any other value that is not a bool throws on this cast.
                            _live = (bool)r.valueAt(i);
                        }
                        else if (a.Name == "ID" && r.valueAt(i) != null)
                        {
                            _id = r.valueAt(i).ToString();
                        }
                        else if (a.Name == "DeepLinkParms" && r.valueAt(i) != null)
                        {
                            _deepLinkParms = r.valueAt(i).ToString();
                        }
                        i++;
                    }
                    
                    rowTile().createSecondarytile();
                }
                    
               
            }

        }

        /// <summary>
        /// A copy holding the row just read: its tile is built and pinned from the image callbacks,
        /// which run after the later rows have been read into this control.
        /// </summary>
        private ElranexPinToStart rowTile()
        {
            // The copy is a separate control, so the grids and file names it fills during its
            // image callbacks are its own and are not overwritten by the copies made for later
            // rows.
            return new ElranexPinToStart { Title = _title, BackgroundImage = _backgroundImage, Count = _count, BackBackgroundImage = _backBackgroundImage,
                DeepLinkUrl = _deepLinkUrl, BackgroundColor = _backgroundColor, TitleBackgroundColor = _titleBackgroundColor, DefaultImage = _defaultImage,
                DefaultBackImage = _defaultBackImage, Live = _live, Id = _id, DeepLinkParms = _deepLinkParms };
        }

        /// <summary>
        /// Parses "A,R,G,B", e.g. "255,232,22,139" gives opaque pink. Fewer than four parts throws
        /// IndexOutOfRangeException, a part that is not a number from 0 to 255 throws from
        /// Convert.ToByte, and parts after the fourth are ignored.
        /// </summary>
        private SolidColorBrush convertColorToBrush(String colorsString)
        {
           
                String[] colorValue = new String[4];
                colorValue = colorsString.Split(',');
                SolidColorBrush color = new SolidColorBrush(new Color() { A = Convert.ToByte(colorValue[0]), R = Convert.ToByte(colorValue[1]), G = Convert.ToByte(colorValue[2]), B = Convert.ToByte(colorValue[3]) });
                return color;
            
        }

        /// <summary>
        /// Builds only the front face; saving and pinning continue in tileBitmap_ImageOpened or
        /// tileBitmap_ImageFailed once the background image resolves.
        /// </summary>
        private void createSecondarytile()
        {
            //create the front image
            tileImageGrid = new Grid();
            // The title color fills the whole grid but shows only in the 43-pixel bottom row,
            // because the 130-pixel top row is covered by the rectangle and image.
            tileImageGrid.Background = _titleBackgroundColor;
            tileImageGrid.Height = 173;
            tileImageGrid.Width = 173;
            RowDefinition rowDef1 = new RowDefinition();
            rowDef1.Height = new GridLength(130);
            tileImageGrid.RowDefinitions.Add(rowDef1);
            RowDefinition rowDef2 = new RowDefinition();
            rowDef2.Height = new GridLength(43);
            tileImageGrid.RowDefinitions.Add(rowDef2);



            Rectangle backgroundRectangle = new Rectangle();
            Grid.SetRow(backgroundRectangle, 0);
            backgroundRectangle.Height = 130;
            backgroundRectangle.Width = 173;
            backgroundRectangle.Fill = _backgroundColor;
            tileImageGrid.Children.Add(backgroundRectangle);


            BitmapImage tileBitmap = new BitmapImage(new Uri(_backgroundImage, UriKind.RelativeOrAbsolute));
            // The two image events drive every later step, so the tile is pinned only after one of
            // them fires.
            tileBitmap.ImageOpened += new EventHandler<RoutedEventArgs>(tileBitmap_ImageOpened);
            tileBitmap.ImageFailed += new EventHandler<ExceptionRoutedEventArgs>(tileBitmap_ImageFailed);
            Image tileImage = new Image();
            Grid.SetRow(tileImage, 0);
            tileImage.Height = 130;
            tileImage.Width = 173;
            
            tileImage.Source = tileBitmap;
            tileImageGrid.Children.Add(tileImage);

            // The bottom row shows the title text when not live, otherwise a fixed live-channel
            // strip image.
            if (_live == false)
            {
                TextBlock tileText = new TextBlock();

                tileText.Text = _title;
                Grid.SetRow(tileText, 1);
                tileText.Margin = new Thickness(12, 0, 0, 0);

                tileText.LineHeight = 22;
                tileText.LineStackingStrategy = System.Windows.LineStackingStrategy.BlockLineHeight;
                tileText.Foreground = (Brush)Resources["PhoneForegroundBrush"];
                tileText.FontSize = (System.Double)Resources["PhoneFontSizeNormal"];
                // Bottom-aligned, wrapped text with a fixed 22-pixel line height, so a long title
                // grows upward from the bottom of the 43-pixel row.
                tileText.VerticalAlignment = VerticalAlignment.Bottom;
                tileText.TextWrapping = TextWrapping.Wrap;
                tileImageGrid.Children.Add(tileText);

            }
            else
            {
                BitmapImage bitmap = new BitmapImage(new Uri("/skins/LiveChannel_PinToStartTile_FrontBottom.png", UriKind.Relative));
                Image liveImage = new Image();
                Grid.SetRow(liveImage, 1);
                liveImage.Height = 43;
                liveImage.Width = 173;

                liveImage.Source = bitmap;
                tileImageGrid.Children.Add(liveImage);

            }

            // Arranging the off-screen grid at 173×173 gives its children positions, which
            // WriteableBitmap needs in order to render it.
            tileImageGrid.Arrange(new Rect(0, 0, tileImageGrid.Width, tileImageGrid.Height));

            // Tile images have to sit under /Shared/ShellContent to be used through isostore:
            // URIs. The loop removes disallowed characters one at a time, e.g. title "Q&A: Now?"
            // gives "/Shared/ShellContent/Q&A Now.jpg". Two titles that clean to the same text
            // share one file.
            isoFilenameFrontImage = "/Shared/ShellContent/" + _title + ".jpg";
            char[] invalids = new char[] { ':', '*', '?', '\"', '<', '>', '|', '\n' };
            while (isoFilenameFrontImage.IndexOfAny(invalids) >= 0)
            {
                int offset = isoFilenameFrontImage.IndexOfAny(invalids);
                string first = isoFilenameFrontImage;
                isoFilenameFrontImage = first.Substring(0, offset);
                isoFilenameFrontImage += first.Substring(offset + 1, first.Length - offset - 1);
            }

        }


        /// <summary>
        /// Adds DefaultImage, resolved as a relative path, on top of the failed image in the same
        /// row and registers the normal opened handler, so saving and the back face follow once the
        /// default loads.
        /// </summary>
        private void tileBitmap_ImageFailed(object sender, ExceptionRoutedEventArgs e)
        {
            BitmapImage tileBitmap = new BitmapImage(new Uri(_defaultImage, UriKind.Relative));
            tileBitmap.ImageOpened += new EventHandler<RoutedEventArgs>(tileBitmap_ImageOpened);
            Image tileImage = new Image();
            Grid.SetRow(tileImage, 0);
            tileImage.Height = 130;
            tileImage.Width = 173;

            tileImage.Source = tileBitmap;
            tileImageGrid.Children.Add(tileImage);

            tileImageGrid.Arrange(new Rect(0, 0, tileImageGrid.Width, tileImageGrid.Height));
            // This snapshot is replaced when tileBitmap_ImageOpened renders the grid again after
            // the default image loads.
            this.tileImage = new WriteableBitmap(tileImageGrid, null);
        }

        /// <summary>
        /// Renders the whole front grid, not just the loaded image, and saves it as a 173×173 JPEG
        /// at quality 100 with orientation 0. The finally block starts the back face even when
        /// rendering or saving throws; the exception still leaves the handler.
        /// </summary>
        void tileBitmap_ImageOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                tileImage = new WriteableBitmap(tileImageGrid, null);

                using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                {
                    using (var stream = new IsolatedStorageFileStream(isoFilenameFrontImage, FileMode.Create, FileAccess.Write, store))
                    {
                        tileImage.SaveJpeg(stream, 173, 173, 0, 100);
                    }
                }
            }
            finally
            {
                createBackImage();
            }

        }

        /// <summary>
        /// Builds the back face as one image spanning both rows over the background color, then
        /// hands off to tileBackBitmap_ImageOpened through the image's events.
        /// </summary>
        void createBackImage()
        {
            BitmapImage backImage;
            tileBackImageGrid = new Grid();
            tileBackImageGrid.Background = _backgroundColor;
            tileBackImageGrid.Height = 173;
            tileBackImageGrid.Width = 173;
            RowDefinition rowDef1 = new RowDefinition();
            rowDef1.Height = new GridLength(129);
            tileBackImageGrid.RowDefinitions.Add(rowDef1);
            RowDefinition rowDef2 = new RowDefinition();
            rowDef2.Height = new GridLength(44);
            tileBackImageGrid.RowDefinitions.Add(rowDef2);

            Image tileBackImage = new Image();
            Grid.SetRow(tileBackImage, 0);
            Grid.SetRowSpan(tileBackImage, 2);
            tileBackImage.Height = 173;
            tileBackImage.Width = 173;
            // BackBackgroundImage is used only when it is set and differs from the front path,
            // e.g. front "a.png" with back "a.png" gives DefaultBackImage, so the back does not
            // repeat the front's path.
            if( _backBackgroundImage == _backgroundImage || _backBackgroundImage == ""||_backBackgroundImage==null)
            {
                backImage= new BitmapImage(new Uri(_defaultBackImage, UriKind.RelativeOrAbsolute));
                   
            }
            else
            {
                backImage= new BitmapImage(new Uri(_backBackgroundImage, UriKind.RelativeOrAbsolute));
                 
            }
            tileBackImage.Source = backImage;
            tileBackImageGrid.Children.Add(tileBackImage);


            tileBackImageGrid.Arrange(new Rect(0, 0, tileBackImageGrid.Width, tileBackImageGrid.Height));

            // Uses the same cleaning as the front name with a "back" suffix, e.g. title "News"
            // gives "/Shared/ShellContent/Newsback.jpg".
            isoFilenameBackImage = "/Shared/ShellContent/" + _title + "back.jpg";
            char[] invalids = new char[] { ':', '*', '?', '\"', '<', '>', '|', '\n' };
            while (isoFilenameBackImage.IndexOfAny(invalids) >= 0)
            {
                int offset = isoFilenameBackImage.IndexOfAny(invalids);
                string first = isoFilenameBackImage;
                isoFilenameBackImage = first.Substring(0, offset);
                isoFilenameBackImage += first.Substring(offset + 1, first.Length - offset - 1);
            }
            // The handlers are attached after the bitmap is created; the pin step runs when
            // ImageOpened or ImageFailed fires.
            backImage.ImageOpened += new EventHandler<RoutedEventArgs>(tileBackBitmap_ImageOpened);
            // A failed back image still reaches the pin step, passing null event args, which that
            // handler does not read.
            backImage.ImageFailed += (s, args) => tileBackBitmap_ImageOpened(s, null);

        }
        /// <summary>
        /// State passed along the chain of image callbacks; each copy made by rowTile holds its
        /// own, so loads for several rows in flight at once don't overwrite each other.
        /// </summary>
        WriteableBitmap tileImage;
        WriteableBitmap tileBackImage;
        Grid tileImageGrid;
        Grid tileBackImageGrid;
        string isoFilenameFrontImage;
        string isoFilenameBackImage;

        /// <summary>
        /// Last step of the chain. Errors while rendering or saving the back image are swallowed
        /// and the finally block pins anyway, so a tile can point at a back file that was never
        /// written.
        /// </summary>
        void tileBackBitmap_ImageOpened(object sender, RoutedEventArgs e)
        {
            try
            {
                try
                {
                    tileBackImage = new WriteableBitmap(tileBackImageGrid, null);

                    using (var store = IsolatedStorageFile.GetUserStoreForApplication())
                    {

                        using (var stream = new IsolatedStorageFileStream(isoFilenameBackImage, FileMode.Create, FileAccess.Write, store))
                        {
                            tileBackImage.SaveJpeg(stream, 173, 173, 0, 100);
                        }
                    }

                }
                catch (Exception) { }
            }
            finally
            {
                String searchString;
                // Without an id, the query part of the deep link is used to find an existing tile,
                // and the link is cut back to its path. For "/P.xaml?x=1" the search text is "x=1"
                // and the link becomes "/P.xaml". A link with no "?" makes the search text the
                // whole link and leaves the link as it is.
                if (_id == "")
                {
                    int foundSearch = _deepLinkUrl.IndexOf("?");
                    searchString = _deepLinkUrl.Substring(foundSearch + 1, _deepLinkUrl.Length - foundSearch - 1);
                    if (foundSearch >= 0)
                        _deepLinkUrl = _deepLinkUrl.Substring(0, foundSearch);
                }
                else
                {
                    searchString = _id;
                }
                // An existing tile is matched by the whole Id parameter in its link.
                ShellTile ListTile = ShellTile.ActiveTiles.FirstOrDefault(x => x.NavigationUri.ToString().Contains("&Id=" + searchString + "&Live="));
                // Both faces point at the files written earlier through isostore: URIs; Count is
                // the number shown on the front.
                StandardTileData NewTileData = new StandardTileData
                {
                    BackgroundImage = new Uri("isostore:" + isoFilenameFrontImage, UriKind.Absolute),
                    Count = _count,
                    BackBackgroundImage = new System.Uri("isostore:" + isoFilenameBackImage, UriKind.Absolute)
                };
                // Sends the title color as "A,R,G,B", the format convertColorToBrush reads, e.g.
                // "255,21,141,166".
                String colorToSend=_titleBackgroundColor.Color.A.ToString()+","+_titleBackgroundColor.Color.R.ToString() +","+_titleBackgroundColor.Color.G.ToString()+","+_titleBackgroundColor.Color.B.ToString();
                // Example: link "/Channel.xaml", title "News", Id "7", Live false and that color
                // give
                // "/Channel.xaml?Title=News&Id=7&Live=False&FromTile=True&BackgroundColor=255,21,141,166";
                // the "&Id=7&Live=" part is what the lookup above matches on later pins.
                String deepLinkUrl = _deepLinkUrl + "?Title=" + _title + "&Id=" + searchString + "&Live=" + _live + "&FromTile=True&BackgroundColor=" + colorToSend;
                if(_deepLinkParms!="")
                deepLinkUrl = deepLinkUrl+"&DeepLinkParms=" + _deepLinkParms; 
               
              

                // A new tile gets the built link; an existing tile gets only new images and count,
                // and its link stays as first created.
                if (ListTile == null)
                {
                    ShellTile.Create(new Uri(deepLinkUrl, UriKind.RelativeOrAbsolute), NewTileData);
                }
                else
                {
                    ListTile.Update(NewTileData);
                }
            }


        }

        #endregion
        #endregion
    }
}
