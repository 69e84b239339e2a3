using Drive.FrameworkExtensions;
using Microsoft.Phone.Controls;
using System;
using System.Windows;

namespace Drive.Pages.MapOptions.Interfaces
{
    /// <summary>
    /// The page MapOrientationsPage as its callers see it.
    /// </summary>
    public interface IMapOrientationsPage : Drive.FrameworkExtensions.IPage
    {
        event EventHandler<EventArgs<MapOrientation>> ItemClick;
        void SetMapOrientation(MapOrientation orientation);
    }
}
