/*
 * Shows one tile per data row in a list box and reports taps and long presses on a tile as row
 * events. The Data setter empties the program collection and fills it with one Program per row. It
 * reads the values either from fixed column positions when no templates were set, or from named
 * columns in the row's template. Each Program's Index equals its row's position in the array. This
 * lets the Tap and Hold handlers find the row again through rows[index] and raise the index and
 * row events through CustomEvents.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.prirovel.client.luaj;
using Microsoft.Phone.Controls;
using System.ComponentModel;
using System.Windows.Threading;
using System.Windows.Controls.Primitives;
using dorledex;

namespace dorledex.CustomControls {
    public partial class ElranexStaticTiles : CustomBase {
        private StaticTileCollection programs;
        private IDictionary<string, IElranexTableTemplate> templates;
        private IElranexTableRow[] rows;
        private SysUINamedAttributeID[] attributes;
        private int i;

        public ElranexStaticTiles() {
            InitializeComponent();
            // Registers the tile type so that tiles get tilt feedback when pressed.
            TiltEffect.TiltableItems.Add(typeof(ElranexStaticTile));
            programs = new StaticTileCollection(false);
            // The list box shows the same collection that the Data setter clears and refills.
            listBoxElranexStaticTiles.ItemsSource = programs;
        }

        public override IDictionary<string, IElranexTableTemplate> Templates {
            set { templates = value; }
        }

        public override IElranexTableRow[] Data {
            set {
                rows = value;

                // Clearing first means each assignment replaces the displayed tiles instead of
                // adding to them.
                programs.Clear();

                if (templates == null) {
                    int ii = 0;
                    foreach (IElranexTableRow row in rows) {
                        Program program = new Program();

                        // Columns are positional: 0 title, 1 tile image URL, 2 playable, 3
                        // favorite. The flag columns are cast to Boolean, so a non-bool value
                        // there throws InvalidCastException.
                        if (row.valueAt(0) != null) { program.Title = row.valueAt(0).ToString(); }
                        if (row.valueAt(1) != null) { program.TileImageUrl = row.valueAt(1).ToString(); }
                        if (row.valueAt(2) != null) { program.IsPlayable = (Boolean)row.valueAt(2); }
                        if (row.valueAt(3) != null) { program.IsFavorite = (Boolean)row.valueAt(3); }
                        // Index counts from 0 in row order, so the third row gets 2, which matches
                        // its slot in rows.
                        program.Index = ii;
                        ii++;
                        programs.Add(program);
                    }
                } else {
                    attributes = templates["default"].columns();
                    int ii = 0;
                    foreach (IElranexTableRow row in rows) {
                        string template = row.template();
                        attributes = templates[template].columns();

                        Program program = new Program();

                        // Each property gets a blank or false default, so a template that lacks a
                        // column still yields a complete Program.
                        program.Description = "";
                        program.IsDownloadable = false;
                        program.IsFavorite = false;
                        program.IsFolder = false;
                        program.IsPlayable = false;
                        program.IsFavorite = false;
                        program.IsPremium = false;
                        program.IsRecent = false;
                        program.LogoImage = "";
                        program.State = Program.ProgramState.Stopped;
                        program.TileImageUrl = "";
                        program.Title = "";
                        program.VideoUrl = "";
                        program.Index = ii;
                        ii++;
                        i = 0;
                        // As in the positional branch, a null value in a matched column is skipped.
                        foreach (SysUINamedAttributeID attribute in attributes) {
                            if (row.valueAt(i) == null) {
                            } else if (attribute.Name == "Title") {
                                program.Title = row.valueAt(i).ToString();
                            } else if (attribute.Name == "LogoImage") {
                                program.LogoImage = row.valueAt(i).ToString();
                            } else if (attribute.Name == "IsPlayable") {
                                program.IsPlayable = (Boolean)row.valueAt(i);
                            } else if (attribute.Name == "IsFavorite") {
                                program.IsFavorite = (Boolean)row.valueAt(i);
                            }

                            i++;
                        }

                        programs.Add(program);
                    }
                }
            }
        }

        public override void SetData (IElranexTableRow[] rows, int index, int delcount) {
        }

        private void ElranexStaticTile_Tap(object sender, System.Windows.Input.GestureEventArgs e) {
            ElranexStaticTile stile = sender as ElranexStaticTile;
            int index = 0;
            // The tile is matched to the program it shows (its DataContext), so rows with the same
            // values still report their own index.
            foreach (Program program in programs) {
                // If no program matches, index stays 0 and the first row is reported.
                if (stile.DataContext == program) {
                    index = program.Index;
                }
            }
            // The index event is raised before the row event; Hold keeps the same order.
            CustomEvents.OnClickIndex(this, index);
            CustomEvents.OnRowClick(this, rows[index], "ElranexStaticTile");
        }

        private void ElranexStaticTile_Hold(object sender, System.Windows.Input.GestureEventArgs e) {
            ElranexStaticTile stile = sender as ElranexStaticTile;
            int index = 0;
            // Uses the same match as Tap.
            foreach (Program program in programs) {
                if (stile.DataContext == program) {
                    index = program.Index;
                }
            }
            CustomEvents.OnHold(this, index);
            CustomEvents.OnRowHold(this, rows[index], "ElranexStaticTile");
        }

    }

}
