/*
 * Feeds MP3 audio read from a network stream into the media pipeline, removing Shoutcast metadata
 * when mMetaint is positive. OpenMediaAsync starts an asynchronous 256 KiB read, and its callback
 * finds the first valid frame, builds the wave format and reports the stream open. Each sample
 * request then locates two consecutive headers matching the learned HeaderPattern and delivers the
 * bytes between them. When no complete frame is buffered, the request is marked pending and
 * another chunk is read; that read's callback merges the data and retries the request. The flags
 * bBufferring and bSampleRequestEnqueued and the mAudioData, mAudioPos and mAudioLen window are
 * the state these paths share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Media;
using MediaParsers;
using Media;

namespace Mirovia.Media
{
    /// <summary>
    /// Media stream source for Internet radio streaming
    /// </summary>
    public class Mp3IceCastStreamSource : BaseStreamSource
    {
        #region Private Members
        private const int Id3Version1TagSize     = 128;
        /// <summary>
        /// Every network read, both for opening and for refills, requests 262144 bytes (256 KiB)
        /// into a newly allocated array.
        /// </summary>
        private const int CHUNKSIZE              = 262144;
        private const int FrameHeaderSize        = 4; // bytes
        private const long SAMPLES_PER_FRAME     = 1152L;

        // Buffering variables
        public const int SUCCESS = 1;
        public const int FAILURE = 0;
        /// <summary>
        /// GetSampleImpl sets one of these status codes when the buffered bytes hold no complete
        /// frame. Either code makes it queue the request and start a read.
        /// </summary>
        public const int BUFFERFORFRAME = 2;
        public const int BUFFERFORHEADER = 3;
        
        private bool mEndOfStream;
        /// <summary>
        /// Holds the IAsyncResult of the most recent BeginRead, whether it was the opening read or
        /// a refill.
        /// </summary>
        private IAsyncResult mCurrentAsyncCacheResult;
        private byte[] mAudioData;
        private int mAudioLen;
        private int mAudioPos;
        private Stream networkStream;
        /// <summary>
        /// Buffer sets this before a read starts, and it is cleared when that read delivers data.
        /// While it is set, sample requests are only queued.
        /// </summary>
        private bool bBufferring;

        /// <summary>
        /// Marks a sample request that could not be answered yet. The read callback clears it and
        /// reruns GetSampleImpl.
        /// </summary>
        private bool bSampleRequestEnqueued;
        private MpegFrame currentFrame;

        /// <summary>
        /// Sync and SyncMask drive the loose search for any frame start. HeaderPattern and
        /// FullFrameMask, filled by printFrames, drive the stricter search GetSampleImpl uses to
        /// cut frames.
        /// </summary>
        private byte[] Sync;
        private byte[] SyncMask;
        private byte[] FullFrameMask;
        private byte[] HeaderPattern;

        #endregion

        #region properties

        public MpegLayer3WaveFormat MpegLayer3WaveFormat { get; private set; }

        private long TimeStamp
        {
            // Divides by mSampleRate, so the value is frames * 1152 / rate; at 44100 Hz frame 100
            // gives 100*1152*TO_HUNDREDS_NANO_SECONDS/44100. mSampleRate must be set
            // by OpenMediaReadImpl first, or this divides by zero.
            get { return mFramesDelivered * SAMPLES_PER_FRAME * TO_HUNDREDS_NANO_SECONDS / mSampleRate; }
        }

        #endregion

        /// <summary>
        /// A positive metaintValue switches on ParseShoutcastMetadata in every read path, and
        /// mLeftoverMetadata starts at zero for the first chunk. HeaderPattern and FullFrameMask
        /// stay null until OpenMediaReadImpl calls printFrames.
        /// </summary>
        public Mp3IceCastStreamSource(Stream networkStream, int metaintValue) : base()
        {
            this.networkStream = networkStream;
            bSampleRequestEnqueued = false;
            bBufferring = false;
            Sync = new byte[] { 0xFF, 0xF0 };
            SyncMask = new byte[] {0xFF, 0xF0};
            mMetaint = metaintValue;
            mLeftoverMetadata = 0;       
        }

        #region virtual BaseStreamSource overrides

        protected override void SeekAsync(long seekToTime)
        {
            // Seeking is reported as unsupported (CanSeek "0"), so the request is confirmed at the
            // requested time without moving mAudioPos.
            ReportSeekCompleted(seekToTime);
        }

        protected override void GetSampleAsync(MediaStreamType mediaStreamType)
        {
            GetSampleImpl();
        }


        private void GetSampleImpl()
        {
            ThrowGetSample();
            MediaStreamSample mss = null;
            int error = 0;

            // First we check if this is the end of the stream.  If it is, close the media element.
            if (mEndOfStream)
            {
                CloseMedia();
                // Since we don't give the mediaElement any other MediaStreamSamples to render,
                // it will continue to process the requests for MediaSamples, which results in the
                // MediaSource sending out the same MediaSample over and over.  To stop the cycle, 
                // we create an empty sample and forward it to the MediaSource.
                ReportGetSampleCompleted(CreateEmptySampleDescription());
                return;
            }

            // While a read is in flight the buffer is about to be replaced, so the request is only
            // recorded. OpenCacheReadImpl reruns it once new bytes arrive.
            if (bBufferring)
            {
                bSampleRequestEnqueued = true;
                // Buffering to occur somewhere else.
                return;     
            }

            // Find our header
            int FrameStart = BitTools.FindBitPattern(mAudioData, HeaderPattern, FullFrameMask, mAudioPos);
            // A frame is cut only when a second matching header follows the first. The last frame
            // in the buffer is therefore held back until more bytes show where it ends.
            int FrameEnd = -1;
            if(FrameStart != -1)
            {
                // create frame because we need Size.
                new MpegFrame(mAudioData, FrameStart, mAudioLen);
                // Find our next header
                FrameEnd = BitTools.FindBitPattern(mAudioData, HeaderPattern, FullFrameMask, FrameStart + 1);
                if (FrameEnd != -1)
                {
                    new MpegFrame(mAudioData, FrameEnd, mAudioLen);  
                }
                
            }
            // If either header is missing, the code is BUFFERFORHEADER, and below this queues the
            // request and schedules another read.
            if(FrameEnd == -1 || FrameStart == -1)
            {
                // Buffer for 4 byte header
                error = BUFFERFORHEADER;
            }
            else 
            {
                // The sample spans from one header to the next: headers at 100 and 518 give a
                // 418-byte sample starting at offset 100. TimeStamp is read before
                // mFramesDelivered grows, so the first sample is stamped zero. mAudioPos then
                // moves to 518, so the next search starts at the following header.
                mss = CreateSampleDescription(FrameStart, FrameEnd - FrameStart, TimeStamp);
                mFramesDelivered++;
                mAudioPos = FrameEnd;

            }
            if (mss != null)
            {
                ReportGetSampleCompleted(mss);
            }
            else if (error ==  BUFFERFORFRAME || error == BUFFERFORHEADER)
            {
                bSampleRequestEnqueued = true;
                Buffer();
            }
        }

        private int ScheduleCacheRead()
        {
            // A fresh array per read keeps incoming bytes apart from mAudioData until
            // OpenCacheReadImpl merges them.
            int bytesTryingToRead = CHUNKSIZE;
            byte[] audioData = new byte[bytesTryingToRead];

            MediaReadState mrs = CreateMediaReadState(bytesTryingToRead, audioData);
            // This read completes on OpenCacheReadCallback rather than OpenMediaReadCallback, so
            // its bytes are appended to the window instead of being parsed as a new opening.
            mCurrentAsyncCacheResult = networkStream.BeginRead(audioData, 0, bytesTryingToRead, OpenCacheReadCallback, mrs);
                
            
            return SUCCESS;
        }

        /// <summary>
        /// Static completion handler for refill reads. It recovers the source instance from the
        /// MediaReadState, ends the read and hands the bytes to OpenCacheReadImpl; any unexpected
        /// state raises an exception.
        /// </summary>
        public static void OpenCacheReadCallback(IAsyncResult asyncResult)
        {
            int bytesRead = -1;
            if (asyncResult.IsCompleted)
            {
                if (asyncResult.AsyncState != null && asyncResult.AsyncState is MediaReadState)
                {
                    MediaReadState mrs = asyncResult.AsyncState as MediaReadState;
                    // Load bytes read from buffer
                    if (mrs.networkStream != null)
                    {
                        try
                        {
                            bytesRead = mrs.networkStream.EndRead(asyncResult);
                        }
                        catch (ObjectDisposedException)
                        {
                            return;  // ignore, connection closed
                        }
                    }
                    // If the read state had no stream, bytesRead is still -1 here, and
                    // OpenCacheReadImpl treats that as end of stream.
                    if (mrs.ms != null)
                    {
                        Mp3IceCastStreamSource mss = mrs.ms as Mp3IceCastStreamSource;
                        if (mss != null)
                        {
                            mss.OpenCacheReadImpl(mrs.dataRead, mrs.len, bytesRead);
                        }
                        else
                        {
                            throw new Exception("MediaReadState.ms is not an Mp3IceCastStreamSource!");
                        }
                    }
                        
                    else
                    {
                        throw new Exception("MediaSourceStream is null!");
                    }
                                       
                }
                else
                {
                    throw new Exception("MediaState is null or not the correct type");
                }
            }
            else
            {
                throw new Exception("Asynch Result did no complete");
            }
        }

        /// <summary>
        /// Merges a completed refill into the audio window and then resumes any pending sample
        /// request.
        /// </summary>
        public void OpenCacheReadImpl(byte[] audioData, int bytesRequested, int bytesRead)
        {
            // Zero or negative means no more data, so mEndOfStream is set and a pending request is
            // rerun; that rerun closes the media and reports an empty sample. bBufferring stays
            // set on this path, but GetSampleImpl checks mEndOfStream first.
            if (bytesRead <= 0)
            {
                mEndOfStream = true;
                if (bSampleRequestEnqueued)
                {
                    bSampleRequestEnqueued = false;
                    GetSampleImpl();  
                }
            }
            else
            {                
                int start = 0;
                bBufferring = false;
                // Copy over data
                if (mAudioData != null)
                {
                    // Always remove defragment before appending additional data
                    if (mMetaint > 0)
                    {
                        // Metadata is removed from the new chunk on its own, before it joins the
                        // buffer, and the returned array's length becomes the byte count.
                        audioData = ParseShoutcastMetadata(audioData, bytesRead);
                        bytesRead = audioData.Length;
                    }

                    // The unconsumed tail moves to the front of a new array, followed by the new
                    // bytes. With mAudioLen 262144, mAudioPos 261800 and 262144 new bytes, start
                    // is 344, the new buffer holds 262488 bytes and mAudioPos resets to 0.
                    start = mAudioLen - mAudioPos;
                    int newSize = start + bytesRead;
                    byte[] temp = new Byte[newSize];

                    Array.Copy(mAudioData, mAudioPos, temp, 0, start);
                    Array.Copy(audioData, 0, temp, start, bytesRead);
                    mAudioStream = null;
                    mAudioData = temp;
                    // mAudioStream is rebuilt over the merged array so that it matches mAudioData.
                    mAudioStream = new MemoryStream(temp);
                    mAudioPos = 0;
                    mAudioLen = temp.Length;
                }
                else
                {
                    // Remove shoutcast info from datastream
                    if (mMetaint > 0)
                    {
                        audioData = ParseShoutcastMetadata(audioData, bytesRead);
                        bytesRead = audioData.Length;
                    }
                    // First buffer to service
                    mAudioData = audioData;
                    // Only the first bytesRead bytes count, since the array can be longer than
                    // what the read returned.
                    mAudioStream = new MemoryStream(audioData, 0, bytesRead);

                    mAudioPos = 0;
                    mAudioLen = bytesRead;
                    
                }
                // Resume playback from the read operation
                if (bSampleRequestEnqueued)
                {
                    // The flag is cleared before the rerun so GetSampleImpl can set it again if
                    // this chunk still holds no full frame.
                    bSampleRequestEnqueued = false;
                    GetSampleImpl();
                }
            }
        }
        /// <summary>
        /// bBufferring is raised before the read is scheduled, so a request arriving in between is
        /// queued rather than searched against the old buffer.
        /// </summary>
        private void Buffer()
        {
            bBufferring = true;
            ScheduleCacheRead();
        }

        private void BufferandEnqueueSampleRequest()
        {
            bSampleRequestEnqueued = true;
            Buffer();
        }

        #endregion

        /// <summary>
        /// The first read completes on OpenMediaReadCallback, where OpenMediaReadImpl finishes
        /// opening. Nothing is reported to the pipeline here.
        /// </summary>
        protected override void OpenMediaAsync()
        {
            int bytesTryingToRead = CHUNKSIZE;
            byte[] audioData = new byte[bytesTryingToRead];
            
            MediaReadState mrs = CreateMediaReadState(bytesTryingToRead, audioData);
            mCurrentAsyncCacheResult = networkStream.BeginRead(audioData, 0, bytesTryingToRead, OpenMediaReadCallback, mrs);
                
        }

        /// <summary>
        /// Static completion handler for the opening read. It makes the same checks as
        /// OpenCacheReadCallback but hands the bytes to OpenMediaReadImpl.
        /// </summary>
        public static void OpenMediaReadCallback(IAsyncResult asyncResult)
        {
            int bytesRead = -1;
            if (asyncResult.IsCompleted)
            {
                if (asyncResult.AsyncState != null && asyncResult.AsyncState is MediaReadState)
                {
                    MediaReadState mrs = asyncResult.AsyncState as MediaReadState;
                    // Load bytes read from buffer
                    if (mrs.networkStream != null)
                    {
                        try
                        {
                            bytesRead = mrs.networkStream.EndRead(asyncResult);
                        }
                        catch (ObjectDisposedException)
                        {
                            return;  // ignore, connection closed
                        }
                    }
                    if (mrs.ms != null)
                    {
                        Mp3IceCastStreamSource mss = mrs.ms as Mp3IceCastStreamSource;
                        if(mss != null)
                        {
                            mss.OpenMediaReadImpl(mrs.dataRead, mrs.len, bytesRead);                            
                        }
                        else
                        {
                            throw new Exception("MediaReadState.ms is not an Mp3IceCastStreamSource!");
                        }
                    }
                        
                    else
                    {
                        throw new Exception("MediaSourceStream is null!");
                    }
                                       
                }
                else
                {
                    throw new Exception("MediaState is null or not the correct type");
                }
            }
            else
            {
                throw new Exception("Asynch Result did no complete");
            }
        }


        /// <summary>
        /// Fills the window from the first chunk, learns the frame header pattern and finds the
        /// first frame start. It then builds the MP3 wave format from that frame and reports the
        /// stream open. An empty read calls ShowError and leaves the media unopened.
        /// </summary>
        public void OpenMediaReadImpl(byte[] audioData, int bytesRequested, int bytesRead)
        {
            if (bytesRead <= 0)
            {
                ShowError();
                return;
            }
                
            // Parse out Shoutcast metadata
            if(mMetaint > 0)
            {
                audioData = ParseShoutcastMetadata(audioData, bytesRead);
                bytesRead = audioData.Length;
            }

            // Stores the first chunk as the audio window with mAudioPos 0; mAudioPos is moved to
            // the first frame only at the end of this method.
            SetNewAudioData(audioData, bytesRead);

            Dictionary<MediaSourceAttributesKeys, string> sourceAttributes = new Dictionary<MediaSourceAttributesKeys, string>();
            Dictionary<MediaStreamAttributeKeys, string> streamAttributes = new Dictionary<MediaStreamAttributeKeys, string>();
            List<MediaStreamDescription> availableStreams = new List<MediaStreamDescription>();

            bool goodFrame = false;

            // 
            // Skip past any invalid data
            int start = 0;
            // printFrames sets HeaderPattern and FullFrameMask, which every frame search in
            // GetSampleImpl needs, so it must run before the first sample request.
            printFrames(audioData, bytesRead);
            while (!goodFrame)
            {
                if (start > bytesRead)
                {
                    throw new Exception("end of stream no sync point");
                }
                start = BitTools.FindBitPattern(audioData, Sync, SyncMask, start);
                // A candidate whose two bytes are both 0xFF is rejected, and the search resumes
                // one byte later. Any other positive match is taken as the first frame start.
                if (start > 0)
                {
                    byte[] bit = new byte[2] { audioData[start], audioData[start + 1] };
                    if (bit[0] == 255 && bit[1] == 255)
                    {
                        goodFrame = false;
                        start++;
                    }
                    else
                    {
                        goodFrame = true;
                    }
                }
                else
                {
                    break;
                }
            }

            // Non-positive size or rate is rejected because SamplingRate becomes mSampleRate, the
            // divisor in TimeStamp, and FrameSize becomes BlockSize.
            MpegFrame frame = new MpegFrame(audioData, start, bytesRead);
            if (frame.FrameSize <= 0)
            {
                throw new InvalidOperationException("MpegFrame's FrameSize cannot be negative");
            }

            if (frame.SamplingRate <= 0)
            {
                throw new InvalidOperationException("MpegFrame's SamplingRate cannot be negative");
            }

            mSampleRate = frame.SamplingRate;

            WaveFormatExtensible wfx = new WaveFormatExtensible();
            MpegLayer3WaveFormat = new MpegLayer3WaveFormat();
            MpegLayer3WaveFormat.WaveFormatExtensible = wfx;
            // See http://msdn.microsoft.com/en-us/library/dd757720(v=vs.85).aspx
            // for details on what these parameters are.            
            MpegLayer3WaveFormat.WaveFormatExtensible.FormatTag = (short)0x55;
            // Single-channel frames give 1 channel; every other channel mode is described as 2.
            MpegLayer3WaveFormat.WaveFormatExtensible.Channels = (short)((frame.Channels == Channel.SingleChannel) ? 1 : 2);
            MpegLayer3WaveFormat.WaveFormatExtensible.SamplesPerSec = frame.SamplingRate;
            // We'll give it a reasonable approximation of average bytes per second. 
            // Possibly we will want a better approximate at some later time.
            MpegLayer3WaveFormat.WaveFormatExtensible.AverageBytesPerSecond = frame.Bitrate / 8;
            MpegLayer3WaveFormat.WaveFormatExtensible.BlockAlign = 1;
            MpegLayer3WaveFormat.WaveFormatExtensible.BitsPerSample = 0;
            MpegLayer3WaveFormat.WaveFormatExtensible.Size = 12; // extension size in bytes.  Always 12.
            MpegLayer3WaveFormat.Id = 1; //0x0001 == MPEG Layer 3
            MpegLayer3WaveFormat.BitratePaddingMode = 0;
            MpegLayer3WaveFormat.FramesPerBlock = 1;
            // BlockSize takes the first frame's size, cast to short.
            MpegLayer3WaveFormat.BlockSize = (short)frame.FrameSize;
            MpegLayer3WaveFormat.CodecDelay = 0;
            // The codec private data is the hex form of the format built above, so changing any
            // field here changes the stream description.
            CodecPrivateData = MpegLayer3WaveFormat.ToHexString();

            streamAttributes[MediaStreamAttributeKeys.CodecPrivateData] = CodecPrivateData;
            audioStreamDescription = new MediaStreamDescription(MediaStreamType.Audio, streamAttributes);
            availableStreams.Add(audioStreamDescription);

            //We'll limit the song duration to 5 mins.
            sourceAttributes[MediaSourceAttributesKeys.Duration] = TimeSpan.FromMinutes(5).Ticks.ToString(CultureInfo.InvariantCulture);
            sourceAttributes[MediaSourceAttributesKeys.CanSeek] = "0";

            ThrowOpenMedia();

            ReportOpenMediaCompleted(sourceAttributes, availableStreams);
            // Moving mAudioPos to the first accepted sync skips any leading bytes before it in the
            // first sample search.
            mAudioPos = start;
        }


        /// <summary>
        /// Replaces the window with a new array in which only the first bytesRead bytes count, and
        /// reading restarts at offset 0.
        /// </summary>
        private void SetNewAudioData(byte[] audioData, int bytesRead)
        {
            mAudioData = audioData;
            mAudioStream = new MemoryStream(audioData, 0, bytesRead);
            mAudioLen = bytesRead;
            mAudioPos = 0;
        }
        #region helpers
        /// <summary>
        /// Scans for the first frame that parses with a positive size and stores its header,
        /// combined with FullFrameMask, as HeaderPattern. Once HeaderPattern is set, the next
        /// iteration breaks out, so later frames are not examined. Bad syncs and failed or
        /// zero-size frames advance one byte, and if no frame is found HeaderPattern stays null.
        /// </summary>
        private void printFrames(byte[] data, int len)
        {
            FullFrameMask = new byte[] { 0xff, 0xfe, 0x0c, 0xc0 };
            HeaderPattern = null;

            int j = 0;
            while (j< len && j >= 0)
            {
                byte[] pattern;
                byte[] mask;
                if (HeaderPattern != null)
                {
                    pattern = HeaderPattern;
                    mask = FullFrameMask;
                    break;
                }
                else
                {
                    pattern = Sync;
                    mask = SyncMask;
                }
                
                j = BitTools.FindBitPattern(data, pattern, mask, j);

                if (j < 0)
                {
                    break;
                }
                if (j >= len)
                    return;
                MpegFrame frame = null;
                if (BitTools.IsBadSync(data, j))
                {
                    j++;
                    continue;
                }
                try
                {
                    // An exception from the constructor leaves frame null, which below is handled
                    // the same as a zero size.
                    frame = new MpegFrame(data, j, len);
                }
                catch (Exception)
                {
                    // hack for skipping bad data at the end
                }

                if (frame == null || frame.FrameSize <= 0)
                {
                    // because the frame size is invalid, we manually increment to the next
                    // byte so we may find valid data next time around.
                    j++;
                    continue;
                }
                else
                {
                    // The header combined with FullFrameMask becomes the pattern that
                    // GetSampleImpl searches for, using the same mask.
                    HeaderPattern = BitTools.MaskByteArray(frame.frameHeader, FullFrameMask);

                }
                j += frame.FrameSize;

            }

        }

        /// <summary>
        /// The static read callbacks find the instance, the buffer, its requested length and the
        /// stream through this object. The stream is captured now, so the callback ends the read on
        /// the stream that started it.
        /// </summary>
        private MediaReadState CreateMediaReadState(int audioDataLen, byte[] audioData)
        {
            MediaReadState readState = new MediaReadState();
            readState.len = audioDataLen;
            readState.dataRead = audioData;
            readState.ms = this;
            readState.networkStream = networkStream;
            return readState;
        }

        /// <summary>
        /// Returns true when x more bytes fit in the window: mAudioPos 10, mAudioLen 14 and x 4
        /// give true.
        /// </summary>
        private bool CanIRead(int x)
        {
            if (mAudioPos + x > mAudioLen)
            {
                return false;
            }
            return true;
        }

        private bool CanIReadHeader()
        {
            return CanIRead(FrameHeaderSize);
        }

        /// <summary>
        /// Uses &gt;= where CanIRead uses &gt;, so it needs at least one byte past the frame:
        /// mAudioPos 10, mAudioLen 14 and FrameSize 4 give false.
        /// </summary>
        private bool CanIReadFrame(int FrameSize)
        {
            if (mAudioPos + FrameSize >= mAudioLen)
            {
                return false;
            }
            return true;
        }

        #region override base members

        /// <summary>
        /// Sets mEndOfStream so the next request ends playback with an empty sample, then closes
        /// and nulls the network and memory streams. An ObjectDisposedException from a pending
        /// read's EndRead is caught by the read callbacks, which then return.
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
