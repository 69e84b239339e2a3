// Replacement for the outside MediaParsers library's WaveFormatExtensible: a WAVEFORMATEX written as the hex codec data a MediaStreamSource reports.
using System.Text;

namespace MediaParsers
{
    public class WaveFormatExtensible
    {
        public short FormatTag { get; set; }
        public short Channels { get; set; }
        public int SamplesPerSec { get; set; }
        public int AverageBytesPerSecond { get; set; }
        public short BlockAlign { get; set; }
        public short BitsPerSample { get; set; }
        /// <summary>Bytes of extra data after the structure.</summary>
        public short Size { get; set; }
        /// <summary>AAC's AudioSpecificConfig, written after the structure when set.</summary>
        public byte[] AudioSpecificConfig { get; set; }

        /// <summary>The fields little-endian, as upper-case hex.</summary>
        public string ToHexString()
        {
            StringBuilder sb = new StringBuilder();
            AppendLittleEndian(sb, FormatTag, 2);
            AppendLittleEndian(sb, Channels, 2);
            AppendLittleEndian(sb, SamplesPerSec, 4);
            AppendLittleEndian(sb, AverageBytesPerSecond, 4);
            AppendLittleEndian(sb, BlockAlign, 2);
            AppendLittleEndian(sb, BitsPerSample, 2);
            AppendLittleEndian(sb, Size, 2);
            if (AudioSpecificConfig != null)
                foreach (byte b in AudioSpecificConfig) sb.Append(b.ToString("X2"));
            return sb.ToString();
        }

        internal static void AppendLittleEndian(StringBuilder sb, long value, int bytes)
        {
            for (int i = 0; i < bytes; i++)
                sb.Append(((byte)(value >> (8 * i))).ToString("X2"));
        }
    }
}
