/*
 * Holds the ItemViewModel rows a page binds to, plus a sample bound property. Each setItems
 * overload and setItemsWithByteArry replaces Items with a new collection. Rows are built from
 * parallel lists read at the same index. The Items setter raises no PropertyChanged, so a binding
 * sees the new collection only when it reads Items again. SortItemModel reorders the current rows
 * in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Media.Imaging;

namespace DALVERO
{
    public class MainViewModel : INotifyPropertyChanged
    {
        private String _sampleProperty = "Sample Runtime Property Value";
        public MainViewModel()
        {
            Items = new ObservableCollection<ItemViewModel>();
        }

        public ObservableCollection<ItemViewModel> Items { get; private set; }

        /// <summary>
        /// The loop runs over line1, and each row reuses line2 and iconPath. Rows show a progress
        /// bar at 80 with the canvas hidden.
        /// </summary>
        public void setItems(List<string> line1,string line2,string iconPath)
        {
            this.Items = new ObservableCollection<ItemViewModel>();
            for (int i = 0; i < line1.Count; i++)
            {
                ItemViewModel item = new ItemViewModel();
                item.Name = line1[i];
                item.LocateNotification = line2;
                item.LineThree = line1[i];
                item.IconPath = iconPath;
                item.ProgessValue = 80;
                item.ProgressBarHeight = 11;
                item.CanvasVisibility = System.Windows.Visibility.Collapsed;
                item.ProgressBarVisibility = System.Windows.Visibility.Visible;
                this.Items.Add(item);
            }
        }
        /// <summary>
        /// The loop runs over ids.Count. line1, color, memberNameColor and phoneNumber must each
        /// hold at least that many entries, or indexing throws ArgumentOutOfRangeException. Each
        /// row's image is a cached per-phone file when present, otherwise the installed
        /// placeholder.
        /// </summary>
        public void setItemsWithByteArry(List<long> ids,List<string> line1, string line2,List<LLColorBrush> color,List<LLColorBrush> memberNameColor ,List<string> phoneNumber)
        {
            this.Items = new ObservableCollection<ItemViewModel>();
            for (int i = 0; i < ids.Count; i++)
            {
                ItemViewModel item = new ItemViewModel();
                item.Id = ids[i];
                item.Name = line1[i];
                item.LocateNotification = line2;
                item.LineThree = line1[i];
                Windows.Storage.StorageFolder localFolder = Windows.Storage.ApplicationData.Current.LocalFolder;
                string phoneNo = phoneNumber[i];
                string folderPath = localFolder.Path;              
                // Cache folder under the app's local storage, for example LocalFolder path +
                // "\CachedImageFolder".
                string folderPath2 = folderPath+ "\\" +DTOConstant.CachedImageFolder;
                // The phone number and ".png" are appended to the full placeholder path. For phone
                // N, the name is "\Assets\Images\child_placeholder_img.png" + N + ".png", and it
                // is looked up inside folderPath2.
                string fileName = DTOConstant.Child_Placeholder_Image + phoneNo + ".png";
                BitmapImage bmpImage = null;

                if (CyvoTro.Util.FileExistsAtPath(folderPath2,fileName ))
                {
                   folderPath2 = folderPath2 + "\\" + fileName;
                    bmpImage = new BitmapImage(new Uri(folderPath2, UriKind.Absolute));
                }
                else
                {                    
                    // The placeholder constant already begins with a backslash, so it is appended
                    // to the install path with no separator.
                    folderPath = Windows.ApplicationModel.Package.Current.InstalledLocation.Path + DTOConstant.Child_Placeholder_Image;
                    bmpImage = new BitmapImage(new Uri(folderPath, UriKind.Absolute));
                  
                }
                item.Bmp = bmpImage;
                item.LLColor = color[i];
                item.Member_name_Color = memberNameColor[i];
                // Rows here show the canvas and hide the progress bar. The row color doubles as
                // the progress foreground over an opaque white background.
                item.ProgessValue = 0;
                item.ProgressBarHeight = 11;
                item.ProgressForground = color[i];
                item.CanvasVisibility = System.Windows.Visibility.Visible;
                item.ProgressBarVisibility = System.Windows.Visibility.Collapsed;
                item.ProgressBackGround = new LLColorBrush(System.Windows.Media.Color.FromArgb(255, 255, 255, 255));
              
                this.Items.Add(item);
            }
        }

        /// <summary>
        /// The loop runs over line1.Count, so ids, line2 and line3 must be at least as long. Every
        /// value is taken per row, and the progress bar height is 0.
        /// </summary>
        public void setItems(List<long> ids, List<string> line1, List<string> line2,List<string> line3)
        {
            this.Items = new ObservableCollection<ItemViewModel>();
            for (int i = 0; i < line1.Count; i++)
            {
                ItemViewModel item = new ItemViewModel();
                item.Id = ids[i];
                item.Name = line1[i];
                item.LocateNotification = line2[i];
                item.LineThree = line3[i];
                item.ProgessValue = 0;
                item.ProgressBarHeight = 0;
                item.CanvasVisibility = System.Windows.Visibility.Visible;
                item.ProgressBarVisibility = System.Windows.Visibility.Collapsed;
                this.Items.Add(item);
            }
        }

        /// <summary>
        /// Sample ViewModel property; this property is used in the view to display its value using a Binding
        /// </summary>
        public string SampleProperty
        {
            get
            {
                return _sampleProperty;
            }
            set
            {
                _sampleProperty = value;
                NotifyPropertyChanged("SampleProperty");
            }
        }

        public void SampleMethod()
        {
            SampleProperty = "SampleMethod invoked.";
        }


        public event PropertyChangedEventHandler PropertyChanged;

        // Used to notify Silverlight that a property has changed.
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Selection sort in place, ordered by CyvoTro.Util.ComapareItemModel. It makes O(n²)
        /// comparisons and is not stable, so equal items may change order. Each swap goes through
        /// the indexer, so the collection raises replace notices. A null Items is skipped.
        /// </summary>
        public void SortItemModel()
        {
            if(Items !=null)
            {
                for(int k=0;k<Items.Count-1; k++)
                {
                    int min = k;
                    for(int j =k+1; j<Items.Count; j++)
                    {
                        // The strict less-than keeps the first of several equal minima.
                        if(CyvoTro.Util.ComapareItemModel(Items[j],Items[min])<0)
                        {
                            min = j;
                        }
                    }
                    // Swapping only when a smaller item was found avoids replace notices for rows
                    // already in place.
                    if(min!=k)
                    {
                        ItemViewModel temp = Items[k];
                        Items[k]=Items[min];
                        Items[min] = temp;
                    }
                }
            }
        }
    }
}
