namespace TALLERIA.Sources.Logic
{
    using System;
    using com.quavizo.MelvoBex;

    /// <summary>
    /// Schedules the retries of a backup that failed for want of network: three retry times, the
    /// first due an hour after the failure, the second after four hours, the third after a day.
    /// The agent (MelreVel.RetrySchedule) tells the user when the current one is reached.
    /// </summary>
    public class RetrySettingsUtil
    {
        public static readonly TimeSpan[] RETRY_DELAYS = { TimeSpan.FromHours(1), TimeSpan.FromHours(4), TimeSpan.FromDays(1) };

        /// <summary>
        /// A first failure sets the three retry times and makes the first one current; a failed
        /// retry moves on to the next time, and after the third no retry is left.
        /// </summary>
        public void SetRetryTimes(bool a_IsFromRetry)
        {
            int check = RetrySettingsManager.getCurrentCheck();
            if (!a_IsFromRetry || check < 1)
            {
                long now = DateTime.Now.Ticks;
                RetrySettingsManager.updateRetryTime1(now + RETRY_DELAYS[0].Ticks);
                RetrySettingsManager.updateRetryTime2(now + RETRY_DELAYS[1].Ticks);
                RetrySettingsManager.updateRetryTime3(now + RETRY_DELAYS[2].Ticks);
                RetrySettingsManager.updateCurrentCheck(1);
            }
            else
            {
                RetrySettingsManager.updateCurrentCheck(check < RETRY_DELAYS.Length ? check + 1 : -1);
            }
        }

        /// <summary>Clears the retry times; with a_ClearCheck no retry is current any more.</summary>
        public void ResetRetryTimes(bool a_ClearCheck)
        {
            RetrySettingsManager.updateRetryTime1(0);
            RetrySettingsManager.updateRetryTime2(0);
            RetrySettingsManager.updateRetryTime3(0);
            if (a_ClearCheck)
            {
                RetrySettingsManager.updateCurrentCheck(-1);
            }
        }
    }
}
