/*
 * A control with play and stop button image links. Each setter also appends the new href to the
 * inherited Assets list, so setting a property twice adds two entries and the earlier one stays.
 */
using System;

namespace FenreVo.Model.Library
{
    class AudioButtonControl : Control
    {
        String _playButtonHref;
        public String PlayButtonHref
        {
            get
            {
                return _playButtonHref;
            } 
            internal set
            {
                _playButtonHref = value;
                Assets.Add(value);
            }
        }
        String _stopButtonHref;
        public String StopButtonHref
        {
            get
            {
                return _stopButtonHref;
            }
            internal set
            {
                _stopButtonHref = value;
                Assets.Add(value);
            }
        }
    }
}
