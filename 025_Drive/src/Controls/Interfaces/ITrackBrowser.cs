using Drive.Common;
using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using Microsoft.Xna.Framework;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The control TrackBrowser as its callers see it.
    /// </summary>
    public interface ITrackBrowser
    {
        void ResizeItems();
        void ReorientateItems(PageOrientation orientation);
            double ActualHeight { get; }
        double ActualWidth { get; }
        UIElementCollection Children { get; }
        double Height { get; }
            void AddElement(UIElement element, string name);
    }
}
