/*
 * Describes one recorded history entry for binding: its name, text, time, link, icon, location,
 * accuracy and colour, plus visibility flags for the located and not-located states. Each setter
 * stores the value and raises PropertyChanged with the property's name, except Id, which is a
 * plain auto-property. CompareTo and the static AccuracyComparison order entries by the major
 * radius of their accuracy, in opposite directions. HistoryViewModel.setItems builds these items
 * from parallel lists.
 */
using System;
using System.ComponentModel;
using Windows.ApplicationModel;

using System.Windows;

namespace DALVERO
{
    /// <summary>
    /// A ViewModel for a single History item.
    /// </summary>
    public class HistoryItemViewModel : INotifyPropertyChanged, IComparable<HistoryItemViewModel>
    {

        private string _notLocatedText;
        /// <summary>
        /// Has no initializer, so LocatedVisibility starts as Visibility.Visible, the enum's
        /// default, while NotLocatedVisibility starts Collapsed.
        /// </summary>
        private Visibility _locatedVisibility;
        public string NotLocatedText
        {
            get { return _notLocatedText; }
            set { _notLocatedText = value; NotifyPropertyChanged("NotLocatedText"); }
        }
        public Visibility NotLocatedVisibility
        {
            get { return _notLocatedVisibility; }
            set { _notLocatedVisibility = value; NotifyPropertyChanged("NotLocatedVisibility"); }
        }
        public Visibility LocatedVisibility
        {
            get { return _locatedVisibility; }
            set { _locatedVisibility = value; NotifyPropertyChanged("LocatedVisibility"); }
        }
        /// <summary>
        /// Declared after the properties that use it, but its Collapsed initializer still runs
        /// before the constructor body, so a new item starts with the not-located part hidden.
        /// </summary>
        private Visibility _notLocatedVisibility = Visibility.Collapsed;


        private string _name;
        private string _descr;
        private string _timeStr;
        private DateTime _dateRecorded;
        private string _url;
        private string _iconPath;


        #region property getters and setters
        public string Name
        {
            get{return _name;}
            set { _name = value; NotifyPropertyChanged("Name"); }
        }
        public string Description
        {
            get{return _descr;}
            set { _descr = value; NotifyPropertyChanged("Description"); }
        }
        public string TimeStr
        {
            get{return _timeStr;}
            set{_timeStr = value; NotifyPropertyChanged("TimeStr");}
        }
        public DateTime DateRecorded
        {
            get { return _dateRecorded; }
            set { _dateRecorded = value; NotifyPropertyChanged("DateRecorded"); }
        }
        public string Url
        {
            get { return _url; }
            set { _url = value; NotifyPropertyChanged("Url"); }
        }
        public string IconPath
        {
            get{return _iconPath;}
            set{_iconPath = value; NotifyPropertyChanged("IconPath");}
        }
        private DayOfWeek historyDay;
        public DayOfWeek HistoryDay
        {
            get { return historyDay; }
            set { historyDay = value; NotifyPropertyChanged("HistoryDay"); }
        }
        /// <summary>
        /// Typed as DayOfWeek, like HistoryDay. GetHistoryCategoryIndex turns it into a number.
        /// </summary>
        private DayOfWeek _historyCategory;
        public DayOfWeek HistoryCategory
        {
            get { return _historyCategory; }
            set { _historyCategory = value; NotifyPropertyChanged("HistoryCategory"); }
        }
        private TLongLat _location;
        private TAccuracy accuracy;
        private LLColorBrush llColor;
        private string imgSource;
        private double text_Locate_Width;
        private long uniqueID;

        public TLongLat Location
        {
            get { return _location; }
            set { _location = value; NotifyPropertyChanged("Location"); }
        }
        public TAccuracy Accuracy
        {
            get{ return accuracy;}
            set { accuracy = value; NotifyPropertyChanged("Accuracy"); }
        } 
        public LLColorBrush LLColor
        {
            get{return llColor;}
            set{llColor = value; NotifyPropertyChanged("LLColor");}
        }
        public string ImgSource
        {
            get { return imgSource; }
            set { imgSource = value; NotifyPropertyChanged("ImgSource"); }
        }
        public double Text_Locate_Width
        {
            get { return text_Locate_Width; }
            set { text_Locate_Width = value; NotifyPropertyChanged("Text_Locate_Width"); }
        }
        /// <summary>
        /// Unlike UniqueID, Id raises no change notification, so a bound view will not update if it
        /// changes after binding.
        /// </summary>
        public long Id { get; set; }

        public long UniqueID
        {
            get { return uniqueID; }
            set { uniqueID = value; NotifyPropertyChanged("UniqueID"); }
        }


        #endregion

        /// <summary>
        /// Swaps the arguments to CompareTo, which reverses the order. With h1 radius 10 and h2
        /// radius 50 it evaluates h2.CompareTo(h1), which returns -1 because 50 is larger, so h1
        /// with radius 10 sorts first: smallest radius first.
        /// </summary>
        public static Comparison<HistoryItemViewModel> AccuracyComparison = new Comparison<HistoryItemViewModel>((h1, h2) => h2.CompareTo(h1));

        #region INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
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

        public HistoryItemViewModel() { }

        #region CompareTo implementation
        /// <summary>
        /// Returns an integer reflecting the difference between the accuracies.  Useful for sorting lists.
        /// </summary>
        public int CompareTo(HistoryItemViewModel other)
        {
            if (this.accuracy.majorRadius > other.accuracy.majorRadius) return -1;
            if (this.accuracy.majorRadius < other.accuracy.majorRadius) return 1;
            return 0;
        }
        #endregion

        #region ToString Implementation
        /// <summary>
        /// Returns a string that represents the object
        /// </summary>
        public override string ToString()
        {
            // DateRecorded is formatted by DateTime's default ToString, and a null string property
            // appears as nothing after its label.
            return "[HistoryItem] " + "Name=" + Name + ", Date=" + DateRecorded + ", Description=" + Description + ", Url=" + Url;
        }
        #endregion

        /// <summary>
        /// Casts the DayOfWeek value to its number, from Sunday as 0 to Saturday as 6; a Wednesday
        /// category gives 3.
        /// </summary>
        public int GetHistoryCategoryIndex()
        {
            return (int)this.HistoryCategory;
        }
    }
}
