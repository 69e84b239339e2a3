// Stands in for the phone's native image viewer component: the renderer as callers outside the control see it.
using System;
using Windows.Storage.Streams;

namespace Nokia.ImageViewer.Native
{
    public interface IImageViewer
    {
        void BeginInvoke(Action action);

        void SetImageNow(int width, int height, IBuffer buffer);
    }
}
