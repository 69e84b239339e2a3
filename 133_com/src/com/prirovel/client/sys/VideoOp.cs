using System.Windows;
using System.Windows.Controls;
using dorledex;

namespace com.prirovel.client.sys
{
    /// <summary>
    /// A video area of the paint tree: the player element placed at x, y with the given size.
    /// </summary>
    public class VideoOp : PaintOp
    {
        public int x, y, w, h;

        public VideoOp(int x, int y, int w, int h)
        {
            this.x = x;
            this.y = y;
            this.w = w;
            this.h = h;
        }

        public override UIElement createUIElement(ScreenContext ctx)
        {
            TordaBexType video = new TordaBexType();
            Canvas.SetLeft(video, x);
            Canvas.SetTop(video, y);
            video.Width = w;
            video.Height = h;
            return video;
        }
    }
}
