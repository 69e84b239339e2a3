// Stands in for the phone's Microsoft.Phone.Shell.StandardTileData (Microsoft.Phone.dll).
using System;
using System.Text;

namespace Microsoft.Phone.Shell
{
    public class StandardTileData : ShellTileData
    {
        public int? Count { get; set; }

        public Uri BackgroundImage { get; set; }

        public string BackTitle { get; set; }

        public Uri BackBackgroundImage { get; set; }

        public string BackContent { get; set; }

        internal override void Describe(StringBuilder text)
        {
            base.Describe(text);
            Field(text, "Count", Count);
            Field(text, "BackgroundImage", BackgroundImage);
            Field(text, "BackTitle", BackTitle);
            Field(text, "BackBackgroundImage", BackBackgroundImage);
            Field(text, "BackContent", BackContent);
        }
    }
}
