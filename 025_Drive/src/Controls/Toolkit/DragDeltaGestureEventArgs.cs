using System;
using System.Windows;

namespace Drive.Controls.Toolkit
{
    /// <summary>
    /// A drag that moved by the given translation since it was last reported.
    /// </summary>
    public class DragDeltaGestureEventArgs : EventArgs
    {
        public DragDeltaGestureEventArgs(Point translation)
        {
            Translation = translation;
        }

        public Point Translation { get; private set; }
    }
}
