/*
 * Backs the main page of a Windows Phone app through data binding. The view model is constructed
 * with its MainPage, and Init then builds the Model and fills the title, info text, button label
 * and button state from localized resources. Each property setter raises PropertyChanged, so bound
 * controls refresh. The nested converter turns the bool visibility flag into a Visibility value
 * for XAML. CallToSubscribe reads the phone number and display name from the Model and opens a
 * call prompt, so it must run after Init.
 */
using System;
using System.ComponentModel;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using Microsoft.Phone.Tasks;

using SelfProvision.L10n.Resx;

namespace SelfProvision
{
    public class MainViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        private string _appTitleText = string.Empty;
        private string _infoTextTB = string.Empty;
        private string _button1Content = string.Empty;

        private bool _btn1IsEnabled;
        public bool _btn1Visibility;
        private MainPage view;
        private Model MainModel;

        /// <summary>
        /// Raises PropertyChanged only when a listener is attached. The string must match the
        /// property name exactly, or bound controls will not update.
        /// </summary>
        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public string InfoTextTB
        {
            get
            {
                // The getter ignores _infoTextTB and always returns the localized dialog text, so
                // the setter only makes bindings re-read that same resource value.
                return AppResources.NwwpDalradexDialogText;
            }
            set
            {
                if (value != _infoTextTB)
                {
                    _infoTextTB = value;
                    NotifyPropertyChanged("InfoTextTB");
                }
            }
        }

        public String AppTitleText
        {
            get
            {
                // As with InfoTextTB, the stored value is never read back, so bindings always see
                // the localized title.
                return AppResources.NwwpDalradexAppTitleText;
            }
            set
            {
                if (value != _appTitleText)
                {
                    _appTitleText = value;
                    NotifyPropertyChanged("AppTitleText");
                }
            }
        }

        public string Button1Content
        {
            get
            {
                return _button1Content;
            }
            set
            {
                if (value != this._button1Content)
                {
                    this._button1Content = value;
                    NotifyPropertyChanged("Button1Content");
                }
            }
        }

        public bool Btn1IsEnabled
        {
            get
            {
                return _btn1IsEnabled;
            }
            set
            {
                if (value != _btn1IsEnabled)
                {
                    _btn1IsEnabled = value;
                    NotifyPropertyChanged("Btn1IsEnabled");
                }
            }
        }

        public bool Btn1Visibility
        {
            get
            {
                return _btn1Visibility;
            }
            set
            {
                if (_btn1Visibility != value)
                {
                    _btn1Visibility = value;
                    NotifyPropertyChanged("Btn1Visibility");
                }
            }
        }


        public class VisibilityConverter : IValueConverter
        {
            public object Convert(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                // Unboxing to bool throws if the bound value is null or not a bool. True gives
                // Visible, and false gives Collapsed, which leaves the control taking no layout
                // space.
                return ((bool)value) ? Visibility.Visible : Visibility.Collapsed;
            }

            public object ConvertBack(object value, Type targetType,
                object parameter, CultureInfo culture)
            {
                Visibility visibility = (Visibility)value;
                return (visibility == Visibility.Visible);
            }
        } // VisibilityConverter


        // constructor
        public MainViewModel(MainPage parentView)
        {
            this.view = parentView;

        }


        public void Init()
        {
            // The Model is created here rather than in the constructor, so CallToSubscribe throws
            // NullReferenceException if it is invoked before Init.
            MainModel = new Model();


            // initialize
            Btn1IsEnabled = true;
            Btn1Visibility = true;
            AppTitleText = AppResources.NwwpDalradexAppTitleText;
            InfoTextTB = AppResources.NwwpDalradexDialogText;
            Button1Content = AppResources.NwwpDalradexCallToSubscribeButtonText;
        }


        public void CallToSubscribe()
        {



            PhoneCallTask phoneCallTask = new PhoneCallTask();
            phoneCallTask.PhoneNumber = MainModel.PhoneNumber;
            phoneCallTask.DisplayName = MainModel.DisplayName;
            // Show opens the system call prompt, and the user confirms there before the number is
            // dialed.
            phoneCallTask.Show();
        }//call_to_subscribe()



    } //MainViewModel
}
