/*
 * Holds the state of one HTTP data chain: the base chain, the HTTP client and last request,
 * fragment statistics, signals, event control and file config. A nested sBA record groups a timer,
 * statistics callback and object, last statistics, filter window and max rate. The only logic is
 * MK_DataChainHTTP_GetCurItem, which reads the base chain's current item as a fragment item.
 */
using ElvaZo;
using MKNet;
using MKNet.HTTP;
using MKCommon;
using System.Threading;

namespace FileMgr
{
    public class _MK_DataChainHTTP
    {
        /// <summary>
        /// Static and public, so one value is shared by every chain instance and any change affects
        /// all of them.
        /// </summary>
        public static uint _MK_BA_FLT_WND_SZ = 2;
        //BA Stuff.
        public class sBA
        {
            public MK_Variants mVar;
            public System.Threading.Timer mStatTmr;
            public MKCommon.MK_BAStat mDecStatLast = new MKCommon.MK_BAStat();
            public MK_StatFunc mStatFunc;
            public object mStatObj;
            public MK_FltWnd mWnd = new MK_FltWnd();
            public uint mMaxRate;
        }

        //Common DnC members.
        public MK_DataChainBase mBase;

        //HTTP DnC related members.
        public MKNet.HTTP.Client mHTTPClient;
        public MKNet.HTTP.Request mLastReq;

        //Stat related members
        public MKCommon.MK_FragStat mFragStat = new MKCommon.MK_FragStat();

        //DnC specific members
        public MK_Signal mRequest;
        public ElvaZo.MK_EvtCtrl mCtrl;
        public MK_FileConfig mConfig;
        public MK_Signal mSig;
        public MKCommon.MK_Env Env;

        //BA specific members
        public sBA mBA = new sBA();
        public bool mFileIsEnded;

        /// <summary>
        /// Casts mBase.mCurItem to MK_FragItem; it needs mBase set, and the cast throws
        /// InvalidCastException when the current item is another type.
        /// </summary>
        public MK_FragItem MK_DataChainHTTP_GetCurItem()
        {
            return (MK_FragItem)mBase.mCurItem;
        }
    }
}
