// Stands in for the phone's Microsoft.Phone.Shell.CycleTileData (Microsoft.Phone.dll).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Phone.Shell
{
    public class CycleTileData : ShellTileData
    {
        public int? Count { get; set; }

        public Uri SmallBackgroundImage { get; set; }

        public IEnumerable<Uri> CycleImages { get; set; }

        internal override void Describe(StringBuilder text)
        {
            base.Describe(text);
            Field(text, "Count", Count);
            Field(text, "SmallBackgroundImage", SmallBackgroundImage);
            if (CycleImages != null)
            {
                Field(text, "CycleImages", string.Join(",", CycleImages.Where(u => u != null).Select(u => u.OriginalString)));
            }
        }
    }
}
