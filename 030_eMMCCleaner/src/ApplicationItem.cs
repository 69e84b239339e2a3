/*
 * Holds one application's display data for a list row: its name, size text, thumbnail token, byte
 * sizes, bar brushes and bar widths. ImageSrc and the three bar widths raise PropertyChanged when
 * set, so a bound view updates when a thumbnail or a width is assigned after the row is shown. The
 * other properties are plain auto-properties that raise nothing, so a view only picks them up if
 * they are set before binding reads them.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System.Windows.Media.Imaging;

namespace eMMCCleaner
{
    public class ApplicationItem : INotifyPropertyChanged
    {
        private BitmapImage _imageSrc;
        public string AppName { set; get; }
        public string SizeText { set; get; }

        public string ThumbnailToken { set; get; }

        public ulong AppInstallSize { set; get; }
        public ulong AppDataSize { set; get; }
        public ulong AppTotalSize { set; get; }

        public SolidColorBrush AppBarBrush { set; get; }
        public SolidColorBrush AppDataBarBrush { set; get; }
        public SolidColorBrush AppDataBarBrushMask { set; get; }

        /// <summary>
        /// Reads the shared Utils value on every get but never raises PropertyChanged, so bindings
        /// see the value from the moment they first read it.
        /// </summary>
        public double NormalFontSize { get { return Utils.NormalFontSize; } }


        /// <summary>
        /// Handlers are kept in this field so the setters can raise the event directly; it stays
        /// null while nothing is subscribed, which is why every raise uses ?.Invoke.
        /// </summary>
        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public BitmapImage ImageSrc
        {
            get { return _imageSrc; }
            set
            {
                _imageSrc = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("ImageSrc"));
            }
        }
        private double _appInstallBarWidth;
        private double _appDataBarWidth;
        private double _appTotalBarWidth;
        public double AppInstallBarWidth
        {
            get { return _appInstallBarWidth; }
            set
            {
                _appInstallBarWidth = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("AppInstallBarWidth"));
            }
        }
        public double AppDataBarWidth
        {
            get { return _appDataBarWidth; }
            set
            {
                _appDataBarWidth = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("AppDataBarWidth"));
            }
        }
        public double AppTotalBarWidth
        {
            get { return _appTotalBarWidth; }
            set
            {
                _appTotalBarWidth = value;
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs("AppTotalBarWidth"));
            }
        }
    }
}
