using System;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Nokia.Graphics.Imaging;
using Windows.Foundation;

namespace Nokia.CreativeStudio.FiltersPipeline.Effects
{
    /// <summary>
    /// Tone curves from a lookup table of the app package: a 256-pixel-wide image whose pixel x holds the red, green and
    /// blue outputs for the input x. Each output is scaled by the gain and moved by the offset.
    /// </summary>
    public class LookupCurves : LookupImage
    {
        private readonly double _gain;
        private readonly int _offset;

        public LookupCurves(string path, double gain, int offset)
            : base(path)
        {
            _gain = gain;
            _offset = offset;
        }

        public async Task<CurvesFilter> GetFilterAsync()
        {
            var table = new Bitmap(new Size(256, 1), ColorMode.Bgra8888);
            using (var source = new BufferImageSource(ReadFile().AsBuffer()))
            {
                await source.GetBitmapAsync(table, OutputOption.Stretch).AsTask().ConfigureAwait(false);
            }
            byte[] pixels = table.Buffers[0].Buffer.ToArray();
            Curve red = new Curve(CurveInterpolation.Linear), green = new Curve(CurveInterpolation.Linear), blue = new Curve(CurveInterpolation.Linear);
            for (int x = 0; x < 256; x++)
            {
                blue.SetPoint(x, Output(pixels[x * 4]));
                green.SetPoint(x, Output(pixels[x * 4 + 1]));
                red.SetPoint(x, Output(pixels[x * 4 + 2]));
            }
            return new CurvesFilter(red, green, blue);
        }

        private int Output(byte value)
        {
            return (int)(value * _gain + _offset);
        }
    }
}
