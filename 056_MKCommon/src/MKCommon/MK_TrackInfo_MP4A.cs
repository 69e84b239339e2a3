/*
 * Describes an MPEG-4 audio track that owns a copy of the ASC buffer and derives SMC from it
 * through MK_CreateStreamMuxConfigBitstream. Copy rebuilds from the source's ASC through the same
 * constructor, then copies the base audio fields. ToHexString writes the channel count, sample
 * rate, fixed header words and ASC bytes as hex text. Its multi-byte numbers are byte-reversed by
 * the same FlipEndian helper the H.264 class uses.
 */
using System.Globalization;
using ElvaZo;
using MediaHeaderParser;

namespace MKCommon {
  public class MK_TrackInfo_MP4A : MK_TrackInfo_Audio {
    public MK_FBuf SMC;
    public MK_FBuf ASC;
    public MK_FBuf ESDS;

    // muxconf - asc - esds

    public MK_TrackInfo_MP4A() { }

    /// <summary>
    /// aASC must hold at least aSz bytes. If it is null the assertion is raised, and if execution
    /// continues, ASC and SMC stay null.
    /// </summary>
    public MK_TrackInfo_MP4A(byte[] aASC, uint aSz, int aChannels, int aSampleBits, int aSampleRate) {
      MKType.MK_ASSERT((null != aASC));
      
      mFormat = MK_MediaInfo.MK_MediaFormat.kMediaFormat_MP4A;
      mType   = MK_MediaInfo.MK_MediaType.kMediaType_Audio;
      mChannels   = aChannels;
      mSampleBits = aSampleBits;
      mSampleRate = aSampleRate;

      if (aASC != null) {
        ASC = new MK_FBuf(aSz);
        Memory.MK_Mem_Copy(aASC, 0, ASC.Buf, 0, aSz);
        ASC.Sz = aSz;

        SMC = new MK_FBuf();
        // SMC.Buf and SMC.Sz are passed by ref so the helper can fill them in. On failure a
        // warning is logged and the assertion is raised, while the ASC copy is kept.
        if (MKResult.MK_FAIL(AAC.MK_CreateStreamMuxConfigBitstream(aASC, aSz,
                              ref SMC.Buf, ref SMC.Sz))) {
          Log.MK_LOGWARN("<ContainerParser> Failed to create SMC from ASC");
          MKType.MK_ASSERT(false);
        }
      }
    }

    /// <summary>
    /// Ignores this instance; aInfo.ASC is read while building the copy, so both aInfo and its ASC
    /// must be non-null.
    /// </summary>
    public MK_TrackInfo_MP4A MK_TrackInfoMP4A_Copy(MK_TrackInfo_MP4A aInfo) {
      MK_TrackInfo_MP4A copy = new MK_TrackInfo_MP4A(aInfo.ASC.Buf, aInfo.ASC.Sz, aInfo.mChannels, aInfo.mSampleBits, aInfo.mSampleRate);
      if(aInfo != null && copy != null)
        MK_TrackInfo_Audio_Copy(aInfo, copy);
      return copy;
    }

    /// <summary>
    /// Each buffer is dropped only when both it and its Buf are set, so an MK_FBuf whose Buf is
    /// already null stays attached.
    /// </summary>
    public void MK_TrackInfoMP4A_Destroy() {
      if (ASC != null && ASC.Buf != null) {
        ASC.Buf = null;
        ASC = null;
      }
      if (SMC != null && SMC.Buf != null) {
        SMC.Buf = null;
        SMC = null;
      }
      if (ESDS != null && ESDS.Buf != null) {
        ESDS.Buf = null;
        ESDS = null;
      }
    }

    /// <summary>
    /// Returns null without an ASC. The length is the ASC size plus 12; for example, a 2-byte ASC
    /// gives 14, written by ToHex4 as "0E00".
    /// </summary>
    public string ToHexString() {
      if (ASC == null) {
        return null;
      }

      uint size = (uint)ASC.Buf.Length + 12;

      string d = "1016";                        // sound class +  16 bit/s
      // Example: 2 channels become "0002" and then "0200"; a sample rate of 44100 (0xAC44) becomes
      // "0000AC44" and then "44AC0000".
      d += ToHex4((uint)mChannels);             // channels
      d += ToHex8((uint)mSampleRate);           //samplerate
      d += "00000000";                          // KBaudrate =0

      d += "0000";                              // PDU-Type: Data
      d += "0000";                              // Sequence 
      d += ToHex4(size);                        // Length
      d += "0000";                              // version 
      d += "0F00";                              // ObjectType
      d += "0000";                              // extensionFlag = 0 aac-main, aac-LC = 0
      d += "0000";
      d += "00000000";
      // ASC bytes are written in order, as two unflipped hex digits each.
      for (int j = 0; j < ASC.Buf.Length; j++)
        d += ToHex(ASC.Buf[j]);
      return d;
    }

    private static string ToHex(uint value) {
      return string.Format("{0:X2}", value);
    }

    /// <summary>
    /// Values above 0xFFFF widen the field: five digits make FlipEndian return an empty string,
    /// while six give a six-character field.
    /// </summary>
    public static string ToHex4(uint value) {
      return Format("{0:X4}", value);
    }

    public static string ToHex8(uint value) {
      return Format("{0:X8}", value);
    }

    public static string Format(string fmt, object value) {
      return FlipEndian(string.Format(CultureInfo.InvariantCulture, fmt, value));
    }

    /// <summary>
    /// Same byte reversal as the H.264 class: "0000AC44" becomes "44AC0000"; odd lengths give an
    /// empty string, and null throws.
    /// </summary>
    private static string FlipEndian(string value) {
      if (value == null) {
        throw new System.NullReferenceException();
      }

      char[] chars = value.ToCharArray();
      if ((chars.Length % 2) != 0) {
        return string.Empty;
      }
      for (int i = 0; i < (chars.Length / 2); i += 2) {
        int frontHigh = i;
        int frontLow = i + 1;
        int backHigh = (chars.Length - 2) - i;
        int backLow = (chars.Length - 1) - i;
        char frontHighChar = chars[frontHigh];
        char frontLowChar = chars[frontLow];
        char backHighChar = chars[backHigh];
        char backLowChar = chars[backLow];
        chars[backHigh] = frontHighChar;
        chars[backLow] = frontLowChar;
        chars[frontHigh] = backHighChar;
        chars[frontLow] = backLowChar;
      }
      return new string(chars);
    }
  }
}
