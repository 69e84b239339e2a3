/*
 * An inset browser control with image links for preview, close button and background, each
 * recorded in Assets when set. It also holds a curtain color, an inset rectangle, background
 * stretch caps, content padding and a close-button center. Each static converter splits a
 * comma-separated string and parses the parts in a fixed order. Missing parts throw
 * IndexOutOfRangeException, and malformed numbers throw FormatException.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;

namespace FenreVo.Model.Library
{
    class InsetWebBrowserControl : Control
    {
        String _previewImageHref;
        public String PreviewImageHref
        {
            get
            {
                return _previewImageHref;
            }
            internal set
            {
                _previewImageHref = value;
                Assets.Add(value);
            }
        }

        String _closeImageHref;
        public String CloseImageHref
        {
            get
            {
                return _closeImageHref;
            }
            internal set
            {
                _closeImageHref = value;
                Assets.Add(value);
            }
        }

        String _backgroundImageHref;
        public String BackgroundImageHref
        {
            get
            {
                return _backgroundImageHref;
            }
            internal set
            {
                _backgroundImageHref = value;
                Assets.Add(value);
            }
        }

        public Windows.UI.Color CurtainColor { get; internal set; }

        public Windows.Foundation.Rect InsetRect { get; internal set; }

        public BackgroundStretchCap BackgroundStretchCap { get; internal set; }

        public ContentPadding ContentPadding { get; internal set; }

        public Windows.Foundation.Point CloseCenter { get; internal set; }

        /// <summary>
        /// Order is R,G,B,A, each a byte from 0 to 255, so "0,0,0,128" gives black at about half
        /// opacity. A part above 255 throws OverflowException.
        /// </summary>
        public static Windows.UI.Color ConvertToCurtainColor(String value)
        {
            var v = value.Split(',');
            Windows.UI.Color color = new Windows.UI.Color()
            {
                R = byte.Parse(v[0]),
                G = byte.Parse(v[1]),
                B = byte.Parse(v[2]),
                A = byte.Parse(v[3])
            };

            return color;
        }

        /// <summary>
        /// Parts are x,y,width,height, parsed as float with the current culture and widened to
        /// double. For example, "0,0,320,240" gives a 320 by 240 rectangle at the origin.
        /// </summary>
        public static Windows.Foundation.Rect ConvertToInsetRect(String value)
        {
            var v = value.Split(',');
            Windows.Foundation.Rect rect = new Windows.Foundation.Rect(
                    float.Parse(v[0]),
                    float.Parse(v[1]),
                    float.Parse(v[2]),
                    float.Parse(v[3])
                );

            return rect;
        }

        /// <summary>
        /// Takes two integers, width then height, into the lowercase fields of
        /// BackgroundStretchCap. Extra parts are ignored.
        /// </summary>
        public static BackgroundStretchCap ConvertToBackgroundStretchCap(String value)
        {
            var v = value.Split(',');
            BackgroundStretchCap stretchCap = new BackgroundStretchCap()
            {
                width = int.Parse(v[0]),
                height = int.Parse(v[1])
            };

            return stretchCap;
        }

        /// <summary>
        /// Order is top, right, bottom, left, clockwise from the top. For example, "10,20,10,20"
        /// gives 10 above and below and 20 on each side.
        /// </summary>
        public static ContentPadding ConvertToContentPadding(String value)
        {
            var v = value.Split(',');
            ContentPadding padding = new ContentPadding()
            {
                top = int.Parse(v[0]),
                right = int.Parse(v[1]),
                bottom = int.Parse(v[2]),
                left = int.Parse(v[3])
            };

            return padding;
        }

        /// <summary>
        /// Takes two doubles, x then y, parsed with the current culture.
        /// </summary>
        public static Windows.Foundation.Point ConvertToCloseCenter(String value)
        {
            var v = value.Split(',');
            Windows.Foundation.Point point = new Windows.Foundation.Point(
                    double.Parse(v[0]),
                    double.Parse(v[1])
                );

            return point;
        }
    }
}
