/*
 * Base for the stream sources: holds the audio description, the stream that samples point into and
 * the clock unit, raises the open, sample, log, error and Shoutcast events, and builds samples. It
 * also strips Shoutcast in-band metadata from raw chunks, where every mMetaint audio bytes are
 * followed by a length byte and that many 16-byte blocks. The position in this cycle carries
 * across calls in mLeftoverMetadata, mMetaLengthPending and mPendingMeta, so chunks must be passed
 * in arrival order. The last metadata block completed in a chunk updates ShoutcastTitle and
 * ShoutcastArtist.
 */
#region

using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

#endregion

namespace Mirovia.Media
{
    public abstract class BaseStreamSource : MediaStreamSource
    {
        #region Constants and Fields

        /// <summary>
        /// Timestamp ticks per second: samples are timed in 100-ns units.
        /// </summary>
        protected const long TO_HUNDREDS_NANO_SECONDS = 10000000;

        protected MediaStreamDescription audioStreamDescription;
        /// <summary>
        /// Samples carry offsets into this stream, so it must cover the buffer those offsets were
        /// computed against.
        /// </summary>
        protected Stream mAudioStream;

        #endregion

        #region Events

        public event EventHandler OpenMedia;
        public event EventHandler GetSample;
        public event EventHandler<LogArgs> Log;
        public event EventHandler ShoutcastTitleChanged;
        public event EventHandler ShoutcastArtistChanged;
        public event EventHandler ShowErrorHandler;

        #endregion

        #region Public Properties

        public string CodecPrivateData;
        private bool bSampleThrown;
        protected long mSampleRate;
        protected long mFramesDelivered;
        /// <summary>
        /// Audio bytes between metadata blocks; zero or less turns stripping off.
        /// </summary>
        public int mMetaint;
        /// <summary>
        /// Audio bytes still due before the next metadata block when a chunk ended mid-run; the
        /// next chunk starts by copying them.
        /// </summary>
        public int mLeftoverMetadata;
        protected string mMetadataTitle;
        protected string mMetadataArtist;
        /// <summary>
        /// Set when a chunk ended exactly where a metadata length byte was due.
        /// </summary>
        private bool mMetaLengthPending;
        /// <summary>
        /// Metadata block being filled across chunks; mPendingMetaPos counts the bytes received so
        /// far.
        /// </summary>
        private byte[] mPendingMeta;
        private int mPendingMetaPos;

        /// <summary>
        /// Setting the value raises ShoutcastTitleChanged with the new string as sender;
        /// ShoutcastArtist works the same way.
        /// </summary>
        public string ShoutcastTitle
        {
            get
            {
                return mMetadataTitle;
            }
            set
            {
                mMetadataTitle = value;
                if (ShoutcastTitleChanged != null)
                {
                    ShoutcastTitleChanged(value, new EventArgs());
                }
            }
        }

        public string ShoutcastArtist
        {
            get
            {
                return mMetadataArtist;
            }
            set
            {
                mMetadataArtist = value;
                if (ShoutcastArtistChanged != null)
                {
                    ShoutcastArtistChanged(value, new EventArgs());
                }
            }
        }

        #endregion

        #region Public Methods

        public void ThrowLog(string Message)
        {
            if (Log != null)
            {
                Log(this, new LogArgs(Message));
            }
        }

        public void ThrowOpenMedia()
        {
            if (OpenMedia != null)
            {
                OpenMedia(this, new EventArgs());
            }
        }

        /// <summary>
        /// Raises GetSample once for the lifetime of the instance; later calls do nothing.
        /// </summary>
        public void ThrowGetSample()
        {
            if (!bSampleThrown)
            {
                bSampleThrown = true;
                if (GetSample != null)
                {
                    GetSample(this, new EventArgs());
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A sample with no stream and zero length, the form a MediaStreamSource takes as end of
        /// stream.
        /// </summary>
        protected MediaStreamSample CreateEmptySampleDescription()
        {
            var eds = new MediaStreamSample(
                audioStreamDescription, null, 0, 0, 0, new Dictionary<MediaSampleAttributeKeys, string>());

            ThrowLog("Empty Sample!");

            return eds;
        }

        protected MediaStreamSample CreateSampleDescription(long offset, long length, long timestamp = 0)
        {
            var eds = new MediaStreamSample(
                    audioStreamDescription, mAudioStream, offset, length, timestamp, new Dictionary<MediaSampleAttributeKeys, string>());

            return eds;
        }

        /// <summary>
        /// Copies the audio parts of the first bytesRead bytes into a new array and drops the
        /// metadata. Take mMetaint 16000, nothing carried over and zero length bytes in a
        /// 65536-byte chunk: four runs of 16000 audio bytes plus one length byte use 64004 bytes.
        /// The last 1532 bytes are audio, mLeftoverMetadata becomes 14468, and 65532 bytes are
        /// returned.
        /// </summary>
        protected byte[] ParseShoutcastMetadata(byte[] audioData, int bytesRead)
        {
            if (mMetaint <= 0)
            {
                return audioData;
            }

            var newAudioData = new byte[bytesRead];

            Stream stream = new MemoryStream(audioData, 0, bytesRead);

            int oldDataPos = 0;
            var metaSize = 0;
            var metaData = new byte[] {};
            while (stream.Position < bytesRead)
            {
                // A metadata length byte or block cut off by the previous chunk is finished before
                // any audio is taken.
                if (mMetaLengthPending || mPendingMeta != null)
                {
                    metaData = ReadMetadataBlock(stream, metaData);
                }
                else if (mLeftoverMetadata != 0)
                {
                    int leftoverRead = Math.Min(mLeftoverMetadata, bytesRead - (int)stream.Position);
                    stream.Read(newAudioData, oldDataPos, leftoverRead);
                    oldDataPos += leftoverRead;

                    mLeftoverMetadata -= leftoverRead;
                    if (mLeftoverMetadata == 0)
                    {
                        metaData = ReadMetadataBlock(stream, metaData);
                    }
                }
                else if (stream.Position + mMetaint > bytesRead)
                {
                    // Fewer than mMetaint bytes remain, so all of them are kept as audio and the
                    // shortfall carries into the next chunk.
                    int howMuchLeft = bytesRead - (int)stream.Position;
                    stream.Read(newAudioData, oldDataPos, howMuchLeft);
                    oldDataPos += howMuchLeft;

                    mLeftoverMetadata = mMetaint - howMuchLeft;
                }
                else
                {
                    stream.Read(newAudioData, oldDataPos, mMetaint);
                    oldDataPos += mMetaint;

                    metaData = ReadMetadataBlock(stream, metaData);
                }
            }

            // Trims the result to the audio actually kept.
            var retVal = new byte[oldDataPos];
            Array.Copy(newAudioData, retVal, oldDataPos);

            var metaString = new char[metaData.Length];
            int i;
            // Each byte maps to one char of the same value.
            for (i = 0; i < metaData.Length; i++)
            {
                metaString[i] = (char)metaData[i];
            }
            string newMetaString = new string(metaString);
            if (newMetaString != "")
            {
                // For StreamTitle='Artist - Song'; the text between the opening quote and the
                // character before ';' is split at '-' into artist 'Artist' and title 'Song'. With
                // no '-', the whole text becomes the title, untrimmed.
                int titleBegins = newMetaString.IndexOf("StreamTitle");
                if (titleBegins != -1)
                {
                    int openingQuote = newMetaString.IndexOf('\'', titleBegins);
                    if (openingQuote != -1)
                    {
                        int closingQuote = newMetaString.IndexOf(';', openingQuote + 1);
                        if (closingQuote != -1 && closingQuote >= openingQuote + 2)
                        {
                            // Steps back from ';' to the closing quote, which the Substring length
                            // then leaves out.
                            closingQuote--;
                            string title = newMetaString.Substring(
                                openingQuote + 1, closingQuote - 1 - openingQuote);
                            string[] tokens = title.Split('-');
                            if (tokens.Length > 1)
                            {
                                ShoutcastArtist = tokens[0].Trim();
                                ShoutcastTitle = tokens[1].Trim();
                            }
                            else
                            {
                                ShoutcastTitle = tokens[0];
                            }
                        }
                    }
                }
            }

            return retVal;
        }

        protected override void GetDiagnosticAsync(MediaStreamSourceDiagnosticKind diagnosticKind)
        {
            throw new NotSupportedException();
        }

        protected override void SwitchMediaStreamAsync(MediaStreamDescription mediaStreamDescription)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Reads one metadata block: a length byte n, then n * 16 bytes (n = 2 gives 32). If no
        /// byte is left, it sets mMetaLengthPending, and a zero byte means no metadata, so metaData
        /// comes back unchanged. A partial block stays in mPendingMeta and the previous metaData is
        /// returned until the block completes in a later call.
        /// </summary>
        private byte[] ReadMetadataBlock(Stream stream, byte[] metaData)
        {
            if (mPendingMeta == null)
            {
                int lengthByte = stream.ReadByte();
                if (lengthByte < 0)
                {
                    mMetaLengthPending = true;
                    return metaData;
                }
                mMetaLengthPending = false;
                if (lengthByte == 0)
                {
                    return metaData;
                }
                mPendingMeta = new byte[lengthByte * 16];
                mPendingMetaPos = 0;
            }
            mPendingMetaPos += stream.Read(mPendingMeta, mPendingMetaPos, mPendingMeta.Length - mPendingMetaPos);
            if (mPendingMetaPos < mPendingMeta.Length)
            {
                return metaData;
            }
            var complete = mPendingMeta;
            mPendingMeta = null;
            return complete;
        }

        protected void ShowError()
        {
            if (ShowErrorHandler != null)
            {
                ShowErrorHandler(this, new EventArgs());
            }
        }

        #endregion
    }
}
