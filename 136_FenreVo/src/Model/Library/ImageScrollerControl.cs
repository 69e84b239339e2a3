/*
 * A scrolling image control with flags to hide each scroll indicator, an indicator style and a
 * paging switch.
 */
using System;
using System.Windows;

namespace FenreVo.Model.Library
{
    class ImageScrollerControl : Control
    {
        public Boolean HideHorizontalIndicator { get; internal set; }

        public Boolean HideVerticalIndicator { get; internal set; }

        public IndicatorStyle IndicatorStyle { get; internal set; }

        public Boolean PagingEnabled { get; internal set; }

        /// <summary>
        /// Maps only the exact strings "black" and "white" to their styles. Null, any other text or
        /// a different letter case gives Default.
        /// </summary>
        public static IndicatorStyle ConvertToIndicatorStyle(String value)
        {
            if (value == null)
            {
                return IndicatorStyle.Default;
            }
            else if (value.Equals("black"))
            {
                return IndicatorStyle.Black;
            }
            else if (value.Equals("white"))
            {
                return IndicatorStyle.White;
            }

            return IndicatorStyle.Default;
        }
    }

    /// <summary>
    /// Default is both the fallback style and the enum's zero value.
    /// </summary>
    public enum IndicatorStyle
    {
        Default,
        Black,
        White
    }
}
