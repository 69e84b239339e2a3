// Stands in for the phone's System.Windows.Controls.DrawingSurface: an element a native 3D component draws on.
// Nothing is drawn; the provider and handler handed to it are kept.
namespace System.Windows.Controls
{
    public class DrawingSurface : FrameworkElement
    {
        public DrawingSurface() { }

        public object ContentProvider { get; private set; }
        public object ManipulationHandler { get; private set; }

        public void SetContentProvider(object contentProvider) { ContentProvider = contentProvider; }

        public void SetManipulationHandler(object manipulationHandler) { ManipulationHandler = manipulationHandler; }
    }
}
