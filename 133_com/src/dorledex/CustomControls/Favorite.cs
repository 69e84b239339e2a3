using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace dorledex.CustomControls
{
    /// <summary>
    /// This class holds the data that needs to be stored for the
    /// favorites page.
    /// </summary>
    public class Favorite : INotifyPropertyChanged
    {
        #region Property Changed Notification
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            // Copying the delegate first means that if a handler is removed between the null check
            // and the call, the copy is still invoked instead of a null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        private string _title;
        private string _channel;
        private string _channelImageUrl;
        private string _description;
        private DateTime _startTime;
        private TimeSpan _duration;

        /// <summary>
        /// Constructs a Favorite item
        /// </summary>
        /// <param name="title">The title of the show.</param>
        /// <param name="channel">The name of the channel on which the show recording was
        /// created.</param>
        /// <param name="channelImageUrl">A URL to an image for the channel.  Can be null.</param>
        /// <param name="description">A description of the show.</param>
        /// <param name="startTime">The time at which the show started.</param>
        /// <param name="duration">The duration of the show's recording.</param>
        public Favorite(string title, string channel, string channelImageUrl,
            string description, DateTime startTime, TimeSpan duration)
        {
            // These assignments go through the setters and so raise PropertyChanged, but nothing
            // can have subscribed yet, so no handler runs during construction.
            Title = title;
            Channel = channel;
            ChannelImageUrl = channelImageUrl;
            Description = description;
            StartTime = startTime;
            Duration = duration;
        }


        public string Title 
        {
            get { return _title; }
            // The name string must match the property name exactly, or bound controls will not
            // refresh. Every assignment notifies, even when the value is unchanged.
            set { _title = value; NotifyPropertyChanged("Title"); }
        }
        public string Channel
        {
            get { return _channel; }
            set { _channel = value; NotifyPropertyChanged("Channel"); }
        }
        public string ChannelImageUrl 
        {
            get { return _channelImageUrl; }
            // Null is accepted here, as the constructor allows.
            set { _channelImageUrl = value; NotifyPropertyChanged("ChannelImageUrl"); }
        }
        public string Description 
        {
            get{ return _description;}
            set { _description = value; NotifyPropertyChanged("Description");}
        }
        public DateTime StartTime 
        { 
            get { return _startTime; }
            set { _startTime = value; NotifyPropertyChanged("StartTime"); }
        }
        public TimeSpan Duration 
        {
            get { return _duration; }
            set { _duration = value; NotifyPropertyChanged("Duration"); }
        }
    }
}
