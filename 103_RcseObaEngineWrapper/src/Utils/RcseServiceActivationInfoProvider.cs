using System;
using RcseObaEnginePRT;
using Windows.ApplicationModel;

namespace RcseObaEngineWrapper.Utils
{
    /// <summary>
    /// Production provider that forwards to native engine flags and the config reader, so the
    /// handler's logic can use another provider.
    /// </summary>
    public class RcseServiceActivationInfoProvider : IRcseServiceActivationInfoProvider
    {
        internal Random randomGenerator = new Random();

        public RcseServiceActivationInfoProvider()
        {
        }

        public bool IsAppInstalled(Guid appGuid)
        {
            return RcseEngineIpcHandler.IsAppInstalledHelper(appGuid);
        }

        public bool IsRCSeActivationDisabled()
        {
            return CRcseEnginePRT.IsRCSeActivationDisabled();
        }

        public bool IsRCSeActivationTestTimersEnabled()
        {
            return CRcseEnginePRT.IsRCSeActivationTestTimersEnabled();
        }

        public bool IsRCSeActivationAllowedWhileRoaming()
        {
            return CRcseEnginePRT.IsRCSeActivationAllowedWhileRoaming();
        }

        public String CurrentIMSI()
        {
            return RcseConfigReader.Instance().IMSI;
        }

        public void UpdateSettings()
        {
            RcseConfigReader.Instance().CheckSettings();
        }

        /// <summary>
        /// This function shall be used to calculate next time for service activation inside time window
        /// 
        /// Requirement: 
        /// In general RCSe activation shall be tried for the first time at 8am + 15 min. Time 15 min is randomized to own time window by devices.
        /// If above time slot is not available activation is tried at next possible time slot.
        /// </summary>
        /// <param name="proposedAfter"></param>
        /// <returns></returns>
        public TimeSpan GetNextAllowedActivationSlot(TimeSpan proposedAfter)
        {
            // A proposed time falling between 00:00 and 08:00 is moved to 08:15–08:44 on that same
            // day. For example, now 23:30 plus 3 h is 02:30, which gives about 08:30, i.e. a wait
            // of roughly 9 h.
            DateTime now = DateTime.Now.ToLocalTime();
            DateTime nextProposalTime = now + proposedAfter;

            if (nextProposalTime.Hour >= 0 && nextProposalTime.Hour < 8)
            {
                // Next(-15, 15) excludes 15, so the minute ranges from 15 to 44.
                int randomMinute = 30 + randomGenerator.Next(-15, 15);
                DateTime nextTime = new DateTime(nextProposalTime.Year, nextProposalTime.Month, nextProposalTime.Day, 8, randomMinute, 0);
                TimeSpan nextDuration = nextTime - now;
                return nextDuration;
            }
            
            return proposedAfter;
        }
    }
}
