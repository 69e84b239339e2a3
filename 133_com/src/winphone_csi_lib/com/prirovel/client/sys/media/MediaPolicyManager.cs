/*
 * Applies Lua playback policies to a single shared media element. SetPolicy applies a policy at
 * once if SetMediaElement has already supplied an element, and otherwise queues it until
 * Do_SetPolicies flushes the queue. The format constraint policy is resolved for the active
 * network, filled with defaults, renamed into player option names and sent as JSON. Every other
 * key is sent as its own one-entry JSON object. All state is static, so the element and the queue
 * are shared by every caller.
 */
using dorledex;
using TordaBex;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;


using winphone_csi_lib.com.prirovel.client.sys.util;

using com.prirovel.client.sys.media;

using org.luaj.vm;
using Microsoft.Phone.Net.NetworkInformation;

namespace winphone_csi_lib.com.prirovel.client.sys.media
{
    public static class MediaPolicyManager
    {
        private static TordaBexType m_MediaElement;
        /// <summary>
        /// Policies held until a media element exists, kept in arrival order so later entries are
        /// applied last.
        /// </summary>
        private static List<LValue> policies = new List<LValue>();
        /// <summary>
        /// Tracks whether the queue has been applied since the last addition. _Add_UnsetPolicy
        /// clears it, and a flush sets it.
        /// </summary>
        private static bool _policies_set = false;

        public static void SetMediaElement(TordaBexType mediaEle)
        {
            m_MediaElement = mediaEle;
        }
        /// <summary>
        /// Does nothing until SetMediaElement has been called. Until then, queued policies stay in
        /// the list.
        /// </summary>
        public static void Do_SetPolicies()
        {
            _Set_UnsetPolicies();
        }
        /// <summary>
        /// Core function that processes the policy set by CSI_Setpolicy or using the CSI_Setpolicy options
        /// </summary>

        private static void _Set_UnsetPolicies()
        {
            // Without an element, both the flag and the queue are left as they are, so a later
            // flush can still apply them.
            if (m_MediaElement != null)
            {
                if (_policies_set == false)
                {
                    foreach (LValue pval in policies)
                        _SetPolicy(pval);
                }
                // The queue is cleared after it is applied, so each queued policy runs at most
                // once.
                _policies_set = true;
                policies.Clear();
            }
        }

        /// <summary>
        /// Clearing the flag ensures the next flush applies the whole queue, including this entry.
        /// </summary>
        private static void _Add_UnsetPolicy(LValue luaval)
        {
            policies.Add(luaval);
            _policies_set = false;
        }

        public static void SetPolicy(LValue luavals)
        {
            if(m_MediaElement != null)
            {
                // Older queued policies are flushed before the new policy is applied, so the new
                // policy overrides any queued ones that set the same option.
                _Set_UnsetPolicies();
                _SetPolicy(luavals);
            }
            else
            {
                _Add_UnsetPolicy(luavals);
            }
        }
        private static void _SetPolicy(string policy)
        {
        }
        /// <summary>
        /// Any value that is not a table is ignored, and so is any key that is not a Lua string.
        /// For each remaining key, CSI_Policy_SetFormatConstraints gets the interface-aware
        /// handling, and every other key is sent to the player as it stands.
        /// </summary>
        private static void _SetPolicy(LValue luavals)
        {
            if (luavals is LTable)
            {
                LTable policy = luavals as LTable;

                foreach(var kv in policy)
                {
                    if (kv.Key != null && kv.Key is LString)
                    {
                        string k = kv.Key.toNativeString();
                        if (k == "CSI_Policy_SetFormatConstraints")
                        {
                            if (kv.Value is LTable)
                            {
                                LTable otable = kv.Value as LTable;


                                // The DEFAULT entry is required even when an entry for the current
                                // interface exists.
                                LValue _default = otable.getValu(new LString("DEFAULT"));
                                if (_default.Nil)
                                {
                                    throw new LuaErrorException("No DEFAULT policy found in CSI_Policy_SetFormatConstraints");
                                }

                                LValue policyval;
                                // The entry is picked by the active network. For example, Wi-Fi
                                // looks up a WIFI key and GSM EDGE looks up EDGE, and DEFAULT is
                                // used when no such key is present.
                                string interfacename = getPolicyActiveInterface(MediaImpl.currentNetworkType);
                                policyval = otable.getValu(new LString(interfacename));
                                if (policyval.Nil)
                                {
                                    policyval = _default;
                                }

                                // The chosen table is filled in place, so the added defaults stay
                                // in the caller's policy table.
                                policyval = check_do_formatswitch_options(policyval as LTable);

                                string mkcsi_json_options = Elranex_Json.Encode(policyval);

                                if (mkcsi_json_options != null)
                                {
                                    // Errors from the player are swallowed here, so a rejected
                                    // option set leaves earlier options in force and nothing is
                                    // reported.
                                    try { MediaElementExt.SetOptions(m_MediaElement.mediaElement, mkcsi_json_options); }
                                    catch (Exception) { }
                                }
                                else
                                    throw new LuaErrorException("Did not correctly convert table to JSON");
                            }
                        }
                        else
                        {
                            // Each other key is wrapped in its own one-entry table and sent as a
                            // separate SetOptions call. Errors from these calls are not caught
                            // here and reach the caller.
                            LTable oneshot = new LTable();
                            oneshot.put(kv.Key,kv.Value);
                            var json = Elranex_Json.Encode(oneshot);
                            MediaElementExt.SetOptions(m_MediaElement.mediaElement,json.ToString());
                            
                        }
                    }
                }
            }
        }

        //ensures the csix_policy table has enough information for wp7 contraints
        public static LTable check_do_formatswitch_options(LTable options)
            {

                if (!options.containsKey("Video_AllowFormatSwitch"))
                {
                   LTable o = new LTable();
                    o.put("Enable", LBoolean.TRUE);
                    options.put("Video_AllowFormatSwitch",o);
                }

                if (!options.containsKey("Audio_AllowFormatSwitch"))
                {
                    LTable o = new LTable();
                    o.put("Enable", LBoolean.TRUE);
                    options.put("Audio_AllowFormatSwitch", o);
                }
                if (!options.containsKey("MaxBR"))
                {
                    // The MaxBR default is a bare 0, unlike the width and height defaults, which
                    // are tables with a <= key.
                    options.put("MaxBR",LValue.fromNativeValue(0));
                }

                if (!options.containsKey("Video_MaxWidth"))
                {
                    LTable o = new LTable();
                    o.put("<=", LValue.fromNativeValue(0));
                    options.put("Video_MaxWidth", o);
                }
                if (!options.containsKey("Video_MaxHeight"))
                {
                    LTable o = new LTable();
                    o.put("<=", LValue.fromNativeValue(0));
                    options.put("Video_MaxHeight", o);

                }

                if (!options.containsKey("Video_AllowBFrames"))
                {
                    LTable o = new LTable();
                    o.put("==", LBoolean.TRUE);
                    options.put("Video_AllowBFrames", o);
                }

                if (!options.containsKey("Video_AllowedCodecsRangeStart"))
                {
                    LTable o = new LTable();
                    // The codec range defaults are stored as strings with quotation marks and
                    // spaces inside them, exactly as written here.
                    o.put(">=", LValue.fromNativeValue(" \"avc1.420001\" "));
                    options.put("Video_AllowedCodecsRangeStart", o);

                }

                if (!options.containsKey("Video_AllowedCodecsRangeEnd"))
                {
                    LTable o = new LTable();
                    o.put("<=", LValue.fromNativeValue(" \"avc1.42001f\" "));
                    options.put("Video_AllowedCodecsRangeEnd", o);
                }
                
                if (!options.containsKey("Audio_AllowedCodecs"))
                {
                    LTable o = new LTable();
                    o.put("[]", LValue.fromNativeValue("mp4a.40.2"));
                    options.put("Audio_AllowedCodecs", o);
                }

                return lua_to_mkvalues_processor(options);
            
            }
        /// <summary>
        /// Converts the table to correctly contain properly named values
        /// </summary>
        public static LTable lua_to_mkvalues_processor(LTable initial_table)
        {
            LTable final_table = new LTable();
            LTable constraints = new LTable();

            //unpack initial values to the new LTable in the correct names
            bool arrangeheight = false;
            // Each min/max pair produces one combined constraint. These flags stop the second key
            // of a pair from building it again.
            bool arrangewidth = false;
            bool arrangecodec = false;

            foreach (var kvs in initial_table)
            {
                string kk = kvs.Key.toNativeString();
                try
                {
                    switch (kk)
                    {
                        case "Video_AllowFormatSwitch":
                            // Only the two format switch keys go into the top level. Everything
                            // else ends up under MK_Player_Media_SetSwitchConstraints.
                            final_table.put("MK_Player_Video_SetAllowFmtSwitch", initial_table.getValu("Video_AllowFormatSwitch"));
                            break;
                        case "Audio_AllowFormatSwitch":
                            final_table.put("MK_Player_Audio_SetAllowFmtSwitch", initial_table.getValu("Audio_AllowFormatSwitch"));
                            break;
                        case "MaxBR":
                            LTable MaxBR = new LTable();
                            MaxBR.put("<=", initial_table.getValu("MaxBR"));
                            constraints.put("BitRate", MaxBR);
                            break;
                        case "Video_MaxHeight":
                        case "Video_MinHeight":
                            // The whole stored value is nested under the operator key. With the
                            // default Video_MaxHeight {"<=": 0} and no MinHeight, this yields
                            // Video/Height = {"<=": {"<=": 0}}.
                            if (!arrangeheight)
                            {
                                LTable VideoHeight = new LTable();
                                LValue minheight = initial_table.containsKey("Video_MinHeight") ? initial_table.getValu("Video_MinHeight") : null;
                                LValue maxheight = initial_table.containsKey("Video_MaxHeight") ? initial_table.getValu("Video_MaxHeight") : null;
                                if (minheight != null)
                                {
                                    VideoHeight.put(">=", minheight);
                                }
                                if (maxheight != null)
                                {
                                    VideoHeight.put("<=", maxheight);
                                }
                                constraints.put("Video/Height", VideoHeight);
                                arrangeheight = true;
                            }
                            break;
                        case "Video_MaxWidth":
                        case "Video_MinWidth":
                            if (!arrangewidth)
                            {
                                LTable VideoWidth = new LTable();
                                LValue minwidth = initial_table.containsKey("Video_MinWidth") ? initial_table.getValu("Video_MinWidth") : null;
                                LValue maxwidth = initial_table.containsKey("Video_MaxWidth") ? initial_table.getValu("Video_MaxWidth") : null;
                                if (minwidth != null)
                                {
                                    VideoWidth.put(">=", minwidth);
                                }
                                if (maxwidth != null)
                                {
                                    VideoWidth.put("<=", maxwidth);
                                }
                                constraints.put("Video/Width", VideoWidth);
                                arrangewidth = true;
                            }
                            break;
                        case "Audio_AllowedCodecs":
                            LTable AudioCodec = new LTable();
                            AudioCodec.put("[]", kvs.Value);
                            constraints.put("Audio/Codec", AudioCodec);
                            break;
                        case "Video_AllowedCodecsRangeStart":
                        case "Video_AllowedCodecsRangeEnd":
                            if (!arrangecodec)
                            {
                                LTable VideoCodec = new LTable();
                                LValue mincodec = initial_table.containsKey("Video_AllowedCodecsRangeStart") ? initial_table.getValu("Video_AllowedCodecsRangeStart") : null;
                                LValue maxcodec = initial_table.containsKey("Video_AllowedCodecsRangeEnd") ? initial_table.getValu("Video_AllowedCodecsRangeEnd") : null;
                                if (mincodec != null)
                                {
                                    VideoCodec.put(">=", mincodec);
                                }
                                if (maxcodec != null)
                                {
                                    VideoCodec.put("<=", maxcodec);
                                }
                                constraints.put("Video/Codec", VideoCodec);
                                arrangecodec = true;
                            }
                            break;
                        case "Video_AllowBFrames":
                            LTable BFrames = new LTable();
                            // Accepts either a table with an == entry or a bare value. If the
                            // result is not a boolean, no B-frame constraint is written at all.
                            LValue __BframesVal = kvs.Value is LTable ? (kvs.Value as LTable).getValu("==") : kvs.Value;
                            LBoolean __Bframes = __BframesVal as LBoolean;
                            if (__Bframes != null)
                            {
                                BFrames.put("==", __Bframes);
                                constraints.put("Video/B-Frames", BFrames);
                            }

                            break;
                        case "AllowedVariantNames":
                            
                            // Allowed and disallowed variant names share one Variant table, under
                            // the [] and ][ keys. Whichever key comes first creates the table, and
                            // the second one adds to it.
                            LTable VariantOnly = constraints.getValu("Variant") as LTable;
                            bool modify_only = false;
                            if (VariantOnly == null)
                            {
                                modify_only = true;
                                VariantOnly = new LTable();
                            }
                            VariantOnly.put("[]", kvs.Value);
                            if (modify_only)
                                constraints.put("Variant", VariantOnly);
                            break;
                        case "DisallowedVariantNames":
                            LTable VariantDenyList = constraints.getValu("Variant") as LTable;
                            bool modify_deny_only = false;
                            if (VariantDenyList == null)
                            { modify_deny_only = true; VariantDenyList = new LTable(); }
                            VariantDenyList.put("][", kvs.Value);
                            if (modify_deny_only)
                                constraints.put("Variant", VariantDenyList);
                            break;
                        default:
                            constraints.put(kvs.Key, kvs.Value);
                            break;
                    }
                }
                catch (Exception)
                {
                }
            }
            final_table.put("MK_Player_Media_SetSwitchConstraints", constraints);
            return final_table;
        }


        /// <summary>
        /// Turns the platform interface type into the key used to choose an entry in the format
        /// constraints table. Ethernet maps to WIFI. Wireless and mobile broadband types are
        /// decided by MediaImpl.curentNetworkSubType, so Wireless80211 with the WiFi subtype gives
        /// WIFI and the 3G subtype gives EVDO. Any other type gives DEFAULT.
        /// </summary>
        public static string getPolicyActiveInterface(NetworkInterfaceType net_type)
        {
            switch (net_type)
            {
                case NetworkInterfaceType.Ethernet:
                    return "WIFI";

                case NetworkInterfaceType.Wireless80211:
                case NetworkInterfaceType.MobileBroadbandGsm:
                case NetworkInterfaceType.MobileBroadbandCdma:
                    NetworkInterfaceSubType nguh = MediaImpl.curentNetworkSubType;
                    switch (nguh)
                    {
                        case NetworkInterfaceSubType.Cellular_1XRTT:
                            return "1XRTT";
                        // 3G, EVDO and EVDV all map to EVDO, so one EVDO entry covers the three
                        // subtypes.
                        case NetworkInterfaceSubType.Cellular_3G:
                            return "EVDO";
                        case NetworkInterfaceSubType.Cellular_EDGE:
                            return "EDGE";
                        case NetworkInterfaceSubType.Cellular_EVDO:
                            return "EVDO";
                        case NetworkInterfaceSubType.Cellular_EVDV:
                            return "EVDO";
                        case NetworkInterfaceSubType.Cellular_GPRS:
                            return "GPRS";
                        case NetworkInterfaceSubType.Cellular_HSPA:
                            return "HSPA";
                        case NetworkInterfaceSubType.Desktop_PassThru:
                            return "LTE";
                        case NetworkInterfaceSubType.Unknown:
                            return "DEFAULT";
                        case NetworkInterfaceSubType.WiFi:
                            return "WIFI";
                        default:
                            return "DEFAULT";
                    }
                default:
                    return "DEFAULT";
            }
        }

    }
}
