using System;
using System.Linq;
using System.Text;
using Lumia.JpegApplicationDataParserLibrary;
using Xunit;
using static Lumia.JpegApplicationDataParserLibrary.JpegApplicationDataParser;

namespace Tests.Imaging
{
    public class JpegApplicationDataParserTests
    {
        [Fact]
        public void SegmentsAreParsedInsertedDeletedAndTheJpegRebuilt()
        {
            byte[] jpeg = TestImages.Jpeg(64, 48);
            var parser = new JpegApplicationDataParser(jpeg);
            Assert.True(parser.Success);
            Assert.StartsWith("JFIF\0", Encoding.ASCII.GetString(parser.GetApplicationMarkerSegment(KnownApplicationMarkers.JFIF)));
            Assert.Same(jpeg, parser.ReconstructJpeg());

            byte[] exif = TestImages.ExifWithOrientation(6);
            byte[] appF = Encoding.ASCII.GetBytes("Mine\0data");
            Assert.True(parser.InsertApplicationMarkerSegment(ApplicationMarkers.APPF, appF));
            Assert.True(parser.InsertApplicationMarkerSegment(ApplicationMarkers.APP1, exif));
            parser.DeleteApplicationMarkerSegment(ApplicationMarkers.APP0, Encoding.ASCII.GetBytes("JFIF\0"));
            byte[] rebuilt = parser.ReconstructJpeg();

            // APP1 goes before the higher APPF; the JFIF APP0 (18 bytes) is gone.
            Assert.Equal(jpeg.Length - 18 + exif.Length + 4 + appF.Length + 4, rebuilt.Length);
            Assert.Equal(new byte[] { 0xFF, 0xD8, 0xFF, 0xE1 }, rebuilt.Take(4));
            Assert.Equal(0xEF, rebuilt[2 + 4 + exif.Length + 1]);
            Assert.Equal(jpeg.Skip(jpeg.Length - 20), rebuilt.Skip(rebuilt.Length - 20));

            var reparsed = new JpegApplicationDataParser(rebuilt);
            Assert.True(reparsed.Success);
            Assert.Equal(exif, reparsed.GetApplicationMarkerSegment(KnownApplicationMarkers.EXIF));
            Assert.Equal(appF, reparsed.GetApplicationMarkerSegment(ApplicationMarkers.APPF, Encoding.ASCII.GetBytes("Mine\0")));
            Assert.Null(reparsed.GetApplicationMarkerSegment(KnownApplicationMarkers.JFIF));
            Assert.Equal(parser.ByteCountExcludingDataBeforeFirstSOS, reparsed.ByteCountExcludingDataBeforeFirstSOS);
        }

        [Fact]
        public void ABufferThatIsNotAWholeJpegIsRejected()
        {
            byte[] notJpeg = Encoding.ASCII.GetBytes("This is plain text, not a picture.");
            var parser = new JpegApplicationDataParser(notJpeg);
            Assert.False(parser.Success);
            Assert.False(parser.InsertApplicationMarkerSegment(ApplicationMarkers.APP1, new byte[4]));
            Assert.Same(notJpeg, Lumia.JpegEditDetectionLibrary.JpegEditDetection.AddEditDetectionCode(notJpeg));

            // A segment whose length runs past the end of the data.
            byte[] jpeg = TestImages.Jpeg(64, 48, TestImages.Segment(0xE2, new byte[40]));
            byte[] truncated = jpeg.Take(40).Concat(new byte[10]).ToArray();
            Assert.False(new JpegApplicationDataParser(truncated).Success);
        }
    }
}
