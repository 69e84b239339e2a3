// Replacement for the outside MediaParsers library's MpegFrame: reads one MPEG audio frame's 4-byte header.
using System;

namespace MediaParsers
{
    public class MpegFrame
    {
        private static readonly int[,] Bitrates =
        {
            { 0, 32, 64, 96, 128, 160, 192, 224, 256, 288, 320, 352, 384, 416, 448 }, // MPEG1 layer I
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384 },    // MPEG1 layer II
            { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320 },     // MPEG1 layer III
            { 0, 32, 48, 56, 64, 80, 96, 112, 128, 144, 160, 176, 192, 224, 256 },    // MPEG2/2.5 layer I
            { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160 }          // MPEG2/2.5 layer II, III
        };

        private static readonly int[] SamplingRates = { 44100, 48000, 32000 };

        public byte[] frameHeader;

        /// <summary>1 for MPEG-1, 2 for MPEG-2, 25 for MPEG-2.5, 0 when reserved.</summary>
        public int Version { get; private set; }
        /// <summary>1, 2 or 3; 0 when reserved.</summary>
        public int Layer { get; private set; }
        /// <summary>Bits per second; -1 when the index is free or bad.</summary>
        public int Bitrate { get; private set; }
        /// <summary>Hz; -1 when the index is reserved.</summary>
        public int SamplingRate { get; private set; }
        public int Padding { get; private set; }
        public Channel Channels { get; private set; }
        /// <summary>Bytes of the whole frame, header included; -1 when the header can't give it.</summary>
        public int FrameSize { get; private set; }

        public MpegFrame(byte[] data, int offset, int length)
        {
            if (data == null || offset < 0 || offset + 4 > Math.Min(length, data.Length))
                throw new ArgumentException("Not enough data for an MPEG frame header");
            frameHeader = new byte[4];
            Array.Copy(data, offset, frameHeader, 0, 4);
            if (frameHeader[0] != 0xFF || (frameHeader[1] & 0xE0) != 0xE0)
                throw new FormatException("No MPEG frame sync at offset " + offset);

            int versionBits = (frameHeader[1] >> 3) & 3;
            Version = versionBits == 3 ? 1 : versionBits == 2 ? 2 : versionBits == 0 ? 25 : 0;
            int layerBits = (frameHeader[1] >> 1) & 3;
            Layer = layerBits == 0 ? 0 : 4 - layerBits;
            int bitrateIndex = frameHeader[2] >> 4;
            int rateIndex = (frameHeader[2] >> 2) & 3;
            Padding = (frameHeader[2] >> 1) & 1;
            Channels = (Channel)(frameHeader[3] >> 6);

            SamplingRate = (Version == 0 || rateIndex == 3) ? -1
                : SamplingRates[rateIndex] / (Version == 1 ? 1 : Version == 2 ? 2 : 4);
            Bitrate = (Version == 0 || Layer == 0 || bitrateIndex == 0 || bitrateIndex == 15) ? -1
                : Bitrates[Version == 1 ? Layer - 1 : (Layer == 1 ? 3 : 4), bitrateIndex] * 1000;

            if (Bitrate <= 0 || SamplingRate <= 0)
                FrameSize = -1;
            else if (Layer == 1)
                FrameSize = (12 * Bitrate / SamplingRate + Padding) * 4;
            else
                FrameSize = ((Layer == 3 && Version != 1) ? 72 : 144) * Bitrate / SamplingRate + Padding;
        }
    }
}
