// Replacement for the outside MediaParsers library's MpegLayer3WaveFormat: an MPEGLAYER3WAVEFORMAT written as hex codec data.
using System.Text;

namespace MediaParsers
{
    public class MpegLayer3WaveFormat
    {
        public WaveFormatExtensible WaveFormatExtensible { get; set; }
        public short Id { get; set; }
        public int BitratePaddingMode { get; set; }
        public short BlockSize { get; set; }
        public short FramesPerBlock { get; set; }
        public short CodecDelay { get; set; }

        /// <summary>The wave format's hex followed by the 12 MP3 bytes, little-endian.</summary>
        public string ToHexString()
        {
            StringBuilder sb = new StringBuilder(WaveFormatExtensible.ToHexString());
            WaveFormatExtensible.AppendLittleEndian(sb, Id, 2);
            WaveFormatExtensible.AppendLittleEndian(sb, BitratePaddingMode, 4);
            WaveFormatExtensible.AppendLittleEndian(sb, BlockSize, 2);
            WaveFormatExtensible.AppendLittleEndian(sb, FramesPerBlock, 2);
            WaveFormatExtensible.AppendLittleEndian(sb, CodecDelay, 2);
            return sb.ToString();
        }
    }
}
