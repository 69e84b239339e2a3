/*
 * Holds the data for an alert dialog that a view can bind to: the message, the title, the texts of
 * the left and right buttons and the check box, and the click and check handlers for each. Every
 * public setter except the one for AlertType raises PropertyChanged, so a bound view refreshes
 * when a caller changes a field. Each constructor first fills in defaults through Init and then
 * queues the title assignment on the UI dispatcher. Close is the default left-button action and
 * hides the alert through BaseRadioApplication.
 */
using System.Windows;
using Mirovia.Radio;
using System.ComponentModel;
using System.Windows.Threading;

namespace Mirovia.Controller.Alerts
{
    public class Alert : INotifyPropertyChanged
    {
        private string mType;
        /// <summary>
        /// Only this class and its subclasses can change the type, and that change raises no
        /// PropertyChanged. Init sets it to "Base".
        /// </summary>
        public string AlertType
        {
            get
            {
                return mType;
            }
            protected set
            {
                mType = value;
            }
        }
      
        private string mMessage;
        private string mTitle;
        private string mLButtonText;
        private string mRButtonText;
        private string mCheckBoxText;
        /// <summary>
        /// When no handler is assigned, these fields stay null. The exception is the left button,
        /// which Init wires to Close.
        /// </summary>
        private RoutedEventHandler mLButtonHandler;
        private RoutedEventHandler mRButtonHandler;
        private RoutedEventHandler mCheckBoxCheckedHandler;
        private RoutedEventHandler mCheckBoxUncheckedHandler;
        private RoutedEventHandler mSubLnkClickHandler;

        public string LeftButtonText
        {
            get
            {
                return mLButtonText;
            }
            set
            {
                mLButtonText = value;
                OnPropertyChanged("LeftButtonText");
            }
        }
        public string RightButtonText
        {
            get
            {
                return mRButtonText;
            }
            set
            {
                mRButtonText = value;
                OnPropertyChanged("RightButtonText");
            }
        }
        public string CheckBoxText
        {
            get
            {
                return mCheckBoxText;
            }
            set
            {
                mCheckBoxText = value;
                OnPropertyChanged("CheckBoxText");
            }
        }
        public RoutedEventHandler LeftButtonHandler
        {
            get
            {
                return mLButtonHandler;
            }
            set
            {
                mLButtonHandler = value;
                OnPropertyChanged("LeftButtonHandler");
            }
        }
        public RoutedEventHandler RightButtonHandler
        {
            get
            {
                return mRButtonHandler;
            }
            set
            {
                mRButtonHandler = value;
                OnPropertyChanged("RightButtonHandler");
            }
        }
        public RoutedEventHandler CheckBoxCheckedHandler
        {
            get
            {
                return mCheckBoxCheckedHandler;
            }
            set
            {
                mCheckBoxCheckedHandler = value;
                OnPropertyChanged("CheckBoxCheckedHandler");
            }
        }
        public RoutedEventHandler CheckBoxUncheckedHandler
        {
            get
            {
                return mCheckBoxUncheckedHandler;
            }
            set
            {
                mCheckBoxUncheckedHandler = value;
                OnPropertyChanged("CheckBoxUncheckedHandler");
            }
        }
        public RoutedEventHandler SubLnkClickHandler
        {
            get
            {
                return mSubLnkClickHandler;
            }
            set
            {
                mSubLnkClickHandler = value;
                OnPropertyChanged("SubLnkClickHandler");
            }
        }
        public string Message
        {
            get
            {
                return mMessage;
            }
            set
            {
                mMessage = value;
                OnPropertyChanged("Message");
            }
        }

        public string Title
        {
            get
            {
                return mTitle;
            }
            set
            {
                mTitle = value;
                OnPropertyChanged("Title");
            }
        }

        public Alert()
        {
            Init();
            // BeginInvoke runs the lambda later on the UI thread, so right after construction
            // Title may still be null. The lambda writes mTitle directly, so no PropertyChanged is
            // raised for it. The "as" cast leaves the title null when the "AlertTitle" resource is
            // missing or is not a string.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                mTitle = Application.Current.Resources["AlertTitle"] as string;
            });
        }
        public Alert(string newMessage)
        {
            Init();
            // This must come after Init, which sets mMessage to "BaseAlert". Reversed, every alert
            // would show "BaseAlert".
            mMessage = newMessage;
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                mTitle = Application.Current.Resources["AlertTitle"] as string;
            });
        }
        public Alert(string newMessage, string newTitle)
        {
            Init();
            mMessage = newMessage;
            // The caller's title is applied through the same deferred dispatcher call as the
            // resource title, not at once.
            Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                mTitle = newTitle;
            });
        }

        /// <summary>
        /// Sets the defaults by writing the fields directly, so no PropertyChanged is raised.
        /// Because it is public, calling it later silently resets the message and both buttons to
        /// "BaseAlert", "OK" and "NoOp".
        /// </summary>
        public void Init()
        {
            mType = "Base";
            mMessage = "BaseAlert";
            mLButtonText = "OK";
            mRButtonText = "NoOp";
            // Close matches the RoutedEventHandler signature, so a plain alert dismisses itself on
            // the left button without any further setup.
            mLButtonHandler = Close;
            mCheckBoxText = "";
            
        }
        /// <summary>
        /// Hides both the alert and the busy indicator, so one click clears any busy overlay shown
        /// together with the alert.
        /// </summary>
        public void Close(object sender, RoutedEventArgs e)
        {
            BaseRadioApplication.HideAlert();
            BaseRadioApplication.HideBusy();
        }
    
        protected void OnPropertyChanged(string name)
        {
            // The handler is copied to a local first. Otherwise a subscriber that unsubscribes
            // between the null check and the call could leave the delegate null and cause a
            // NullReferenceException.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
