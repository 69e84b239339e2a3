// Stands in for the photo editor's native component: the flood fill. The region of the tapped pixel's dominant
// colour that joins it (4-connected) turns to colour when the tapped pixel was grey, else grey; the picture is shown
// with the new mask.
using System;
using System.Collections.Generic;
using Nokia.Graphics.Imaging;

namespace Nokia_CreativeStudio_Utils_Native
{
    public sealed class FloodingEffectNative : ICustomEffect, IDisposable
    {
        private readonly byte[] _pixelColors;
        private readonly FloodingParams _params;

        public FloodingEffectNative(byte[] pixelMask, byte[] pixelColors, FloodingParams floodingParams)
        {
            PixelMask = (byte[])pixelMask.Clone();
            _pixelColors = pixelColors;
            _params = floodingParams;
        }

        public byte[] PixelMask { get; private set; }

        public void Process(byte[] source, byte[] target, int width, int height)
        {
            int x0 = _params.tapped_x, y0 = _params.tapped_y;
            if (x0 >= 0 && y0 >= 0 && x0 < width && y0 < height && PixelMask.Length == width * height)
            {
                int start = y0 * width + x0;
                byte color = _pixelColors[start], from = PixelMask[start], to = from == 1 ? (byte)0 : (byte)1;
                var pending = new Stack<int>();
                pending.Push(start);
                while (pending.Count > 0)
                {
                    int i = pending.Pop();
                    if (PixelMask[i] != from || _pixelColors[i] != color) continue;
                    PixelMask[i] = to;
                    int x = i % width;
                    if (x > 0) pending.Push(i - 1);
                    if (x < width - 1) pending.Push(i + 1);
                    if (i >= width) pending.Push(i - width);
                    if (i + width < PixelMask.Length) pending.Push(i + width);
                }
            }
            ColorPopPixels.Render(source, target, width, height, PixelMask, width);
        }

        public void Dispose()
        {
        }
    }
}
