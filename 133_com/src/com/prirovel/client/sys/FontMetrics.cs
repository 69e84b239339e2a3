using System.Windows;

namespace com.prirovel.client.sys
{
    /// <summary>
    /// The measures of a font at one size, in pixels: the advance of each of the 256 low character
    /// codes, line height, ascent, descent, leading and baseline, with its style and weight.
    /// </summary>
    public class FontMetrics
    {
        public int[] widths = new int[256];
        public float size;
        public float height;
        public float ascent;
        public float descent;
        public float leading;
        public float baseline;
        public FontStyle style = FontStyles.Normal;
        public FontWeight weight = FontWeights.Normal;
    }
}
