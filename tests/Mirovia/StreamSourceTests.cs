using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Mirovia.Media;
using Xunit;

namespace Tests.Mirovia
{
    public class StreamSourceTests
    {
        // MPEG-1 layer III, 128 kbit/s, 44100 Hz, single channel: 417-byte frames.
        private static readonly byte[] Mp3Header = { 0xFF, 0xFB, 0x90, 0xC0 };

        private static byte[] Mp3Frames(int junk, int count)
        {
            byte[] data = new byte[junk + 417 * count];
            for (int i = 0; i < count; i++) Array.Copy(Mp3Header, 0, data, junk + 417 * i, 4);
            return data;
        }

        private static void PumpUntil(Func<bool> done)
        {
            DateTime until = DateTime.UtcNow.AddSeconds(10);
            while (!done() && DateTime.UtcNow < until)
            {
                DispatcherLoop.Current.Pump();
                Thread.Sleep(5);
            }
            Assert.True(done());
        }

        [Fact]
        public void FMTunerSeekWithNoStationInReachStopsAtTheBandsEdgeAndFails()
        {
            FMTunerMediaHandler tuner = new FMTunerMediaHandler();
            tuner.Frequency = 100;
            System.Threading.Tasks.Task<IMediaHandler.ErrorStates> seek = System.Threading.Tasks.Task.Run(() => tuner.Seek(DIAL.FORWARD));
            Assert.True(seek.Wait(5000));
            Assert.Equal(IMediaHandler.ErrorStates.GENERAL, seek.Result);
            Assert.Equal(108, tuner.Frequency);
        }

        [Fact]
        public void Mp3IcecastStreamOpensAndPlaysItsFramesToTheEnd()
        {
            Mp3IceCastStreamSource source = new Mp3IceCastStreamSource(new MemoryStream(Mp3Frames(3, 3)), 0);
            MediaElement element = new MediaElement();
            bool ended = false;
            element.MediaEnded += (s, e) => ended = true;

            element.SetSource(source);
            PumpUntil(() => ended);

            Assert.Equal("55000100" + "44AC0000" + "803E0000" + "0100" + "0000" + "0C00"
                + "0100" + "00000000" + "A101" + "0100" + "0000", source.CodecPrivateData);
            Assert.Equal(TimeSpan.FromMinutes(5), element.NaturalDuration.TimeSpan);
            Assert.Equal(MediaElementState.Stopped, element.CurrentState);
        }

        [Fact]
        public void IcecastMetadataIsStrippedAndGivesArtistAndTitle()
        {
            byte[] audio = Mp3Frames(0, 2);
            byte[] meta = new byte[48];
            Encoding.ASCII.GetBytes("StreamTitle='Some Band - A Song';").CopyTo(meta, 0);
            MemoryStream stream = new MemoryStream();
            stream.Write(audio, 0, audio.Length);
            stream.WriteByte(3);
            stream.Write(meta, 0, meta.Length);
            stream.Position = 0;
            Mp3IceCastStreamSource source = new Mp3IceCastStreamSource(stream, audio.Length);
            List<string> changes = new List<string>();
            source.ShoutcastArtistChanged += (s, e) => changes.Add("artist:" + s);
            source.ShoutcastTitleChanged += (s, e) => changes.Add("title:" + s);
            MediaElement element = new MediaElement { AutoPlay = false };
            bool opened = false;
            element.MediaOpened += (s, e) => opened = true;

            element.SetSource(source);
            PumpUntil(() => opened);

            Assert.Equal(new[] { "artist:Some Band", "title:A Song" }, changes);
            Assert.Equal("Some Band", source.ShoutcastArtist);
        }

        [Fact]
        public void AacIcecastStreamOpensWithItsAudioSpecificConfig()
        {
            // ADTS, AAC LC, 44100 Hz, 2 channels, no CRC, 20-byte frames, after filler bytes.
            byte[] frame = { 0xFF, 0xF1, 0x50, 0x80, 0x02, 0x9F, 0xFC };
            byte[] data = new byte[2 + 20 * 2];
            data[0] = 0xFF; data[1] = 0xFF;
            Array.Copy(frame, 0, data, 2, 7);
            Array.Copy(frame, 0, data, 22, 7);
            AACIceCastStreamSource source = new AACIceCastStreamSource(new MemoryStream(data), 0);
            MediaElement element = new MediaElement { AutoPlay = false };
            bool opened = false;
            element.MediaOpened += (s, e) => opened = true;

            element.SetSource(source);
            PumpUntil(() => opened);

            Assert.Equal("FF000200" + "44AC0000" + "88580100" + "0400" + "1000" + "0200" + "1210", source.CodecPrivateData);
            Assert.Equal(2, source.mChannels);
        }

        /// <summary>A network stream whose reads give at most the sizes listed, in turn, the last one from then on.</summary>
        private class PiecewiseStream : MemoryStream
        {
            private readonly Queue<int> sizes;

            public PiecewiseStream(byte[] data, params int[] sizes) : base(data) { this.sizes = new Queue<int>(sizes); }

            public override int Read(byte[] buffer, int offset, int count)
            {
                return base.Read(buffer, offset, Math.Min(count, sizes.Count > 1 ? sizes.Dequeue() : sizes.Peek()));
            }
        }

        [Fact]
        public void IcecastMetadataReadInShortPiecesIsStillStripped()
        {
            byte[] audio = Mp3Frames(0, 2);
            byte[] meta = new byte[48];
            Encoding.ASCII.GetBytes("StreamTitle='Some Band - A Song';").CopyTo(meta, 0);
            MemoryStream stream = new MemoryStream();
            stream.Write(audio, 0, audio.Length);
            stream.WriteByte(3);
            stream.Write(meta, 0, meta.Length);
            Mp3IceCastStreamSource source = new Mp3IceCastStreamSource(new PiecewiseStream(stream.ToArray(), 300), audio.Length);
            List<string> changes = new List<string>();
            source.ShoutcastArtistChanged += (s, e) => changes.Add("artist:" + s);
            source.ShoutcastTitleChanged += (s, e) => changes.Add("title:" + s);

            new MediaElement().SetSource(source);
            PumpUntil(() => changes.Count == 2);

            Assert.Equal(new[] { "artist:Some Band", "title:A Song" }, changes);
        }

        [Fact]
        public void Mp3IcecastSamplesAreStampedAtTheirPlayTime()
        {
            Mp3IceCastStreamSource source = new Mp3IceCastStreamSource(new MemoryStream(Mp3Frames(0, 3)), 0);
            MediaElement element = new MediaElement();
            bool ended = false;
            element.MediaEnded += (s, e) => ended = true;

            element.SetSource(source);
            PumpUntil(() => ended);

            // The second frame, the last one followed by a header, starts 1152 samples in.
            Assert.Equal(TimeSpan.FromTicks(1152 * TimeSpan.TicksPerSecond / 44100), element.Position);
        }

        [Fact]
        public void DummySourceOpensAndEndsWithAnEmptySample()
        {
            DummyStreamSource source = new DummyStreamSource(new MemoryStream());
            MediaElement element = new MediaElement();
            bool ended = false;
            element.MediaEnded += (s, e) => ended = true;

            element.SetSource(source);
            PumpUntil(() => ended);

            Assert.Equal("FF00020044AC0000225600000400100002001208", source.CodecPrivateData);
        }

        [Fact]
        public void EmptyMp3StreamReportsAnError()
        {
            Mp3IceCastStreamSource source = new Mp3IceCastStreamSource(new MemoryStream(), 0);
            bool error = false;
            source.ShowErrorHandler += (s, e) => error = true;

            new MediaElement().SetSource(source);
            PumpUntil(() => error);
        }
    }
}
