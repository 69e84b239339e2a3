using System;
using System.Windows;

namespace Drive.Controls.Interfaces
{
    /// <summary>
    /// The app's map control: the engine's map and the controls over it.
    /// </summary>
    public interface IRichMap
    {
        FrameworkElement RawMapControl { get; }
        Size Viewport { get; }
        void SetViewport(Rect visibleViewport, Size mapSize, bool animate, double animationDuration);
        void SetMapControlsVisibility(bool visible);
    }
}
