// Stands in for the phone's System.Windows.Controls.DrawingSurfaceBackgroundGrid: a grid over a native 3D
// background. Nothing is drawn; the providers handed to it are kept.
namespace System.Windows.Controls
{
    public class DrawingSurfaceBackgroundGrid : Grid
    {
        public DrawingSurfaceBackgroundGrid() { }

        /// <summary>The native content provider last set (drawn by nobody here).</summary>
        public object BackgroundContentProvider { get; private set; }

        /// <summary>The native manipulation handler last set.</summary>
        public object BackgroundManipulationHandler { get; private set; }

        public void SetBackgroundContentProvider(object provider) { BackgroundContentProvider = provider; }

        public void SetBackgroundManipulationHandler(object handler) { BackgroundManipulationHandler = handler; }
    }
}
