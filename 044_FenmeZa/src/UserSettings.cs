/*
 * Holds a set of user options as a bindable object: two on/off flags and, for each of five fields
 * (folder, title, secret1, secret2, notes), a header, an override and a placeholder string. Every
 * property setter stores the new value and then raises PropertyChanged with that property's name,
 * so anything bound to the object, such as a UI, can refresh. No setter validates its value or
 * compares it with the old one, so assigning the same value again still raises the event. No other
 * state is shared between properties.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Newtonsoft.Json;
using System.ComponentModel;

namespace FenmeZa
{
    public class UserSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// Both flags start false, as bool fields do by default.
        /// </summary>
        private bool _enable_self_destruct;

        private bool _enable_notification;

        private string _folder_header;
        private string _folder_override;
        /// <summary>
        /// Each placeholder starts as a single space rather than null, while the header and
        /// override strings start null until something assigns them.
        /// </summary>
        private string _folder_placeholder = " ";

        private string _title_header;
        private string _title_override;
        private string _title_placeholder = " ";

        private string _secret1_header;
        private string _secret1_override;
        private string _secret1_placeholder = " ";

        private string _secret2_header;
        private string _secret2_override;
        private string _secret2_placeholder = " ";

        private string _notes_header;
        private string _notes_override;
        private string _notes_placeholder = " ";

        /// <summary>
        /// Every setter below follows the same order: store first, then notify, so a handler that
        /// reads the property back sees the new value. The string passed to NotifyPropertyChanged
        /// must match the property name exactly, or bindings listening for that name will not
        /// update.
        /// </summary>
        public bool enable_self_destruct
        {
            get { return _enable_self_destruct; }
            set
            {
                _enable_self_destruct = value;
                NotifyPropertyChanged("enable_self_destruct");
            }
        }

        public bool enable_notification
        {
            get { return _enable_notification; }
            set
            {
                _enable_notification = value;
                NotifyPropertyChanged("enable_notification");
            }
        }


        /// <summary>
        /// The header, override and placeholder properties for folder, title, secret1, secret2 and
        /// notes are identical in shape and differ only in field and name. A new field added here
        /// needs its own backing fields and matching name strings.
        /// </summary>
        public string folder_header
        {
            get { return _folder_header; }
            set
            {
                _folder_header = value;
                NotifyPropertyChanged("folder_header");
            }
        }

        public string folder_override
        {
            get { return _folder_override; }
            set
            {
                _folder_override = value;
                NotifyPropertyChanged("folder_override");
            }
        }

        public string folder_placeholder
        {
            get { return _folder_placeholder; }
            set
            {
                _folder_placeholder = value;
                NotifyPropertyChanged("folder_placeholder");
            }
        }


        public string title_header
        {
            get { return _title_header; }
            set
            {
                _title_header = value;
                NotifyPropertyChanged("title_header");
            }
        }

        public string title_override
        {
            get { return _title_override; }
            set
            {
                _title_override = value;
                NotifyPropertyChanged("title_override");
            }
        }

        public string title_placeholder
        {
            get { return _title_placeholder; }
            set
            {
                _title_placeholder = value;
                NotifyPropertyChanged("title_placeholder");
            }
        }

        public string secret1_header
        {
            get { return _secret1_header; }
            set
            {
                _secret1_header = value;
                NotifyPropertyChanged("secret1_header");
            }
        }

        public string secret1_override
        {
            get { return _secret1_override; }
            set
            {
                _secret1_override = value;
                NotifyPropertyChanged("secret1_override");
            }
        }

        public string secret1_placeholder
        {
            get { return _secret1_placeholder; }
            set 
            {
                _secret1_placeholder = value;
                NotifyPropertyChanged("secret1_placeholder");
            }
        }

        public string secret2_header
        {
            get { return _secret2_header; }
            set
            {
                _secret2_header = value;
                NotifyPropertyChanged("secret2_header");
            }
        }

        public string secret2_override
        {
            get { return _secret2_override; }
            set
            {
                _secret2_override = value;
                NotifyPropertyChanged("secret2_override");
            }
        }

        public string secret2_placeholder
        {
            get { return _secret2_placeholder; }
            set
            {
                _secret2_placeholder = value;
                NotifyPropertyChanged("secret2_placeholder");
            }
        }

        public string notes_header
        {
            get { return _notes_header; }
            set
            {
                _notes_header = value;
                NotifyPropertyChanged("notes_header");
            }
        }

        public string notes_override
        {
            get { return _notes_override; }
            set
            {
                _notes_override = value;
                NotifyPropertyChanged("notes_override");
            }
        }

        public string notes_placeholder
        {
            get { return _notes_placeholder; }
            set
            {
                _notes_placeholder = value;
                NotifyPropertyChanged("notes_placeholder");
            }
        }

        /// <summary>
        /// Null while nothing has subscribed, which is why NotifyPropertyChanged checks before
        /// invoking.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Public, so outside code can also raise a change notification for any name, including one
        /// that matches no property.
        /// </summary>
        public void NotifyPropertyChanged(String propertyName)
        {
            // Copying the delegate to a local first means that if another thread removes the last
            // handler after the null check, the call still uses the non-null copy.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                // Handlers run synchronously on the thread that ran the setter, with this object
                // as sender.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }



    }
}
