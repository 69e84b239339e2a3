/*
 * Holds one list entry's display state for binding: id, name, notification text, icon, bitmap,
 * several colours and progress-bar settings. Most setters store the value and raise
 * PropertyChanged with the property's name. IsLocatingActive, IsHistoryActive and MemberState only
 * store the value, so changes to them reach no binding. IsItemSelected reads selection from the
 * progress bar's visibility, and getComparableProperty supplies Name for the ILLComparableModel
 * interface.
 */
using System;
using System.ComponentModel;
using System.Windows.Media.Imaging;
using System.Windows;
using CyvoTro;

namespace DALVERO
{
    public class ItemViewModel : ILLComparableModel, INotifyPropertyChanged
    {
        private long id;
        private string name;
        private string locateNotification;
        private string _lineThree;
        private string _iconPath;
        private BitmapImage bmp;
        private LLColorBrush llColor;
        private LLColorBrush member_name_Color;
        /// <summary>
        /// Backs ProgessValue. The notification string repeats that spelling, so bindings must use
        /// the same spelling.
        /// </summary>
        private int progessValue;
        /// <summary>
        /// Has no initializer, so it starts as Visibility.Visible, the enum's default.
        /// IsItemSelected therefore reports true for a newly built item until the bar is explicitly
        /// collapsed.
        /// </summary>
        private Visibility progressBarVisibility;
        /// <summary>
        /// Also starts as Visible by default, like progressBarVisibility.
        /// </summary>
        private Visibility canvasVisibility;
        private double progressBarHeight;
        private LLColorBrush progressForground;
        private LLColorBrush progressBackGround;
        private bool isLocatingActive;
        private bool isHistoryActive;

        #region property getters and setters
        public long Id
        {
            get{return id;}
            set { 
                id = value; 
                NotifyPropertyChanged("Id"); 
            }
        }
        public string Name
        {
            get { return name; }
            set { 
                name = value; NotifyPropertyChanged("Name"); 
            }
        }
        public string LocateNotification
        {
            get{return locateNotification;}
            set{ locateNotification = value; NotifyPropertyChanged("LocateNotification"); }
        }
        public string LineThree
        {
            get{return _lineThree;}
            set{_lineThree = value; NotifyPropertyChanged("LineThree");}
        }
        public string IconPath
        {
            get{return _iconPath;}
            set{_iconPath = value; NotifyPropertyChanged("IconPath");}
        }
        public BitmapImage Bmp
        {
            get{return bmp;}
            set{bmp = value; NotifyPropertyChanged("Bmp");}
        }
        public LLColorBrush LLColor
        {
            get{return llColor;}
            set{llColor = value; NotifyPropertyChanged("LLColor");}
        }
        public LLColorBrush Member_name_Color
        {
            get { return member_name_Color;}
            set { member_name_Color = value; NotifyPropertyChanged("Member_name_Color"); }
        }
        public int ProgessValue
        {
            get { return progessValue; }
            set { progessValue = value; NotifyPropertyChanged("ProgessValue"); }
        }
        public Visibility ProgressBarVisibility
        {
            get { return progressBarVisibility; }
            set { progressBarVisibility = value; NotifyPropertyChanged("ProgressBarVisibility"); }
        }
        /// <summary>
        /// Selection is not stored separately: an item counts as selected exactly when
        /// ProgressBarVisibility is Visible, and any other value reads as not selected.
        /// </summary>
        public bool IsItemSelected()
        {
            return ProgressBarVisibility == Visibility.Visible ? true : false;
        }
        public Visibility CanvasVisibility
        {
            get { return canvasVisibility; }
            set { canvasVisibility = value; NotifyPropertyChanged("CanvasVisibility"); }
        }
        public double ProgressBarHeight
        {
            get { return progressBarHeight; }
            set { progressBarHeight = value; NotifyPropertyChanged("ProgressBarHeight"); }
        }
        public LLColorBrush ProgressForground
        {
            get { return progressForground; }
            set { progressForground = value; NotifyPropertyChanged("ProgressForground"); }
        }
        public LLColorBrush ProgressBackGround
        {
            get { return progressBackGround; }
            set { progressBackGround = value; NotifyPropertyChanged("ProgressBackGround"); }
        }
        /// <summary>
        /// Plain flags with no notification; views bound to them will not refresh when they change.
        /// </summary>
        public bool IsLocatingActive
        {
            get { return isLocatingActive; }
            set { isLocatingActive = value; }
        }
        public bool IsHistoryActive
        {
            get { return isHistoryActive; }
            set { isHistoryActive = value; }
        }

        /// <summary>
        /// Starts at -1 until a state is assigned. Like the two flags above, it raises no
        /// notification.
        /// </summary>
        private int memberState = -1;
        public int MemberState { get { return memberState; } set { memberState = value; } }

        #endregion
        

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Leaves every field at its default; only memberState has a non-default start value.
        /// </summary>
        public ItemViewModel()
        {
        }
        #region ILLComparableModel methods
        /// <summary>
        /// Returns Name, which may be null, as the value the ILLComparableModel contract exposes.
        /// </summary>
        public string getComparableProperty()
        {
            return this.Name;
        }
        #endregion
    }
}
