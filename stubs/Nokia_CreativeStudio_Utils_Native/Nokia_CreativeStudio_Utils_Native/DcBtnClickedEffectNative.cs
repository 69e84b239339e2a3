// Stands in for the photo editor's native component: a dominant colour's button. The pixels of the colours whose
// bits are set turn grey (mask 1) or back to colour (mask 0); the picture is shown with the new mask.
using System;
using Nokia.Graphics.Imaging;

namespace Nokia_CreativeStudio_Utils_Native
{
    public sealed class DcBtnClickedEffectNative : ICustomEffect, IDisposable
    {
        private readonly byte[] _pixelColors;
        private readonly bool _toGray;
        private readonly byte _colorBits;

        public DcBtnClickedEffectNative(byte[] pixelMask, byte[] pixelColors, bool toGray, byte colorBits)
        {
            PixelMask = (byte[])pixelMask.Clone();
            _pixelColors = pixelColors;
            _toGray = toGray;
            _colorBits = colorBits;
        }

        public byte[] PixelMask { get; private set; }

        public void Process(byte[] source, byte[] target, int width, int height)
        {
            for (int i = 0; i < PixelMask.Length && i < _pixelColors.Length; i++)
            {
                if ((_colorBits >> _pixelColors[i] & 1) == 1) PixelMask[i] = _toGray ? (byte)1 : (byte)0;
            }
            ColorPopPixels.Render(source, target, width, height, PixelMask, width);
        }

        public void Dispose()
        {
        }
    }
}
