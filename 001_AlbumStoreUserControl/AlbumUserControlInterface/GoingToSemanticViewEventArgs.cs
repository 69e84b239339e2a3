using System;
using Windows.UI.Xaml.Controls;

namespace AlbumUserControlInterface
{
    /// <summary>
    /// The control is going to the semantic (overview) view; the frame it showed last, for a custom transition.
    /// </summary>
    public sealed class GoingToSemanticViewEventArgs : EventArgs
    {
        public GoingToSemanticViewEventArgs(Image previousFrame)
        {
            PreviousFrame = previousFrame;
        }

        public Image PreviousFrame { get; private set; }
    }
}
