using ElvaZo;

namespace MKCommon
{
/**
    Collection of (static) MediaInfo functions.
    JAVA-MODIFIED
*/
public class MK_MediaInfo
{
    /// <summary>
    /// Start and end of the whole media, returned as-is by the instance getters; both stay 0 until
    /// a caller assigns them.
    /// </summary>
    public long BeginTime = ((long)(0));
    public long EndTime = ((long)(0));

    /*
      Enum: MK_MediaType
      kMediaType_Audio - Audio
      kMediaType_Video - Video
      kMediaType_Sub - Subtitle
     */
    public enum MK_MediaType
    {
        /// <summary>
        /// Unknown is first, so its value is 0, which is also what a default-initialised field
        /// holds.
        /// </summary>
        kMediaType_Unknown,
        kMediaType_Audio,
        kMediaType_Video,
        kMediaType_Sub
    };

    /*
      MediaFormat - enumerates audio/video/subtitle encodings.
     */
    public enum MK_MediaFormat
    {
        kMediaFormat_Unknown,
        /// <summary>
        /// Formats are grouped by hundreds: 1xx audio, 2xx video, 3xx subtitle.
        /// </summary>
        kMediaFormat_MP4A = 100,
        kMediaFormat_AMR = 101,
        kMediaFormat_MPEG4Generic = 102,
        kMediaFormat_H264 = 200,
        kMediaFormat_MP4V = 201,
        kMediaFormat_Tx3g = 300,
    };

    /*
      Function: MK_TrackInfo_GetMediaType
      Return a tracks media type.

      Parameters:
      aInfo - pointer to track info

      Returns:
      MediaType from TrackInfo, 0 on error.
     */
    public static MK_MediaType MK_TrackInfo_GetMediaType(
        MK_TrackInfo aInfo)
    {
        // Only an assert guards null; past it the field access throws, so the "0 on error" return
        // is never reached.
        MKType.MK_ASSERT((null != aInfo));
        return aInfo.mType;
    }

    /*
      Function: MK_TrackInfo_GetMediaFormat
      Return a tracks media format.

      Parameters:
      aInfo - pointer to track info

      Returns:
      Format from TrackInfo, NULL on error.
     */
    public static MK_MediaFormat MK_TrackInfo_GetMediaFormat(
        MK_TrackInfo aInfo)
    {
        // As above, a null aInfo fails here or at the field read rather than returning an error
        // value.
        MKType.MK_ASSERT((null != aInfo));
        return aInfo.mFormat;
    }

    /*
      Function: MK_TrackInfo_GetTimeRes
      Get time resolution (e.g. for AMR a value of 8000 equals 50ms with a Time::mUnits = 20).
      With this resolution the Sample time in "ticks" can be converted to a time value.

      Parameters:
      aInfo - pointer to track info

      Returns:
      value in units, 0 on error
     */
    public static uint MK_TrackInfo_GetTimeRes(
        MK_TrackInfo aInfo)
    {
        // Ticks divided by this resolution give seconds; at 8000, 400 ticks are 50 ms.
        MKType.MK_ASSERT((null != aInfo));
        return aInfo.mTimeRes;
    }

    /*
      Function: MK_TrackInfo_GetBeginTime
      Get the begin time of a media stream

      Parameters:
      aInfo - pointer to track info variable

      Returns:
      begin time of track, 0 on error
     */
    public static long MK_TrackInfo_GetBeginTime(
        MK_TrackInfo aInfo)
    {
        MKType.MK_ASSERT((null != aInfo));
        return aInfo.mBeginTime;
    }

    /*
      Function: MK_TrackInfo_GetEndTime
      Get the end time of a media stream

      Parameters:
      aInfo - pointer to track info variable

      Returns:
      end time of track, 0 on error
     */
    public static long MK_TrackInfo_GetEndTime(
        MK_TrackInfo aInfo)
    {
        MKType.MK_ASSERT((null != aInfo));
        return aInfo.mEndTime;
    }

    /*
      Function: MK_MediaInfo_GetBeginTime
      Get the begin time of a media stream

      Return:
      begin time of track, 0 on error
     */
    public long MK_MediaInfo_GetBeginTime()
    {
        return (this.BeginTime);
    }

    /*
      Function: MK_MediaInfo_GetEndTime
      Get the end time of a media stream

      Return:
      end time of track, 0 on error
     */
    public long MK_MediaInfo_GetEndTime()
    {
        return (this.EndTime);
    }
};
}
