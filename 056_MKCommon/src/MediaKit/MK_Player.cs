using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.Json;

using ElvaZo;
using FileMgr;
using MKCommon;
using static MKCommon.Event;
using static MKCommon.State;

namespace MediaKit
{
    /// <summary>
    /// The core player that MediaElementExt and ElranexSrc drive: a playlist of items played by
    /// the file manager (HTTP or file chain, container parser, DRM, track sinks). Options come as
    /// JSON, keyed by the name of the player call they stand for, e.g.
    /// SetOption("MK_Player_Net_SetTimeout", "{\"Timeout\": 10000}").
    /// </summary>
    public class MK_Player
    {
        private readonly MK_EvtCtrl mCtrl = new MK_EvtCtrl();
        private readonly MK_Env mEnv = new MK_Env();
        private readonly MK_FileMgr mFileMgr;
        private readonly Dictionary<string, string> mOptions = new Dictionary<string, string>();
        private MK_EventFunc mEventFunc;
        private object mEventFuncObj;
        private MK_EventFunc mEventFuncJ;
        private object mEventFuncJObj;
        private byte[] mDeviceID;

        public MK_Player()
        {
            mFileMgr = new MK_FileMgr(mCtrl, mEnv);
            mFileMgr.MK_FileMgr_SetEventFunc(EventFunc, this);
        }

        // Events go to the source's handler first, then to the application's.
        private void EventFunc(object aObj, MK_Event aEvt, object aArg)
        {
            if (null != mEventFunc) mEventFunc(mEventFuncObj, aEvt, aArg);
            if (null != mEventFuncJ) mEventFuncJ(mEventFuncJObj, aEvt, aArg);
        }

        public void MK_Player_SetEventFunc(MK_EventFunc aFunc, object aObj) { mEventFunc = aFunc; mEventFuncObj = aObj; }
        public void MK_Player_SetEventFuncJ(MK_EventFunc aFunc, object aObj) { mEventFuncJ = aFunc; mEventFuncJObj = aObj; }
        public void MK_Player_SetErrorFunc(MK_EvtErrFunc aFunc, object aObj) { mCtrl.MK_EvtCtrl_SetEvtErrFunc(aFunc, aObj); }
        public int MK_Player_SetStateFunc(MK_StateFunc aFunc, object aObj) { return mFileMgr.MK_FileMgr_SetStateFunc(aFunc, aObj); }
        public int MK_Player_SetBufferFunc(MK_BufferFunc aFunc, object aObj) { return mFileMgr.MK_FileMgr_SetBufferFunc(aFunc, aObj); }
        public int MK_Player_SetRequestFunc(MK_RequestFunc aFunc, object aObj) { return mFileMgr.MK_FileMgr_SetRequestFunc(aFunc, aObj); }

        public int MK_Player_Open(string aUrl)
        {
            return mFileMgr.MK_FileMgr_Open(new MK_Item(aUrl, 0, 0, 0, MK_AssetType.kAssetType_Unknown));
        }

        /// <summary>
        /// Opens (or, with aAdd, queues) an item; times are in milliseconds.
        /// </summary>
        public int MK_Player_OpenItem(string aUrl, TordaBex.MK_AssetType aType, uint aStart, uint aEnd, uint aDur, bool aAdd)
        {
            MK_AssetType type = TordaBex.MK_AssetType.kAssetType_Cont == aType ? MK_AssetType.kAssetType_Unknown : (MK_AssetType)aType;
            MK_Item item = new MK_Item(aUrl, Time.MK_Time_Init(aStart, 1000, false), Time.MK_Time_Init(aEnd, 1000, false),
                                       Time.MK_Time_Init(aDur, 1000, false), type);
            return aAdd && MK_State.MK_kState_Idle != mFileMgr.MK_FileMgr_GetState()
                ? mFileMgr.MK_FileMgr_Queue(item)
                : mFileMgr.MK_FileMgr_Open(item);
        }

        /// <summary>
        /// A JSON list of items (URL, Type "live"/"vod"/"ad", Start and Duration in milliseconds):
        /// the first is opened unless aAdd queues it behind the open item, the rest are queued.
        /// </summary>
        public int MK_Player_OpenList(string aPlaylist, bool aAdd)
        {
            Item[] items;
            try
            {
                DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(Item[]));
                items = (Item[])ser.ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(aPlaylist)));
            }
            catch (Exception e)
            {
                Log.MK_LOGERR("MK_Player_OpenList: playlist not readable: {0}", e.Message);
                return MKResult.MK_E_SNTX;
            }
            if (null == items || 0 == items.Length) return MKResult.MK_E_NOENT;

            int res = MKResult.MK_S_OK;
            bool add = aAdd;
            foreach (Item i in items)
            {
                TordaBex.MK_AssetType type = "live".Equals(i.Type, StringComparison.OrdinalIgnoreCase) ? TordaBex.MK_AssetType.kAssetType_Live
                    : "ad".Equals(i.Type, StringComparison.OrdinalIgnoreCase) ? TordaBex.MK_AssetType.kAssetType_Ad
                    : "vod".Equals(i.Type, StringComparison.OrdinalIgnoreCase) ? TordaBex.MK_AssetType.kAssetType_Vod
                    : TordaBex.MK_AssetType.kAssetType_Unknown;
                uint start = (uint)Math.Max(0, i.Start);
                uint dur = (uint)Math.Max(0, i.Duration);
                if (MKResult.MK_FAIL(res = MK_Player_OpenItem(i.URL, type, start, 0 == dur ? 0 : start + dur, dur, add)))
                    return res;
                add = true;
            }
            return res;
        }

        public int MK_Player_Play() { return mFileMgr.MK_FileMgr_Play(); }
        public int MK_Player_Stop() { return mFileMgr.MK_FileMgr_Stop(); }
        public int MK_Player_Seek(long aTime) { return mFileMgr.MK_FileMgr_Seek(aTime); }

        public void MK_Player_Close(bool aDestroy)
        {
            mFileMgr.MK_FileMgr_Close();
        }

        public MK_State MK_Player_GetState() { return mFileMgr.MK_FileMgr_GetState(); }
        public MK_MediaInfo MK_Player_GetMediaInfo() { return mFileMgr.MK_FileMgr_GetMediaInfo(); }
        public uint MK_Player_GetTrackCount() { return mFileMgr.MK_FileMgr_GetTrackCount(); }
        public MK_TrackInfo MK_Player_GetTrackInfo(uint aIdx) { return mFileMgr.MK_FileMgr_GetTrackInfo(aIdx); }
        public int MK_Player_EnableTrack(uint aIdx) { return mFileMgr.MK_FileMgr_EnableTrack(aIdx); }
        public MK_Sample MK_Player_GetTrackSample(uint aIdx) { return mFileMgr.MK_FileMgr_GetTrackSample(aIdx); }

        public int MK_Player_GetPosition(ref long aTime, ref long aItemTime, ref string aFile)
        {
            return mFileMgr.MK_FileMgr_GetPosition(ref aTime, ref aItemTime, ref aFile);
        }

        /// <summary>Facts about the player: "Version", "Revision", "Platform", "BufferFullness".</summary>
        public int MK_Player_GetInfo(string aKey, ref string aVal)
        {
            switch (aKey)
            {
                case "Version": aVal = MK_Config.MK_VERSION; return MKResult.MK_S_OK;
                case "Revision": aVal = MK_Config.MK_REV; return MKResult.MK_S_OK;
                case "Platform": aVal = MK_Config.MK_PLATFORM; return MKResult.MK_S_OK;
                case "BufferFullness": aVal = mFileMgr.MK_FileMgr_GetBufferFullness().ToString(); return MKResult.MK_S_OK;
                default: return MKResult.MK_E_NOENT;
            }
        }

        /// <summary>A JSON object of option names and their values, each applied in turn.</summary>
        public int MK_Player_SetOptions(string aOpts)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(aOpts))
                {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                    {
                        int res = MK_Player_SetOption(p.Name, p.Value.GetRawText());
                        if (MKResult.MK_FAIL(res)) return res;
                    }
                }
            }
            catch (JsonException)
            {
                return MKResult.MK_E_SNTX;
            }
            return MKResult.MK_S_OK;
        }

        public string MK_Player_GetOptions()
        {
            StringBuilder sb = new StringBuilder("{");
            foreach (KeyValuePair<string, string> o in mOptions)
            {
                if (sb.Length > 1) sb.Append(", ");
                sb.Append(JsonSerializer.Serialize(o.Key)).Append(": ").Append(o.Value);
            }
            return sb.Append("}").ToString();
        }

        public string MK_Player_GetOption(string aKey)
        {
            string val;
            return mOptions.TryGetValue(aKey, out val) ? val : null;
        }

        public int MK_Player_SetOption(string aKey, string aVal)
        {
            int res;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(aVal))
                {
                    res = ApplyOption(aKey, doc.RootElement);
                }
            }
            catch (Exception e) when (e is JsonException || e is InvalidOperationException || e is FormatException || e is KeyNotFoundException)
            {
                Log.MK_LOGERR("MK_Player_SetOption {0}: {1}", aKey, e.Message);
                return MKResult.MK_E_IARG;
            }
            if (MKResult.MK_PASS(res)) mOptions[aKey] = aVal;
            return res;
        }

        private static uint U(JsonElement aVal, string aName) { return aVal.GetProperty(aName).GetUInt32(); }
        private static bool B(JsonElement aVal, string aName) { return aVal.GetProperty(aName).GetBoolean(); }
        private static string S(JsonElement aVal, string aName)
        {
            JsonElement e;
            return aVal.TryGetProperty(aName, out e) ? e.GetString() : null;
        }

        private int ApplyOption(string aKey, JsonElement aVal)
        {
            switch (aKey)
            {
                case "MK_Player_Net_SetTimeout":
                    return mFileMgr.MK_FileMgr_Net_SetTimeout(U(aVal, "Timeout"));
                case "MK_Player_HTTP_SetBALimits":
                    return mFileMgr.MK_FileMgr_HTTP_SetBALimits(U(aVal, "Lower"), U(aVal, "Upper"));
                case "MK_Player_HTTP_SetUsePipelining":
                    return mFileMgr.MK_FileMgr_HTTP_SetUsePipelining(B(aVal, "Enable"), aVal.TryGetProperty("Value", out _) ? U(aVal, "Value") : 0);
                case "MK_Player_HTTP_SetUseKeepAlive":
                    return mFileMgr.MK_FileMgr_HTTP_SetUseKeepAlive(B(aVal, "Enable"));
                case "MK_Player_HTTP_SetProxy":
                    return mFileMgr.MK_FileMgr_HTTP_SetProxy(S(aVal, "Host"), (ushort)U(aVal, "Port"));
                case "MK_Player_Video_SetUseDecStat":
                    {
                        JsonElement e;
                        uint ths = aVal.TryGetProperty("Threshold", out e) ? e.GetUInt32() : 0;
                        uint dis = aVal.TryGetProperty("DisableCount", out e) ? e.GetUInt32() : 0;
                        uint tog = aVal.TryGetProperty("ToggleCount", out e) ? e.GetUInt32() : 0;
                        return mFileMgr.MK_FileMgr_Video_SetUseDecStat(B(aVal, "Enable"), ths, dis, tog);
                    }
                case "MK_Player_Video_SetAllowFmtSwitch":
                    return mFileMgr.MK_FileMgr_Video_SetFmtSwitch(B(aVal, "Enable"));
                case "MK_Player_Media_SetBufferLimits":
                    {
                        // The threshold is "Ths", or "Low" in the three-level form (Min, Low, Max).
                        JsonElement e;
                        uint ths = aVal.TryGetProperty("Ths", out e) || aVal.TryGetProperty("Low", out e) ? e.GetUInt32() : U(aVal, "Min");
                        return mFileMgr.MK_FileMgr_Media_SetBufferLimits(U(aVal, "Min"), ths);
                    }
                case "MK_Player_Media_SetBufferTimeout":
                    return mFileMgr.MK_FileMgr_Media_SetBufferTimeout(U(aVal, "Timeout"));
                case "MK_Player_Media_SetStatInterval":
                    return mFileMgr.MK_FileMgr_Media_SetStatInterval(U(aVal, "Interval"));
                case "MK_Player_Net_SetActiveIFs":
                    {
                        List<string> names = new List<string>();
                        List<uint> rates = new List<uint>();
                        foreach (JsonProperty p in aVal.EnumerateObject())
                        {
                            JsonElement e;
                            names.Add(S(p.Value, "Name") ?? p.Name);
                            rates.Add(p.Value.TryGetProperty("MaxBitrate", out e) ? e.GetUInt32() : 0);
                        }
                        return mFileMgr.MK_FileMgr_Net_SetIFs(null, names.ToArray(), rates.ToArray(), (uint)names.Count);
                    }
                case "MK_Player_ElranexDRM_SetKeyF":
                    return mFileMgr.MK_FileMgr_ElranexDRM_SetKeyF(S(aVal, "Path"));
                case "MK_Player_ElranexDRM_SetDeviceIDs":
                    {
                        string did = S(aVal, "DID");
                        string xid = S(aVal, "XID");
                        mDeviceID = null == did ? null : Convert.FromBase64String(did);
                        byte[] x = null == xid ? null : Convert.FromBase64String(xid);
                        return mFileMgr.MK_FileMgr_ElranexDRM_SetDeviceIDs(mDeviceID, null == mDeviceID ? 0 : (uint)mDeviceID.Length, x, null == x ? 0 : (uint)x.Length);
                    }
                case "MK_Player_ElranexDRM_SetUserID":
                    {
                        byte[] uid = Convert.FromBase64String(S(aVal, "UID"));
                        return mFileMgr.MK_FileMgr_ElranexDRM_SetUserID(uid, (uint)uid.Length);
                    }
                case "MK_Player_ElranexDRM_SetLicense":
                    return SetLicense(Convert.FromBase64String(S(aVal, "License")), U(aVal, "Now"));
                default:
                    // Other options (audio format switch, switch constraints...) are kept for
                    // GetOption only.
                    return MKResult.MK_S_COND;
            }
        }

        /// <summary>
        /// The licence (an mbdl box, Base64) is opened with the device's key and checked against
        /// its IDs and aNow (Unix seconds); only a licence that passes reaches the file manager.
        /// </summary>
        private int SetLicense(byte[] aLic, uint aNow)
        {
            DRM.MK_ElranexDrmOptions drm = mFileMgr.mElranexDrm;
            DRM.MK_ElranexDrmLicense lic = new DRM.MK_ElranexDrmLicense();
            LinkedList<DRM.MK_DrmKey> keys = new LinkedList<DRM.MK_DrmKey>();
            int res = DRM.DRMExternalApi.MK_ElranexDrmGetLicenseInfo(aLic, (uint)aLic.Length, drm.mDevicePrivateKey, drm.mPrivateKeyLength,
                                                                      drm.mKeyF, aNow, drm.mIDs, ref lic, keys);
            if (MKResult.MK_FAIL(res)) return res;
            return mFileMgr.MK_FileMgr_ElranexDRM_SetLicense(lic, keys, aNow);
        }
    }
}
