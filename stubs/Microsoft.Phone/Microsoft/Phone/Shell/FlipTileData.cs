// Stands in for the phone's Microsoft.Phone.Shell.FlipTileData (Microsoft.Phone.dll).
using System;
using System.Text;

namespace Microsoft.Phone.Shell
{
    public class FlipTileData : StandardTileData
    {
        public Uri SmallBackgroundImage { get; set; }

        public Uri WideBackgroundImage { get; set; }

        public Uri WideBackBackgroundImage { get; set; }

        public string WideBackContent { get; set; }

        internal override void Describe(StringBuilder text)
        {
            base.Describe(text);
            Field(text, "SmallBackgroundImage", SmallBackgroundImage);
            Field(text, "WideBackgroundImage", WideBackgroundImage);
            Field(text, "WideBackBackgroundImage", WideBackBackgroundImage);
            Field(text, "WideBackContent", WideBackContent);
        }
    }
}
