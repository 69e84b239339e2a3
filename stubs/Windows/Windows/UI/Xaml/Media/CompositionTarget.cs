// Stand-in for the phone's Windows.UI.Xaml.Media.CompositionTarget (Windows Runtime XAML): Rendering is
// raised once per frame; with no screen here, the host raises a frame with RaiseRendering.
using System;

namespace Windows.UI.Xaml.Media
{
    public static class CompositionTarget
    {
        public static event EventHandler<object> Rendering;

        public static void RaiseRendering()
        {
            EventHandler<object> handler = Rendering;
            if (handler != null) handler(null, null);
        }
    }
}
