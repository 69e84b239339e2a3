/*
 * Describes an H.264 video track and keeps its own copies of the SPS and PPS buffers. The
 * four-argument constructor copies them and parses the first SPS with MediaHeaderParser to fill
 * width, height, profile and level. Copy rebuilds through that constructor and then applies the
 * base video copy. SeqHeader emits the first SPS and PPS as raw bytes, each preceded by a 00 00 00
 * 01 start code. ToHexString writes the same parameter sets as hex text, with its 32-bit header
 * words byte-reversed by FlipEndian.
 */
using System;
using System.Globalization;
using ElvaZo;
using MediaHeaderParser;

namespace MKCommon {
  public class MK_TrackInfo_H264 : MK_TrackInfo_Video {
    public Byte	        mProfileIndication;
    public Byte	        mProfileCompability;
    public Byte	        mLevelIndication;

    public UInt32 SPSCnt;
    public MK_FBuf[] SPS;

    public UInt32 PPSCnt;
    public MK_FBuf[] PPS;
    
    public MK_TrackInfo_H264() { }
    
    public MK_TrackInfo_H264(MK_FBuf[] aSPS, UInt32 aSPSCnt, MK_FBuf[] aPPS, UInt32 aPPSCnt) {
      MediaHeaderParser.H264.SPSInfo sps = new MediaHeaderParser.H264.SPSInfo();      
      UInt32 i = 0;
      
      mFormat = MK_MediaInfo.MK_MediaFormat.kMediaFormat_H264;
      mType = MK_MediaInfo.MK_MediaType.kMediaType_Video;
      // SPS is stored only when the array is given and the count is positive; aSPS must hold at
      // least aSPSCnt entries, and each copy is sized by that entry's Sz.
      if (aSPS != null && aSPSCnt > 0) {
        SPSCnt = aSPSCnt;
        SPS = new MK_FBuf[aSPSCnt];
        for (i = 0; i < SPSCnt; i++) {
          SPS[i] = new MK_FBuf();
          SPS[i].Sz = aSPS[i].Sz;
          SPS[i].Buf = new byte[aSPS[i].Sz];
          Memory.MK_Mem_Copy(aSPS[i].Buf, 0, SPS[i].Buf, 0, aSPS[i].Sz);
        }

        // Only the first SPS is parsed; if parsing fails, width, height, profile and level are
        // left unchanged.
        if (MKResult.MK_OK(H264.MK_ParseSPS(SPS[0].Buf, SPS[0].Sz, sps))) {
          mWidth = (int)sps.mWidth;
          mHeight = (int)sps.mHeight;
          mProfileIndication = sps.mProfileIndication;
          mProfileCompability = sps.mProfileCompability;
          mLevelIndication = sps.mLevelIndication;
        }
      }

      // A zero PPS count with a non-null array yields an empty PPS array.
      if (aPPS != null) {
        PPSCnt = aPPSCnt;
        PPS = new MK_FBuf[aPPSCnt];
        for (i = 0; i < PPSCnt; i++) {
          PPS[i] = new MK_FBuf();
          PPS[i].Sz = aPPS[i].Sz;
          PPS[i].Buf = new byte[aPPS[i].Sz];
          Memory.MK_Mem_Copy(aPPS[i].Buf, 0, PPS[i].Buf, 0, aPPS[i].Sz);
        }
      }
    }

    /// <summary>
    /// Ignores this instance; rebuilding from aInfo's parameter sets deep-copies their bytes before
    /// the base video fields are copied, so aInfo must not be null.
    /// </summary>
    public MK_TrackInfo_H264 MK_TrackInfoH264_Copy(MK_TrackInfo_H264 aInfo) {
      MK_TrackInfo_H264 copy = new MK_TrackInfo_H264(aInfo.SPS, aInfo.SPSCnt, aInfo.PPS, aInfo.PPSCnt);
      MK_TrackInfo_Video_Copy(aInfo, copy);

      return copy;
    }
    // Destroy H264 info.
    public void MK_TrackInfoH264_Destroy() {
      UInt32 i = 0;

      // Drops each byte buffer and then the arrays; SPSCnt and PPSCnt keep their values.
      if (SPS != null) {
        for (i = 0; i < SPSCnt; i++) {
          SPS[i].Buf = null;
        }
        SPS = null;
      }
      if (PPS != null) {
        for (i = 0; i < PPSCnt; i++) {
          PPS[i].Buf = null;
        }
        PPS = null;
      }
    }

    /// <summary>
    /// Returns null unless both counts are non-zero; otherwise only the first SPS and PPS are
    /// written.
    /// </summary>
    public string ToHexString() {
      if (SPSCnt == 0 || PPSCnt == 0) {
        return null;
      }

      string d = "";

      // Eight bytes cover the two 4-byte start codes; for example, a 25-byte SPS and a 4-byte PPS
      // give 37, written flipped as "25000000".
      UInt32	avccHdrSz = (UInt32)(8 + SPS[0].Buf.Length + PPS[0].Buf.Length);
      d += "00000000";
      d += ToHex8(avccHdrSz);

      // Each byte is widened to 32 bits and flipped, so a profile of 100 (0x64) is written as
      // "64000000".
      d += ToHex8(mProfileIndication);
      d += ToHex8(mLevelIndication);
      d += ToHex8(0);

      // The start code goes in as fixed text, and the payload bytes follow in order as two
      // unflipped hex digits each.
      d += "00000001";            
      for (int j = 0; j < SPS[0].Buf.Length; j++) {
        d += ToHex(SPS[0].Buf[j]);
      }

      d += "00000001";            
      for (int j = 0; j < PPS[0].Buf.Length; j++) {
        d += ToHex(PPS[0].Buf[j]);
      }

      return d;
    }

    /// <summary>
    /// Requires both the SPS and PPS arrays to be present. Example: a 10-byte SPS and a 4-byte PPS
    /// give 22 bytes, with the second start code at offset 14 and the PPS at offset 18.
    /// </summary>
    public Byte[] SeqHeader() {      

      UInt32 seqHeaderSize = (UInt32)(8 + SPS[0].Buf.Length + PPS[0].Buf.Length);
      Byte[] seqHeader = new Byte[seqHeaderSize];

      seqHeader[0] = 0;
      seqHeader[1] = 0;
      seqHeader[2] = 0;
      seqHeader[3] = 1;
      System.Buffer.BlockCopy(SPS[0].Buf, 0, seqHeader, 4, SPS[0].Buf.Length);

      Int32 j = ( SPS[0].Buf.Length + 4 );
      seqHeader[j]   = 0;
      seqHeader[j+1] = 0;
      seqHeader[j+2] = 0;
      seqHeader[j+3] = 1;
      j += 4 ;
      System.Buffer.BlockCopy(PPS[0].Buf, 0, seqHeader, j, PPS[0].Buf.Length);
      
      return seqHeader;
    }

    /// <summary>
    /// Two hex digits with no flipping, used for payload bytes.
    /// </summary>
    private static string ToHex(UInt32 value) {
      return string.Format("{0:X2}", value);
    }

    /// <summary>
    /// Example: 0x1234 becomes "3412"; a value above 0xFFFF gives five or more digits, and five
    /// digits make FlipEndian return an empty string.
    /// </summary>
    public static string ToHex4(UInt32 value) {
      return Format("{0:X4}", value);
    }

    /// <summary>
    /// Example: 0x12345678 is formatted as "12345678" and returned as "78563412".
    /// </summary>
    public static string ToHex8(UInt32 value) {
      return Format("{0:X8}", value);
    }

    /// <summary>
    /// Formats with the invariant culture, then reverses the byte order of the hex text.
    /// </summary>
    public static string Format(String fmt, object value) {
      return FlipEndian(string.Format(CultureInfo.InvariantCulture, fmt, value));
    }

    /// <summary>
    /// Swaps two-character groups from both ends toward the middle. For 8 characters, i=0 swaps
    /// positions 0-1 with 6-7 and i=2 swaps 2-3 with 4-5; a 2-character string is returned as is.
    /// Odd lengths return an empty string, and null throws.
    /// </summary>
    private static String FlipEndian(String value) {
      if (value == null) {
        throw new NullReferenceException();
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
