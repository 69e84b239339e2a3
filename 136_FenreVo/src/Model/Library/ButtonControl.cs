/*
 * A control with normal and highlighted image links. As with the other image-bearing controls,
 * each setter records its href in the inherited Assets list.
 */
using System;
using System.Xml.Serialization;
using FenreVo.Util;

namespace FenreVo.Model.Library
{
    class ButtonControl : Control
    {
        String _normalHref;
        public String NormalHref {
            get
            {
                return _normalHref;
            } 
           // Every assignment appends to Assets, so the list collects each value given, in
           // assignment order.
           internal set
            {
                _normalHref = value;
                Assets.Add(value);
            }
        }

        String _highlightedHref;
        public String HighlightedHref
        {
            get
            {
                return _highlightedHref;
            }
            internal set
            {
                _highlightedHref = value;
                Assets.Add(value);
            }
        }
    }
}
