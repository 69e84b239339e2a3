/*
 * Wraps a VideoModel for binding. Name reads and writes through the model, while duration,
 * privacy, comments, tags, location, the date value, the date text and the filter live in fields
 * here. Every setter stores the value and then raises a change notification under the property's
 * own name. Only the constructor that takes a model sets Tags to an empty collection and
 * PrivacyLevel to Everybody. The parameterless one leaves the model and Tags null, so Name is
 * usable only on instances built with a model.
 */
using Telnezo.Api;
using Telnezo.Common.Extensions;
using Telnezo.Common.Model;
using Telnezo.Common.Model.Extensions;
using Telnezo.Common.ViewModels.Base;
using System.Collections.ObjectModel;
using System.Device.Location;
using System.IO.IsolatedStorage;
using System;

namespace Telnezo.ViewModels
{
    public class VideoViewModel : VMBase
    {

        /// <summary>
        /// Starting privacy level applied by the constructor that takes a model.
        /// </summary>
        const PrivacyLevel DEFAULTPRIVACY = PrivacyLevel.Everybody;
        private float duration;
        private PrivacyLevel privacyLevel;
        private string comments;
        private VideoModel model;
        private ObservableCollection<string> tags;
        private string location;
        private DateTime date;
        /// <summary>
        /// Text form kept apart from date. The property DateTime, of type string, shares its name
        /// with the System.DateTime type; where a type is expected, as in the date field and
        /// VideoDate, the name still means System.DateTime.
        /// </summary>
        private string dateTime;
        private string filter;

        public VideoViewModel()
        {

        }

        public VideoViewModel(VideoModel model)
        {
            this.model = model;
            this.tags = new ObservableCollection<string>();
            this.privacyLevel = DEFAULTPRIVACY;
        }

        public VideoModel Model
        {
            get
            {
                return this.model;
            }
        }

        public string DateTime
        {
            get
            {
                return dateTime;
            }
            set
            {
                this.dateTime = value;
                this.RaisePropertyChanged("DateTime");
            }
        }

        public string Location
        {
            get
            {
                return location;
            }
            set
            {
                this.location = value;
                this.RaisePropertyChanged("Location");
            }
        }

        /// <summary>
        /// Raises Tags only when the whole collection is replaced. Adding or removing items goes
        /// through the ObservableCollection's own change events.
        /// </summary>
        public virtual ObservableCollection<string> Tags
        {
            get
            {
                return this.tags;
            }
            // Tags, Name, Duration, Comments and VideoDate have internal setters, so only code in
            // this assembly can change them. DateTime, Location, Filter and PrivacyLevel can be
            // set from anywhere.
            internal set
            {
                this.tags = value;
                this.RaisePropertyChanged("Tags");
            }
        }

        public string Name
        {
            get
            {
                return this.model.Name;
            }
            // Writes straight into the wrapped model rather than into a field of this class.
            internal set
            {
                this.model.Name = value;
                this.RaisePropertyChanged("Name");
            }
        }

        public float Duration
        {
            get
            {
                return this.duration;
            }
            internal set
            {
                this.duration = value;
                this.RaisePropertyChanged("Duration");
            }
        }

        public virtual string Comments
        {
            get
            {
                return this.comments;
            }
            internal set
            {
                this.comments = value;
                this.RaisePropertyChanged("Comments");
            }
        }

        public virtual string Filter
        {
            get
            {
                return this.filter;
            }
            set
            {
                this.filter = value;
                this.RaisePropertyChanged("Filter");
            }
        }

        public virtual PrivacyLevel PrivacyLevel
        {
            get
            {
                return this.privacyLevel;
            }
            set
            {
                this.privacyLevel = value;
                this.RaisePropertyChanged("PrivacyLevel");
            }
        }

        public DateTime VideoDate
        {
            get
            {
                return this.date;
            }
            internal set
            {
                this.date = value;
                this.RaisePropertyChanged("VideoDate");
            }
        }
    }
}
