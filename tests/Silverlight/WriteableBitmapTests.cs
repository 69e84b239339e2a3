using System;
using System.Collections.Generic;
using System.IO.IsolatedStorage;
using System.Linq;
using Drive.Common.Entities;
using Drive.Common.Utils;
using PhoneHostRuntime;
using Xunit;

namespace Tests.Silverlight
{
    [Collection("PhoneHost")]
    public class WriteableBitmapTests
    {
        [Fact]
        public void ARenderIntoPixelsTheAppCleared_ShowsOnlyWhatItDrew()
        {
            // The phone's store has the folder of the tiles' images.
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
                store.CreateDirectory("Shared/ShellContent");
            // 027's commute tile renders the wide image, clears the bitmap's pixels, then renders the normal one.
            MyRouteTileHelper.CreateTileData(TimeSpan.FromMinutes(8), TimeSpan.FromMinutes(8), false, "Work", new List<TrafficInfo>(), true, true, true);

            string normal = HostRecords.All.Last(r => r.StartsWith("image: isostore:/Shared/ShellContent/NormalTile.png shows "));
            Assert.Single(normal.Split(new[] { "Work" }, StringSplitOptions.None).Skip(1));
        }
    }
}
