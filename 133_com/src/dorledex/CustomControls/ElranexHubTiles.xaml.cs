/*
 * Turns an array of table rows into tile items shown in a list box, and reports taps and holds on
 * those tiles back as row events. Whether Templates has been assigned decides how Data is read.
 * With no templates, each row's columns are read by fixed position; otherwise they are read by the
 * column names in the row's own template. The Data setter clears the bound ProgramCollection and
 * refills it, giving each item its position in rows as Index and making the first two positions
 * large tiles. The gesture handlers use that Index to fetch the original row from the stored rows
 * array, which the same setter replaces.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Coding4Fun.Phone.Controls;
using Microsoft.Phone.Controls;
using com.prirovel.client.luaj;
using Microsoft.Phone.Controls.Primitives;
using dorledex.CustomControls;

namespace dorledex.CustomControls
{
    /// <summary>
    /// Simple tile for displaying information on and opening a directory/program in the interface.
    /// </summary>
    public partial class ElranexHubTiles : CustomBase
    {
        /// <summary>
        /// Bound as the list box's ItemsSource in the constructor, so clearing and adding to this
        /// collection is what redraws the tiles.
        /// </summary>
        private ProgramCollection programs;

        private SolidColorBrush backgroundBrushPink;
        private SolidColorBrush backgroundBrushGray;
        private SolidColorBrush backgroundBrushGreen;
        private SolidColorBrush backgroundBrushBlue;

        private List<Brush> backGroundBrushes;

        /// <summary>
        /// Stays null until Templates is assigned, and while it is null Data reads columns by fixed
        /// position instead of by name.
        /// </summary>
        private IDictionary<string, IElranexTableTemplate> templates;
        /// <summary>
        /// The array last given to Data, kept so the tap and hold handlers can hand back the
        /// original row for a tile.
        /// </summary>
        private IElranexTableRow[] rows;
        SysUINamedAttributeID[] attributes;

        /// <summary>
        /// Column cursor for the templated path: the position of the current attribute within the
        /// row's template, used as the valueAt index.
        /// </summary>
        int i;
        /// <summary>
        /// Running row position across the whole Data assignment; it becomes Program.Index, which
        /// the tap and hold handlers use to look up rows.
        /// </summary>
        int j = 0;
        int previousBrushIndex;
        int tempBrushIndex;
        int brushIndex;
        
        public ElranexHubTiles()
        {
            InitializeComponent();
            backgroundBrushPink = new SolidColorBrush(new Color()
            {
                R = 232,
                G = 22,
                B = 139,
                A = 255
            });
            backgroundBrushGray = new SolidColorBrush(new Color()
            {
                R = 65,
                G = 64,
                B = 66,
                A = 255
            });
            backgroundBrushGreen = new SolidColorBrush(new Color()
            {
                R = 142,
                G = 196,
                B = 73,
                A = 255
            });
            backgroundBrushBlue = new SolidColorBrush(new Color()
            {
                R = 21,
                G = 141,
                B = 166,
                A = 255
            });

            //Set up the list of ColorScheme Brushes
            backGroundBrushes = new List<Brush>();
            backGroundBrushes.Add(backgroundBrushPink);
            backGroundBrushes.Add(backgroundBrushGray);
            backGroundBrushes.Add(backgroundBrushGreen);
            backGroundBrushes.Add(backgroundBrushBlue);

            // Registers the tile type so the toolkit tilt effect applies to every ElranexHubTile in
            // the list.
            Microsoft.Phone.Controls.TiltEffect.TiltableItems.Add(typeof(ElranexHubTile));

            // Created and bound once; later Data assignments reuse this same collection, so the
            // list box is never rebound.
            programs = new ProgramCollection(false);
            listBoxElranexHubTiles.ItemsSource = programs;
        }

        /// <summary>
        /// Only stored, so it must be set before Data to take effect; assigning it afterwards does
        /// not rebuild the existing tiles.
        /// </summary>
        public override IDictionary<string, IElranexTableTemplate> Templates
        {
            set
            {
                templates = value;
            }
        }


        public override IElranexTableRow[] Data
        {
            set
            {
                // Stored before the rebuild so that tap and hold lookups match the tiles created
                // below.
                rows = value ;

                //clearing the items so that new set of tiles can be added again.
                programs.Clear();        
                // Null templates select the fixed column layout: 0 title, 1 description, 2 tile
                // image, 3 video, 4 logo, 5 to 11 flags, 12 background colour, 13 title colour, 14
                // program name, 15 start time, 16 icon colour.
                if (templates == null)
                {
                    j = 0;
                    foreach (IElranexTableRow row in rows)
                    {
                        // Any failure in a row, such as a malformed colour or a short row, drops
                        // only that row. j is still incremented for it, so each tile's index keeps
                        // matching the row's position in rows.
                        try
                        {
                            Program p = new Program();
                            if (row.valueAt(0) != null)
                            {
                                p.Title = row.valueAt(0).ToString();
                            }
                            if (row.valueAt(1) != null)
                            {
                                p.Description = row.valueAt(1).ToString();
                            }
                            if (row.valueAt(2) != null)
                            {
                                p.TileImageUrl = row.valueAt(2).ToString();
                            }
                            if (row.valueAt(3) != null)
                            {
                                p.VideoUrl = row.valueAt(3).ToString();
                            }
                            // An empty logo string is treated like a missing value, so LogoImage
                            // stays unset.
                            if (row.valueAt(4) != null && row.valueAt(4).ToString() != "")
                            {
                                p.LogoImage = row.valueAt(4).ToString();
                            }
                            // Flag columns are applied only when the value already is a bool; a
                            // string such as "true" is ignored rather than converted.
                            if (row.valueAt(5) != null && row.valueAt(5) is bool)
                            {
                                p.IsPlayable = Convert.ToBoolean(row.valueAt(5));
                            }

                            if (row.valueAt(6) != null && row.valueAt(6) is bool)
                            {
                                p.IsDownloadable = Convert.ToBoolean(row.valueAt(6));
                            }
                            if (row.valueAt(7) != null && row.valueAt(7) is bool)
                            {
                                p.IsFolder = Convert.ToBoolean(row.valueAt(7));
                            }
                            if (row.valueAt(8) != null && row.valueAt(8) is bool)
                            {
                                p.IsPremium = Convert.ToBoolean(row.valueAt(8));
                            }
                            if (row.valueAt(9) != null && row.valueAt(9) is bool)
                            {
                                p.IsFavorite = Convert.ToBoolean(row.valueAt(9));
                            }
                            if (row.valueAt(10) != null && row.valueAt(10) is bool)
                            {
                                p.IsRecent = Convert.ToBoolean(row.valueAt(10));
                            }
                            if (row.valueAt(11) != null && row.valueAt(11) is bool)
                            {
                                p.IsTrial = Convert.ToBoolean(row.valueAt(11));
                            }
                            // One A,R,G,B string yields two brushes. The description background
                            // keeps the given alpha, and the title background gets alpha (A / 4) *
                            // 3 in integer steps, e.g. 255 gives 63 * 3 = 189 and 2 gives 0.
                            if (row.valueAt(12) != null)
                            {
                                p.DescriptionBackground = convertColorToBrush(row.valueAt(12).ToString());
                                string[] bgc = new string[4];
                                string colors = row.valueAt(12).ToString();
                                bgc = colors.Split(',');
                                Color color = new Color();
                                color.A = Convert.ToByte(bgc[0]);
                                color.R = Convert.ToByte(bgc[1]);
                                color.G = Convert.ToByte(bgc[2]);
                                color.B = Convert.ToByte(bgc[3]);
                                SolidColorBrush backgroundBrush = new SolidColorBrush(color);


                                {
                                    color.A = (byte)((Convert.ToByte(bgc[0]) / 4) * 3);
                                    SolidColorBrush backBrush = new SolidColorBrush(color);
                                    p.TitleBackground = backBrush;
                                }
                            }
                            // Read after column 12, so an explicit title colour replaces the
                            // derived, more transparent one.
                            if (row.valueAt(13) != null)
                            {
                                p.TitleBackground = convertColorToBrush(row.valueAt(13).ToString());
                            }
                            if (row.valueAt(14) != null)
                            {
                                p.ProgramName = row.valueAt(14).ToString();
                            }
                            if (row.valueAt(15) != null)
                            {
                                p.StartTime = row.valueAt(15).ToString();
                            }
                            if (row.valueAt(16) != null)
                            {
                                p.IconBackground = convertColorToBrush(row.valueAt(16).ToString());
                            }
                            // Index counts every row, including rows dropped by the catch, so it
                            // stays equal to the row's position in rows.
                            p.Index = j;
                            // Positions 0 and 1 get 198-by-198 tiles and all later ones get 128. A
                            // dropped row still uses up its position, so losing row 0 leaves only
                            // one large tile.
                            if (j < 2)
                            {
                                p.TileHeight = 198;
                                p.TileWidth = 198;
                            }
                            else
                            {
                                p.TileHeight = 128;
                                p.TileWidth = 128;
                            }
                            j++;
                            programs.Add(p);
                        }
                        catch (Exception e)
                        {
                            j++;
                        }
                    }
                }
                else
                {

                    // get overall template
                    attributes = templates["default"].columns();

                    j = 0;
                    foreach (IElranexTableRow row in rows)
                    {
                        //get specific template select
                        string rowTemplate = row.template();
                        // Looked up outside the try, so a row naming a template absent from
                        // templates throws out of this setter, and the collection keeps only the
                        // rows added so far. These columns replace the "default" ones, so each row
                        // is mapped by its own template.
                        attributes = templates[rowTemplate].columns();
                        Program p = new Program();
                        // Index and tile size are fixed before the columns are read. j advances
                        // even if the try below drops the row, which keeps Index equal to the
                        // row's position.
                        p.Index = j;
                        if (j < 2)
                        {
                            p.TileHeight = 198;
                            p.TileWidth = 198;
                        }
                        else
                        {
                            p.TileHeight = 128;
                            p.TileWidth = 128;
                        }
                        j++;
                        // Reset for each row because each row's template can list its columns in a
                        // different order.
                        i = 0;
                        try
                        {
                            // Column names map to Program fields. A name that matches none, or a
                            // null value, is skipped, while i still advances so later columns stay
                            // aligned with valueAt.
                            foreach (SysUINamedAttributeID c in attributes)
                            {
                                if (c.Name.Equals("Title") && row.valueAt(i) != null)
                                {
                                    p.Title = row.valueAt(i).ToString();
                                }
                                else if (c.Name.Equals("Description") && row.valueAt(i) != null)
                                {
                                    p.Description = row.valueAt(i).ToString();
                                }
                                else if (c.Name.Equals("TileImageUrl") && row.valueAt(i) != null)
                                {
                                    p.TileImageUrl = row.valueAt(i).ToString();
                                }
                                else if (c.Name.Equals("VideoUrl") && row.valueAt(i) != null)
                                {
                                    p.VideoUrl = row.valueAt(i).ToString();
                                }
                                else if (c.Name.Equals("LogoImage") && row.valueAt(i) != null)
                                {
                                    if (row.valueAt(i).ToString() != "")
                                    {
                                        p.LogoImage = row.valueAt(i).ToString();
                                    }
                                }
                                else if (c.Name.Equals("IsPlayable") && row.valueAt(i) != null && row.valueAt(i) is bool)
                                {
                                    p.IsPlayable = Convert.ToBoolean(row.valueAt(i));
                                }
                                else if (c.Name.Equals("IsDownloadable") && row.valueAt(i) != null && row.valueAt(i) is bool)
                                {
                                    p.IsDownloadable = Convert.ToBoolean(row.valueAt(i));
                                }
                                else if (c.Name.Equals("IsFolder") && row.valueAt(i) != null && row.valueAt(i) is bool)
                                {
                                    p.IsFolder = Convert.ToBoolean(row.valueAt(i));
                                }
                                else if (c.Name.Equals("IsPremium") && row.valueAt(i) != null && row.valueAt(i) is bool)
                                {
                                    p.IsPremium = Convert.ToBoolean(row.valueAt(i));
                                }
                                else if (c.Name.Equals("IsFavorite") && row.valueAt(i) != null && row.valueAt(i) is bool)
                                {
                                    p.IsFavorite = Convert.ToBoolean(row.valueAt(i));
                                }
                                else if (c.Name.Equals("IsRecent") && row.valueAt(i) != null && row.valueAt(i) is bool)
                                {
                                    p.IsRecent = Convert.ToBoolean(row.valueAt(i));
                                }
                                else if (c.Name.Equals("IsTrial") && row.valueAt(i) != null && row.valueAt(i) is bool)
                                {
                                    p.IsTrial = Convert.ToBoolean(row.valueAt(i));
                                }
                                else if (c.Name.Equals("BackgroundColor") && row.valueAt(i) != null)
                                {
                                    // Same two-brush rule as for column 12 in the positional path.
                                    // Which of BackgroundColor and TitleBackgroundColor sets
                                    // TitleBackground depends on their order in the template,
                                    // since the later one overwrites.
                                    p.DescriptionBackground = convertColorToBrush(row.valueAt(i).ToString());
                                    string[] bgc = new string[4];
                                    string colors = row.valueAt(i).ToString();
                                    bgc = colors.Split(',');
                                    Color color = new Color();
                                    color.A = Convert.ToByte(bgc[0]);
                                    color.R = Convert.ToByte(bgc[1]);
                                    color.G = Convert.ToByte(bgc[2]);
                                    color.B = Convert.ToByte(bgc[3]);
                                    SolidColorBrush backgroundBrush = new SolidColorBrush(color);


                                    {
                                        color.A = (byte)((Convert.ToByte(bgc[0]) / 4) * 3);
                                        SolidColorBrush backBrush = new SolidColorBrush(color);
                                        p.TitleBackground = backBrush;
                                    }
                                }
                                else if (c.Name.Equals("TitleBackgroundColor") && row.valueAt(i) != null)
                                {
                                    p.TitleBackground = convertColorToBrush(row.valueAt(i).ToString());
                                }
                                else if (c.Name.Equals("ProgramName") && row.valueAt(i) != null)
                                {
                                    p.ProgramName = row.valueAt(i).ToString();
                                }
                                else if (c.Name.Equals("StartTime") && row.valueAt(i) != null)
                                {
                                    p.StartTime = row.valueAt(i).ToString();
                                }
                                else if (c.Name.Equals("IconBackground") && row.valueAt(i) != null)
                                {
                                    p.IconBackground = convertColorToBrush(row.valueAt(i).ToString());
                                }
                                i++;
                            }
                            // Added only after every column has been read. Any exception, such as
                            // a malformed colour string, drops the whole row silently.
                            programs.Add(p);
                        }
                        catch (Exception e)
                        {

                        }
                    }

                }
            }
        }


        /// <summary>
        /// Parses a comma-separated A,R,G,B string of decimal bytes, e.g. "255,21,141,166" gives an
        /// opaque colour. Fewer than four parts, a non-number, or a value above 255 throws, and the
        /// Data setter's per-row catch absorbs it.
        /// </summary>
        private SolidColorBrush convertColorToBrush(string colorsString)
        {
            string[] bgc = new string[4];
            bgc = colorsString.Split(',');
            SolidColorBrush backgroundBrush = new SolidColorBrush(new Color()
            {
                A = Convert.ToByte(bgc[0]),
                R = Convert.ToByte(bgc[1]),
                G = Convert.ToByte(bgc[2]),
                B = Convert.ToByte(bgc[3]),
            });
            return backgroundBrush;
        }

        public override void SetData(IElranexTableRow[] rows, int index, int delcount)
        {
        }



        /// <summary>
        /// Index is the row's position in rows. Events get it as 1-based, while rows is
        /// indexed 0-based.
        /// </summary>
        private void ElranexHubTile_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Trigger the default action for the tile.
            int index = (((sender as FrameworkElement).DataContext) as Program).Index;
            // The click index is 1-based, but the row lookup uses the 0-based Index directly,
            // which Data keeps equal to the row's position.
            CustomEvents.OnClickIndex(this, index + 1);
            CustomEvents.OnRowClick(this, rows[index], "ElranexHubTile");
        }

        private void ElranexHubTile_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            int index = (((sender as FrameworkElement).DataContext) as Program).Index;
            // Reports the same index and row as a tap, but through the hold events.
            CustomEvents.OnHold(this, index + 1);
            CustomEvents.OnRowHold(this, rows[index], "ElranexHubTile");
        }


    }
}
