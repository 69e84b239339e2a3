/*
 * A sign-up row pairing asset info with a text brush. Two shared static brushes are provided:
 * opaque black for selected and opaque light grey (215, 215, 215) for unselected. Only TextColor
 * raises PropertyChanged.
 */
using System;
using System.ComponentModel;

namespace DALVERO
{
    public class SignupViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Static brush instances shared by every row. Changing one brush's color changes it for
        /// every row holding that brush.
        /// </summary>
        public static System.Windows.Media.SolidColorBrush SelectedColor =
          new System.Windows.Media.SolidColorBrush(
          System.Windows.Media.Color.FromArgb(255, 0, 0, 0));
        public static System.Windows.Media.SolidColorBrush UnselectedColor =
            new System.Windows.Media.SolidColorBrush(
            System.Windows.Media.Color.FromArgb(255, 215, 215, 215));

        System.Windows.Media.SolidColorBrush textColor;
        public System.Windows.Media.SolidColorBrush TextColor 
        { 
            get
            {
                return textColor;
            }
            set
            {
                textColor = value;
                NotifyPropertyChanged("TextColor");
            }
        }

        public TAssetInfo AssetInfo { get; set; }

       public SignupViewModel(TAssetInfo assetInfo, System.Windows.Media.SolidColorBrush color)
	    {
            // Writes the field directly, so construction raises no TextColor notification.
            this.textColor = color;
            this.AssetInfo = assetInfo;
	    }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
