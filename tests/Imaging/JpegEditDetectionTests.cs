using System.IO;
using System.Linq;
using System.Text;
using Lumia.JpegApplicationDataParserLibrary;
using Lumia.JpegEditDetectionLibrary;
using Xunit;
using static Lumia.JpegEditDetectionLibrary.JpegEditDetection;

namespace Tests.Imaging
{
    public class JpegEditDetectionTests
    {
        [Fact]
        public void EditDetectionCodeIsWrittenAndReadBack()
        {
            byte[] jpeg = TestImages.Jpeg(64, 48);
            Assert.Equal(EditDetectionResult.EditDetectionMarkerNotFound, Detect(jpeg));

            byte[] marked = AddEditDetectionCode(jpeg, ActionCodes.Reframed);

            Assert.Equal(EditDetectionResult.Reframed, Detect(marked));
            Assert.Equal(EditDetectionResult.Reframed, Detect(new MemoryStream(marked)));
            Assert.Equal((EditDetectionResult)0, Detect(AddEditDetectionCode(marked)));
        }

        [Fact]
        public void ChangesAfterMarkingAreDetected()
        {
            byte[] marked = AddEditDetectionCode(TestImages.Jpeg(64, 48, TestImages.Segment(0xE1, TestImages.ExifWithOrientation(6))), ActionCodes.Edited);
            Assert.Equal(EditDetectionResult.Edited, Detect(marked));

            // Image data grown by two bytes before EOI.
            byte[] longer = marked.Take(marked.Length - 2).Concat(new byte[] { 0x11, 0x22, 0xFF, 0xD9 }).ToArray();
            Assert.Equal(EditDetectionResult.Edited | EditDetectionResult.VerificationCodeDoesNotMatch, Detect(longer));

            // Exif orientation rewritten from 6 to 3.
            var parser = new JpegApplicationDataParser(marked);
            parser.DeleteApplicationMarkerSegment(JpegApplicationDataParser.ApplicationMarkers.APP1, Encoding.ASCII.GetBytes("Exif\0\0"));
            parser.InsertApplicationMarkerSegment(JpegApplicationDataParser.ApplicationMarkers.APP1, TestImages.ExifWithOrientation(3));
            Assert.Equal(EditDetectionResult.Edited | EditDetectionResult.ExifOrientationChanged, Detect(parser.ReconstructJpeg()));
        }
    }
}
