/*
 * Contract for activation checks: app installation, the disabled, test-timer and roaming flags,
 * the current IMSI, a settings refresh, and the next allowed activation slot after a proposed
 * delay.
 */
using RcseObaEngineWrapper.Utils;
using System;

namespace RcseObaEngineWrapper.Utils
{
    public interface IRcseServiceActivationInfoProvider
    {
        bool IsAppInstalled(Guid appGuid);

        bool IsRCSeActivationDisabled();

        bool IsRCSeActivationTestTimersEnabled();

        bool IsRCSeActivationAllowedWhileRoaming();

        string CurrentIMSI();

        void UpdateSettings();

        TimeSpan GetNextAllowedActivationSlot(TimeSpan proposedAfter);        
    }
}
