using Drive.Common;
using Drive.Controls.Toolkit;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The control TrackBrowserItem as its callers see it.
    /// </summary>
    public interface ITrackBrowserItem
    {
        event EventHandler<DragDeltaGestureEventArgs> DragDelta;
        event EventHandler<EventArgs> DragCompleted;
        event EventHandler<FlickGestureEventArgs> Flick;
        event EventHandler<EventArgs> AnimationCompleted;
        string DistanceValue { get; set; }
        string DistanceUnit { get; set; }
        void TranslateX(double x);
        void SlideTo(Point target);
        void StopTransition();
        void SetVisualState(TrackBrowserItemStates state);
        void SetOrientation(PageOrientation orientation);
            System.Windows.Media.Transform RenderTransform { get; }
        double ActualWidth { get; }
        double ActualHeight { get; }
        double Width { get; set; }
        double Height { get; set; }
        double MinWidth { get; set; }
        double MinHeight { get; set; }
        System.Windows.Thickness Margin { get; set; }
        void SetValue(System.Windows.DependencyProperty property, object value);
            event EventHandler<EventArgs> StartButtonClick;
    }
}
