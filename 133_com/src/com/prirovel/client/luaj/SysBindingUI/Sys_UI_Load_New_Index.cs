/*
 * Implements the Lua assignment hook for UI element tables. Argument 1 is the element's info
 * table, argument 2 is the property being set and argument 3 is the new value. Each recognised
 * property either queues a setter call onto the UI thread through the main page's delegates, or
 * records state in shared dictionaries that other code reads later. That state is Lua callbacks in
 * SysBinding.ActionHandlers, transition names in SysBinding.Transitions, and data or template
 * tables in the uiElements dictionary passed in. Unrecognised properties do nothing apart from the
 * final stack pops.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using com.prirovel.client.sys;
using Microsoft.Phone.Controls;
using org.luaj.vm;
using winphone_csi_lib.com.prirovel.client.sys.util;

namespace com.prirovel.client.luaj.SysBindingUI
{
    public class Sys_UI_Load_New_Index
    {
        /// <summary>
        /// Returns 0, so the Lua assignment yields no values. UI changes are queued with
        /// Dispatcher.BeginInvoke, so they take effect after this call returns, in the order they
        /// were queued.
        /// </summary>
        public static int UILoadNewIndex(LuaState vm, Sys sys, IDictionary<string, LTable> uiElements)
        {
            LTable uiinfo = vm.checktable(1);
            string action = vm.checkstring(2);

            string name = (string)uiinfo.hashGet(new LString("Name"));

            if (action == "visible")
            {
                // toboolean accepts any Lua value, so only nil and false hide the element.
                bool v = vm.toboolean(3);
                vm.poplvalue();
                System.Windows.UIElement element = (System.Windows.UIElement)uiinfo.hashGet(new LString("Element"));
                string transition;

                // TryGetValue leaves transition null when none is registered, and the setter then
                // receives null. This lookup uses the name, while the transition branch stores
                // under "Key" when that entry is set.
                SysBinding.Transitions.TryGetValue(name, out transition);
                // A stored UIElement object is passed directly; without one, the main page
                // resolves the element by name.
                if (element != null)
                {
                    object[] vals = { element, v, transition };
                    SysBinding.SetElementVisibleDelegate2 dl = dorledex.MainPageImpl.Instance.setElementVisible;
                    Deployment.Current.Dispatcher.BeginInvoke(dl, vals);
                    
                }
                else
                {
                    object[] vals = { name, v, transition };
                    SysBinding.SetElementVisibleDelegate dl = dorledex.MainPageImpl.Instance.setElementVisible;
                    Deployment.Current.Dispatcher.BeginInvoke(dl, vals);
                }
            }
            else if (action == "text")
            {

                string v = null;
                // Assigning nil clears the text by sending an empty string rather than null.
                if (!vm.isnil(3))
                {
                    v = vm.checkstring(3);
                    vm.poplvalue();
                }
                else v = string.Empty;

                System.Windows.UIElement element = (System.Windows.UIElement)uiinfo.hashGet(new LString("Element"));

                if (element != null)
                {
                    object[] vals = { element, v };
                    SysBinding.SetElementTextDelegate2 dl = dorledex.MainPageImpl.Instance.setElementText;
                    Deployment.Current.Dispatcher.BeginInvoke(dl, vals);
                }
                else
                {
                    object[] vals = { name, v };
                    SysBinding.SetElementTextDelegate dl = dorledex.MainPageImpl.Instance.setElementText;
                    Deployment.Current.Dispatcher.BeginInvoke(dl, vals);
                }
            }
            else if (action == "index")
            {
                // Lua indices are 1-based, so an index of 3 selects item 2 of the ListPicker.
                int v = vm.checkint(3) - 1;
                vm.poplvalue();

                string cname = (string)uiinfo.hashGet(new LString("Name"));
                // The element is looked up on the UI thread. Anything other than a ListPicker is
                // ignored, and so is any index outside 0 to Items.Count - 1, including a Lua index
                // of 0.
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    System.Windows.UIElement element = dorledex.MainPageImpl.Instance.getElement(cname);

                    if (element is ListPicker)
                    {
                        ListPicker lp = (ListPicker)element;
                        if (v >= 0 && v < lp.Items.Count)
                        {
                            lp.SelectedIndex = v;
                        }
                    }
                });
            }
            else if (action == "data")
            {
                LTable v = vm.checktable(3);
                vm.poplvalue();
                string dkey = name + ".data";
                // Removing first lets a repeated assignment replace the stored table instead of
                // colliding with the old "<name>.data" entry.
                uiElements.Remove(dkey);
                uiElements.Add(new KeyValuePair<string, LTable>(dkey, v));

                // loadData receives only the name; the table itself travels through uiElements
                // under "<name>.data".
                SysBinding.LoadDataDelegate dc = dorledex.MainPageImpl.Instance.loadData;
                Deployment.Current.Dispatcher.BeginInvoke(dc, new object[] { name });
            }
            else if (action == "map")
            {
                LTable map = vm.checktable(3);
                // Keys and values are paired by index i. Empty key slots hold null and are
                // skipped.
                for (int i = 0; i < map.hashKeys.Length; i++)
                {
                    if (map.hashKeys[i] != null)
                    {
                        string listKey = map.hashKeys[i].toNativeString();
                        // Each list key gets a template table with Name set to the list key and
                        // Key qualified by the element name. For example, element "menu" with key
                        // "items" gives Key "menu.items". Its metatable routes reads and writes
                        // through the functions registered for __index and __newindex.
                        LTable template = new LTable();
                        LTable mt = new LTable();
                        template.hashSet(new LString("Name"), listKey);
                        template.hashSet(new LString("Key"), name + "." + listKey);
                        SysBinding.setFunction(mt, sys, "__index", 119);
                        SysBinding.setFunction(mt, sys, "__newindex", 123);
                        template.luaSetMetatable(mt);
                        // The cast requires each map value to be a table; the table's array part
                        // lists the column paths.
                        LTable columns = (LTable)map.hashValues[i];

                        foreach (LValue col in columns.array)
                        {
                            if (col is LString)
                            {
                                // Each column must have the form element.property with exactly one
                                // dot. "title" throws NotImplementedException, and "a.b.c" splits
                                // into three parts and throws.
                                string path = ((LString)col).toNativeString();
                                int propi = path.IndexOf(".");
                                if (propi < 0)
                                {
                                    throw new NotImplementedException("primary property not implemented!");
                                }
                                else
                                {
                                    string[] vals = path.Split(new char[] { '.' });
                                    if (vals.Length != 2)
                                    {
                                        throw new Exception("expecting element.property");
                                    }
                                    else
                                    {
                                        // For column "row.label" under list key "items" of element
                                        // "menu", this builds a table with Name "row" and Key
                                        // "menu.items.row", stored in the template under "row".
                                        // The property part after the dot is not kept.
                                        LTable key = new LTable();
                                        LTable kmt = new LTable();
                                        key.hashSet(new LString("Name"), vals[0]);
                                        key.hashSet(new LString("Key"), name + "." + listKey + "." + vals[0]);
                                        SysBinding.setFunction(kmt, sys, "__index", 119);
                                        SysBinding.setFunction(kmt, sys, "__newindex", 123);
                                        key.luaSetMetatable(kmt);
                                        template.hashSet(new LString(vals[0]), key);
                                    }
                                }
                            }
                            else
                            {
                                throw new Exception("template item is not a string!");
                            }
                        }
                        // These writes run inside the loop, once for each list key, so uiinfo
                        // gains one template per key.
                        uiinfo.hashSet(new LString(listKey), template);
                        uiinfo.hashSet(new LString("Type"), "Table");
                        // The map is stored under "<name>.template", replacing any earlier entry.
                        uiElements[name + ".template"] = map;
                    }
                }
            }
            else if (action == "onclick")
            {
                string key = null;
                // The handler key is the info table's "Key" when present, as on tables built by
                // the map branch, and otherwise the name. This gives keys such as
                // "menu.items.row.onclick".
                key = (string)uiinfo.hashGet(new LString("Key"));
                if (key == null)
                {
                    key = name;
                }

                key += ".onclick";
                // Assigning nil unregisters the handler; a function replaces any earlier handler
                // for this key.
                if (!vm.isnil(3))
                {
                    LFunction cbf = vm.checkfunction(3);
                    vm.poplvalue();
                    SysBinding.ActionHandlers.Remove(key);
                    SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(key, cbf));
                }
                else
                {
                    SysBinding.ActionHandlers.Remove(key);
                }
            }
            else if (action == "position")
            {
                int newpos = vm.checkint(3);
                vm.poplvalue();

                object[] vals = { name, newpos };
                SysBinding.SetPositionDelegate setpos = dorledex.MainPageImpl.Instance.setElementPosition;
                Deployment.Current.Dispatcher.BeginInvoke(setpos, vals);
            }
            else if (action == "onstarted")
            {
                // This and the media events below follow one pattern: a function is required and
                // replaces any handler stored under "<name>.<event>". Unlike onclick, they always
                // key by name and have no nil branch for removal.
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".onstarted";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "onstopped")
            {
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".onstopped";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "oncompleted")
            {
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".oncompleted";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "onclosed")
            {
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".onclosed";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "onerror")
            {
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".onerror";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "onbuffering")
            {
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".onbuffering";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "onplaying")
            {
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".onplaying";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "onpreempted")
            {
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".onpreempted";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "onresumable")
            {
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".onresumable";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "onprogress")
            {
                LFunction evf = vm.checkfunction(3);
                vm.poplvalue();
                string evk = name + ".onprogress";
                SysBinding.ActionHandlers.Remove(evk);
                SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(evk, evf));
            }
            else if (action == "onselect")
            {
                string key = null;
                key = (string)uiinfo.hashGet(new LString("Key"));
                if (key == null)
                {
                    key = name;
                }

                key += ".onselect";
                // Same rule as onclick: nil removes the handler, and a function replaces it under
                // the "Key"-or-name key.
                if (!vm.isnil(3))
                {
                    LFunction cbf = vm.checkfunction(3);
                    vm.poplvalue();
                    SysBinding.ActionHandlers.Remove(key);
                    SysBinding.ActionHandlers.Add(new KeyValuePair<string, LFunction>(key, cbf));
                }
                else
                {
                    SysBinding.ActionHandlers.Remove(key);
                }
            }
            else if (action == "transition")
            {
                // Removal and Add both use "Key" when set, otherwise the name.
                string nkey = (string)uiinfo.hashGet(new LString("Key"));
                if (nkey == null)
                {
                    nkey = name;
                }
                SysBinding.Transitions.Remove(nkey);

                // The old entry is removed first, so assigning nil clears the transition and a
                // string replaces it.
                if (!vm.isnil(3))
                {
                    string val = vm.checkstring(3);
                    vm.poplvalue();
                    SysBinding.Transitions.Add(new KeyValuePair<string, string>(nkey, val));
                }
            }
            else if (action == "state")
            {

                // The state string is passed unchanged; its meaning is decided by the main page's
                // setPlaybackState.
                string v = vm.checkstring(3);
                vm.poplvalue();
                object[] vals = { name, v };
                SysBinding.SetElementPlaybackStateDelegate state = dorledex.MainPageImpl.Instance.setPlaybackState;
                Deployment.Current.Dispatcher.BeginInvoke(state, vals);
            }
            else if (action == "license")
            {
                // A nil license is ignored and nothing is queued.
                if (!vm.isnil(3))
                {
                    LString licenseData = vm.checklstring(3);
                    // The Lua string's raw bytes are taken from its backing array at its offset
                    // and length, then Base64 encoded, so binary license data reaches the setter
                    // as text.
                    string v = System.Convert.ToBase64String(licenseData.m_bytes, licenseData.m_offset, licenseData.m_length);
                    vm.poplvalue();
                    object[] vals = { name, v };
                    SysBinding.SetLicenseDelegate license = dorledex.MainPageImpl.Instance.setLicense;
                    Deployment.Current.Dispatcher.BeginInvoke(license, vals);
                }
            }
            else if (action == "policy")
            {
                LTable policyJSON = vm.checktable(3);
                if (policyJSON != null)
                {
                    // The Lua table is serialised with Elranex_Json.Encode and handed to the page
                    // as JSON text.
                    string policy = Elranex_Json.Encode(policyJSON).ToString();
                    object[] vals = { name, policy };
                    SysBinding.SetPolicyDelegate policyfunc = dorledex.MainPageImpl.Instance.setPolicy;
                    Deployment.Current.Dispatcher.BeginInvoke(policyfunc, vals);
                }
            }
            else if (action == "url")
            {
                string url = null;
                // Nil passes a null URL to the setter rather than skipping the call; the alt
                // branch below does the same.
                if (!vm.isnil(3))
                {
                    url = vm.checkstring(3);
                    vm.poplvalue();
                }
                object[] url_vals = { name, url };
                SysBinding.SetElementUrlDelegate url_func = dorledex.MainPageImpl.Instance.setElementUrl;
                Deployment.Current.Dispatcher.BeginInvoke(url_func, url_vals);
            }
            else if (action == "alt")
            {
                string alt = null;
                if (!vm.isnil(3))
                {
                    alt = vm.checkstring(3);
                    vm.poplvalue();
                }
                object[] vals = { name, alt };
                SysBinding.SetImageAltDelegate alt_func = dorledex.MainPageImpl.Instance.setImageAlt;
                Deployment.Current.Dispatcher.BeginInvoke(alt_func, vals);
            }
            else if (action == "time")
            {
                // The time is written straight to the media playback object's MediaTime on the UI
                // thread, without going through the main page.
                int t = vm.checkint(3);
                Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    sys.media.getPlaybackImpl().MediaTime = t;
                });
            }


            // Two more values are popped before returning; branches that read value 3 pop it
            // themselves first.
            vm.poplvalue();
            vm.poplvalue();
            return 0;
        }
    }
}
