/*
 * Groups history entries under one heading: a date, day text, tag, header number and two layout
 * widths, each raising PropertyChanged when set. setItems rebuilds the Items collection from
 * parallel lists, with one HistoryItemViewModel per index, and points every item at the same white
 * pin image inside the installed package. Items is replaced rather than cleared and raises no
 * notification, so a consumer must read Items again after calling setItems.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Package = Windows.ApplicationModel.Package;

namespace DALVERO
{
    /// <summary>
    /// A ViewModel for a group of history items stored in one dictionary.
    /// </summary>
    public class HistoryViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private DateTime date;
        private string day;
        private int tag;
        private int header_title;
        private double section_Header_Width;
        private double section_Number_Btn_Width;

        #region properties
        public DateTime Date {
            get {
                return date;
            }
            set {
                date = value;
                NotifyPropertyChanged("Date");
            }
        }
        public string Day {
            get {
                return day;
            }
            set {
                day = value;
                NotifyPropertyChanged("Day");
            }
        }
        public int Tag {
            get {
                return tag;
            }
            set {
                tag = value;
                NotifyPropertyChanged("Tag");
            }
        }
        public int Header_title {
            get {
                return header_title;
            }
            set {
                header_title = value;
                NotifyPropertyChanged("Header_title");
            }
        }
        public double Section_Header_Width {
            get {
                return section_Header_Width;
            }
            set {
                section_Header_Width = value;
                NotifyPropertyChanged("Section_Header_Width");
            }
        }
        public double Section_Number_Btn_Width {
            get {
                return section_Number_Btn_Width;
            }
            set {
                section_Number_Btn_Width = value;
                NotifyPropertyChanged("Section_Number_Btn_Width");
            }
        }
        #endregion

        /// <summary>
        /// Relative path that setItems joins to the package install folder to form each item's
        /// ImgSource.
        /// </summary>
        const string whitePin = "Assets\\Images\\icon_pin_white.png";
        

        public HistoryViewModel()
        {
            // Starts empty so that Items is never null before setItems runs.
            Items = new ObservableCollection<HistoryItemViewModel>();
        }

        /// <summary>
        /// An observable collection storing the history items.
        /// </summary>
        public ObservableCollection<HistoryItemViewModel> Items { get; private set; }

        /// <summary>
        /// Set the items in the model.
        /// </summary>
        public void setItems(List<string> names, List<string> descriptions, List<DateTime> dates, List<string> urls, List<string> iconPaths, List<TLongLat> locations, List<TAccuracy> accuracies, List<LLColorBrush> color, List<long> ids)
        {
            // A new collection is created on every call, so items from an earlier call are
            // dropped, not merged.
            Items = new ObservableCollection<HistoryItemViewModel>();

            // names sets the count. Every other list must hold at least as many entries or
            // indexing throws ArgumentOutOfRangeException, and extra entries are ignored. With
            // three names, indices 0 to 2 are read from each list.
            for (int i = 0; i<names.Count; i++)
            {
                HistoryItemViewModel item = new HistoryItemViewModel();
                item.Name = names[i];
                item.Description = descriptions[i];
                item.DateRecorded = dates[i];
                item.Url = urls[i];
                item.IconPath = iconPaths[i];
                item.Location = locations[i];
                item.Accuracy = accuracies[i];
                item.LLColor = color[i];
                item.Id = ids[i];

                // Built for each item from the install folder, a backslash and whitePin, so every
                // item gets the same path. TimeStr, HistoryDay, HistoryCategory and UniqueID are
                // not set here and keep their defaults.
                string imageSource = Package.Current.InstalledLocation.Path + "\\" + whitePin;
                item.ImgSource = imageSource;
                Items.Add(item);
            }
        }

        /// <summary>
        /// Notify that a property has been changed
        /// </summary>
        /// <param name="propertyName">Property name</param>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
