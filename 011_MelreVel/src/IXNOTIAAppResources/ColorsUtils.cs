using System;
using System.Windows.Media;

namespace IXNOTIAAppResources
{
    public static class ColorsUtils
    {
        /// <summary>The colour of "#AARRGGBB" or "#RRGGBB" text (opaque when no alpha is given).</summary>
        public static Color ConvertHexStringToColour(string a_Hex)
        {
            string hex = a_Hex.TrimStart('#');
            if (hex.Length == 6) hex = "FF" + hex;
            return Color.FromArgb(Convert.ToByte(hex.Substring(0, 2), 16), Convert.ToByte(hex.Substring(2, 2), 16),
                Convert.ToByte(hex.Substring(4, 2), 16), Convert.ToByte(hex.Substring(6, 2), 16));
        }
    }
}
