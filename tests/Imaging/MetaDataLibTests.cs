using System.Device.Location;
using System.IO;
using System.Text;
using MetaDataLibrary;
using Xunit;

namespace Tests.Imaging
{
    public class MetaDataLibTests
    {
        [Fact]
        public void ExifAndXmpAreWrittenIntoAJpegAndReadBack()
        {
            var lib = new MetaDataLib();
            lib.CreateBasicExif("Maker", 64, 48, 72);
            Assert.True(lib.LoadNewImageData(TestImages.Jpeg(64, 48)));
            lib.SetExifOrientation(6);
            lib.SetGPSLocation(new GeoCoordinate(60.1699, -24.9384, 12.5));
            lib.SetExifSoftwareTag("Editor 1.0");
            lib.PoiList.Add(new PointOfInterest("Face", 0.25, 0.5, 0.1, 0.2));
            lib.SetCustomPropertyInNokiaImagingNameSpace("strength", 7);
            var stored = new MemoryStream();
            Assert.True(lib.StoreImageAndMetaData(stored));

            var read = new MetaDataLib();
            Assert.True(read.LoadImageAndMetaData(stored.ToArray()));
            Assert.Equal(64, read.Width);
            Assert.Equal(48, read.Height);
            Assert.Equal(6, read.GetExifOrientation());
            Assert.Equal("Editor 1.0", read.GetExifSoftwareTag().TrimEnd('\0'));
            GeoCoordinate where = read.GetGPSLocation();
            Assert.Equal(60.1699, where.Latitude, 3);
            Assert.Equal(-24.9384, where.Longitude, 3);
            Assert.Equal(12.5, where.Altitude, 2);
            Assert.Equal(7, read.GetCustomPropertyInNokiaImagingNameSpace<int>("strength"));
            PointOfInterest poi = Assert.Single(read.PoiList);
            Assert.Equal(("Face", 0.25, 0.5, 0.1, 0.2), (poi.Title, poi.X, poi.Y, poi.W, poi.H));
            Assert.Equal(90, read.GetMetaData().ImageOrientation);
        }

        [Fact]
        public void ARegionWithoutATitle_StillLoadsTheImagesMetadata()
        {
            var lib = new MetaDataLib();
            lib.CreateBasicExif("Maker", 64, 48, 72);
            Assert.True(lib.LoadNewImageData(TestImages.Jpeg(64, 48)));
            lib.SetExifOrientation(6);
            lib.PoiList.Add(new PointOfInterest("Face", 0.25, 0.5, 0.1, 0.2));
            var stored = new MemoryStream();
            Assert.True(lib.StoreImageAndMetaData(stored));
            // Other region tools may leave the title out; blanks of the same length keep the segment's size.
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(stored.ToArray());
            int title = text.IndexOf("<mwg-rs:Title>Face</mwg-rs:Title>");
            Assert.True(title > 0, text);
            byte[] untitled = Encoding.GetEncoding("ISO-8859-1").GetBytes(text.Remove(title, 33).Insert(title, new string(' ', 33)));

            var read = new MetaDataLib();
            Assert.True(read.LoadImageAndMetaData(untitled));
            Assert.Equal(6, read.GetExifOrientation());
            Assert.Equal(0.25, Assert.Single(read.PoiList).X);
        }

        [Fact]
        public void ABufferThatIsNotAJpegLoadsNothing()
        {
            var lib = new MetaDataLib();
            Assert.False(lib.LoadImageAndMetaData(Encoding.ASCII.GetBytes("This is plain text, not a picture.")));
            Assert.False(lib.LoadMetaData(new MemoryStream(Encoding.ASCII.GetBytes("GIF89a and more text"))));
        }
    }
}
