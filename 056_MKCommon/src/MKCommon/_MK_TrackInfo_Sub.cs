/*
 * Subtitle track info that holds a three-byte language code. The private getter asserts the track
 * is a Tx3g subtitle and then copies the three bytes into a caller-supplied array, which must hold
 * at least three.
 */
using ElvaZo;

namespace MKCommon {
  internal class _MK_TrackInfo_Sub : MK_TrackInfo {
    public byte[] mLanguage = new byte[3];

    private void MK_TrackInfo_GetSubLanguage(byte[] aLanguage) {
      MKType.MK_ASSERT(MK_MediaInfo.MK_MediaType.kMediaType_Sub == mType && 
        MK_MediaInfo.MK_MediaFormat.kMediaFormat_Tx3g == mFormat);

      aLanguage[0] = mLanguage[0];
      aLanguage[1] = mLanguage[1];
      aLanguage[2] = mLanguage[2];
    }
  }
}
