/*
 * Stands in as a media stream source that produces no audio. Opening reports one MP3 audio stream
 * with a fixed format (22050 Hz, two channels), zero duration and no seeking. Each sample request
 * is answered with an empty sample, and seeks are confirmed at the requested time. CloseMedia sets
 * the end-of-stream flag and releases whatever stream and buffers the fields hold.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using MediaParsers;

namespace Mirovia.Media
{
    public class DummyStreamSource : BaseStreamSource
    {
        #region Private Members
        private const int Id3Version1TagSize = 128;
        private const int CHUNKSIZE = 262144;
        private const int FrameHeaderSize = 4; // bytes
        private const long SAMPLES_PER_FRAME = 1152L;

        
        private bool mEndOfStream;
        private byte[] mAudioData;
        private int mAudioLen;
        private int mAudioPos;
        private Stream networkStream;
        private bool bBufferring;

        private bool bSampleRequestEnqueued;
        private MpegFrame currentFrame;

        private byte[] Sync;
        private byte[] SyncMask;
        private byte[] FullFrameMask;
        private byte[] HeaderPattern;

        #endregion

        #region properties

        public MpegLayer3WaveFormat MpegLayer3WaveFormat { get; private set; }

        private long TimeStamp
        {
            // Unlike the Icecast source, this divides by twice the sample rate. With the 22050 set
            // in OpenMediaAsync the divisor is 44100, so 100 frames give 100 * 1152 *
            // TO_HUNDREDS_NANO_SECONDS / 44100.
            get { return mFramesDelivered * SAMPLES_PER_FRAME * TO_HUNDREDS_NANO_SECONDS / (mSampleRate * 2); }
        }

        #endregion

        public DummyStreamSource(Stream networkStream) : base()
        {
            
        }

        #region virtual BaseStreamSource overrides

        /// <summary>
        /// CanSeek is reported as "0", so a seek is simply confirmed at the requested time and the
        /// position does not change.
        /// </summary>
        protected override void SeekAsync(long seekToTime)
        {
            ReportSeekCompleted(seekToTime);
        }

        protected override void GetSampleAsync(MediaStreamType mediaStreamType)
        {
            // Each request that gets past ThrowGetSample is answered with an empty sample, so the
            // player receives no audio data from this source.
            MediaStreamSample mss = CreateEmptySampleDescription();
            ThrowGetSample();
            ReportGetSampleCompleted(mss);

            
        }
        #endregion

        protected override void OpenMediaAsync()
        {
            Dictionary<MediaSourceAttributesKeys, string> sourceAttributes = new Dictionary<MediaSourceAttributesKeys, string>();
            Dictionary<MediaStreamAttributeKeys, string> streamAttributes = new Dictionary<MediaStreamAttributeKeys, string>();
            List<MediaStreamDescription> availableStreams = new List<MediaStreamDescription>();

            // This rate feeds SamplesPerSec below and the divisor of TimeStamp, so it must be set
            // before either is used.
            mSampleRate = 22050; // for now

            WaveFormatExtensible wfx = new WaveFormatExtensible();
            MpegLayer3WaveFormat = new MpegLayer3WaveFormat();
            MpegLayer3WaveFormat.WaveFormatExtensible = wfx;
            // See http://msdn.microsoft.com/en-us/library/dd757720(v=vs.85).aspx
            // for details on what these parameters are.            
            MpegLayer3WaveFormat.WaveFormatExtensible.FormatTag = (short)0x55;
            // For now since it doesnt really matter what this value is.
            MpegLayer3WaveFormat.WaveFormatExtensible.Channels = (short)2;
            MpegLayer3WaveFormat.WaveFormatExtensible.SamplesPerSec = (int)mSampleRate;
            // We'll give it a reasonable approximation of average bytes per second. 
            MpegLayer3WaveFormat.WaveFormatExtensible.AverageBytesPerSecond = 8;
            MpegLayer3WaveFormat.WaveFormatExtensible.BlockAlign = 1;
            MpegLayer3WaveFormat.WaveFormatExtensible.BitsPerSample = 0;
            MpegLayer3WaveFormat.WaveFormatExtensible.Size = 12; // extension size in bytes.  Always 12.
            MpegLayer3WaveFormat.Id = 1; //0x0001 == MPEG Layer 3
            MpegLayer3WaveFormat.BitratePaddingMode = 0;
            MpegLayer3WaveFormat.FramesPerBlock = 1;
            MpegLayer3WaveFormat.BlockSize = 208;
            MpegLayer3WaveFormat.CodecDelay = 0;

            // A fixed codec private data string is passed on instead of
            // MpegLayer3WaveFormat.ToHexString(). Changing the fields above therefore does not
            // change what the stream description carries.
            CodecPrivateData = "FF00020044AC0000225600000400100002001208";

            streamAttributes[MediaStreamAttributeKeys.CodecPrivateData] = CodecPrivateData;
            audioStreamDescription = new MediaStreamDescription(MediaStreamType.Audio, streamAttributes);
            availableStreams.Add(audioStreamDescription);

            // Zero ticks of duration together with CanSeek "0" describe a source with no length
            // and no seeking.
            sourceAttributes[MediaSourceAttributesKeys.Duration] = TimeSpan.FromMinutes(0).Ticks.ToString(CultureInfo.InvariantCulture);
            sourceAttributes[MediaSourceAttributesKeys.CanSeek] = "0";

            ThrowOpenMedia();

            ReportOpenMediaCompleted(sourceAttributes, availableStreams);
        }


        #region helpers

        #region override base members

        /// <summary>
        /// Closes and nulls the network and memory streams and drops the buffer. Because each
        /// stream is nulled after closing, a second call skips it.
        /// </summary>
        protected override void CloseMedia()
        {
            mEndOfStream = true;
            if (networkStream != null)
            {
                networkStream.Close();
                networkStream = null;
            }
            mAudioData = null;
            if (mAudioStream != null)
            {
                mAudioStream.Close();
                mAudioStream = null;
            }
        }

        #endregion

        #endregion
    }
}
