/*
 * Design-time sample data for a list of saved logins, built from two classes that raise
 * PropertyChanged so bound controls refresh. SampleSavedLoginsDS fills itself from a XAML resource
 * through Application.LoadComponent and exposes a single collection. SavedLoginsCollItem holds the
 * values for one login: display image and name, a numeric id, the user name, several token strings
 * and a server id. Each of its setters stores a value and announces it only when it differs from
 * what is already held.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace Expression.Blend.SampleData.SampleSavedLoginsDS
{
    public class SampleSavedLoginsDS : INotifyPropertyChanged
    {
        /// <summary>
        /// Raises PropertyChanged with the given name only when a handler is attached; with no
        /// subscribers the null check skips the call that would otherwise throw.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        /// <summary>
        /// The property has no setter, so anything that fills the collection must add to this same
        /// instance, which is created along with the object.
        /// </summary>
        private SavedLoginsColl _SavedLoginsColl = new SavedLoginsColl();

        public SampleSavedLoginsDS()
        {
            try
            {
                // The relative URI points to the XAML in this assembly's resources; LoadComponent
                // applies that markup's values to this existing instance rather than creating a
                // new one.
                System.Uri resourceUri = new System.Uri("/telneLia;component/SampleData/SampleSavedLoginsDS/SampleSavedLoginsDS.xaml", System.UriKind.RelativeOrAbsolute);
                // If loading throws, the empty catch swallows it, so construction still succeeds
                // and the collection keeps whatever it held, possibly nothing.
                System.Windows.Application.LoadComponent(this, resourceUri);
            }
            catch
            {
            }
        }

        public SavedLoginsColl SavedLoginsColl
        {
            get
            {
                return this._SavedLoginsColl;
            }
        }
    }

    /// <summary>
    /// One saved login whose properties all follow the same compare, store and notify pattern.
    /// </summary>
    public class SavedLoginsCollItem : INotifyPropertyChanged
    {
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        public string UserImageToDisplay
        {
            get
            {
                return this._UserImageToDisplay;
            }
            set
            {
                // For strings, != compares text, so assigning equal text raises no event, while
                // assigning null over the string.Empty default does raise one.
                if (this._UserImageToDisplay != value)
                {
                    this._UserImageToDisplay = value;
                    OnPropertyChanged("UserImageToDisplay");
                }
            }
        }
        /// <summary>
        /// Starts as string.Empty rather than null, so a bound text shows blank before any value is
        /// set.
        /// </summary>
        private string _UserImageToDisplay = string.Empty;

        public string UserNameToDisplay
        {
            get
            {
                return this._UserNameToDisplay;
            }
            set
            {
                if (this._UserNameToDisplay != value)
                {
                    this._UserNameToDisplay = value;
                    OnPropertyChanged("UserNameToDisplay");
                }
            }
        }
        private string _UserNameToDisplay = string.Empty;

        public double LoginId
        {
            get
            {
                return this._LoginId;
            }
            set
            {
                // LoginId is a double compared exactly, so 1.0 and 1.0000001 count as different; a
                // NaN assignment never equals the stored value and raises the event each time.
                if (this._LoginId != value)
                {
                    this._LoginId = value;
                    OnPropertyChanged("LoginId");
                }
            }
        }
        private double _LoginId;

        public string UserName
        {
            get
            {
                return this._UserName;
            }
            set
            {
                if (this._UserName != value)
                {
                    this._UserName = value;
                    OnPropertyChanged("UserName");
                }
            }
        }
        private string _UserName = string.Empty;

        /// <summary>
        /// AuthToken, LoginToken and NativeAuthToken are independent strings with no check tying
        /// one to another.
        /// </summary>
        public string AuthToken
        {
            get
            {
                return this._AuthToken;
            }
            set
            {
                if (this._AuthToken != value)
                {
                    this._AuthToken = value;
                    OnPropertyChanged("AuthToken");
                }
            }
        }
        private string _AuthToken = string.Empty;

        public string LoginToken
        {
            get
            {
                return this._LoginToken;
            }
            set
            {
                if (this._LoginToken != value)
                {
                    this._LoginToken = value;
                    OnPropertyChanged("LoginToken");
                }
            }
        }
        private string _LoginToken = string.Empty;

        public string ServerId
        {
            get
            {
                return this._ServerId;
            }
            set
            {
                if (this._ServerId != value)
                {
                    this._ServerId = value;
                    OnPropertyChanged("ServerId");
                }
            }
        }
        private string _ServerId = string.Empty;

        public string NativeAuthToken
        {
            get
            {
                return this._NativeAuthToken;
            }
            set
            {
                if (this._NativeAuthToken != value)
                {
                    this._NativeAuthToken = value;
                    OnPropertyChanged("NativeAuthToken");
                }
            }
        }
        private string _NativeAuthToken = string.Empty;
    }
}
