// Stands in for the photo editor's native component: shows the picture grey where the colour pop mask is 1.
using System;
using Nokia.Graphics.Imaging;

namespace Nokia_CreativeStudio_Utils_Native
{
    public sealed class Mask2GrayEffectNative : ICustomEffect, IDisposable
    {
        private readonly byte[] _mask;
        private readonly int _maskWidth;

        public Mask2GrayEffectNative(byte[] mask, int maskWidth)
        {
            _mask = mask;
            _maskWidth = maskWidth;
        }

        public void Process(byte[] source, byte[] target, int width, int height)
        {
            ColorPopPixels.Render(source, target, width, height, _mask, _maskWidth);
        }

        public void Dispose()
        {
        }
    }
}
