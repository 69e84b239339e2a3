/*
 * Decides whether a scheduled sync retry is due by reading the current retry step and that step's
 * stored time from RetrySettingsManager. MelreVel checks it on each periodic run, and
 * MelreVel.UpdateNotification clears the settings that turn it off.
 */
using Logging;
using System;

namespace MelreVel
{
    public class RetrySchedule
    {
        #region Class Const
        private const string TAG = "SyncSchedule - ";
        #endregion

        #region Class Attributes

        /**
        * Indicates the source that has called the background Agent as Retry
        */
        public const int BACKGROUND_AGENT_SOURCE_RETRY = 6;

        /// <summary>
        /// Current-check value meaning no retry is pending; isRetryTimeReached treats 0 the same
        /// way.
        /// </summary>
        public const int NO_CHECK = -1;

        /// Created from the background agent thread
        public const string INITIATED_RETRY = "FromRetry";
                        
        public const int RETRYTIME1 = 1;
        public const int RETRYTIME2 = 2;
        public const int RETRYTIME3 = 3;

        private long mRetryTime1;
        private long mRetryTime2;
        private long mRetryTime3;
        private long mReminderTime;

        #endregion

        #region Constructors 
        public RetrySchedule()
        {
            OnCreate();
        }
        #endregion

        #region Local Helper Fuctions 
        /// <summary>
        /// Caches the three times at construction. isRetryTimeReached reads them again from
        /// settings, so values changed after construction are still seen.
        /// </summary>
        private void OnCreate()
        {
            mRetryTime1 = com.quavizo.MelvoBex.RetrySettingsManager.getRetryTime1();
            mRetryTime2 = com.quavizo.MelvoBex.RetrySettingsManager.getRetryTime2();
            mRetryTime3 = com.quavizo.MelvoBex.RetrySettingsManager.getRetryTime3();
        }

        #endregion

        #region Public Functions 
        /// <summary> 
        /// Verifies if Retry time is Reached
        /// </summary>
        public bool isRetryTimeReached()
        {         
            int whichRetrycheck = com.quavizo.MelvoBex.RetrySettingsManager.getCurrentCheck();

            if (whichRetrycheck == NO_CHECK || whichRetrycheck==0)
            {  
                return false;
            }

            // Steps 1 to 3 pick the matching stored time. Any other step keeps mReminderTime from
            // an earlier call on this instance, or 0 on a fresh instance, and 0 makes the check
            // below true.
            switch (whichRetrycheck)
            {
                case RETRYTIME1:
                    mReminderTime = com.quavizo.MelvoBex.RetrySettingsManager.getRetryTime1();
                    break;
                case RETRYTIME2:
                    mReminderTime = com.quavizo.MelvoBex.RetrySettingsManager.getRetryTime2();
                    break;
                case RETRYTIME3:
                    mReminderTime = com.quavizo.MelvoBex.RetrySettingsManager.getRetryTime3();
                    break;
            }

            // Stored times are compared as DateTime tick counts against local DateTime.Now. The
            // check is strict, so a time equal to the current tick counts as not yet reached.
            bool tReached = (DateTime.Now.Ticks > mReminderTime);

            if (tReached)
            {
                LoggingHelper.LogMessage(ZONE_TYPE.ZONE_TRACE, TAG, "isRetryTimeReached  RetryTimeReached !");
            }
            
            return tReached;
        }
        #endregion
    }
}
