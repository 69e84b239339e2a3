// Part of the TV service's replacement: makes the short MP4 (ISO base media file) that a stream request gets: one
// H.264 video track (a real baseline SPS/PPS of the requested size, 25 frames a second, the first a key frame) and
// one AAC-LC audio track, each sample a placeholder payload. Nothing decodes the pictures; the player parses it all.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TvGuideServer
{
    public static class Mp4Maker
    {
        public const int FramesPerSecond = 25;
        public const int AudioRate = 44100;
        private const int AudioFrame = 1024;

        /// <summary>An MP4 of the given length (seconds) and picture size (multiples of 16).</summary>
        public static byte[] Make(int seconds, int width, int height)
        {
            byte[] sps = Sps(width, height);
            byte[] pps = { 0x68, 0xCE, 0x3C, 0x80 };
            int frames = seconds * FramesPerSecond;
            int audioFrames = seconds * AudioRate / AudioFrame;

            List<byte[]> video = new List<byte[]>();
            for (int i = 0; i < frames; i++)
            {
                byte[] nal = new byte[64 + (i == 0 ? 64 : 0)];
                nal[0] = (byte)(i == 0 ? 0x65 : 0x41);
                for (int j = 1; j < nal.Length; j++) nal[j] = (byte)(i + j);
                video.Add(Concat(U32(nal.Length), nal));
            }
            List<byte[]> audio = new List<byte[]>();
            for (int i = 0; i < audioFrames; i++)
            {
                byte[] frame = new byte[32];
                frame[0] = 0x21;
                frame[1] = (byte)i;
                audio.Add(frame);
            }

            byte[] ftyp = Box("ftyp", Ascii("isom"), U32(512), Ascii("isom"), Ascii("iso2"), Ascii("avc1"), Ascii("mp41"));
            // The moov is built twice: first to learn its size, then with the chunk offsets into mdat.
            byte[] moov = Moov(width, height, seconds, sps, pps, video, audio, 0);
            long mdatStart = ftyp.Length + moov.Length + 8;
            moov = Moov(width, height, seconds, sps, pps, video, audio, mdatStart);
            MemoryStream mdat = new MemoryStream();
            foreach (byte[] s in video) mdat.Write(s, 0, s.Length);
            foreach (byte[] s in audio) mdat.Write(s, 0, s.Length);
            return Concat(ftyp, moov, Box("mdat", mdat.ToArray()));
        }

        /// <summary>A baseline-profile SPS (level 3.0, one reference frame, frame coding, no cropping or VUI).</summary>
        public static byte[] Sps(int width, int height)
        {
            BitWriter w = new BitWriter();
            w.Bits(66, 8);      // profile_idc: baseline
            w.Bits(0xC0, 8);    // constraint_set0 and set1
            w.Bits(30, 8);      // level_idc
            w.Ue(0);            // seq_parameter_set_id
            w.Ue(0);            // log2_max_frame_num_minus4
            w.Ue(2);            // pic_order_cnt_type
            w.Ue(1);            // num_ref_frames
            w.Bits(0, 1);       // gaps_in_frame_num_value_allowed_flag
            w.Ue(width / 16 - 1);
            w.Ue(height / 16 - 1);
            w.Bits(1, 1);       // frame_mbs_only_flag
            w.Bits(1, 1);       // direct_8x8_inference_flag
            w.Bits(0, 1);       // frame_cropping_flag
            w.Bits(0, 1);       // vui_parameters_present_flag
            w.Bits(1, 1);       // rbsp_stop_one_bit
            return Concat(new byte[] { 0x67 }, EmulationPrevention(w.ToArray()));
        }

        private static byte[] Moov(int width, int height, int seconds, byte[] sps, byte[] pps, List<byte[]> video, List<byte[]> audio, long mdatStart)
        {
            int ms = seconds * 1000;
            long videoOffset = mdatStart;
            long audioOffset = mdatStart;
            foreach (byte[] s in video) audioOffset += s.Length;

            byte[] avcC = Box("avcC", new byte[] { 1, sps[1], sps[2], sps[3], 0xFF, 0xE1 }, U16(sps.Length), sps, new byte[] { 1 }, U16(pps.Length), pps);
            byte[] avc1 = Box("avc1", new byte[6], U16(1), new byte[16], U16(width), U16(height), U32(0x00480000), U32(0x00480000),
                U32(0), U16(1), new byte[32], U16(0x18), U16(0xFFFF), avcC);
            byte[] videoTrak = Trak(1, ms, width, height, "vide", 1000, ms, avc1, video, 1000 / FramesPerSecond, videoOffset, true);

            byte[] asc = { 0x12, 0x10 };   // AAC LC, 44.1 kHz, stereo
            byte[] esds = Box("esds", U32(0),
                Descriptor(0x03, Concat(U16(2), new byte[] { 0 },
                    Descriptor(0x04, Concat(new byte[] { 0x40, 0x15, 0, 0x18, 0 }, U32(128000), U32(128000), Descriptor(0x05, asc))),
                    Descriptor(0x06, new byte[] { 2 }))));
            byte[] mp4a = Box("mp4a", new byte[6], U16(1), new byte[8], U16(2), U16(16), U16(0), U16(0), U32((uint)AudioRate << 16), esds);
            byte[] audioTrak = Trak(2, ms, 0, 0, "soun", AudioRate, audio.Count * AudioFrame, mp4a, audio, AudioFrame, audioOffset, false);

            byte[] mvhd = Box("mvhd", U32(0), U32(0), U32(0), U32(1000), U32(ms), U32(0x00010000), U16(0x0100), new byte[10], Matrix(), new byte[24], U32(3));
            return Box("moov", mvhd, videoTrak, audioTrak);
        }

        private static byte[] Trak(int id, int ms, int width, int height, string handler, int timescale, int duration, byte[] entry,
                                   List<byte[]> samples, int sampleDelta, long offset, bool video)
        {
            byte[] tkhd = Box("tkhd", U32(3), U32(0), U32(0), U32(id), U32(0), U32(ms), new byte[8], U16(0), U16(video ? 0 : 1),
                U16(video ? 0 : 0x0100), U16(0), Matrix(), U32((uint)width << 16), U32((uint)height << 16));
            byte[] mdhd = Box("mdhd", U32(0), U32(0), U32(0), U32(timescale), U32(duration), U16(0x55C4), U16(0));
            byte[] hdlr = Box("hdlr", U32(0), U32(0), Ascii(handler), new byte[12], Ascii(video ? "VideoHandler\0" : "SoundHandler\0"));
            byte[] header = video ? Box("vmhd", U32(1), new byte[8]) : Box("smhd", U32(0), new byte[4]);
            byte[] dinf = Box("dinf", Box("dref", U32(0), U32(1), Box("url ", U32(1))));

            List<byte[]> stbl = new List<byte[]>();
            stbl.Add(Box("stsd", U32(0), U32(1), entry));
            stbl.Add(Box("stts", U32(0), U32(1), U32(samples.Count), U32(sampleDelta)));
            if (video) stbl.Add(Box("stss", U32(0), U32(1), U32(1)));
            stbl.Add(Box("stsc", U32(0), U32(1), U32(1), U32(samples.Count), U32(1)));
            List<byte[]> sizes = new List<byte[]> { U32(0), U32(0), U32(samples.Count) };
            foreach (byte[] s in samples) sizes.Add(U32(s.Length));
            stbl.Add(Box("stsz", sizes.ToArray()));
            stbl.Add(Box("stco", U32(0), U32(1), U32((uint)offset)));

            byte[] minf = Box("minf", header, dinf, Box("stbl", stbl.ToArray()));
            return Box("trak", tkhd, Box("mdia", mdhd, hdlr, minf));
        }

        private static byte[] Descriptor(byte tag, byte[] body)
        {
            return Concat(new byte[] { tag, (byte)body.Length }, body);
        }

        private static byte[] Matrix()
        {
            return Concat(U32(0x00010000), U32(0), U32(0), U32(0), U32(0x00010000), U32(0), U32(0), U32(0), U32(0x40000000));
        }

        /// <summary>Inserts 0x03 after two zero bytes wherever the next byte is 0 to 3.</summary>
        private static byte[] EmulationPrevention(byte[] rbsp)
        {
            List<byte> ebsp = new List<byte>();
            int zeros = 0;
            foreach (byte b in rbsp)
            {
                if (zeros == 2 && b <= 3)
                {
                    ebsp.Add(3);
                    zeros = 0;
                }
                ebsp.Add(b);
                zeros = b == 0 ? zeros + 1 : 0;
            }
            return ebsp.ToArray();
        }

        private static byte[] Box(string type, params byte[][] parts)
        {
            byte[] body = Concat(parts);
            return Concat(U32(body.Length + 8), Ascii(type), body);
        }

        private static byte[] Concat(params byte[][] parts)
        {
            MemoryStream m = new MemoryStream();
            foreach (byte[] p in parts) m.Write(p, 0, p.Length);
            return m.ToArray();
        }

        private static byte[] Ascii(string s) { return Encoding.ASCII.GetBytes(s); }
        private static byte[] U16(int v) { return new[] { (byte)(v >> 8), (byte)v }; }
        private static byte[] U32(long v) { return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v }; }

        private sealed class BitWriter
        {
            private readonly List<byte> bytes = new List<byte>();
            private int bit;

            public void Bits(long value, int count)
            {
                for (int i = count - 1; i >= 0; i--)
                {
                    if (bit == 0) bytes.Add(0);
                    if (((value >> i) & 1) != 0) bytes[bytes.Count - 1] |= (byte)(0x80 >> bit);
                    bit = (bit + 1) & 7;
                }
            }

            /// <summary>Exp-Golomb: the value plus one in binary, after as many zeros as it has bits less one.</summary>
            public void Ue(int value)
            {
                long v = value + 1L;
                int n = 0;
                while ((v >> n) > 1) n++;
                Bits(0, n);
                Bits(v, n + 1);
            }

            public byte[] ToArray() { return bytes.ToArray(); }
        }
    }
}
