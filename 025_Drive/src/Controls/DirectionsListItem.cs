/*
 * Button subclass that holds the data shown for one step of a directions list: an image, title,
 * subtitle, time and distance from the start, a first-item flag and a traffic severity. Each value
 * is a dependency property registered with no metadata, so a template can bind to it and styles or
 * bindings can set it. The control's look comes from the default style keyed by this type, not
 * from code here.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Drive.Entities;
using Drive.FrameworkExtensions;

namespace Drive.Controls
{
    public class DirectionsListItem : Button
    {
        /// <summary>
        /// Null metadata means the default value is null and no change callback runs when the value
        /// is set.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty = DependencyProperty.Register(
            "ImageSource", typeof(ImageSource), typeof(DirectionsListItem), null);

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(DirectionsListItem), null);

        public static readonly DependencyProperty SubTitleProperty = DependencyProperty.Register(
            "SubTitle", typeof (string), typeof (DirectionsListItem), null);

        public static readonly DependencyProperty TimeFromStartProperty = DependencyProperty.Register(
            "TimeFromStart", typeof (string), typeof (DirectionsListItem), null);

        public static readonly DependencyProperty DistanceFromStartProperty = DependencyProperty.Register(
            "DistanceFromStart", typeof (string), typeof (DirectionsListItem), null);

        /// <summary>
        /// With null metadata the bool default is false, so an item is not marked as first unless a
        /// binding or setter does so.
        /// </summary>
        public static readonly DependencyProperty IsFirstProperty = DependencyProperty.Register(
            "IsFirst", typeof (bool), typeof (DirectionsListItem), null);

        public ImageSource ImageSource
        {
            get { return GetValue(ImageSourceProperty) as ImageSource; }
            set { SetValue(ImageSourceProperty, value); }
        }

        public string Title
        {
            get { return (string) GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public string SubTitle
        {
            get { return (string) GetValue(SubTitleProperty); }
            set { SetValue(SubTitleProperty, value); }
        }

        public string TimeFromStart
        {
            get { return (string) GetValue(TimeFromStartProperty); }
            set { SetValue(TimeFromStartProperty, value); }
        }

        public string DistanceFromStart
        {
            get { return (string) GetValue(DistanceFromStartProperty); }
            set { SetValue(DistanceFromStartProperty, value); }
        }

        /// <summary>
        /// The direct cast works because an unset bool dependency property returns false rather
        /// than null.
        /// </summary>
        public bool IsFirst
        {
            get { return (bool) GetValue(IsFirstProperty); }
            set { SetValue(IsFirstProperty, value); }
        }

        /// <summary>
        /// Unset, this returns the enum's zero value, because the metadata supplies no default.
        /// </summary>
        public static readonly DependencyProperty TrafficSeverityProperty = DependencyProperty.Register(
            "TrafficSeverity", typeof(TrafficIncidentSeverity), typeof(DirectionsListItem), null);

        public TrafficIncidentSeverity TrafficSeverity
        {
            get { return (TrafficIncidentSeverity)GetValue(TrafficSeverityProperty); }
            set { SetValue(TrafficSeverityProperty, value); }
        }

        public DirectionsListItem()
        {
            // Makes the framework look up this control's template in the default style keyed by
            // DirectionsListItem instead of using the plain Button style.
            DefaultStyleKey = typeof (DirectionsListItem);
        }
    }
}
