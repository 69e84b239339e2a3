/*
 * Adds radio-specific records through the inherited report overloads. Listening, track and
 * stream-problem records go to the NAME_LISTEN report, and favourite, love/hate and skip actions
 * go to NAME_OTHER.
 */
using System;

namespace Reporting.Report
{
    public class RadioReporter : BaseReporter
    {
        private const string LOG_TAG = "RadioReporter";

        // report list names
        public const string NAME_LISTEN = "X_MIROVIA_HLOG_LISTEN";
        
        // action types
        private const string ACTION_FAVORITE = "FA";
        private const string ACTION_LOVE_IT = "HE";
        private const string ACTION_HATE_IT = "HA";
        private const string ACTION_SKIP = "SK";
        private const string ACTION_STATION = "LI";
        private const string ACTION_TRACK = "SO";
        

        #region Reporting Station/Track
        /// <summary>
        /// start is sent as the timestamp, and duration is integer-divided by 1000, so 2500 becomes
        /// 2.
        /// </summary>
        public static void reportStation(String station, long start, long duration)
        {
            report(NAME_LISTEN, ACTION_STATION, start, station, duration / 1000);
        }

        /// <summary>
        /// With five values after start, this call binds to the overload taking six objects, so
        /// start is written as the first parameter field, not as the timestamp. For example, length
        /// 180000, offset 30000 and duration 200000 give min(150000, 200000) / 1000 = 150.
        /// </summary>
        public static void reportTrack(String stationUrl, String stationName, String title, String artist, String length, String offset, long start, long duration)
        {
            // A missing length defaults to -1, in which case the duration is sent uncapped.
            int iLength = convertStringToInt(length, -1);
            int iOffset = convertStringToInt(offset, 0);

            report(NAME_LISTEN, ACTION_TRACK, start, title, artist, stationUrl, stationName,
                   (iLength < 0 ? duration : Math.Min(iLength - iOffset, duration)) / 1000);
        }

        public static void reportStreamProblem(String stationURL, bool error)
        {
            string errorMessage;
            String action = null;
            // error picks ER with a playback message; otherwise WR with a feed message.
            if (error)
            {
                action = ACTION_ERROR;
                errorMessage = "Unable to play any streams";
            }
            else
            {
                action = ACTION_WARNING;
                errorMessage = "Failed to load feed";
            }
            report(NAME_LISTEN, action, unixTime(), errorMessage, stationURL);
        }

        /// <summary>
        /// Null or empty text gives the default; other text goes to Convert.ToInt32, which throws
        /// FormatException when it is not a number.
        /// </summary>
        private static int convertStringToInt(String stringToConvert, int defaultValue)
        {
            if (stringToConvert != null && stringToConvert.Length > 0)
            {
                return Convert.ToInt32(stringToConvert);
            }
            return defaultValue;
        }
        #endregion

        public static void reportFavorite(bool isAdd, String station, String reportStr)
        {
            // No timestamp: the fields are FA, add or del, station and reportStr.
            report(NAME_OTHER, ACTION_FAVORITE, isAdd ? "add" : "del", station, reportStr);
        }

        public static void reportLoveHate(bool loveIt, String trackTitle, String artistName)
        {
            report(NAME_OTHER, loveIt ? ACTION_LOVE_IT : ACTION_HATE_IT, unixTime(), trackTitle, artistName);
        }

        public static void reportSkip(String trackTitle, String artistName)
        {
            report(NAME_OTHER, ACTION_SKIP, unixTime(), trackTitle, artistName);
        }
    }
}
