/*
 * Hosts a LongListSelector built in code and fills it with Show items, mapping each row's columns
 * by the names in that row's template. Assigning Data while templates are set rebuilds the item
 * source. Up to 25 rows form a flat list; more than 25 are grouped under "#" and A to Z headers,
 * and other leading characters get extra groups inserted among them. Each Show keeps its position
 * in rows as Index, and the tap and hold handlers use it to report that row through CustomEvents.
 * The template properties forward to the inner selector, while GroupHeaderBackgroundColor is read
 * only when Data builds the groups.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using System.Collections.ObjectModel;
using System.Windows.Media;
using System.Windows;
using com.prirovel.client.luaj;

namespace dorledex.CustomControls
{
    public partial class ElranexLongListSelector : CustomBase
    {
        /// <summary>
        /// Created in the constructor, not in XAML; every template property below reads or writes
        /// this instance.
        /// </summary>
        private LongListSelector longListSelector;
        /// <summary>
        /// Item source in grouped mode, used for more than 25 rows; flat mode uses groupOfShows
        /// instead. Each Data assignment creates a fresh collection.
        /// </summary>
        private ObservableCollection<GroupedShows<Show>> groupedShows;
        private ObservableCollection<Show> groupOfShows;
        /// <summary>
        /// Copied, in its ToString form, into each fixed group's GroupBackground when Data builds
        /// the groups, so a later change does not recolour existing headers.
        /// </summary>
        private System.Windows.Media.Color groupHeaderBackgroundColor;
        private IDictionary<string, IElranexTableTemplate> templates;
        private IElranexTableRow[] rows;
        SysUINamedAttributeID[] attributes;
        /// <summary>
        /// i is the column position within the current row's template, and j is the row's position
        /// in rows, stored as Show.Index.
        /// </summary>
        private int i;
        int j;

        public ElranexLongListSelector()
        {
            InitializeComponent();

            longListSelector = new LongListSelector();
            LayoutRoot.Children.Add(longListSelector);
            // Runs after InitializeComponent, which loads the control's resources that these keys
            // name.
            longListSelector.GroupHeaderTemplate = (DataTemplate)base.Resources["groupHeaderTemplate"];
            longListSelector.GroupItemTemplate = ((DataTemplate)base.Resources["groupItemTemplate"]);
            longListSelector.GroupItemsPanel = ((ItemsPanelTemplate)base.Resources["groupItemsPanel"]);
            // Starts in grouped mode; Data switches to a flat list when there are 25 rows or
            // fewer.
            longListSelector.IsFlatList = false;
            longListSelector.DisplayAllGroups = false;
            longListSelector.ShowListFooter = false;
            longListSelector.Background = new SolidColorBrush(Colors.Transparent);

            // The handlers are attached to the whole selector, so they get gestures from every
            // element inside it and filter by the source element's DataContext.
            longListSelector.Tap += new EventHandler<System.Windows.Input.GestureEventArgs>(longListSelector_Tap);
            longListSelector.Hold += new EventHandler<System.Windows.Input.GestureEventArgs>(longListSelector_Hold);
        }

        private void longListSelector_Tap(object sender, System.Windows.Input.GestureEventArgs e)
        {
            object s = e.OriginalSource;
            // Sources of type Border are skipped here, so a tap on one reports nothing. Hold, by
            // contrast, unwraps a Border's item.
            if (s.GetType() != typeof(Border) && (s as FrameworkElement).DataContext != null)
            {
                Show show;
                // A tapped element with no DataContext is ignored.
                Type t = (s as FrameworkElement).DataContext.GetType();
                // The type is matched by name; any other DataContext type raises no events.
                if (t.Name == "Show")
                {
                    show = (s as FrameworkElement).DataContext as Show;

                    int index = show.Index;
                    // Unlike the hub tiles, the index is passed unchanged, so OnClickIndex gets
                    // the 0-based position.
                    CustomEvents.OnClickIndex(this, index);
                    CustomEvents.OnRowClick(this, rows[index], "ElranexLongListSelector");
                }
            }

        }

        private void longListSelector_Hold(object sender, System.Windows.Input.GestureEventArgs e)
        {
            // Any failure, such as a source whose context is not a Show, is caught and ignored, so
            // a hold there raises no events.
            try
            {
                object s = e.OriginalSource;
                Show show;
                // A Border's DataContext is taken to be the LongListSelectorItem wrapper, so the
                // Show is read from its Item; other elements carry the Show directly.
                if (s.GetType() == typeof(Border))
                {
                    show = (((s as Border).DataContext as LongListSelectorItem).Item) as Show;
                }
                else
                {
                    show = (s as FrameworkElement).DataContext as Show;
                }
                int index = show.Index;
                CustomEvents.OnHold(this, index);
                CustomEvents.OnRowHold(this, rows[index], "ElranexLongListSelector");
            }
            catch (Exception ex)
            {
                string errmsg = ex.Message;
            }
        }

        /// <summary>
        /// Forwards to the inner selector's ItemTemplate; the three properties below do the same
        /// for the group header, group item and group panel templates.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get
            {
                if (longListSelector != null)
                {
                    return longListSelector.ItemTemplate;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (longListSelector != null)
                {
                    longListSelector.ItemTemplate = value;
                }
            }
        }

        public DataTemplate GroupHeaderTemplate
        {
            get
            {
                if (longListSelector != null)
                {
                    return longListSelector.GroupHeaderTemplate;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (longListSelector != null)
                {
                    longListSelector.GroupHeaderTemplate = value;
                }
            }
        }

        public DataTemplate GroupItemTemplate
        {
            get
            {
                if (longListSelector != null)
                {
                    return longListSelector.GroupItemTemplate;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (longListSelector != null)
                {
                    longListSelector.GroupItemTemplate = value;
                }
            }
        }

        public ItemsPanelTemplate GroupPanelTemplate
        {
            get
            {
                if (longListSelector != null)
                {
                    return longListSelector.GroupItemsPanel;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (longListSelector != null)
                {
                    longListSelector.GroupItemsPanel = value;
                }
            }
        }

        /// <summary>
        /// A plain stored value that only the Data setter reads, so it must be set before Data for
        /// the headers to use it.
        /// </summary>
        public Color GroupHeaderBackgroundColor
        {
            get
            {
                return groupHeaderBackgroundColor;
            }
            set
            {
                groupHeaderBackgroundColor = value;
            }
        }

        /// <summary>
        /// Only stored; it must be set before Data, because a Data assignment with no templates
        /// rebuilds nothing.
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
                rows = value;
                // With no templates the rows are stored but the item source is left as it was.
                if (templates != null)
                {
                    // The switch is strict: 25 rows give a flat list, while 26 give 27 prefilled
                    // groups, "#" then A to Z, in that order.
                    if (rows.Count() > 25)
                    {                   
                        longListSelector.IsFlatList = false;
                        groupedShows = new ObservableCollection<GroupedShows<Show>>();
                        longListSelector.ItemsSource = groupedShows;
                        // "#" comes first, so group 0 is where titles that are empty or start with
                        // a digit are placed below.
                        GroupedShows<Show> headerShow = new GroupedShows<Show>("#");
                        headerShow.GroupBackground = groupHeaderBackgroundColor.ToString();
                        groupedShows.Add(headerShow);
                        string headerList = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
                        for(int k = 0; k < 26; k++)
                        {
                            GroupedShows<Show> newShow = new GroupedShows<Show>(headerList.Substring(k,1));
                            newShow.GroupBackground = groupHeaderBackgroundColor.ToString();
                            groupedShows.Add(newShow);
                        }
                    }
                    else
                    {
                        longListSelector.IsFlatList = true;
                        groupOfShows = new ObservableCollection<Show>();
                        longListSelector.ItemsSource = groupOfShows;
                    }


                    // get overall template
                    attributes = templates["default"].columns();

                    j = 0;
                    foreach (IElranexTableRow row in rows)
                    {
                        //get specific template select
                        string rowTemplate = row.template();
                        // Replaces the default template's columns for each row before use. A
                        // template name missing from templates throws out of the setter, which
                        // leaves the collection partly filled.
                        attributes = templates[rowTemplate].columns();
                        Show show = new Show();
                        // Starts empty so that a row without a title column still has a non-null
                        // Title for the grouping below.
                        show.Title = "";
                        show.Index = j;
                        j++;
                        i = 0;
                        // Each known name fills one Show field from valueAt at the same position;
                        // unknown names and null values are skipped, with i still advancing.
                        foreach (SysUINamedAttributeID c in attributes)
                        {
                            if (c.Name.Equals("vod_guide_cell_title") && row.valueAt(i) != null)
                            {
                                show.Title = row.valueAt(i).ToString();
                                show.vod_guide_cell_title = row.valueAt(i).ToString();
                            }
                            else if (c.Name.Equals("vod_guide_cell_subtitle") && row.valueAt(i) != null)
                            {
                                show.vod_guide_cell_subtitle = row.valueAt(i).ToString();
                            }
                            else if (c.Name.Equals("vod_guide_cell_thumb") && row.valueAt(i) != null)
                            {
                                if (row.valueAt(i).ToString() != "")
                                {
                                    show.vod_guide_cell_thumb = row.valueAt(i).ToString();
                                }
                            }
                            else if (c.Name.Equals("vod_guide_cell_premium_badge") && row.valueAt(i) != null)
                            {
                                // Badge and play columns are cast straight to bool; a non-bool
                                // value throws InvalidCastException, which nothing in this setter
                                // catches.
                                show.vod_guide_cell_premium_badge = ((bool)row.valueAt(i));
                            }
                            else if (c.Name.Equals("vod_guide_cell_trial_badge") && row.valueAt(i) != null)
                            {
                                show.vod_guide_cell_trial_badge = ((bool)row.valueAt(i));
                            }
                            else if (c.Name.Equals("id") && row.valueAt(i) != null)
                            {
                                show.id = row.valueAt(i).ToString();
                            }
                            else if (c.Name.Equals("vod_guide_cell_play") && row.valueAt(i) != null && row.valueAt(i).ToString() != "template")
                            {
                                // A value whose text is "template" is screened out by the
                                // condition above and never reaches this cast.
                                show.vod_guide_cell_play = ((bool)row.valueAt(i));
                            }

                            i++;
                        }

                        if (rows.Count() > 25)
                        {
                            bool isSecondStringResult = false;
                            int secondValue = 0;
                            // A title that starts with a digit goes into "#". An empty title also
                            // goes into "#".
                            if (string.IsNullOrEmpty(show.Title) || int.TryParse(show.Title.Substring(0, 1), out secondValue))
                            {
                                groupedShows[0].Add(show);
                                isSecondStringResult = true;
                            }
                            foreach (GroupedShows<Show> showGroup in groupedShows)
                            {
                                // The match ignores case, so only a title starting with a
                                // character outside the fixed groups matches none and
                                // falls through to the insertion logic below.
                                if (!string.IsNullOrEmpty(show.Title) && string.Equals(showGroup.Key, show.Title.Substring(0, 1), StringComparison.OrdinalIgnoreCase))
                                {
                                    // A title starting with a letter joins its letter group; e.g.
                                    // "apple" goes into "A" because case is ignored.
                                    isSecondStringResult = true;
                                    GroupedShows<Show> foundGroup = showGroup;
                                    foundGroup.Add(show);
                                }
                            }
                            // Reached only for a non-empty title whose first character is neither
                            // a digit nor any group key, such as "!" or "[".
                            if(!isSecondStringResult)
                            {
                                GroupedShows<Show> newShows = new GroupedShows<Show>(show);
                                if(groupedShows.Count == 0)
                                {
                                    groupedShows.Add(newShows);
                                }
                                else if (string.Compare(show.Title.Substring(0, 1), groupedShows[groupedShows.Count -1].Key, StringComparison.OrdinalIgnoreCase) > 0)
                                {
                                    // The comparison is ordinal and ignores case: "[" sorts after
                                    // "Z" and is appended at the end, while "!" sorts before "#"
                                    // and goes first, below.
                                    groupedShows.Add(newShows);
                                }
                                else if (string.Compare(show.Title.Substring(0, 1), groupedShows[0].Key, StringComparison.OrdinalIgnoreCase) < 0)
                                {
                                    groupedShows.Insert(0, newShows);
                                }
                                else
                                {
                                    // Otherwise the loop looks for neighbouring keys that bracket
                                    // the character; e.g. "$" lies between "#" and "A", so its
                                    // group is inserted at position 1.
                                    for (int l = 0; l < groupedShows.Count; l++)
                                    {
                                        if (string.Compare(show.Title.Substring(0, 1), (groupedShows[l]).Key, StringComparison.OrdinalIgnoreCase) > 0 && string.Compare(show.Title.Substring(0, 1), (groupedShows[l+1]).Key, StringComparison.OrdinalIgnoreCase) < 0)
                                        {
                                            groupedShows.Insert(l+1, newShows);
                                        }
                                    }
                                }
                                newShows.Add(show);
                            }
                        }
                        else
                        {
                            // Flat mode keeps the rows in their original order, with no grouping
                            // by title.
                            groupOfShows.Add(show);
                        }

                    }

                }
            }
        }
    }
}
