using System.IO;
using System.Linq;
using System.Text;
using Nokia.PngParser;
using Xunit;

namespace Tests.Imaging
{
    public class PngParserTests
    {
        private static byte[] MakePng()
        {
            return TestImages.Png(
                ("IHDR", TestImages.Ihdr(300, 200, 8, 6)),
                ("gAMA", new byte[] { 0, 0, 0xB1, 0x8F }),
                ("IDAT", new byte[] { 1, 2, 3, 4, 5 }),
                ("tEXt", Encoding.UTF8.GetBytes("Title\0Harbour at dusk")),
                ("IEND", new byte[0]));
        }

        [Fact]
        public void ChunksAreParsed()
        {
            var parser = new PNGParser();
            var stream = new MemoryStream(MakePng());

            var all = (Metadata)parser.Parse(stream, ParsingMode.CompleteFile);
            Assert.Equal(300, all.ImageWidth);
            Assert.Equal(200, all.ImageHeight);
            Assert.Equal(8, all.BitDepth);
            Assert.Equal(ColorMode.RBGAndAlpha, all.ColorMode);
            Assert.Equal(InterlaceMode.NoInterlace, all.Interlace);
            Assert.Equal(0.45455f, all.Gamma, 5);
            Assert.Equal("Harbour at dusk", all.TextFields["Title"]);

            // Metadata mode stops at the first IDAT; BasicInfo reads IHDR alone.
            var head = (Metadata)parser.Parse(stream, ParsingMode.Metadata);
            Assert.Equal(0.45455f, head.Gamma, 5);
            Assert.Null(head.TextFields);
            var basic = parser.Parse(stream, ParsingMode.BasicInfo);
            Assert.Equal(300, basic.ImageWidth);
            Assert.Equal(0f, basic.Gamma);
        }

        [Fact]
        public void RepeatedTextKeyword_KeepsTheFirstValue()
        {
            byte[] png = TestImages.Png(
                ("IHDR", TestImages.Ihdr(30, 20, 8, 2)),
                ("tEXt", Encoding.UTF8.GetBytes("Comment\0first")),
                ("tEXt", Encoding.UTF8.GetBytes("Comment\0second")),
                ("IEND", new byte[0]));

            var metadata = (Metadata)new PNGParser().Parse(new MemoryStream(png), ParsingMode.CompleteFile);
            Assert.Equal("first", metadata.TextFields["Comment"]);
        }

        [Fact]
        public void TruncatedOrForeignDataIsRejected()
        {
            var parser = new PNGParser();
            byte[] png = MakePng();

            var truncated = new MemoryStream(png.Take(png.Length - 30).ToArray());
            Assert.True(parser.Validate(truncated));
            Assert.Throws<ParsingException>(() => parser.Parse(truncated, ParsingMode.CompleteFile));

            var jpeg = new MemoryStream(TestImages.Jpeg(8, 8));
            Assert.False(parser.Validate(jpeg));
            Assert.Throws<ValidationException>(() => parser.Parse(jpeg, ParsingMode.BasicInfo));
        }
    }
}
