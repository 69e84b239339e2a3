/*
 * Streams ADTS-framed AAC audio from a network stream to a MediaStreamSource as one audio stream,
 * with any Shoutcast metadata stripped out. OpenMediaAsync reads a first 64 KiB chunk, and its
 * static callback passes the bytes to OpenMediaReadImpl. That method removes metadata, finds the
 * first frame sync, builds the codec private data from that frame's header and reports the media
 * opened. Each GetSampleAsync then hands out the frame at the read cursor as an offset and length
 * into a MemoryStream over the current buffer, and peeks at the next header. When the next header
 * or frame runs past the buffer, Buffer starts another asynchronous read, and OpenCacheReadImpl
 * joins the unread tail to the new bytes, resets the cursor to zero and replays any sample request
 * that was parked in the meantime.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using MediaParsers;
using Media;

namespace Mirovia.Media {
       public class AACIceCastStreamSource : BaseStreamSource
       {
        private const int Id3Version1TagSize = 128;
        /// <summary>
        /// Every network read, including the first, asks for this many bytes (64 KiB) into a new
        /// array.
        /// </summary>
        private const int CHUNKSIZE = 65536;
        /// <summary>
        /// ADTS header length without CRC; a protected frame carries 2 more bytes, which
        /// GetSampleImpl skips along with the header.
        /// </summary>
        private const int FrameHeaderSize = 7;
        /// <summary>
        /// An AAC frame decodes to 1024 samples per channel, so TimeStamp counts time in whole
        /// frames.
        /// </summary>
        private const long SAMPLES_PER_FRAME = 1024;

        #region Public Constants

        /// <summary>
        /// Return codes of PeekAtFrameHeader: SUCCESS means the whole frame lies in the buffer,
        /// BUFFERFORFRAME means only its header does, and BUFFERFORHEADER means not even the 7
        /// header bytes do.
        /// </summary>
        public const int SUCCESS = 1;
        public const int FAILURE = 0;
        public const int BUFFERFORFRAME = 2;
        public const int BUFFERFORHEADER = 3;

        #endregion
        #region Private Fields

        /// <summary>
        /// Current buffer of metadata-free audio; only its first audioDataLength bytes are valid,
        /// and audioDataPos marks the start of the next frame to deliver.
        /// </summary>
        private byte[] mAudioData;
        private long audioDataLength;
        private int audioDataPos;

        private Stream networkStream;
        /// <summary>
        /// True while a chunk read is outstanding. GetSampleImpl then parks the request in
        /// bSampleRequestEnqueued instead of parsing, and the read completion clears the first flag
        /// and replays the request.
        /// </summary>
        private bool bBufferring;
        private bool bSampleRequestEnqueued = false;

        /// <summary>
        /// Header of the frame at audioDataPos, already parsed so the next sample call can deliver
        /// it directly; null forces a fresh parse. CanIReadFrame checks currentFrameSize against
        /// the buffer end.
        /// </summary>
        private ADTSFrame currentFrame;
        private int currentFrameSize;
        /// <summary>
        /// Set by CloseMedia or by a read that returns no bytes; the next sample request then
        /// closes the source and reports an empty sample.
        /// </summary>
        private bool mEndOfStream;
        #endregion

        /// <summary>
        /// Replacing the array drops the stream built over the old one; each caller builds a new
        /// MemoryStream right after, so new samples index into the current buffer.
        /// </summary>
        private byte[] audioData
        {
            get { return mAudioData; }
            set
            {
                mAudioData = value;
                mAudioStream = null;
            }
        }

        /// <summary>
        /// Presentation time of the next sample in 100-ns ticks, from the frames delivered so far.
        /// At 44100 Hz after 441 frames: 441 * 1024 * 10,000,000 / 44100 = 102,400,000, which is
        /// 10.24 s.
        /// </summary>
        private long TimeStamp
        {
            get
            {
                return mFramesDelivered * SAMPLES_PER_FRAME * TO_HUNDREDS_NANO_SECONDS / mSampleRate;
            }
        }

        #region Constructors and Destructors

        /// <summary>
        /// metaintValue is the number of audio bytes between Shoutcast metadata blocks; zero or
        /// below passes the bytes through unchanged.
        /// </summary>
        public AACIceCastStreamSource(Stream networkStream, int metaintValue)
        {
            this.networkStream = networkStream;
            this.bSampleRequestEnqueued = false;
            this.bBufferring = false;
            this.audioDataPos = 0;
            this.mMetaint = metaintValue;
            this.mLeftoverMetadata = 0;
        }
        #endregion

        #region Public Properties

        public HEAACWaveFormat HEAACWaveFormat { get; private set; }


        #endregion

        #region Methods

        protected override void CloseMedia()
        {
            // Marking end of stream first makes a later sample request report an empty sample
            // instead of reading the released buffer.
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

        protected override void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The source reports CanSeek as 0, so a seek is acknowledged at the requested time without
        /// moving the read cursor.
        /// </summary>
        protected override void SeekAsync(long seekToTime)
        {
            ReportSeekCompleted(seekToTime);
        }

        protected override void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription)
        {
            throw new NotSupportedException();
        }

        protected override void GetSampleAsync(MediaStreamType mediaStreamType)
        {
            GetSampleImpl();
        }

        /// <summary>
        /// Delivers one frame. The sample points past the 7-byte header (9 bytes if CRC-protected)
        /// into mAudioStream; for example, a protected 371-byte frame at cursor 1000 becomes offset
        /// 1009, length 362. The cursor then moves past the frame and the next header is peeked. If
        /// that peek needs more data, currentFrame is dropped and a read starts, and when no sample
        /// could be given the request is parked so the read completion calls back in here.
        /// </summary>
        private void GetSampleImpl() {
            MediaStreamSample msSamp = null;
            var retVal = 0;
            if (mEndOfStream) {
                CloseMedia();
                ReportGetSampleCompleted(CreateEmptySampleDescription());
                return;
            }
            if (audioDataLength == -1) {
                msSamp =CreateEmptySampleDescription();
                return;
            }
            // Known frame: deliver it, then look ahead so the following call can take this path
            // too.
            if (currentFrame != null) {
                long offset = audioDataPos;
                long length = currentFrame.FrameSize;
                bool isProtected = currentFrame.IsProtected;
                // The cursor advances before the peek so that PeekAtFrameHeader sees the next
                // frame's header.
                audioDataPos += (int) length;

                if (CanIReadHeader()) {
                    try {
                        retVal = PeekAtFrameHeader(out currentFrame);
                    }
                    catch (Exception e) {
                        ThrowLog("Caught Exception" + e.Message + e.StackTrace);
                    }
                }
                else
                    retVal = BUFFERFORHEADER;
                // The payload starts after the header and, when the frame is protected, after the
                // 2-byte CRC.
                long skip = FrameHeaderSize;
                if (isProtected)
                    skip += 2;
                var remainingBytes = length - skip;
                var totalFrameOffset = offset + skip;
                msSamp = CreateSampleDescription(totalFrameOffset, remainingBytes, TimeStamp);
            }
            else {
                /*If the buffer is currently buffering, don't attempt to decode header*/
                if (bBufferring) {
                    bSampleRequestEnqueued = true;
                    return;
                }

                try {
                    // No frame is known after a refill, so the header at the cursor is parsed;
                    // only a whole frame in the buffer is delivered, otherwise retVal leads to
                    // another read below.
                    retVal = PeekAtFrameHeader(out currentFrame);
                }
                catch (Exception e) {
                    ThrowLog("Exception:" + e.Message + "\n" + e.StackTrace);
                }
                if (retVal == SUCCESS) {
                    long offset = audioDataPos;
                    long length = currentFrame.FrameSize;
                    long skip = FrameHeaderSize;
                    if (currentFrame != null && currentFrame.IsProtected)
                        skip += 2;
                    audioDataPos += (int) length;
                    try {
                        retVal = PeekAtFrameHeader(out currentFrame);
                    }
                    catch (Exception e) {
                        ThrowLog("Exception:" + e.Message + "\n" + e.StackTrace);
                    }
                    var totalFrameOffset = offset + skip;
                    var remainingBytes = length - skip;

                    msSamp = CreateSampleDescription(totalFrameOffset, remainingBytes, TimeStamp);
                }
            }
            // The frame counter moves only after reporting, so the sample just built carried the
            // time of its own frame.
            if (msSamp != null) {
                ReportGetSampleCompleted(msSamp);
                mFramesDelivered++;
            }
            // Either buffering code means the look-ahead failed. Clearing currentFrame makes the
            // next call parse again at the cursor once the refill has joined the unread tail to
            // the new chunk.
            if (retVal == BUFFERFORFRAME || retVal == BUFFERFORHEADER) {
                currentFrame = null;
                // A delivered sample already answered this request; only an unanswered one waits
                // for the read to complete.
                if (msSamp == null)
                    bSampleRequestEnqueued = true;
                Buffer();
            }
        }

        /// <summary>
        /// A new array for each read leaves the buffer still being parsed untouched while the read
        /// is in flight.
        /// </summary>
        private int ScheduleCacheRead()
        {
            int nextChunkSize = CHUNKSIZE;
            var nextChunkAudioData = new byte[nextChunkSize];
            
            /*Associate*/
            MediaReadState mrs = CreateMediaReadState(nextChunkSize, nextChunkAudioData);

            this.networkStream.BeginRead(nextChunkAudioData, 0, nextChunkSize, OpenCacheReadCallback, mrs);
            return SUCCESS;
        }

        /// <summary>
        /// Runs when the read completes; because the callback is static, the MediaReadState carries
        /// the source instance back. bytesRead stays -1 when the state holds no stream, and
        /// OpenCacheReadImpl treats that as end of stream.
        /// </summary>
        public static void OpenCacheReadCallback(IAsyncResult asyncResult)
        {
            int bytesRead = -1;
            if (asyncResult.IsCompleted)
            {
                if (asyncResult.AsyncState != null && asyncResult.AsyncState is MediaReadState) {
                    MediaReadState mrs = (MediaReadState)asyncResult.AsyncState;
                    if (mrs.networkStream != null) {
                        try
                        {
                            bytesRead = mrs.networkStream.EndRead(asyncResult);
                        }
                        catch (ObjectDisposedException)
                        {
                            // The network stream was closed, as CloseMedia does, so the source is
                            // left alone.
                            return;
                        }
                    }
                    if (mrs.ms != null) {
                        if (mrs.ms is AACIceCastStreamSource) {
                            AACIceCastStreamSource src = (AACIceCastStreamSource)mrs.ms;
                            src.OpenCacheReadImpl(mrs.dataRead, mrs.len, bytesRead);
                    }
                        else
                            throw new Exception("MediaReadState.ms is not an AACIceCastStreamSource!");
                    }
                    else
                        throw new Exception("MediaSourceStream is null!");
                }
                else
                    throw new Exception("MediaState is null or not the correct type");
            }
            else
                throw new Exception("Asynch Result did no complete");
        }

        /// <summary>
        /// Merges a completed read into the buffer. Metadata is stripped first, then the
        /// undelivered bytes from audioDataPos to audioDataLength are copied ahead of the new
        /// audio, so a frame split across two reads becomes contiguous. For example, 120 unread
        /// bytes and 65000 new ones give a 65120-byte buffer with the cursor at 0.
        /// </summary>
        public void OpenCacheReadImpl(byte[] nextChunkAudioData, int bytesRequested, int bytesRead)
        {
            // No bytes means end of stream; a parked request is replayed so that it can report the
            // empty sample.
            if (bytesRead <= 0)
            {
                /*Share the Eof with the pending sample get method*/
                mEndOfStream = true;
                if (bSampleRequestEnqueued){
                    bSampleRequestEnqueued = false;
                    this.GetSampleImpl();
                }
            } 
            else
            {
                var remainingBytes = 0;
                bBufferring = false;

                if (audioData != null)
                {
                    if (mMetaint > 0)
                    {
                        /* Remove metadata and leave only audio data */
                        nextChunkAudioData = ParseShoutcastMetadata(nextChunkAudioData, bytesRead);

                        /* Because metadata is not included, new bytesRead will be smaller */
                        bytesRead = nextChunkAudioData.Length;
                    }
                    // Unread tail of the old buffer; when it is zero or negative, only the new
                    // bytes are kept.
                    remainingBytes = (int)(audioDataLength - audioDataPos);
                    var localBufferLength = remainingBytes + bytesRead;
                    byte[] localBuffer = null;
                    if (remainingBytes > 0)
                    {
                        localBuffer = new byte[localBufferLength];
                        Array.Copy(audioData, audioDataPos, localBuffer, 0, remainingBytes);
                        Array.Copy(nextChunkAudioData, 0, localBuffer, remainingBytes, bytesRead);
                    }
                    else
                    {
                        localBuffer = new byte[bytesRead];
                        Array.Copy(nextChunkAudioData, 0, localBuffer, 0, bytesRead);
                    }
                    /*Swap the buffers*/
                    audioData = localBuffer;
                    audioDataLength = localBuffer.Length;
                    /*Start from Beginning of the block*/
                    audioDataPos = 0;
                    mAudioStream = new MemoryStream(audioData);
                }
                else
                {
                    // No buffer yet: the stripped chunk becomes the buffer as it is.
                    if (mMetaint > 0)
                    {
                        /* Remove metadata and leave only audio data */
                        nextChunkAudioData = ParseShoutcastMetadata(nextChunkAudioData, bytesRead);

                        /* Because metadata is not included, new bytesRead will be smaller */
                        bytesRead = nextChunkAudioData.Length;

                    }
                    /*Swap the buffers*/
                    audioData = nextChunkAudioData;
                    audioDataLength = bytesRead;
                    /*Start from Beginning of the block*/
                    audioDataPos = 0;
                    // The stream is limited to bytesRead because, without stripping, the array can
                    // be longer than the bytes actually read.
                    mAudioStream = new MemoryStream(audioData, 0, bytesRead);
                }
                /* Invoke a pending request for a sample*/
                if (bSampleRequestEnqueued)
                {
                    bSampleRequestEnqueued = false;
                    this.GetSampleImpl();
                }
            }
        }
        /// <summary>
        /// The outstanding read is flagged before it starts, so a sample call that arrives
        /// meanwhile parks instead of parsing.
        /// </summary>
        private void Buffer()
        {
            this.bBufferring = true;
            ScheduleCacheRead();
        }

        /// <summary>
        /// Reads the first chunk straight into audioData; OpenMediaReadCallback and
        /// OpenMediaReadImpl finish opening once bytes arrive.
        /// </summary>
        protected override void OpenMediaAsync()
        {
            int nextChunkSize = CHUNKSIZE;
            audioData = new byte[nextChunkSize];
            MediaReadState mrs = CreateMediaReadState(nextChunkSize, audioData);
            networkStream.BeginRead(audioData, 0, nextChunkSize, OpenMediaReadCallback, mrs);
        }

        /// <summary>
        /// Routes the first read's result to OpenMediaReadImpl on the source carried in the
        /// MediaReadState.
        /// </summary>
        public static void OpenMediaReadCallback(IAsyncResult asyncResult)
        {
            int bytesRead = -1;
            if (asyncResult.IsCompleted)
            {
                if (asyncResult.AsyncState != null && asyncResult.AsyncState is MediaReadState) {
                    MediaReadState mrs = (MediaReadState)asyncResult.AsyncState;
                    if (mrs.networkStream != null) {
                        bytesRead = mrs.networkStream.EndRead(asyncResult);
                    }
                    if (mrs.ms != null) {
                        if (mrs.ms is AACIceCastStreamSource) {
                            AACIceCastStreamSource src = (AACIceCastStreamSource)mrs.ms;
                            src.OpenMediaReadImpl(mrs.dataRead, mrs.len, bytesRead);
                        }
                        else
                            throw new Exception("MediaReadState.ms is not an AACIceCastStreamSource!");
                    }
                    else
                        throw new Exception("MediaSource is null!");
                }
                else
                    throw new Exception("MediaState is null or not the correct type");
            }
            else
                throw new Exception("Asynch Result did no complete");
        }

        /// <summary>
        /// Finishes opening: strips metadata, locates the first frame sync, builds the audio
        /// description from that frame's header and reports the media opened. The first frame is
        /// kept as currentFrame, so the first sample request delivers it without parsing it again.
        /// </summary>
        public void OpenMediaReadImpl(byte[] nextChunkAudioData, int bytesRequested, int bytesRead)
        {
            if (mMetaint > 0) {
                /* Remove metadata and leave only audio data */
                nextChunkAudioData = ParseShoutcastMetadata(nextChunkAudioData, bytesRead);

                /* Because metadata is not included, new bytesRead will be smaller */
                bytesRead = nextChunkAudioData.Length;
            }
            audioData = nextChunkAudioData;
            audioDataLength = bytesRead;
            audioDataPos = 0;
            mAudioStream = new MemoryStream(audioData);

            // An empty first read raises ShowErrorHandler instead of reporting the media opened.
            if (bytesRead <= 0){
                ShowError();
                return;
            }

            /*Determine Header Position*/
            var mediaSourceAttributes = new Dictionary<MediaSourceAttributesKeys, string>();

            var mediaStreamAttributes = new Dictionary<MediaStreamAttributeKeys, string>();
            var mediaStreamDescriptions = new List<MediaStreamDescription>();
            var unknownPos = true;

            var syncPos = 0;
            byte[] data;
            ADTSFrame frame;
            // Scans forward for a sync word. A hit whose two bytes are both 0xFF is rejected and
            // the scan resumes one byte later. Finding no match, running past the buffer, or
            // having fewer than 7 bytes after the match aborts opening.
            while (unknownPos)
            {
                if (syncPos > audioDataLength)
                    throw new Exception("end of stream no sync point");

                this.audioDataPos = BitTools.FindBitPattern(audioData, new byte[] { 0xFF, 0xF0 }, new byte[] { 0xFF, 0xF6 }, syncPos);
                if (audioDataPos < 0 || !CanIReadHeader() || audioDataPos + FrameHeaderSize > audioData.Length)
                    throw new Exception("End of Stream!");
                data = new[] { audioData[audioDataPos], audioData[audioDataPos + 1] };
                if (data[0] == 0xFF && data[1] == 0xFF) {
                    unknownPos = true;
                    syncPos = audioDataPos + 1;
                }
                else
                    unknownPos = false;
            }
            frame = new ADTSFrame(audioData, audioDataPos);

            /***** Exception Check ***********/
            if (frame.FrameSize < FrameHeaderSize + (frame.IsProtected ? 2 : 0))
                throw new InvalidOperationException("ADTSFrame's FrameSize is smaller than its header");

            // Wave format describing the stream: tag 255, 16-bit sizes and the two-byte
            // AudioSpecificConfig. A mono header gives 1 channel and any other header gives 2.
            var aacformat = new WaveFormatExtensible();
            aacformat.FormatTag = 255;
            aacformat.Channels = (short)(frame.Channels == Channel.Mono ? 1 : 2);
            aacformat.SamplesPerSec = frame.SamplingRate;
            aacformat.AverageBytesPerSecond = frame.SamplingRate*2;
            aacformat.BitsPerSample = 16;
            // For stereo, 16 * 2 / 8 = 4.
            aacformat.BlockAlign = (short)(aacformat.BitsPerSample * aacformat.Channels / 8);
            aacformat.Size = 2;

            // mSampleRate feeds TimeStamp for every later sample.
            mSampleRate = frame.SamplingRate;
            mChannels = aacformat.Channels;
            var aac = new byte[2];
            packAudioSpecificConfig(aac, frame);
            aacformat.AudioSpecificConfig = aac;

            CodecPrivateData = aacformat.ToHexString();
            /*This codec's media stream description*/
            mediaStreamAttributes[MediaStreamAttributeKeys.CodecPrivateData] = CodecPrivateData;
            audioStreamDescription = new MediaStreamDescription(MediaStreamType.Audio, mediaStreamAttributes);
            mediaStreamDescriptions.Add(audioStreamDescription);
            /*Set duration to 5 minutes*/
            string tsvalue = TimeSpan.FromMinutes(5).Ticks.ToString(CultureInfo.InvariantCulture);
            // Besides the fixed duration, seeking is switched off, which is why SeekAsync only
            // acknowledges.
            mediaSourceAttributes[MediaSourceAttributesKeys.Duration] = tsvalue;
            mediaSourceAttributes[MediaSourceAttributesKeys.CanSeek] = "0";

            ThrowOpenMedia();
            /*All done: Report to  MediaStreamHandler*/
            ReportOpenMediaCompleted(mediaSourceAttributes, mediaStreamDescriptions);

            // Set after the open is reported; the first GetSampleAsync takes the known-frame path
            // with this frame.
            currentFrame = frame;
            currentFrameSize = frame.FrameSize;
        }

        /// <summary>
        /// Packs the MPEG-4 AudioSpecificConfig: 5 bits of object type (ADTS profile plus one), 4
        /// bits of sampling index, 4 bits of channel configuration and 3 zero bits. With profile 1,
        /// index 4 and channels 2: p[0] = (2 &lt;&lt; 3) | (4 &gt;&gt; 1) = 0x12 and p[1] =
        /// (byte)(4 &lt;&lt; 7) | (2 &lt;&lt; 3) = 0x10. Returns false and leaves p untouched when
        /// p has fewer than two bytes.
        /// </summary>
        private bool packAudioSpecificConfig(byte[] p, ADTSFrame adtsFrame)
        {
            if (p != null && p.Length >= 2)
            {
                int inte = adtsFrame.ProfileBits + 1;
                int inte2 = adtsFrame.SamplingRateIndex;
                int inte3 = adtsFrame.SamplingRateIndex;
                int inte4 = adtsFrame.ChannelsBits;
                inte = (inte << 3); // shift left 3 times 00100000 to make room for 000     
                inte2 = (inte2 >> 1); // shift right 1 time 1101 to 0110

                inte3 = (inte3 << 7); // shift left 7 times 1101 to 10000000
                inte4 = (inte4 << 3); // shift left 3 times 10 to 0010000

                //Pack them into p, byte array
                p[0] = (byte)(inte | inte2);
                // The byte cast keeps only bit 7 of inte3, which is the low bit of the sampling
                // index.
                p[1] = (byte)(inte3 | inte4);
                return true;
            }
            else
            {
                return false;
            }
        }
        private void printFrames(byte[] data, int length)
        {
            var startFrom = 0;
            ADTSFrame frame = null;
            while (startFrom < length && (startFrom >= 0))
            {
                startFrom = BitTools.FindBitPattern(data, new byte[] { 0xFF, 0xF0 }, new byte[] { 0xFF, 0xF0 }, startFrom);

                if (startFrom < 0)
                    return;
                frame = null;
                if (BitTools.IsBadSync(data, startFrom)){
                    startFrom++;
                    continue;
                }
                try
                {
                    frame = new ADTSFrame(data, startFrom);
                }
                catch (Exception) { }

                if (frame != null && frame.FrameSize > 0)
                {
                    startFrom += frame.FrameSize;
                }
                else
                    startFrom++;
            }
        }

        /// <summary>
        /// Bundles the target array, its length, this source and the current network stream so that
        /// the static callbacks can find their way back.
        /// </summary>
        private MediaReadState CreateMediaReadState(int audioDataLen, byte[] audioData)
        {
            var mrs = new MediaReadState();
            mrs.len = audioDataLen;
            mrs.dataRead = audioData;
            mrs.ms = this;
            mrs.networkStream = networkStream;
            return mrs;
        }

        /// <summary>
        /// Parses the header at the cursor. A bad sync moves the cursor one byte at a time; it
        /// returns BUFFERFORHEADER at the buffer end and throws after more than ten retries. A
        /// header with ID 0 or 1 and Layer 2 sets currentFrameSize and is returned even with
        /// BUFFERFORFRAME, so callers must check the code before using the frame's bytes.
        /// </summary>
        private int PeekAtFrameHeader(out ADTSFrame Frame)
        {
            if (CanIReadHeader()) {
                var variable = new ADTSFrame(audioData, audioDataPos);
                var tryTimes = 0;

                while (variable != null && variable.bBadSync) {
                    this.audioDataPos++;
                    if (!CanIReadHeader()) {
                        Frame = null;
                        return BUFFERFORHEADER;
                    }
                    variable = new ADTSFrame(audioData, audioDataPos);
                    tryTimes++;
                    if (tryTimes > 10)
                        throw new Exception("Can't find Frame Header");
                }

                // The frame size must cover its own header and CRC, otherwise the payload length
                // computed by GetSampleImpl would be negative.
                if (variable.FrameSize < FrameHeaderSize + (variable.IsProtected ? 2 : 0))
                    throw new InvalidOperationException("ADTSFrame's FrameSize is smaller than its header");

                if (variable.ID == 0 || variable.ID == 1) {
                    if (variable.Layer == 2) {
                        currentFrameSize = variable.FrameSize;
                        /*Not an Error, Just Returning the Frame*/
                        if (CanIReadFrame()) {
                            Frame = variable;
                            return SUCCESS;
                        }
                        Frame = variable;
                        return BUFFERFORFRAME;
                    }
                }

                throw new InvalidOperationException("Frame Is Not MP3");
            }
            Frame = null;
            return BUFFERFORHEADER;
        }

        /// <summary>
        /// True when x bytes from the cursor fit inside the valid data; cursor 65530 of 65536 fails
        /// for a 7-byte header, since 65537 &gt; 65536.
        /// </summary>
        private bool CanIRead(int x) {
            if ((audioDataPos + x) > audioDataLength)
                return false;
            return true;
        }

        private bool CanIReadHeader() {
            return CanIRead(FrameHeaderSize);
        }

        /// <summary>
        /// Depends on currentFrameSize, which PeekAtFrameHeader sets before calling this.
        /// </summary>
        private bool CanIReadFrame()
        {
            if ((audioDataPos + currentFrameSize) > audioDataLength)
                return false;
            return true;
        }

        /// <summary>
        /// Channel count taken from the first frame: 1 for mono, 2 otherwise.
        /// </summary>
        public short mChannels{get;set;}
        #endregion
    }
}
