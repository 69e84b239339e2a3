// Replaces the phone toolkit's Microsoft.Phone.Controls.GestureEventArgs: a gesture a GestureListener reports, with its touch point.
using System;
using System.Windows;

namespace Microsoft.Phone.Controls
{
    public class GestureEventArgs : EventArgs
    {
        private readonly Point position;

        public GestureEventArgs(object originalSource, Point position)
        {
            OriginalSource = originalSource;
            this.position = position;
        }

        public object OriginalSource { get; private set; }

        public bool Handled { get; set; }

        /// <summary>The touch point; nothing is laid out, so it is the same point relative to any element.</summary>
        public Point GetPosition(UIElement relativeTo)
        {
            return position;
        }
    }
}
