/*
 * A looping picker column that shows hours, quarter-hour minutes or an AM/PM designator, chosen by
 * setting ItemListSelection. Setting that property rebuilds the item list from the current
 * culture's short time pattern and installs a fresh data source with the first item selected.
 * SelectedValue reads and writes that data source's selection, translating the culture's AM/PM
 * text to and from fixed "AM" and "PM" so callers see culture-neutral values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Globalization;
using Drive.Controls.Toolkit.Primitives;
using Drive.Controls.Interfaces;

namespace Drive.Controls
{
    public class CommuteTimeSelector : LoopingSelector, ICommuteTimeSelector
    {
        public static readonly DependencyProperty ItemListSelectionProperty =
                        DependencyProperty.Register("ItemListSelection", typeof(ListSelection), typeof(CommuteTimeSelector), null);

        private string[] HOURS_LIST_24 = { "0", "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12",
                                          "13", "14", "15", "16", "17", "18", "19", "20", "21", "22", "23" };
        private string[] HOURS_LIST_12 = { "1", "2", "3", "4", "5", "6", "7", "8", "9", "10", "11", "12"};

        private string[] MINUTES_LIST = { "00", "15", "30", "45" };

        public CommuteTimeSelector()
        {
            amFormat = "AM";
            pmFormat = "PM";
        }

        public enum ListSelection
        {
            Hours,
            Minutes,
            AmPm
        }

        public ListSelection ItemListSelection
        {
            get
            {
                return (ListSelection)GetValue(ItemListSelectionProperty);
            }
            set
            {
                SetValue(ItemListSelectionProperty, value);
                // Only a set through this wrapper rebuilds the list; because the property is
                // registered with no metadata callback, a value applied by binding or a direct
                // SetValue skips this call.
                SetupListSelection(value);
            }
        }

        private void SetupListSelection(ListSelection selection)
        {
            // A pattern with no capital H, such as "h:mm tt", counts as 12-hour; "HH:mm" gives
            // 24-hour.
            Is12Hours = !DateTimeFormatInfo.CurrentInfo.ShortTimePattern.Contains("H");

            switch (selection)
            {
                case ListSelection.Hours:
                    itemList = Is12Hours ? new List<string>(HOURS_LIST_12) :
                                           new List<string>( HOURS_LIST_24);
                    break;

                case ListSelection.Minutes:
                    itemList = new List<string>(MINUTES_LIST);
                    break;
                case ListSelection.AmPm:
                    // The times 00:01 and 23:00 fall in the morning and evening halves, so their
                    // AmPmString values give the culture's AM and PM text.
                    DateTimeWrapper wDateTime = new DateTimeWrapper(new DateTime(2000, 12, 1, 0, 1, 0));
                    amFormat = wDateTime.AmPmString;

                    wDateTime = new DateTimeWrapper(new DateTime(2000, 12, 1, 23, 0, 0));
                    pmFormat = wDateTime.AmPmString;

                    itemList = new List<string> { amFormat, pmFormat };
                    // In 24-hour cultures this column is collapsed, though its two-item list is
                    // still built.
                    Visibility = (Is12Hours == true) ? Visibility.Visible : Visibility.Collapsed;
                    break;
            }

            // This replaces DataSource, so any earlier selection is lost and itemList[0] becomes
            // selected: "1" or "0" for hours, "00" for minutes, or the AM text.
            loopDataSource = new ListLoopingDataSource<string>()
            {
                Items = itemList,
                SelectedItem = itemList[0]
            };
        }

        private ListLoopingDataSource<string> loopDataSource
        {
            set
            {
                this.DataSource = value;
            }
        }

        private List<string> itemList;
        private bool Is12Hours;
        private string amFormat;
        private string pmFormat;


        public string SelectedValue
        {
            get
            {
                string ItemSelection = ((ListLoopingDataSource<string>)this.DataSource).SelectedItem as string;

                // The mapping applies only in 12-hour mode; in 24-hour mode a localized designator
                // is returned unchanged.
                if ((Is12Hours == true) && (ItemSelection == amFormat))
                {
                    ItemSelection = "AM";
                }
                else if((Is12Hours == true) && (ItemSelection == pmFormat))
                {
                    ItemSelection = "PM";
                }

                return ItemSelection;
            }
            set
            {
                string ItemSelection = value;

                // Incoming "AM" or "PM" become the localized strings so they match list items;
                // other values such as "7" or "30" pass through unchanged.
                if ((Is12Hours == true) && (ItemSelection == "AM"))
                {
                    ItemSelection = amFormat;
                }
                else if ((Is12Hours == true) && (ItemSelection == "PM"))
                {
                    ItemSelection = pmFormat;
                }

                ((ListLoopingDataSource<string>)this.DataSource).SelectedItem = ItemSelection;
            }
        }
    }
}
