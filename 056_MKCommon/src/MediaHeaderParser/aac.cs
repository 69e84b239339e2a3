/*
 * Builds a StreamMuxConfig bit string around an AudioSpecificConfig. Fixed header fields are
 * written first, the caller's config bits are copied through unchanged, and fixed trailer fields
 * close it. The config classes nest by inheritance, so one StreamMuxConfig object also carries the
 * AudioSpecificConfig and GASpecificConfig fields.
 */
using System;

using ElvaZo;

namespace MediaHeaderParser
{
    public class AAC
    {

        public class GASpecificConfig
        {
            public Byte mFrameLengthFlag;
            public Byte mDependsOnCoreDecoder;
            public UInt16 mCoreDecoderDelay;
            public Byte mExtensionFlag;

            public Byte mLayerNr;
            public Byte mNumOfSubFrame;
            public UInt16 mLayerLength;

            public Byte mAACSectionDataResilienceFlag;
            public Byte mAACScaleFactorDataResilienceFlag;
            public Byte mAACSpectralDataResilienceFlag;
            public Byte mExtensionFlag3;
        }

        public class AudioSpecificConfig : GASpecificConfig
        {
            public Byte mAudioObjectType;
            public byte mSamplingFrequencyIndex;
            public UInt32 mSamplingFrequency;
            public Byte mChannelConfiguration;

            /* AudioObjectType 17, 19, 20, 21, 22, 23 */
            public Byte mEPConfig;

            public Byte mDirectMapping;
        }
        public class StreamMuxConfig : AudioSpecificConfig
        {
            public Byte mAudioMuxVersion;
            public Byte mAllStreamSameFrameTiming;
            public Byte mNumSubFrames;
            public Byte mNumProgram;
            public Byte mNumLayer;

        }

        /// <summary>
        /// Thirteen sampling rates in Hz, from 96000 down to 7350; valid indexes run from 0 to 12.
        /// </summary>
        public static uint[] kMP4ASampleRates =
    {
        96000,
	88200,
	64000,
	48000,
	44100,
	32000,
	24000,
	22050,
	16000,
	12000,
	11025,
	8000,
	7350
    };

        /// <summary>
        /// Returns MK_S_OK with aStreamMuxConfigData set to a new array of aStreamMuxConfigDataLen
        /// bytes. Returns MK_E_FAIL as soon as any read or write moves fewer bits than requested,
        /// and in that case both ref outputs are left unchanged. The output is assembled in a
        /// 255-byte buffer.
        /// </summary>
        public static int MK_CreateStreamMuxConfigBitstream(Byte[] aAudioSpecificConfigData, UInt32 aAudioSpecificConfigDataLen,
                                                            ref Byte[] aStreamMuxConfigData, ref UInt32 aStreamMuxConfigDataLen)
        {
            UInt32 aReadValue = 0;
            Byte[] audioStreamMuxBuffer = new byte[255];
            Bitstream.BitWriter hw = new Bitstream.BitWriter();
            Bitstream.BitReader br = new Bitstream.BitReader();
            Bitstream.BitWriterInit(hw, audioStreamMuxBuffer, 255);
            // Every write's result is compared with the number of bits requested, and any
            // shortfall ends the method with MK_E_FAIL.
            if (Bitstream.BitWriterWrite(hw, 0, 1) != 1)
            {
                return MKResult.MK_E_FAIL;
            }
            if (Bitstream.BitWriterWrite(hw, 1, 1) != 1)
            {
                return MKResult.MK_E_FAIL;
            }

            // audioMuxVersion = 0u:, allStreamSameTimeFraming = 1u, numSubFrames = 0u, numProgram = 000b, numLayer = 000b.
            if (Bitstream.BitWriterWrite(hw, 0, 6) != 6)
            {
                return MKResult.MK_E_FAIL;
            }

            // i.e. only one program (0), containing only one layer (0).

            /*
             * Let's assume the following configuration:
             * AAC LC, "mono" (1 channel), 44.1Khz sampling frequency.
             * The encoder can be configured so that the sampling frequency is explicitly written in the bit stream.
             * Assuming that it is not the case, these properties are specified by the AudioSpecificConfig:
             *
             * outAudioObjectType = 2u:b    ; AAC LC
             * 1 byte
             * outSamplingFrequencyIndex = 5
             * 5/8 bits
             * 1 byte
             * outChannelConfiguration = 1
             * 3/8 bits
             *
             * Bit stream representation:
             * 0001 0001 = 0x11
             * 0000 1000 = 0x08
             */

            /* Another AAC copy */

            if (Bitstream.BitWriterWrite(hw, 0, 4) != 4)
            {
                return MKResult.MK_E_FAIL;
            }

            // numLayer = 000b:
            if (Bitstream.BitWriterWrite(hw, 0, 3) != 3)
            {
                return MKResult.MK_E_FAIL;
            }

            // i.e. a frame length fixed to: 8×(0+255+1) = 2k bits
            // see: http://wiki.multimedia.cx/index.php?title=MPEG-4_Audio 
            // B) Amendment 3
            // 1.6.2.1 Payload type=5 Amendment

            Bitstream.BitReaderInit(br, aAudioSpecificConfigData, aAudioSpecificConfigDataLen);

            // The header written so far is 1 + 1 + 6 + 4 + 3 = 15 bits; the config bits follow
            // directly after it.
            UInt32 remainingbits ;
            // Config length in bits, copied 32 bits per pass and then once more for the remainder.
            // Example: a 2-byte config is 16 bits, so the loop is skipped and one 16-bit read
            // follows; 5 bytes give one 32-bit pass and 8 more bits.
            remainingbits = aAudioSpecificConfigDataLen * 8;

            for (; remainingbits >= 32; remainingbits -= 32)
            {
                 if (Bitstream.BitReaderRead(br, 32, ref aReadValue) != 32)
                 {
                     return MKResult.MK_E_FAIL;
                 }
                 if (Bitstream.BitWriterWrite(hw, aReadValue, 32) != 32)
                 {
                     return MKResult.MK_E_FAIL;
                 }
            }
            if (remainingbits > 0)
            {
                // remainingbits is below 32 here, so the cast to byte keeps its value.
                if (Bitstream.BitReaderRead(br, (byte)remainingbits, ref aReadValue) != remainingbits)
                {
                    return MKResult.MK_E_FAIL;
                }
                if (Bitstream.BitWriterWrite(hw, aReadValue, (byte)remainingbits) != remainingbits)
                {
                    return MKResult.MK_E_FAIL;
                }
            }

            // frameLengthType = 000b, latmBufferFullness = 0xFF, otherDataPresent = 0, crcCheckPresent = 0.
            if (Bitstream.BitWriterWrite(hw, 0, 3) != 3)
            {
                return MKResult.MK_E_FAIL;
            }
            if (Bitstream.BitWriterWrite(hw, 0xFF, 8) != 8)
            {
                return MKResult.MK_E_FAIL;
            }
            if (Bitstream.BitWriterWrite(hw, 0, 2) != 2)
            {
                return MKResult.MK_E_FAIL;
            }

            // The trailer adds 3 + 8 + 2 = 13 bits, so the 2-byte example writes 15 + 16 + 13 = 44
            // bits before finalizing. BitWriterTell's result is then used as a byte count for both
            // the new array and the copy.
            Bitstream.BitWriterFinalize(hw);
            aStreamMuxConfigDataLen = Bitstream.BitWriterTell(hw);
            aStreamMuxConfigData = new Byte[aStreamMuxConfigDataLen];
            Buffer.BlockCopy(audioStreamMuxBuffer, 0, aStreamMuxConfigData, 0, (int)aStreamMuxConfigDataLen);
            return MKResult.MK_S_OK;

        }
    }
    
}
