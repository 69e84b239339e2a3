/*
 * Answers Lua reads of fields on UI element tables: with the element table and a key on the Lua
 * stack, it pushes a value read from the live UI, pushes nothing, or pushes a child table. Reads
 * of UI state run on the UI dispatcher while the calling thread blocks on MainPageImpl's
 * uiAccessCompleteEvent. Every such case shares that one event, so each case resets it,
 * dispatches, and waits, in that order. Unknown keys become child element tables, cached either on
 * the parent table or in the shared uiElements dictionary.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using com.prirovel.client.luaj.vm;
using com.prirovel.client.luaj.ast;
using System.Windows.Input;
using org.luaj.vm;
using com.prirovel.client.android;
using dorledex;
using com.prirovel.client.android.config;

namespace com.prirovel.client.luaj.SysBindingUI
{
    public static class Sys_UI_Load_Index
    {
        /// <summary>
        /// Returns how many results it pushed: 1 after pushing a value, 0 for keys that yield
        /// nothing. The element table must be argument 1 and the key argument 2, or checktable and
        /// checkstring reject the call.
        /// </summary>
        public static int UILoadIndex(LuaState vm,
            com.prirovel.client.sys.Sys sys,
            IDictionary<string, LTable> uiElements)
        {
            //index(table, key)
            LTable uiElement = vm.checktable(1);
            string key = vm.checkstring(2);
            string uiElementName = (string)uiElement.hashGet(new LString("Name"));
            // Both arguments are popped before any result is pushed, so the result sits alone on
            // top of the stack. x is then reused to hold that result.
            var x = vm.poplvalue();  // removed key table
            var y = vm.poplvalue();  // removed asked-for function
            switch (key)
            {
                // Keys answered with return 0 push no value, so the Lua read yields nil.
                case "visible":
                    return 0;
                case "transition":
                    return 0;
                case "text":
                    {
                        // Reset must come before BeginInvoke, or a signal left over from an
                        // earlier read could end WaitOne before text is filled in.
                        MainPageImpl.Instance.uiAccessCompleteEvent.Reset();
                        string text = "";

                        // A stored Element reference is used directly; without one, the element is
                        // looked up by its Name.
                        UIElement element = (UIElement)uiElement.hashGet(new LString("Element"));
                        if (element != null)
                        {
                            // The lambda captures text, so the value written through out on the UI
                            // thread is what this thread reads after the wait.
                            Deployment.Current.Dispatcher.BeginInvoke(() => MainPageImpl.Instance.getElementText(element, out text));
                        }
                        else
                        {
                            Deployment.Current.Dispatcher.BeginInvoke(() => MainPageImpl.Instance.getElementText(uiElementName, out text));
                        }

                        // Nothing in this case sets the event, so the wait ends only if
                        // getElementText signals it.
                        MainPageImpl.Instance.uiAccessCompleteEvent.WaitOne();
                        x = new LString(text);
                    }
                    vm.pushlvalue(x);
                    return 1;

                case "placeholdertext":
                    return 0;

                case "label":
				return 0;

                case "url":
                    return 0;
 
                case "labels":
                    return 0;
                case "urls":
                    return 0;
                case "selected":
                    return 0;

                case "alt_text":
                    return 0;
                case "checked":
                    {
                        MainPageImpl.Instance.uiAccessCompleteEvent.Reset();
                        bool Checked = false;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            MainPageImpl.Instance.getElementChecked(uiElementName, out Checked);
                        });
                        MainPageImpl.Instance.uiAccessCompleteEvent.WaitOne();
                        // The captured bool becomes a Lua boolean, which stays false if the UI
                        // call never assigns it.
                        x = Checked ? LBoolean.TRUE : LBoolean.FALSE;
                    }
                    vm.pushlvalue(x);
                    return 1;
                case "animate":
                    return 0;
                case "position":
                    {
                        MainPageImpl.Instance.uiAccessCompleteEvent.Reset();
                        int position = 0;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            MainPageImpl.Instance.getElementPosition(uiElementName, out position);
                        });
                        MainPageImpl.Instance.uiAccessCompleteEvent.WaitOne();
                        x = LInteger.valueOf(position);
                    }
                    vm.pushlvalue(x);
                    return 1;
                case "maxvalue":
                    {
                        MainPageImpl.Instance.uiAccessCompleteEvent.Reset();
                        int max = 0;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            // The flag picks the bound: false asks for the maximum here, and true
                            // in minvalue asks for the minimum.
                            MainPageImpl.Instance.getElementMinMax(uiElementName, out max, false);
                        });
                        MainPageImpl.Instance.uiAccessCompleteEvent.WaitOne();

                        x = LInteger.valueOf(max);
                    }
                    vm.pushlvalue(x);
                    return 1;
                case "minvalue":
                    {
                        MainPageImpl.Instance.uiAccessCompleteEvent.Reset();
                        int min = 0;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            MainPageImpl.Instance.getElementMinMax(uiElementName, out min, true);
                        });
                        MainPageImpl.Instance.uiAccessCompleteEvent.WaitOne();

                        x = LInteger.valueOf(min);
                    }
                    vm.pushlvalue(x);
                    return 1;
                case "data":
                    return 0;
                case "apn":
                    return 0;
                case "buffer":
                    return 0;
                case "license":
                    return 0;
                case "policy":
                    return 0;
                case "time":
                    {
                        MainPageImpl.Instance.uiAccessCompleteEvent.Reset();
                        int time = -1;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            // This lambda reads the playback position and then sets the event
                            // itself, so the wait does not rely on another method.
                            time = sys.media.getPlaybackImpl().MediaTime;
                            MainPageImpl.Instance.uiAccessCompleteEvent.Set();
                        });
                        MainPageImpl.Instance.uiAccessCompleteEvent.WaitOne();
                        x = LInteger.valueOf(time);
                    }
                    vm.pushlvalue(x);
                    return 1;
                case "duration":
                    {
                        MainPageImpl.Instance.uiAccessCompleteEvent.Reset();
                        int duration = -1;
                        Deployment.Current.Dispatcher.BeginInvoke(() =>
                        {
                            duration = sys.media.getPlaybackImpl().Duration;
                            MainPageImpl.Instance.uiAccessCompleteEvent.Set();
                        });
                        MainPageImpl.Instance.uiAccessCompleteEvent.WaitOne();
                        x = LInteger.valueOf(duration);
                    }
                    vm.pushlvalue(x);
                    return 1;
                case "state":
                    return 0;
                case "netif":
                    return 0;
                case "tvout":
                    return 0;
                case "fullscreen":
 
                    return 0;
                default:
                    LTable entry;
                    // Any other key is taken as the name of a child element. An existing table in
                    // uiElements is reused, so repeated reads return the same table.
                    if (uiElements.Keys.Contains(key))
                    {
                        uiElements.TryGetValue(key, out entry);
                    }
                    else
                    {
                        // A new child gets Name equal to the key and a metatable whose __index and
                        // __newindex are the SysBinding functions registered as 119 and 123.
                        entry = new LTable();
                        LTable mt = new LTable();
                        string type = (string)uiElement.hashGet(new LString("Type"));


                        /* Table Element */
                        entry.hashSet(new LString("Name"), key);
                        SysBinding.setFunction(mt, sys, "__index", 119);
                        SysBinding.setFunction(mt, sys, "__newindex", 123);
                        entry.luaSetMetatable(mt);

                        if (type == "Table")
                        {
                            uiElement.hashSet(new LString(key), entry);
                            // Children of a Table element are stored on the parent table and are
                            // not added to uiElements. They get a dotted Key: for parent List and
                            // key row, Key is List.default.row.
                            entry.hashSet(new LString("Key"), uiElementName + ".default." + key);
                        }
                        else
                        {
                            // Other children go into the shared uiElements dictionary. Removing
                            // the key first keeps Add from throwing on a duplicate.
                            uiElements.Remove(key);
                            uiElements.Add(new KeyValuePair<string, LTable>(key, entry));
                        }
                    }
                    vm.pushlvalue(entry);
                    return 1;
            }
        }
    }
}
