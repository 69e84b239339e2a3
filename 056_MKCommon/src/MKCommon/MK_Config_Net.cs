using System.Linq;

using ElvaZo;

namespace MKCommon
{
    /**
        Network configuration interface.
        JAVA-MODIFIED
    */
    public class MK_UserAgent
    {
        public string mName = "MediaKitPlayer";
        public string mVer = "1.0";
        public string mDev = null;
        public string mExtra = null;

        public MK_UserAgent() { }
    }
    /*
     * Proxy
     */
    public class MK_Proxy
    {
        public string mHost = null;
        public ushort mPort = ((ushort)(0));

        public MK_Proxy() { }
    }
    /*
     * Adaption
     * In case of doubt, better switch audio down first.
     * Unlimited BW: explore new potential only after buffering time threshold
     */
    public class MK_Net_Config
    {
        public bool mUseKeepAlive = false;

        public class IFs
        {
            /// <summary>
            /// Fixed capacity: at most 16 interfaces; mCnt must stay at or below it.
            /// </summary>
            public static uint _MK_MAXIFS = 16;

            public uint mCnt = 0;
            public string[] mKeys = new string[_MK_MAXIFS];
            public string[] mName = new string[_MK_MAXIFS];
            public uint[] mMaxRate = new uint[_MK_MAXIFS];
        }

        public IFs mIFs = new IFs();
        /// <summary>
        /// Uses the Time format, though the getter comment speaks of milliseconds.
        /// </summary>
        public long mTimeOutAfter = Time.MK_Time_Init(((long)(10)), ((uint)(1)), MKResult.MK_FALSE);
        public MK_UserAgent mUserAgent = new MK_UserAgent();

        public MK_Proxy mProxy = new MK_Proxy();

        public class Headers
        {
            /// <summary>
            /// Headers are limited to 256 key/value pairs; entries past mCnt are ignored.
            /// </summary>
            static uint _MK_MAXHEADER = 256;
            public uint mCnt = 0;
            public string[] mKeys = new string[_MK_MAXHEADER];
            public string[] mVals = new string[_MK_MAXHEADER];
        }

        public Headers mHeaders = new Headers();

        public bool mUseBA = true;
        public bool mSwitchIF = false;
        /// <summary>
        /// Lower and upper burst limits; only the upper one has a getter here.
        /// </summary>
        public uint mLower = 100;
        public uint mUpper = 120;

        public class Audio
        {
            public bool mFmtSwitch = false;

            public Audio() { }
        }

        public Audio mAudio = new Audio();

        public class Video
        {
            public class DecStat
            {
                /* Online version enables */
                public bool mUse = true;
                /* Threshold is in percentage.
                When number of late or missing frames exceeds this threshold a toggle of video to disabled and back
                ith a a burst capability hint occours.
                mToggleCnt limits the number of times the behaviour is toggled. */
                public uint mThs = 5;
                public uint mDisableCnt = 1;
                /// <summary>
                /// Toggle limit; 0 is the default.
                /// </summary>
                public uint mToggleCnt = 0;
            }

            public DecStat mDecStat = new DecStat();

            public bool mFmtSwitch = true;

            public Video() { }
        }

        public Video mVideo = new Video();


        public class Pipelining
        {
            public bool mUse = false;
            public uint mVal = 0;

            public Pipelining() { }
        }
        public Pipelining mPipelining = new Pipelining();

        public class QueryParams
        {
            public static uint _MK_MAXQUERY = 32;

            /// <summary>
            /// Not initialised, so it starts at 0; keys and values at the same index form one pair.
            /// </summary>
            public uint mCnt;
            public string[] mKeys = new string[_MK_MAXQUERY];
            public string[] mVals = new string[_MK_MAXQUERY];
        }

        public QueryParams mQueryParams = new QueryParams();

        /*
         * Switch Filter
         * Reasons: SW bencharks and especially 3gp, aac and amr and the like disallow quality
         * switching away from good bit rates but into the low... disallows switching down when
         * audio is already low and video adaption does not go under 56k...
         * Will be constrained by config/bit rate range.
         */
        public class SwitchConstraints
        {
            public static uint _MK_MAXSWCONST = 256;

            public uint mCnt;
            public string[] mKeys = new string[_MK_MAXSWCONST];
            /// <summary>
            /// Key, operator and value at the same index form one switch constraint.
            /// </summary>
            public int[] mOps = new int[_MK_MAXSWCONST];
            public string[] mVals = new string[_MK_MAXSWCONST];
        }

        public SwitchConstraints mSwitchConstraints = new SwitchConstraints();

        /**
          Function: MK_Net_Config_IFs_Free
        */
        public void MK_Net_Config_IFs_Free()
        {
            uint i;

            i = 0;
            // Clears every slot up to capacity, not only up to mCnt, unlike the other Free
            // methods.
            for (; i < IFs._MK_MAXIFS; i++)
            {
                mIFs.mKeys[i] = null;
                mIFs.mName[i] = null;
                mIFs.mMaxRate[i] = 0;
            }
            mIFs.mCnt = ((uint)(0));
        }

        /**
          Function: MK_Net_Config_Headers_Free
        */
        public void MK_Net_Config_Headers_Free()
        {
            uint i;

            i = 0;
            // Only the first mCnt slots are cleared; this relies on entries being packed from
            // index 0.
            for (; i < mHeaders.mCnt; i++)
            {
                mHeaders.mKeys[i] = null;
                mHeaders.mVals[i] = null;
            }
            mHeaders.mCnt = ((uint)(0));
        }

        /**
          Function: MK_Net_Config_QueryParams_Free
        */
        public void MK_Net_Config_QueryParams_Free()
        {
            uint i;

            i = 0;
            for (; i < mQueryParams.mCnt; i++)
            {
                mQueryParams.mKeys[i] = null;
                mQueryParams.mVals[i] = null;
            }
            mQueryParams.mCnt = ((uint)(0));
        }

        /**
          Function: MK_Net_Config_SwitchConstraints_Free
        */
        public void MK_Net_Config_SwitchConstraints_Free()
        {
            uint i;

            i = 0;
            for (; i < mSwitchConstraints.mCnt; i++)
            {
                mSwitchConstraints.mKeys[i] = null;
                mSwitchConstraints.mVals[i] = null;
            }
            mSwitchConstraints.mCnt = ((uint)(0));
        }

        /**
          Function: MK_Net_Config_Free
          Free all stored properties.
         */
        public void MK_Net_Config_Free()
        {
            MK_Net_Config_IFs_Free();

            // After this the user agent falls back to "MediaKitPlayer" with an empty version.
            mUserAgent.mName = null;
            mUserAgent.mVer = null;
            mUserAgent.mDev = null;
            mUserAgent.mExtra = null;

            mProxy.mHost = null;

            MK_Net_Config_Headers_Free();
            MK_Net_Config_QueryParams_Free();
            MK_Net_Config_SwitchConstraints_Free();
        }

        /**
           Function: MK_Net_Config_GetTimeOutAfter
           Get download timeout in miliseconds.
        */
        public long MK_Net_Config_GetTimeOutAfter()
        {
            return (mTimeOutAfter);
        }

        /**
          Function: MK_Net_Config_GetUserAgentStr
          Return string to be used as HTTP user-agent header.
         */
        public string MK_Net_Config_GetUserAgentStr()
        {
            string res;

            // Appending to a null string gives its operand, so the first += starts the text.
            res = null;
            if ((null != mUserAgent.mName))
            {
                res += mUserAgent.mName;
            }
            else
            {
                res += "MediaKitPlayer";
            }
            // Result looks like "MediaKitPlayer/1.0 (MediaKit/<ver>/<rev>/?/WinPhone7/?;
            // Device/x)".
            res += "/";
            if ((null != mUserAgent.mVer))
            {
                res += mUserAgent.mVer;
            }
            res += " ";
            res += "(";
            res += "MediaKit";
            res += "/";
            res += MK_Config.MK_VERSION;
            res += "/";
            res += MK_Config.MK_REV;
            res += "/";
            res += MK_Config.MK_BUILD;
            res += "/";
            res += MK_Config.MK_PLATFORM;
            res += "/";
            res += MK_Config.MK_ARCH;
            if ((null != mUserAgent.mDev))
            {
                res += "; ";
                res += "Device";
                res += "/";
                res += mUserAgent.mDev;
            }
            if ((null != mUserAgent.mExtra))
            {
                res += "; ";
                res += mUserAgent.mExtra;
            }
            res += ")";
            return res;
        }

        /**
          Function: MK_Net_Config_GetUseKeepAlive
          Get whether keep alive should be used.
        */
        public bool MK_Net_Config_GetUseKeepAlive()
        {
            return (mUseKeepAlive);
        }

        /**
          Function: MK_Net_Config_UseProxy
          Get HTTP proxy config.
        */
        public bool MK_Net_Config_UseProxy(ref string aHost, ref string aPort)
        {
            // Both host and a nonzero port are needed; otherwise the ref arguments are left as
            // they were.
            if (((null != mProxy.mHost) && (0 != mProxy.mPort)))
            {
                aHost = mProxy.mHost;
                aPort = mProxy.mPort.ToString();
                return MKResult.MK_TRUE;
            }
            return MKResult.MK_FALSE;
        }

        /**
          Function: MK_Net_Config_GetHeaderKeys
          Get HTTP additional headers, keys and vals.
        */
        public string[] MK_Net_Config_GetHeaderKeys()
        {
            // Returns the whole fixed-size array; only the first MK_Net_Config_GetHeaderCnt
            // entries hold data.
            return (mHeaders.mKeys);
        }

        public string[] MK_Net_Config_GetHeaderVals()
        {
            return (mHeaders.mVals);
        }

        public uint MK_Net_Config_GetHeaderCnt()
        {
            return (mHeaders.mCnt);
        }

        /**
          Function: MK_Net_Config_UseBA
          Get whether burst switching should be used.
        */
        public bool MK_Net_Config_UseBA()
        {
            return (mUseBA);
        }

        /**
          Function: MK_Net_Config_UpperBA
          Get burst switching upper limit.
        */
        public uint MK_Net_Config_UpperBA()
        {
            return (mUpper);
        }

        /**
          Function: MK_Net_Config_Video_DecStatUse
          Get whether video toggling should be used.
        */
        public bool MK_Net_Config_Video_DecStatUse()
        {
            return (mVideo.mDecStat.mUse);
        }

        /**
          Function: MK_Net_Config_Video_DecStatThs
          Get video toggle threshold.
        */
        public uint MK_Net_Config_Video_DecStatThs()
        {
            return (mVideo.mDecStat.mThs);
        }

        /**
          Function: MK_Net_Config_Video_DecStatDisableCnt
          Get video toggle repetition cnt.
        */
        public uint MK_Net_Config_Video_DecStatDisableCnt()
        {
            return (mVideo.mDecStat.mDisableCnt);
        }

        /**
          Function: MK_Net_Config_Video_DecStatToggleCnt
          Get video toggle cnt.
        */
        public uint MK_Net_Config_Video_DecStatToggleCnt()
        {
            return (mVideo.mDecStat.mToggleCnt);
        }

        /**
          Function: MK_Net_Config_Audio_FmtSwitch
          Get audio format adaptation.
        */
        public bool MK_Net_Config_Audio_FmtSwitch()
        {
            return (mAudio.mFmtSwitch);
        }

        /**
          Function: MK_Net_Config_Video_FmtSwitch
          Get video format adaptation.
        */
        public bool MK_Net_Config_Video_FmtSwitch()
        {
            return (mVideo.mFmtSwitch);
        }

        /**
          Function: MK_Net_Config_GetIfsCnt
          Get interfaces cnt.
        */
        public uint MK_Net_Config_GetIfsCnt()
        {
            return (mIFs.mCnt);
        }

        /**
          Function: MK_Net_Config_GetIfsKeys
          Get interfaces keys.
        */
        public string[] MK_Net_Config_GetIfsKeys()
        {
            return (mIFs.mKeys);
        }

        /**
          Function: MK_Net_Config_GetIfsNames
          Get interfaces names.
        */
        public string[] MK_Net_Config_GetIfsNames()
        {
            return (mIFs.mName);
        }

        /**
          Function: MK_Net_Config_GetIfsRates
          Get interface max download rates.
        */
        public uint[] MK_Net_Config_GetIfsRates()
        {
            // Parallel to the keys and names arrays, also read only up to the interface count.
            return (mIFs.mMaxRate);
        }

        /**
          Function: MK_Net_Config_GetUsePipelining
          Get whether pipelining should be employed.
        */
        public bool MK_Net_Config_GetUsePipelining()
        {
            return (mPipelining.mUse);
        }

        /**
          Function: MK_Net_Config_GetPipeliningVal
          Get pipelining as number of parallel requests.
        */
        public uint MK_Net_Config_GetPipeliningVal()
        {
            return (mPipelining.mVal);
        }
    }
}
