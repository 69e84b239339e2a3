using System.Windows.Media;

namespace Telnezo.Model
{
    /// <summary>The colour of each cell of a remix's video grid, repeating over rows and columns.</summary>
    public class VideoGridColors
    {
        private static readonly Color[] Palette =
        {
            Color.FromArgb(255, 0xE5, 0x14, 0x00), Color.FromArgb(255, 0x1B, 0xA1, 0xE2),
            Color.FromArgb(255, 0x60, 0xA9, 0x17), Color.FromArgb(255, 0xF0, 0x96, 0x09),
            Color.FromArgb(255, 0xA2, 0x00, 0xFF), Color.FromArgb(255, 0xD8, 0x00, 0x73),
        };

        public Brush GetColor(int row, int column)
        {
            return new SolidColorBrush(Palette[(row * 3 + column) % Palette.Length]);
        }
    }
}
