using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Nokia.Metadata;
using Nokia.Metadata.Interface;
using Xunit;

namespace Tests.Imaging
{
    public class MetadataServiceTests
    {
        private static Dictionary<string, string> Adjustments()
        {
            var adjustments = new Dictionary<string, string>();
            foreach (string key in new[] { MetadataKeys.BRIGHTNESS_KEY, MetadataKeys.SHADOWS_KEY, MetadataKeys.COLORTONE_KEY, MetadataKeys.CLARITY_KEY,
                MetadataKeys.VIBRANCE_AND_DESATURATION_KEY, MetadataKeys.BLUR_TYPE_KEY, MetadataKeys.BLUR_LEVEL_KEY, MetadataKeys.BLUR_X_KEY,
                MetadataKeys.BLUR_Y_KEY, MetadataKeys.BLUR_WIDTH_KEY, MetadataKeys.BLUR_HEIGHT_KEY, MetadataKeys.DOF_LEVEL_KEY, MetadataKeys.DOF_BLUR_MODE,
                MetadataKeys.DOF_WIDTH, MetadataKeys.DOF_HEIGHT, MetadataKeys.DOF_PITCH, MetadataKeys.COLORPOP_KEYS })
            {
                adjustments[key] = "0";
            }
            adjustments[MetadataKeys.BRIGHTNESS_KEY] = "0.25";
            adjustments[MetadataKeys.BLUR_LEVEL_KEY] = "3";
            adjustments[MetadataKeys.EFFECT_KEY] = "Sepia";
            adjustments[MetadataKeys.AUTOFIX_KEY] = "True";
            return adjustments;
        }

        [Fact]
        public void EditMetadataIsAddedAndReadBack()
        {
            byte[] photo = TestImages.Jpeg(640, 480);
            MetadataService.Initialize(new MemoryStream(photo), ImageType.JPEG);
            Assert.False(MetadataService.GetMetadata().ContainsEditDetection);

            var edited = new MemoryStream();
            MetadataService.AddMetadataToImageDataWithAdjustments(edited, photo, Adjustments(),
                new StoredROI(320, 240, 10, 20, 0.5f), new StoredROI(640, 480, 0, 0, 0), GenerateEditDetectionMode.Edited);

            MetadataService.Initialize(edited, ImageType.JPEG);
            IImageMetadata metadata = MetadataService.GetMetadata();
            Assert.False(metadata.HasParsingError);
            Assert.True(metadata.ContainsEditDetection);
            Assert.Equal("Sepia", metadata.Effect);
            Assert.True(metadata.AutoFix);
            Assert.Equal("0.25", metadata.Filters[MetadataKeys.BRIGHTNESS_KEY]);
            Assert.Equal("3", metadata.BlurValues[MetadataKeys.BLUR_LEVEL_KEY]);
            Assert.Equal((320.0, 240.0, 10.0, 20.0, 0.5f), (metadata.CurrentROI.Width, metadata.CurrentROI.Height, metadata.CurrentROI.X, metadata.CurrentROI.Y, metadata.CurrentROI.Angle));
            Assert.Equal(640, metadata.OriginalROI.Width);
            Assert.Equal((640.0, 480.0), (metadata.ImageSize.Width, metadata.ImageSize.Height));
        }

        [Fact]
        public void ImagesAreTypedByContent()
        {
            byte[] png = TestImages.Png(("IHDR", TestImages.Ihdr(30, 20, 8, 2)), ("IEND", new byte[0]));
            Assert.Equal("shot.png", MetadataService.GetValidatedImageName(new MemoryStream(png), "shot.jpg"));
            Assert.Equal("shot.jpg", MetadataService.GetValidatedImageName(new MemoryStream(TestImages.Jpeg(8, 8)), "shot.png"));

            MetadataService.Initialize(new MemoryStream(png), ImageType.PNG);
            Assert.Equal(30, MetadataService.GetMetadata().ImageSize.Width);

            var notJpeg = new MemoryStream(Encoding.ASCII.GetBytes("This is plain text, not a picture."));
            Assert.Throws<UnsupportedFileException>(() => MetadataService.Initialize(notJpeg, ImageType.JPEG));
            Assert.Equal(ImageFileType.UNKNOWN, MetadataService.GetImageFileTypeFromStream(notJpeg));
        }

        [Fact]
        public void CustomMarker_IsAddedAfterAnXmpSegmentOfTheLargestSize()
        {
            // An APP1 of 65533 payload bytes: its length field is 65535, the most a segment holds.
            byte[] xmp = TestImages.Segment(0xE1, TestImages.Concat(Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0"), new byte[65533 - 29]));
            byte[] photo = TestImages.Jpeg(8, 8, xmp);
            int xmpEnd = 20 + xmp.Length;

            byte[] marked = Nokia.Metadata.Jpeg.JpegExtender.AddCustomMarker("colorpopData", new byte[] { 1, 2, 3 }, photo);

            Assert.Equal(photo.Take(xmpEnd), marked.Take(xmpEnd));
            Assert.Equal(new byte[] { 1, 2, 3 }, Nokia.Metadata.Jpeg.JpegExtender.GetCustomMarkerData("colorpopData", marked));
        }
    }
}
