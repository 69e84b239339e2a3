namespace MKCommon
{
    public class MK_Common
    {
        public static bool IsFile(string aUrl)
        {
            return aUrl.Contains("file://");
        }

        public bool MK_Common_IsSDP(string aUrl)
        {
            return aUrl.Contains("sdp://");
        }

        public bool MK_Common_IsRTSP(string aUrl)
        {
            return aUrl.Contains("rtsp://");
        }

        public static bool IsHTTP(string aUrl)
        {
            return aUrl.Contains("http://");
        }

        public static bool IsFragmented(string aUrl)
        {
            return (aUrl.Contains(".fmp4") || aUrl.Contains("/start") || aUrl.Contains("/live") || aUrl.Contains("/moov") || aUrl.Contains("/init"));
        }

        public string MK_Common_GetResourceFromUrl(string aUrl)
        {
            string aPath  = string.Empty;
            string aRtspUri = string.Empty;

            // Strings shorter than seven characters return empty, which keeps the Substring calls
            // at that offset in range.
            if (0 == string.Compare(aUrl, string.Empty) || aUrl.Length < "rtsp://".Length)
                return string.Empty;

            try
            {
                if (MK_Common.IsFile(aUrl))
                    aRtspUri = aUrl.Substring("file://".Length, aUrl.Length - "file://".Length);
                else if (MK_Common_IsSDP(aUrl))
                {
                    aRtspUri = aUrl.Substring(aUrl.IndexOf("sdp://"));
                }
                else if (aUrl.Substring("rtsp://".Length).Contains("/"))
                {
                    if (MK_Common_IsRTSP(aUrl)) // if includes rtsp:
                    {
                        aPath = aUrl.Substring("rtsp://".Length);
                        aPath = aPath.Substring(aPath.IndexOf('/'));
                    }
                    aRtspUri = aPath;
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
               
            }

            return aRtspUri;
        }
    }
}
