/*
 * Answers configuration queries by forwarding them to two objects created with each instance.
 * mCommon, a MKCommon.MK_Config, holds the buffer, timeout and statistics settings. mNetwork, a
 * MKCommon.MK_Net_Config, holds the HTTP, proxy, header, bit-rate, decoder-statistics, interface
 * and pipelining settings. Most getters return the forwarded value unchanged. The two time-outs
 * are passed through ElvaZo.Time.MK_Time_Scale and cast to uint, and the safe buffer size is
 * derived from the threshold.
 */
namespace FileMgr
{
    public class MK_FileConfig
    {
        /*
            Access to Config methods.
        */
        public long MK_FileConfig_GetBufferMin()
        {
            return mCommon.MK_Config_GetBufferMin();
        }

        public long MK_FileConfig_GetBufferThs()
        {
            return mCommon.MK_Config_GetBufferThs();
        }

        public long MK_FileConfig_GetBufferSafe()
        {
            // Derived rather than stored: the threshold is divided by MK_BUF_SAFETY_FACTOR (2) in
            // integer arithmetic, so a threshold of 1001 gives 500.
            return mCommon.MK_Config_GetBufferThs() / MK_BUF_SAFETY_FACTOR;
        }

        public uint MK_FileConfig_GetTimeOutDataAfter()
        {
            // Unlike most getters, the configured value is rescaled through MK_Time_Scale with the
            // arguments 1000, 1 and false before the uint cast; MK_FileConfig_GetTimeOutAfter does
            // the same for the network time-out.
            return (uint)ElvaZo.Time.MK_Time_Scale(mCommon.MK_Config_GetTimeOutDataAfter(), 1000, 1, false);
        }

        public uint MK_FileConfig_GetStatInterval()
        {
            return mCommon.MK_Config_GetStatInterval();
        }

        /*
            Network Config methods.
        */
        public uint MK_FileConfig_GetTimeOutAfter()
        {
            return (uint)ElvaZo.Time.MK_Time_Scale(mNetwork.MK_Net_Config_GetTimeOutAfter(), 1000, 1, false);
        }

        public string MK_FileConfig_GetUserAgentStr()
        {
            return mNetwork.MK_Net_Config_GetUserAgentStr();
        }

        public bool MK_FileConfig_GetUseKeepAlive()
        {
            return mNetwork.MK_Net_Config_GetUseKeepAlive();
        }

        public bool MK_FileConfig_UseProxy(ref string aHost, ref string aPort)
        {
            // The ref parameters let MK_Net_Config_UseProxy write a host and port into the
            // caller's variables alongside the bool result, so callers must pass assigned strings.
            return mNetwork.MK_Net_Config_UseProxy(ref aHost, ref aPort);
        }

        public string[] MK_FileConfig_GetHeaderKeys()
        {
            // Header keys, values and count come from three separate calls, so code that pairs
            // them by index depends on mNetwork keeping the three consistent.
            return mNetwork.MK_Net_Config_GetHeaderKeys();
        }

        public string[] MK_FileConfig_GetHeaderVals()
        {
            return mNetwork.MK_Net_Config_GetHeaderVals();
        }

        public uint MK_FileConfig_GetHeaderCnt()
        {
            return mNetwork.MK_Net_Config_GetHeaderCnt();
        }

        public bool MK_FileConfig_UseBA()
        {
            return mNetwork.MK_Net_Config_UseBA();
        }

        public uint MK_FileConfig_UpperBA()
        {
            return mNetwork.MK_Net_Config_UpperBA();
        }

        public bool MK_FileConfig_Audio_FmtSwitch()
        {
            return mNetwork.MK_Net_Config_Audio_FmtSwitch();
        }

        public bool MK_FileConfig_Video_FmtSwitch()
        {
            return mNetwork.MK_Net_Config_Video_FmtSwitch();
        }

        public bool MK_FileConfig_Video_DecStatUse()
        {
            return mNetwork.MK_Net_Config_Video_DecStatUse();
        }

        public uint MK_FileConfig_Video_DecStatThs()
        {
            return mNetwork.MK_Net_Config_Video_DecStatThs();
        }

        public uint MK_FileConfig_Video_DecStatDisableCnt()
        {
            return mNetwork.MK_Net_Config_Video_DecStatDisableCnt();
        }

        public uint MK_FileConfig_Video_DecStatToggleCnt()
        {
            return mNetwork.MK_Net_Config_Video_DecStatToggleCnt();
        }

        public string[] MK_FileConfig_GetIfsKeys()
        {
            // Interface keys, names, rates and count are likewise read by separate calls and
            // matched only by position.
            return mNetwork.MK_Net_Config_GetIfsKeys();
        }

        public string[] MK_FileConfig_GetIfsNames()
        {
            return mNetwork.MK_Net_Config_GetIfsNames();
        }

        public uint[] MK_FileConfig_GetIfsRates()
        {
            return mNetwork.MK_Net_Config_GetIfsRates();
        }

        public uint MK_FileConfig_GetIfsCnt()
        {
            return mNetwork.MK_Net_Config_GetIfsCnt();
        }

        public bool MK_FileConfig_GetUsePipelining()
        {
            return mNetwork.MK_Net_Config_GetUsePipelining();
        }

        public uint MK_FileConfig_GetPipeliningVal()
        {
            return mNetwork.MK_Net_Config_GetPipeliningVal();
        }

        /*
            Member data.
        */
        static uint MK_BUF_SAFETY_FACTOR = 2;
        /// <summary>
        /// Both fields are public, so callers can reach or replace the underlying objects directly;
        /// every getter reads through whichever instance the field holds at call time.
        /// </summary>
        public MKCommon.MK_Config mCommon = new MKCommon.MK_Config();
        public MKCommon.MK_Net_Config mNetwork = new MKCommon.MK_Net_Config();
    }
}
