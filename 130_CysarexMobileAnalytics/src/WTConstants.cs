namespace Cysarex.Mobile.Analytics
{
    /// <summary>
    /// this is a class containing SDK constants
    /// </summary>
    public class WTConstants
    {
        // some WT static constants
        //dcs uri
        public const string DCSURI = "dcsuri";

        // first hit for visitor
        public const string WT_CO_F = "WT.co_f"; //WT.co_f

        // os
        public const string WT_OS = "WT.os";

        // cookie
        public const string WT_CO = "WT.co"; //WT.co

        // visitor session ID
        public const string WT_VTID = "WT.vtid"; //WT.vtid

        // number of visitor sessions
        public const string WT_VTVS = "WT.vtvs"; //WT.vtvs

        // last visitor session time stamp
        public const string WT_ETS = "WT.ets"; //WT.ets

        // visitor session first time high 
        public const string WT_VT_SID = "WT.vt_sid"; //WT.vt_sid

        // visitor session first time stamp
        public const string WT_VT_F_S = "WT.vt_f_s"; //WT.vt_f_s

        // visitor session first time high day
        public const string WT_VT_F_D = "WT.vt_f_d"; //WT.vt_f_d

        // visitor session first time low
        public const string WT_VT_F = "WT.vt_f"; //WT.vt_f

        // event type
        public const string WT_DL = "WT.dl"; //WT.dl

        // time zone offset
        public const string WT_TZ = "WT.tz"; //WT.tz

        // device screen resolution
        public const string WT_SR = "WT.sr"; //WT.sr

        // network connection type
        public const string WT_CT = "WT.ct"; //WT.ct

        // device model
        public const string WT_DM = "WT.dm"; //WT.dm

        // max retry attempt count expressed as an integer
        public const string WT_ER = "WT.er"; //WT.er

        // max number of retries attempted expressed as an integer
        public const string WT_ET_TH = "WT.er_th"; //WT.er_th

        // status of event expressed as an integer
        public const string WT_ER_ST = "WT.er_st"; //WT.er_st

        // user name of device owner
        public const string WT_CPUC = "WT.cpuc"; //WT.cpuc

        // Digital Constant
        public const string WT_DC = "WT.dc"; //WT.dc

        // application name
        public const string WT_A_NM = "WT.a_nm"; //WT.a_nm

        // application category
        public const string WT_A_CAT = "WT.a_cat"; //WT.a_cat

        // application publisher
        public const string WT_A_PUB = "WT.a_pub"; //WT.a_pub

        // device language
        public const string WT_SYS = "WT.sys"; //WT.sys

        // platform version
        public const string WT_AV = "WT.av"; //WT.av

        // used for page (Screen Name)
        public const string WT_TI = "WT.ti"; //WT.ti

        // used for application Launch/Exit action event
        public const string WT_PI = "WT.pi"; //WT.pi

        // used for "PageView" event as well as "ActionView" event
        public const string WT_CG_N = "WT.cg_n"; //WT.cg_n

        // used for video clip tracking event
        public const string WT_CLIP_EV = "WT.clip_ev"; //WT.clip_ev
        /// <summary>
        /// These are const, so their values are compiled into the code that uses them. Changing a
        /// value changes the parameter name the server receives, and every caller must be rebuilt.
        /// </summary>
        public const string WT_CLIP_N = "WT.clip_n"; //WT.clip_n
        public const string WT_CLIP_T = "WT.clip_t"; //WT.clip_t

        // used for product purchased event
        public const string WT_PN_ID = "WT.pn_id"; //WT.pn_id
        public const string WT_PN_SKU = "WT.pn_sku"; //WT.pn_sku
        public const string WT_PN = "WT.pn"; //WT.pn
        public const string WT_SI_CS = "WT.si_cs"; //WT.si_cs
        public const string WT_CONV = "WT.conv"; //WT.conv

        // used for "ActionView" event as well as "AdView" event
        public const string WT_A_AN = "WT.a_an"; //WT.a_an
        public const string WT_A_AC = "WT.a_ac"; //WT.a_ac

        // used for "AdView" event
        public const string WT_A_AI = "WT.a_ai"; //WT.a_ai

        // used for application exception event
        public const string WT_OSS = "WT.oss"; //WT.oss
        public const string WT_OSS_R = "WT.oss_r"; //WT.oss_r

        // do not remove : not yet implemented by Cysarex
        public const string WT_G_CO = "WT.g_co"; //WT.g_co
        public const string WT_UL = "WT.ul"; //WT.ul
        public const string WT_UC = "WT.uc"; //WT.uc
        public const string WT_EV = "WT.ev"; //WT.ev
        public const string WT_GC = "WT.gc";  //WT.gc
        // end do not remove... not yet implemented by Cysarex

        public const string WT_LRTCNT = "WT.lrtcnt";// event hit count for specific event type
        public const string WT_LRC = "WT.lrc"; // last related event hit ID
        public const string KVPKEY_LEVT_TIME = "lastEventTime";
        public const string KVPKEY_CURR_SESSION_START_TIME = "currentSessionStartTime";
        public const string KVPKEY_UID = "anonymousUserId";

        //Cysarex public keys
        public const string WTVTID = "wt_vtid";
        public const string WTVTVS = "wt_vtvs";
        public const string WTVTFTLH = "wt_vt_f_tlh";

        /////////////////////
        // Public Key Names
        /////////////////////
        public const string APP_CATERGORY = "wt_dc_app_category";
        public const string APP_NAME = "wt_dc_app_name";
        public const string APP_PUBLISHER = "wt_dc_app_publisher";
        public const string APP_VERSION = "wt_dc_app_version";
        public const string CHARGE_THRESHOLD_MIN = "wt_dc_charge_threshold_minimum";
        public const string DCSID = "wt_dc_dcsid";
        public const string DEBUG = "wt_dc_debug";
        public const string ENABLED = "wt_dc_enabled";
        public const string EVENT_RETRY_MAX = "wt_dc_event_retry_maximum";
        public const string EVENT_TABLE_SIZE_MAX = "wt_dc_event_table_size_maximum";
        public const string SESSION_MAX = "wt_dc_session_maximum";
        public const string SESSION_TIMEOUT = "wt_dc_session_timeout";
        public const string TIMEZONE = "wt_dc_timezone";
        public const string URL = "wt_dc_url";

        /////////////////////
        // Private Key Names
        /////////////////////
        public const string QUEUE_MONITOR_CHECK_PERIOD = "wt_dc_queue_monitor_check_period";
        /// <summary>
        /// Private keys use the same "wt_dc_" prefix as the public ones, so the prefix alone does
        /// not tell them apart.
        /// </summary>
        public const string QUEUE_SLEEP_TIME_AFTER_NET_ERROR = "wt_dc_queue_sleep_time_after_net_error";
        public const string QUEUE_SLEEP_TIME_BETWEEN_SENDS = "wt_dc_queue_sleep_time_between_sends";
        public const string QUEUE_RETRY_ATTEMPTS_BETWEEN_SLEEPS = "wt_dc_queue_retry_attempts_between_sleeps";
        public const string RESPONSE_TIMEOUT = "wt_dc_response_timeout";



        /// <summary>
        /// Unlike the setting names, this key has no "wt_dc_" prefix.
        /// </summary>
        public const string PREV_MANIFEST_VERSION = "version_from_manifest";
      
    }
}
