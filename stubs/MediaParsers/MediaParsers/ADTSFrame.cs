// Replacement for the outside MediaParsers library's ADTSFrame: reads one AAC ADTS frame's 7-byte header.
using System;

namespace MediaParsers
{
    public class ADTSFrame
    {
        private static readonly int[] SamplingRates =
            { 96000, 88200, 64000, 48000, 44100, 32000, 24000, 22050, 16000, 12000, 11025, 8000, 7350 };

        /// <summary>True when the 12-bit sync word is not there.</summary>
        public bool bBadSync;
        public int ID { get; private set; }
        public int Layer { get; private set; }
        /// <summary>True when a CRC follows the header (protection_absent is 0).</summary>
        public bool IsProtected { get; private set; }
        public int ProfileBits { get; private set; }
        public int SamplingRateIndex { get; private set; }
        /// <summary>Hz; -1 when the index is reserved.</summary>
        public int SamplingRate { get; private set; }
        public int ChannelsBits { get; private set; }
        public Channel Channels { get; private set; }
        /// <summary>Bytes of the whole frame, header included.</summary>
        public int FrameSize { get; private set; }

        public ADTSFrame(byte[] data, int offset)
        {
            if (data == null || offset < 0 || offset + 7 > data.Length)
                throw new ArgumentException("Not enough data for an ADTS frame header");
            bBadSync = data[offset] != 0xFF || (data[offset + 1] & 0xF0) != 0xF0;
            ID = (data[offset + 1] >> 3) & 1;
            Layer = (data[offset + 1] >> 1) & 3;
            IsProtected = (data[offset + 1] & 1) == 0;
            ProfileBits = data[offset + 2] >> 6;
            SamplingRateIndex = (data[offset + 2] >> 2) & 0x0F;
            SamplingRate = SamplingRateIndex < SamplingRates.Length ? SamplingRates[SamplingRateIndex] : -1;
            ChannelsBits = ((data[offset + 2] & 1) << 2) | (data[offset + 3] >> 6);
            Channels = ChannelsBits == 1 ? Channel.Mono : Channel.Stereo;
            FrameSize = ((data[offset + 3] & 3) << 11) | (data[offset + 4] << 3) | (data[offset + 5] >> 5);
        }
    }
}
