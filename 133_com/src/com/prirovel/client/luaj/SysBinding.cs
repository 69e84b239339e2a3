/*
 * Exposes the host Sys services to Lua scripts. install fills the global table with library tables
 * such as device, event, schedule, paint, aio, cache, media, util, lua and store. Each function
 * entry in those tables is a SysBinding carrying one integer opcode, and invoke switches on that
 * opcode to run the native operation. Static state joins the Lua side to the UI side: uiElements
 * holds named proxy tables, actionHandlers maps "name.action" keys to Lua functions, and
 * myLuaState/mySys are captured by selectdata so that the static fire* methods can queue handlers
 * on the Sys scheduler. install also sets the metatables later attached to sockets, tasks and
 * playback objects, so it must run before any opcode that returns those. Work on UI objects or the
 * media element goes through UiInvoker, either waiting for the result (callOnUiThread) or queued
 * without waiting (queueOnUiThread).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Media;
using System.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Notification;
using Microsoft.Phone.Scheduler;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using org.luaj.vm;
using System.Device.Location;
using Microsoft.Phone.Info;
using System.Collections;
using com.prirovel.client.sys;
using com.prirovel.client.sys.evnt;
using System.Globalization;
using winphone_csi_lib.com.prirovel.client.sys.util;
using System.Windows.Controls;
using System.IO.IsolatedStorage;
using com.prirovel.client.sys.media;
using com.prirovel.client.sys.task;
using winphone_csi_lib.com.prirovel.client.sys.media;
using dorledex;
using System.Windows.Threading;

namespace com.prirovel.client.luaj
{
    /// <summary>
    /// Lua Bindings for the Sys class.
    /// </summary>
    public sealed class SysBinding : LFunction
    {

        /// <summary>
        /// Registry of Lua tables keyed by name. getData reads the senderName + ".data" entry and
        /// getTemplates reads the ".template" entry, selectdata replaces the "device_btn_back"
        /// entry, and opcodes 119 and 123 pass the whole dictionary to the UI index handlers.
        /// Because it is static, every SysBinding instance and every Lua state share it.
        /// </summary>
        private static IDictionary<string, LTable> uiElements = new System.Collections.Generic.Dictionary<string, LTable>();
        /// <summary>
        /// Static transition map. The Transitions property hands out this same dictionary instance,
        /// so changes made through the property are seen by every reader.
        /// </summary>
        private static IDictionary<string, string> transitions = new System.Collections.Generic.Dictionary<string, string>();


        public delegate void SetPositionDelegate(string name, int pos);
        public delegate void LoadDataDelegate(string name);
        public delegate void SetLicenseDelegate(string name, string license);
        public delegate void SetElementUrlDelegate(string name, string url);
        public delegate void SetElementPlaybackUrlDelegate(string name, string url);
        public delegate void SetElementPlaybackStateDelegate(string name, string state);
        public delegate void SetElementTextDelegate(string name, string value);
        public delegate void SetElementTextDelegate2(UIElement element, string value);
        public delegate void SetElementVisibleDelegate(string name, bool visible, string transition);
        public delegate void SetElementVisibleDelegate2(UIElement element, bool visible, string transition);
        public delegate void SetImageAltDelegate(string name, string alt);
        public delegate void ShowPageDelegate(string name, int transition);
        public delegate void SetPolicyDelegate(string name, string JSON_policy);

        /// <summary>
        /// crc32 (opcode 64) XORs the caller's initial value with this constant. When the initial
        /// value is omitted (0), the checksum therefore starts from all ones.
        /// </summary>
        public const uint CRC32_INIT = 0xFFFFFFFF;

        /// <summary>
        /// Debug flag for extra logging.
        /// </summary>
        private bool DEBUG;        
        /// <summary>
        /// Both counters are only incremented, together, by paint.setroot (opcode 10).
        /// paint.counter (opcode 28) reports them in the order complete, then started. Being
        /// static, they count setroot calls across all bindings.
        /// </summary>
        private static int paintOpsCompleteCounter = 0;
        private static int paintOpsStartedCounter = 0;
        

        // These globals are set on LuaState installation in case we need to refer back to them.
        public static LTable AIO_METATABLE;
        /// <summary>
        /// Each metatable below is null until install assigns it. Userdata returned by media.player
        /// carries MEDIA_METATABLE, sockets from pushSocket carry AIO_METATABLE and tasks from
        /// pushTask carry SCHEDULE_METATABLE. A method call on such an object therefore resolves to
        /// the library function of that name, with the object as the first argument.
        /// </summary>
        public static LTable MEDIA_METATABLE;
        public static LTable PAINT_METATABLE;
        public static LTable FONT_METATABLE;
        public static LTable SCHEDULE_METATABLE;
        public static IDictionary<string, string> Transitions { get { return transitions; } }


        /// <summary>
        /// Maps keys built as element name + "." + action (for example "device_btn_back.onclick" or
        /// "&lt;name&gt;.onerror") to Lua functions. Every fire* method and OnBackKeyPress does one
        /// TryGetValue on this map and returns false when the key is absent, queuing nothing.
        /// </summary>
        private static IDictionary<string, LFunction> actionHandlers = new System.Collections.Generic.Dictionary<string, LFunction>();


        /// <summary>
        /// Set by selectdata (opcode 118). The fire* methods queue handlers on mySys.schedule with
        /// myLuaState, so selectdata must have run in the script before any registered handler can
        /// be fired.
        /// </summary>
        private static LuaState myLuaState = null;
        private static com.prirovel.client.sys.Sys mySys = null;



        /// <summary>
        /// Generate a list of all the uiElements that have a given name
        /// </summary>
        /// <param name="senderName"></param>
        /// <returns></returns>
        public static System.Collections.Generic.ICollection<LTable> getData(string senderName)
        {
            // Returns an empty list rather than null when no data entry exists, so callers can
            // iterate over the result without checking.
            ICollection<LTable> data = new System.Collections.Generic.List<LTable>();

            LTable dataTable;
            // Data rows are stored under the sender name plus ".data"; for a sender named "list1"
            // the lookup key is "list1.data".
            bool found = uiElements.TryGetValue(senderName + ".data", out dataTable);

            // A basic data entry.
            if (found) {
                // Only integer keys are taken, so named fields of the data table are skipped. Each
                // integer key's value is cast to LTable, so every numbered slot must hold a table,
                // or the cast throws.
                foreach (LValue key in dataTable.Keys) {
                    if (key is LInteger) {
                        data.Add((LTable)dataTable.getValu(key.toNativeInt()));
                    }
                }
            }

            return data;
        }


        /// <summary>
        /// Collects the string-keyed table entries of a sender's template table as name/table
        /// pairs. When no template is registered, it falls back to the sender's data table.
        /// </summary>
        public static System.Collections.Generic.ICollection<KeyValuePair<string, LTable>> getTemplates(string senderName)
        {
            ICollection<KeyValuePair<string, LTable>> data = new System.Collections.Generic.List<KeyValuePair<string, LTable>>();

            LTable dataTable;

            // The template entry wins, and ".data" is consulted only when there is no ".template"
            // entry. For sender "list1" the lookups are "list1.template", then "list1.data".
            bool found = uiElements.TryGetValue(senderName + ".template", out dataTable);
            if (!found) {
                found = uiElements.TryGetValue(senderName + ".data", out dataTable);
            }

            if (found) {
                // Walks the table's hash part directly through the parallel hashKeys/hashValues
                // arrays. Unused slots hold null and are skipped, as are values that are not
                // tables.
                for (int i = 0; i < dataTable.hashKeys.Length; ++i) {
                    object obj = dataTable.hashValues[i];
                    if (obj != null && obj is LTable) {
                        // Each key is converted with toNativeString, so the result pairs a
                        // template name with its Lua table.
                        data.Add(new KeyValuePair<string, LTable>(dataTable.hashKeys[i].toNativeString(), (LTable)obj));
                    }
                }
            }

            return data;
        }


        /// <summary>
        /// Returns a list of registered action handlers
        /// </summary>
        public static IDictionary<string, LFunction> ActionHandlers { get { return actionHandlers; } }

        /// <summary>
        /// Tell the wrapper to fire off an action so the script above can finish moving around.
        /// </summary>
        /// <param name="senderName"></param>
        /// <param name="action"></param>
        public static bool fireAction(string senderName, string action)
        {
            // Handler keys join the sender name and the action with a dot; sender "btnOk" and
            // action "onclick" give "btnOk.onclick".
            string key = senderName + "." + action;
            LFunction function;
            bool success = actionHandlers.TryGetValue(key, out function);
            if (success) {
                // The handler is not run here but queued on the Sys scheduler with no arguments. A
                // true result only means a handler was found and queued, not that it has run.
                mySys.schedule.queue(new ClosureCallback(myLuaState, function));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tell the wrapper to fire off an action so the script above can finish moving around.
        /// </summary>
        /// <param name="senderName"></param>
        /// <param name="action"></param>
        public static bool fireAction(string senderName, string action, LTable rowProxy)
        {
            string key = senderName + "." + action;
            LFunction function;

            // Since we're passing back data, we have to make sure that it can be operated on once it returns back to the 
            // lua script.  We had to create the data connectors with .data before generating them here through the 
            // selectdata(...) function. the data done in in lua has the proper data connectors, but regeneraing data
            // here will not.

            for (int j = 0; j < rowProxy.hashKeys.Length; ++j) {
                // Each UIElement value in the row's hash part is replaced in place by a proxy
                // table holding Name and Element. The proxy's metatable sends reads to opcode 119
                // and writes to opcode 123, the same wrapping selectdata gives the back-button
                // entry. The caller's rowProxy is changed even when no handler turns out to be
                // registered.
                object value = rowProxy.hashValues[j];
                if (value != null && value is UIElement) {
                    LTable userdataTable = new LTable();
                    LTable metatable = new LTable();

                    // The cast to FrameworkElement means every UIElement placed in a row must be a
                    // FrameworkElement, because its Name is read.
                    userdataTable.hashSet(new LString("Name"), ((FrameworkElement)value).Name);
                    userdataTable.hashSet(new LString("Element"), value);

                    SysBinding.setFunction(metatable, mySys, "__index", 119);
                    SysBinding.setFunction(metatable, mySys, "__newindex", 123);

                    userdataTable.luaSetMetatable(metatable);

                    // Now reassign it to the proxy table.
                    rowProxy.hashValues[j] = userdataTable;
                }
            }


            // The lookup comes after the wrapping loop, so the row is converted whether or not the
            // action has a handler.
            bool success = actionHandlers.TryGetValue(key, out function);
            if (success) {
                // The whole row table is passed as the single argument of the Lua handler.
                mySys.schedule.queue(new ClosureCallback(myLuaState, function), rowProxy);
                return true;
            }
            return false;
        }


        /// <summary>
        /// Tell the wrapper to fire off an action so the script above can finish moving around.
        /// </summary>
        /// <param name="senderName"></param>
        /// <param name="action"></param>
        public static bool fireAction(string senderName, string action, Int32 intArg1)
        {
            string key = senderName + "." + action;
            LFunction function;

            bool success = actionHandlers.TryGetValue(key, out function);
            if (success) {
                // The integer is wrapped as an LInteger so the Lua handler receives a Lua number.
                mySys.schedule.queue(new ClosureCallback(myLuaState, function), LInteger.valueOf(intArg1));
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the media cahnges playback state, we need to notify the things up the chain.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        public static bool fireMediaCallback(string name, int status)
        {
            string key = null;
            object[] parms = null;

            // Status codes other than those listed, for example 6 or 7, leave key null, and the
            // method returns false without any lookup.
            switch (status) {
                case 1: // started
                    key = name + ".onstarted";
                    break;
                case 2: // stopped
                    key = name + ".onstopped";
                    break;
                case 5: // completed
                    key = name + ".oncompleted";
                    break;
                case 0: // closed
                    key = name + ".onclosed";
                    break;
                case -1: // error
                    // Only the error status queues with an argument array, and its two slots are
                    // left null. Every other status queues with parms still null.
                    parms = new object[2];
                    key = name + ".onerror";
                    break;
                case 3: // buffering
                    key = name + ".onbuffering";
                    break;
                case 4: // playing
                    key = name + ".onplaying";
                    break;
                case 8: // preempted
                    key = name + ".onpreempted";
                    break;
                case 9: // resumable
                    key = name + ".onresumable";
                    break;
            }

            if (key == null) return false;
            LFunction function;

            bool success = actionHandlers.TryGetValue(key, out function);
            if (success) {
                mySys.schedule.queue(new ClosureCallback(myLuaState, function), parms);
                return true;
            }
            return false;
        }

        /// <summary>
        /// When the media encounters an error.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="message"></param>
        /// <returns></returns>
        public static bool fireOnErrorCallback(string name, string message)
        {
            // Uses the same "<name>.onerror" key as the error status in fireMediaCallback, so one
            // Lua handler receives either the message string queued here or the arguments queued
            // there.
            string key = name + ".onerror";
            LFunction function;

            bool success = actionHandlers.TryGetValue(key, out function);
            if (success) {
                mySys.schedule.queue(new ClosureCallback(myLuaState, function), new LString(message));
                return true;
            }
            return false;
        }


        public static bool fireOnProgressCallback(string name, int percent)
        {
            // Progress goes to "<name>.onprogress" with the percentage as a single LInteger
            // argument; for example, 40 arrives in Lua as the number 40.
            string key = name + ".onprogress";
            LFunction function;

            bool success = actionHandlers.TryGetValue(key, out function);
            if (success) {
                mySys.schedule.queue(new ClosureCallback(myLuaState, function), LInteger.valueOf(percent));
                return true;
            }
            return false;
        }


        /// <summary>
        /// Key mapping table
        /// </summary>
        public static readonly LTable KEYMAP = new LTable();
        

        /// <summary>
        /// Add an entry to the key map table
        /// </summary>
        public static void addKeyMapEntry(int rawkey, int key)
        {
            // put replaces any existing mapping for the same raw key. Because install publishes
            // this same table as device.keymap, entries added after install are visible to
            // scripts; for example, addKeyMapEntry(38, -1) makes device.keymap[38] read -1.
            KEYMAP.put(rawkey, LInteger.valueOf(key));
        }

        /// <summary>
        /// Each Lua-callable entry is a new SysBinding bound to one opcode. The name is kept for
        /// the error text built in invoke and for toString. Registering several names with one
        /// opcode, as with 109, makes them behave identically.
        /// </summary>
        public static void setFunction(LTable table, com.prirovel.client.sys.Sys sys, string name, int opcode)
        {
            table.put(name, new SysBinding(sys, name, opcode));
        }

        public static void setOverridableProperty(LTable table, string name, string defvalue)
        {
            // A platform property named "x-prirovel-<name>" overrides the device value. If both
            // are null, the key is left out of the table entirely.
            string s = Platform.Instance.getProperty("x-prirovel-" + name);
            // The platform property wins whenever it is non-null; the device value is used only
            // when the property is absent. For name "hardware" with no "x-prirovel-hardware"
            // property, device.hardware holds sys.device.Hardware.
            string val = s != null ? s : defvalue;
            if (val != null) {
                table.put(name, LString.valueOf(val));
            }
        }

        /// <summary>
        /// Builds a metatable whose __index is the given library table. Userdata carrying it
        /// resolves method names through that table, so s:write(data) on a socket calls
        /// aio.write(s, data).
        /// </summary>
        private static LTable newMetatable(LTable f)
        {
            LTable metatable = new LTable();
            metatable.put(TM_INDEX, f);
            return metatable;
        }

        private static Dictionary<string, int> deviceIdKeys = new Dictionary<string, int>();


        /// <summary>
        /// Lua functions behind device.screen, dispatched on id. Id 1 answers __index reads of
        /// width and height, id 2 stores a root paint op and id 3 applies a configuration table
        /// through Screen.configure.
        /// </summary>
        private class ScreenBinding : LFunction
        {
            internal com.prirovel.client.sys.Screen screen;
            int id;

            public ScreenBinding(com.prirovel.client.sys.Screen screen, int id)
            {
                this.screen = screen;
                this.id = id;
            }

            public override int invoke(LuaState vm)
            {
                switch (id)
                {
                    case 1: // __index                    
                        // Argument 1 is the screen table and argument 2 the key being read. Keys
                        // other than width and height return no values, which Lua reads as nil.
                        string name = vm.tostring(2);
                        if ("width".Equals(name))
                        {
                            int width = 0;
                            // The value assigned inside the delegate is pushed right after the
                            // call, so this depends on callOnUiThread having run the delegate
                            // before it returns. The size is the ActualWidth/ActualHeight of the
                            // root frame's current page, truncated to int.
                            UiInvoker.callOnUiThread(new UICallDelegate((Object[] a) =>
                            {
                                width = (int)((PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content).ActualWidth;
                                return null;
                            }));
                            vm.pushinteger(width);
                            return 1;
                        }
                        if ("height".Equals(name))
                        {
                            int height = 0;
                            UiInvoker.callOnUiThread(new UICallDelegate((Object[] a) =>
                            {
                                height = (int)((PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content).ActualHeight;
                                return null;
                            }));                            
                            vm.pushinteger(height);
                            return 1;
                        }

                        return 0;

                    case 2: // setroot      
                        // Kept alongside paint.setroot; this converts argument 1 to a paint op and
                        // stores it directly on the Screen.
                        screen.Root = PaintOpFuncs.toPaintOp(vm, 1);
                        return 0;

                    case 3: // config 
                        LTable table = vm.checktable(1);
                        // A nil second argument configures without a root paint op.
                        PaintOp root = (vm.isnil(2) ? null : PaintOpFuncs.toPaintOp(vm, 2));
                        // mask collects the accepted mode and orientation codes with bitwise OR.
                        // For example, { mode = 8, orientation = 2 } gives 8 | 2 = 10, which is
                        // then passed to Screen.configure.
                        int mask = 0;
                        
                        LValue k = LNil.NIL;
                        // next places the current key at stack index -2 and its value at -1. k is
                        // re-read each round so the following next call continues from that key.
                        while (table.next(vm, k, false))
                        {
                            bool used = false;
                            k = vm.topointer(-2);
                            string key = k.toNativeString();                                

                            if ("mode".Equals(key)) {
                                // A missing or non-integer mode reads as -1, matches no case, and
                                // so leads to the unknown-option error below.
                                int mode = vm.optint(-1, -1);
                                switch (mode) {
                                    case 4: // normal
                                    case 8: // full
                                        mask |= mode;
                                        used = true;
                                        UiInvoker.queueOnUiThread(new UIQueueDelegate((Object[] a) =>
                                        {
                                            // The fullscreen change is queued on the UI thread
                                            // without waiting, so it may take effect after
                                            // configure has already returned.
                                            SysOrientation.getOrientation().SetFullscreen(mode == 8 ? true : false);
                                        }));

                                        break;
                                }
                            } else if ("orientation".Equals(key)) {
                                int orient = vm.optint(-1, -1);
                                switch (orient) {
                                    case 3: // auto
                                    case 1: // landscape
                                    case 2: // portrait
                                        mask |= orient;
                                        used = true;
                                        // Code 3 keeps the default PortraitOrLandscape, and codes
                                        // 1 and 2 narrow it to Landscape or Portrait.
                                        SupportedPageOrientation orientation = SupportedPageOrientation.PortraitOrLandscape;
                                        if (orient == 1)
                                        {
                                            orientation = SupportedPageOrientation.Landscape;
                                        }
                                        if (orient == 2)
                                        {
                                            orientation = SupportedPageOrientation.Portrait;
                                        }

                                        UiInvoker.queueOnUiThread(new UIQueueDelegate((Object[] a) =>
                                        {
                                            SysOrientation.getOrientation().SetOrientation(orientation);
                                        }));

                                        
                                        break;
                                }
                            }

                            // The first unrecognised key or value stops the call before configure
                            // runs and returns false with a message. UI changes already queued for
                            // earlier accepted options are not undone.
                            if (!used) {
                                vm.pushboolean(false);
                                vm.pushstring("unknown config option: " + key);
                                return 2;
                            }
                        }
                        // Only a result of 0 returns a single true. The results -1, -2 and -3 map
                        // to specific messages and any other value to "unknown error"; each of
                        // these returns false plus the message.
                        switch (screen.configure(mask, root))
                        {
                            case 0:
                                vm.pushboolean(true);
                                return 1;
                            case -1:
                                vm.pushboolean(false);
                                vm.pushstring("not implemented");
                                break;
                            case -2:
                                vm.pushboolean(false);
                                vm.pushstring("not implemented: orientation");
                                break;
                            case -3:
                                vm.pushboolean(false);
                                vm.pushstring("not implemented: mode");
                                break;
                            default:
                                vm.pushboolean(false);
                                vm.pushstring("unknown error");
                                break;
                        }
                        return 2;

                    default:
                        return 0;
                }
            }
        }


        // ======================================================================
        // Public API
        // ======================================================================


        public static void sendForegroundEvent()
        {
            
        }

        public static void sendBackgroundEvent()
        {
           
        }

        /// <summary>
        /// Returns true only when a Lua function is registered under "device_btn_back.onclick",
        /// after queuing it with no arguments; otherwise it returns false and queues nothing.
        /// </summary>
        public static bool OnBackKeyPress()
        {
            LFunction function;
            bool success = actionHandlers.TryGetValue("device_btn_back.onclick", out function);
            if (success)
            {
                mySys.schedule.queue(new ClosureCallback(myLuaState, function));
                return true;
            }
            return false;
        }
        
        
        // ======================================================================
        // Implementation
        // ======================================================================

        /// <summary>
        /// Install the library as table "sys" in the globals.
        /// </summary>
        /// <param name="sys"></param>
        public static void install(LuaState state, com.prirovel.client.sys.Sys sys)
        {
            // Every library table is written into this state's globals. install also fills the
            // static metatables used by pushSocket, pushTask and media.player.
            LTable globals = state._G;

            // init and resource are placed directly in globals rather than inside a library table.
            setFunction(globals, sys, "init", 0);
            setFunction(globals, sys, "resource", 1);

            LTable store = new LTable();
            globals.put("store", store);
            // All store functions share opcode 109, which returns nil, so scripts can call them
            // but receive no data.
            setFunction(store, sys, "productinfo", 109);
            setFunction(store, sys, "purchase", 109);
            setFunction(store, sys, "close", 109);
            setFunction(store, sys, "restore", 109);

            LTable device = new LTable();
            globals.put("device", device); // lazy way to get this stuff into _G for ios
            // Each identification field goes through setOverridableProperty, so a platform
            // property "x-prirovel-<name>" replaces the device value. A field left null by both
            // sources does not appear in device.
            setOverridableProperty(device, "hardware", sys.device.Hardware);
            setOverridableProperty(device, "firmware", sys.device.Firmware);
            setOverridableProperty(device, "manufacturer", sys.device.Manufacturer);
            setOverridableProperty(device, "appid", sys.device.AppId);
            OperatingSystem osvers = Environment.OSVersion;
            // The platform string is the platform name, "/MKPlayer/", the OS version, a dot, and
            // the value from SysConstants.GET_PLATFORM_CHANGE, joined in that order.
            setOverridableProperty(device, "platform", Platform.Instance.Name + "/MKPlayer/" + osvers.Version + "." + SysConstants.GET_PLATFORM_CHANGE()  );
            setOverridableProperty(device, "sysapi", "3.6");
            setOverridableProperty(device, "vm", "Lua 5.1.4/mobilua 1.0");
            setOverridableProperty(device, "app", sys.device.AppName);
            
            LTable temp;

            // The device metatable sends reads of absent keys to opcode 132 and assignments to
            // absent keys to opcode 133. Fields already put into device are read directly and
            // never reach these handlers.
            temp = new LTable(0, 1);
            setFunction(temp, sys, "__index", 132);
            setFunction(temp, sys, "__newindex", 133);
            device.luaSetMetatable(temp);



            // screen
            LTable mt = new LTable();
            // screen resolves width and height on demand through ScreenBinding id 1. It is wrapped
            // in a one-element array, so scripts reach it as device.screen[1].
            mt.put(TM_INDEX, new ScreenBinding(sys.screen, 1));
                
            LTable screen = new LTable().luaSetMetatable(mt);                
            screen.put("setroot", new ScreenBinding(sys.screen, 2)); // deprecated; placed here for backwards-compatibility
            screen.put("config", new ScreenBinding(sys.screen, 3));
            LTable n = new LTable();
            n.put(1, screen);

            device.put("screen", n);

            
            // credentials                      

            temp = new LTable(0, 1);
            // credentials starts empty. Its __index (opcode 100) fetches the key as a protected
            // device value and stores a found value in the table, so each credential is fetched
            // from the device at most once.
            setFunction(temp, sys, "__index", 100);
            device.put("credentials", new LTable().luaSetMetatable(temp));


            // Publishes the shared KEYMAP instance rather than a copy, so later addKeyMapEntry
            // calls are visible to scripts.
            device.put("keymap", KEYMAP);
            setFunction(device, sys, "availmem", 97);
            setFunction(device, sys, "battery", 95);
            setFunction(device, sys, "getmode", 94);
            setFunction(device, sys, "haptic", 109);
            setFunction(device, sys, "hasclass", 90);
            setFunction(device, sys, "localize", 135);
            setFunction(device, sys, "network", 91);
            setFunction(device, sys, "promptuser", 92);
            setFunction(device, sys, "setmenus", 102); // setmenus(table, onSelected)            
            setFunction(device, sys, "showkeyboard", 93);
            setFunction(device, sys, "signallevel", 96);
            setFunction(device, sys, "totalmem", 98);
            setFunction(device, sys, "browser", 99);
            setFunction(device, sys, "vibrate", 101);
            setFunction(device, sys, "tvout", 109);

            // These values match what ScreenBinding config accepts: orientation 1, 2 or 3 and mode
            // 4 or 8.
            device.put("AUTO_ORIENTATION", 3);
            device.put("LANDSCAPE", 1);
            device.put("PORTRAIT", 2);

            device.put("SCREEN_NORMAL", 4);
            device.put("SCREEN_FULL", 8);

            device.put("MENU_SEPARATOR", 1);
            // MODE_AIRPLANE and MODE_SILENT are the type codes that getmode (opcode 94) checks
            // for.
            device.put("MODE_AIRPLANE", 2);
            device.put("MODE_SILENT", 3);
            // NETWORK_ACTIVE (1) is also the default for device.network; passing any other value,
            // such as NETWORK_ALL, includes inactive interfaces as well.
            device.put("NETWORK_ACTIVE", 1);
            device.put("NETWORK_ALL", 0);

            temp = new LTable(0, 1);
            // device.paths resolves keys through opcode 103, which stores a non-null path back
            // into this table, so later reads of the same key skip the device call.
            setFunction(temp, sys, "__index", 103);

            LTable paths = new LTable().luaSetMetatable(temp);                
            device.put("paths", paths);

            setFunction(device, sys, "gps", 104);
            setFunction(device, sys, "caps", 107);
            setFunction(device, sys, "upgrade", 105);
            setFunction(device, sys, "pushregister", 106);
            setFunction(device, sys, "pushenabled", 134);
            //torvabex - not supported
            LTable s = new LTable();
            // The torvabex menu functions map to opcode 109 and return nil.
            setFunction(s, sys, "addmenu", 109);
            setFunction(s, sys, "removemenu", 109);
            device.put("torvabex", s);



            // event
            LTable g = new LTable();
            globals.put("event", g);            
            // mainloop (opcode 2) returns at once with no values.
            setFunction(g, sys, "mainloop", 2);
            setFunction(g, sys, "isforeground", 29);
            setFunction(g, sys, "sethandler", 3);
            setFunction(g, sys, "post", 4);
            // Event codes compared against the code field of event tables passed to the sethandler
            // callback. post (opcode 4) accepts any integer code, not only these.
            g.put("KEY_PRESSED", 1);
            g.put("KEY_RELEASED", 2);
            g.put("POINTER_PRESSED", 3);
            g.put("POINTER_RELEASED", 4);
            g.put("POINTER_DRAGGED", 5);
            g.put("SD_INSERTED", 6);
            g.put("SD_REMOVED", 7);
            g.put("TOUCH_DOWN", 8);
            g.put("TOUCH_UP", 9);
            g.put("TOUCH_MOVE", 10);
            g.put("TVOUT", 37);
            g.put("GESTURE_SWIPE", 64);
            g.put("SCREEN_ADDED", 16);
            g.put("SCREEN_ENABLED", 17);
            g.put("SCREEN_DISABLED", 18);
            g.put("SCREEN_RESIZED", 19);
            g.put("ORIENTATION", 41);
            g.put("PUSH_REGISTER", 42);
            g.put("PUSH_RECEIVED", 38);
            g.put("APP_FOREGROUND", 33);
            g.put("APP_BACKGROUND", 32);
            g.put("OPEN_URL", 34);
            g.put("BATTERY", 35);
            g.put("NETWORK", 36);
            g.put("BLUETOOTH", 43);
            g.put("RETURN", 13);
            g.put("BACKSPACE", 8);
            g.put("CLEAR", 127);
            // Device keys use negative codes, while RETURN, BACKSPACE and CLEAR use character
            // values.
            g.put("UP", -1);
            g.put("DOWN", -2);
            g.put("LEFT", -3);
            g.put("RIGHT", -4);
            g.put("SOFTMIDDLE", -5);
            g.put("SOFTLEFT", -6);
            g.put("SOFTRIGHT", -7);
            g.put("MENU", -9);
            g.put("MUTE", -8);
            g.put("HOME", -12);
            g.put("ANSWER", -10);
            g.put("HANGUP", -11);
            g.put("VOLUMEUP", -13);
            g.put("VOLUMEDOWN", -14);
            g.put("BACKLIGHT", 11);
            g.put("APP_UPDATED", 128);
            g.put("APP_UPDATE_AVAILABLE", 129);
            g.put("APP_UPDATE_ERROR", 130);
            g.put("APP_UPDATE_PROGRESS", 131);
            g.put("APP_UPDATE_NOUPDATE", 132);

            // schedule
            LTable h = new LTable();
            globals.put("schedule", h);
            setFunction(h, sys, "queue", 5);
            setFunction(h, sys, "delay", 6);
            setFunction(h, sys, "repeated", 7);
            setFunction(h, sys, "cancel", 8);
            setFunction(h, sys, "apptime", 9);
            // schedule.gps (opcode 120) requests location updates on a schedule and returns a
            // task. device.gps (opcode 104) only reports which location sources exist.
            setFunction(h, sys, "gps", 120);
            h.put("LOCATION_DISABLED", 1);
            h.put("LOCATION_ERROR", 2);
            setFunction(h, sys, "calendar", 136);
            setFunction(h, sys, "tasks", 137);

            // Tasks pushed by pushTask carry this metatable, so task:cancel() calls
            // schedule.cancel with the task as its first argument.
            SCHEDULE_METATABLE = newMetatable(h);


            // paint
            LTable i = new LTable();
            // Most paint functions only validate their arguments and return nothing. image and
            // font text delegate to PaintOpFuncs, and counter reports the setroot counts.
            globals.put("paint", i);
            setFunction(i, sys, "setroot", 10);
            setFunction(i, sys, "fill", 11);
            setFunction(i, sys, "image", 12);
            setFunction(i, sys, "trans", 13);
            setFunction(i, sys, "clip", 14);
            setFunction(i, sys, "glyph", 15);
            setFunction(i, sys, "ninepatch", 39);
            setFunction(i, sys, "list", 16);
            setFunction(i, sys, "video", 17);
            setFunction(i, sys, "var", 18);
            setFunction(i, sys, "getvars", 19);
            setFunction(i, sys, "setvars", 20);
            setFunction(i, sys, "font", 24);
            setFunction(i, sys, "text", 25);
            setFunction(i, sys, "buffer", 21);
            setFunction(i, sys, "render", 22);
            setFunction(i, sys, "toimage", 23);
            setFunction(i, sys, "counter", 28);
            setFunction(i, sys, "decode", 130);
            setFunction(i, sys, "size", 131);
            i.put("PLAIN", 0);
            i.put("BOLD", 1);
            i.put("ITALIC", 2);
            // PLAIN, BOLD and ITALIC are style values, and PAINT_METATABLE makes the paint
            // functions available as methods on objects that carry it.
            PAINT_METATABLE = newMetatable(i);

            // font
            LTable j = new LTable();
            // The font functions are not placed in any global. They are reachable only through
            // FONT_METATABLE, for example f:measure(s) on a font userdata.
            setFunction(j, sys, "measure", 27);
            setFunction(j, sys, "text", 26);
            FONT_METATABLE = newMetatable(j);

            // lua
            LTable t = new LTable();
            globals.put("lua", t);
            // lua.request stores a Lua callback on the current ElranexPage, and lua.response hands
            // headers and a body back to a page object.
            setFunction(t, sys, "request", 200);
            setFunction(t, sys, "response", 201);

            // aio
            LTable n2 = new LTable();
            globals.put("aio", n2);
            // Sockets returned by these functions carry AIO_METATABLE, so s:read(n) is the same
            // call as aio.read(s, n).
            setFunction(n2, sys, "tcp", 30);
            setFunction(n2, sys, "udp", 31);
            setFunction(n2, sys, "http", 34);
            setFunction(n2, sys, "sms", 35);            
            setFunction(n2, sys, "dir", 36);
            setFunction(n2, sys, "fread", 37);
            setFunction(n2, sys, "write", 32);
            setFunction(n2, sys, "close", 33);
            setFunction(n2, sys, "shutdown", 38);
            // added
            setFunction(n2, sys, "file", 110);
            setFunction(n2, sys, "read", 111);
            setFunction(n2, sys, "seek", 112);
            setFunction(n2, sys, "remove", 114);
            setFunction(n2, sys, "size", 113);
            setFunction(n2, sys, "mkdir", 115);
            setFunction(n2, sys, "rmdir", 116);
            setFunction(n2, sys, "availfs", 117);
            // Negative values are error codes and small positive values are result kinds. The
            // FMODE values are separate bits that can be combined, for example FMODE_WRITE +
            // FMODE_APPEND = 6. The SEEK_* values are what optOrigin accepts, and SEEK_START (16)
            // is its default.
            n2.put("GENERAL", -1);
            n2.put("TIMEOUT", -2);
            n2.put("NOT_FOUND", -3);
            n2.put("APN_ERROR", -4);
            n2.put("PROXY_ERROR", -5);
            n2.put("NO_NETWORK", -7);
            n2.put("REMOVED", 20);
            n2.put("HTTP_STATUS", 10);
            n2.put("HTTP_HEADERS", 11);
            n2.put("SMS_SENT", 4);
            n2.put("DIR", 3);
            n2.put("FILE", 2);
            n2.put("DATA", 1);
            n2.put("CLOSED", 0);
            n2.put("OPENED", 6);
            n2.put("WRITTEN", 7);
            n2.put("SEEKED", 19);
            n2.put("EOD", 8);
            n2.put("ERROR", -1);
            n2.put("SHUT_RD", 0);
            n2.put("SHUT_WR", 1);
            n2.put("FMODE_READ", 1);
            n2.put("FMODE_WRITE", 2);
            n2.put("FMODE_APPEND", 4);
            n2.put("FMODE_TRUNCATE", 8);
            n2.put("SEEK_START", 16);
            n2.put("SEEK_END", 17);
            n2.put("SEEK_CURRENT", 18);
            n2.put("SIZE", 15);
            n2.put("CREATED", 21);

            AIO_METATABLE = newMetatable(n2);


            // cache
            LTable k = new LTable();
            globals.put("cache", k);
            setFunction(k, sys, "keys", 40);
            setFunction(k, sys, "put", 41);
            setFunction(k, sys, "get", 42);
            setFunction(k, sys, "clear", 43);
            setFunction(k, sys, "status", 44);
            setFunction(k, sys, "availfs", 45); 
            setFunction(k, sys, "filesize", 46);            
            k.put("PERSISTED", 2);
            k.put("INMEMORY", 1);
            k.put("DEFINED", 0);
            k.put("UNDEFINED", -1);
            k.put("KEYS", 3);
            k.put("GET", 4);
            k.put("ERROR", -1);
            k.put("SUCCESS", 0);

            // media
            LTable m = new LTable();
            globals.put("media", m);
            setFunction(m, sys, "playlist", 47);
            setFunction(m, sys, "queuelist", 48);
            setFunction(m, sys, "player", 50);
            setFunction(m, sys, "stop", 51);
            setFunction(m, sys, "close", 52);
            setFunction(m, sys, "pause", 53);
            setFunction(m, sys, "time", 54);
            setFunction(m, sys, "settime", 55);
            setFunction(m, sys, "volume", 56);
            setFunction(m, sys, "setvolume", 57);
            setFunction(m, sys, "play", 59);
            setFunction(m, sys, "resume", 49);
            // STARTED, STOPPED, BUFFERING, PLAYING, PREEMPTED, RESUMABLE, CLOSED, ERROR and
            // END_OF_MEDIA use the same numbers that fireMediaCallback turns into
            // "<name>.on<event>" handler keys.
            m.put("STARTED", 1);
            m.put("STOPPED", 2);
            m.put("BUFFERING", 3);
            m.put("PLAYING", 4);
            m.put("PREEMPTED", 8);
            m.put("RESUMABLE", 9);
            m.put("CLOSED", 0);
            m.put("ERROR", -1); // also has an error message-like field of "specialinfo" in it that contains the detailed errorcode
            m.put("PROGRESS", 11);
            m.put("PAUSED", 12);
            m.put("DURATION", 13);
            m.put("URL_CHANGED", 10);
            m.put("STATUS", 7);
            m.put("STATS", 14);
            m.put("SIZE", 6);
            m.put("END_OF_MEDIA", 5);
            // The playback userdata from media.player carries this metatable, so p:play(url) calls
            // opcode 59 with p as argument 1.
            MEDIA_METATABLE = newMetatable(m);

            // util
            LTable l = new LTable();
            globals.put("util", l);
            setFunction(l, sys, "base32decode", 60);
            setFunction(l, sys, "base32encode", 61);
            setFunction(l, sys, "base64decode", 62);
            setFunction(l, sys, "base64encode", 63);
            setFunction(l, sys, "appexit", 71);
            setFunction(l, sys, "crc32", 64);
            setFunction(l, sys, "log", 65);
            setFunction(l, sys, "syslog", 66);
            setFunction (l, sys, "packbits", 67);
            setFunction (l, sys, "unpackbits", 68);
            setFunction(l, sys, "md5", 69);
            setFunction(l, sys, "sha1", 70);
            setFunction(l, sys, "jsondecode", 72);
            setFunction(l, sys, "jsonencode", 73);            


            // SysUi functions
            state.call(new SysUi(sys));


            // disable package loader
            LValue pkg = globals.getValu(LString.valueOf("package"));
            // Setting package.loadlib and the global dofile to nil removes those two ways of
            // loading code from within scripts; files shipped with the app are read through
            // resource instead.
            if (pkg.Table) {
                LTable pkg_t = (LTable)pkg;
                pkg_t.put("loadlib", LNil.NIL);
            }

			// override dofile
			globals.put("dofile", LNil.NIL);
        }

        /// <summary>
        /// Every new instance also stores sys in SysUiVmExtensions.SysInstance, so that static
        /// refers to the Sys of the most recently created binding.
        /// </summary>
        private SysBinding(com.prirovel.client.sys.Sys sys, string name, int opcode)
        {
            this.sys = sys;
            this.name = name;
            this.opcode = opcode;
            SysUiVmExtensions.SysInstance = sys;
        }

        /// <summary>
        /// Lower-case toString does not override Object.ToString; it returns the Lua-visible
        /// function name this binding was registered under.
        /// </summary>
        public string toString()
        {
            return name;
        }


        // ======================================================================
        // Media
        // ======================================================================

        /// <summary>
        /// Create a Playlist from a lua table of key value pairs. (NOTE - we also encode the pair number for ordering.)
        /// </summary>
        /// <param name="table"></param>
        /// <returns></returns>
        private PlaylistItem[] parsePlaylist(LTable table)
        {
            // Only the array part is counted. For { {url="a"}, {url="b"} } luaLength is 2, giving
            // two PlaylistItems in the same order. Each element must be a table, or the cast
            // throws.
            int size = table.luaLength();
            PlaylistItem[] list = new PlaylistItem[size];
            for (int i = 0; i < size; ++i) {
                list[i] = new PlaylistItem();
                LTable pair = (LTable)table.getValu(i + 1);
                for (int j = 0; j < pair.hashKeys.Length; ++j) {
                    LValue key = pair.hashKeys[j];
                    // Only string keys with string or integer values are copied. { url = "x",
                    // start = 10, loop = true } yields url and start, and the boolean is dropped.
                    if (key is LString) {

                        LValue value = pair.getValu(key);
                        if (value is LString) {
                            list[i].items.Add(((LString)key).toNativeString(), ((LString)value).toNativeString());
                        } else if (value is LInteger) {
                            list[i].items.Add(((LString)key).toNativeString(), ((LInteger)value).toNativeInt());
                        }
                    }
                }
            }
            return list;
        }


        /// <summary>
        /// Update the media options with the given settings
        /// </summary>
        /// <param name="options"></param>
        private bool setMediaOptions(LValue options)
        {
            // Options Table                
            if (options is LTable) {
                // Returns true for anything that is not a table, so nil options count as success.
                // Only a rejected license makes it return false.
                MediaImpl.PlaybackImpl playback = (MediaImpl.PlaybackImpl)sys.media.getPlaybackImpl();
                TordaBexType me = TordaBexType.getTordaBex();

                // One of the messages is the pass-through JSON policy.
                Object ret = UiInvoker.callOnUiThread((Object[] args) =>
                {
                    // The option handling runs inside the UI-thread delegate, which reports
                    // failure by returning an Exception object. The caller tests the result's type
                    // instead of catching an exception.
                    LTable table = (LTable)options;
                    for (int i = 0; i < table.hashKeys.Length; ++i) {
                        LValue theKey = table.hashKeys[i];
                        if (theKey is LString) {
                            LValue theValue = table.getValu(theKey);
                            if (theValue is LString && theKey.toNativeString() == "license") {
                                LString license = (LString)theValue;
                                // A string license is Base64-encoded from its raw bytes before
                                // being given to the playback, so binary license data is kept
                                // intact as text.
                                String licString = Convert.ToBase64String(license.m_bytes, license.m_offset, license.m_length);
                                if (!playback.setLicense(me, licString)) {
                                    return new Exception("failed to set license");
                                }
                            }
                            else if (theValue is LNumber && theKey.toNativeString() == "servertime") {
                                LNumber serverTime = (LNumber)theValue;
                                // servertime is converted with toNativeInt, so any fractional part
                                // is dropped.
                                int servTime = serverTime.toNativeInt();
                                playback.setServerTime(servTime);
                            }
                            else if (theValue is LTable && theKey.toNativeString() == "policy_v2")
                            {
                                // policy_v2 passes the whole Lua table to MediaPolicyManager. Keys
                                // other than license, servertime and policy_v2, or values of other
                                // types, are ignored.
                                MediaPolicyManager.SetPolicy(theValue);
                            }
                        }
                    }
                    return null;
                });
                // A license failure returns before any later keys in the table are processed.
                if (ret is Exception) {
                    return false;
                }
            }
            return true;
        }



        // ======================================================================
        // LFunction implementation
        // ======================================================================

        /// <summary>
        /// Client implementations of each Lua function in the Sys library.
        /// </summary>
        /// <param name="vm">executing Lua interpreter context</param>
        /// <returns>number of values returned on the Lua stack</returns>
        public sealed override int invoke(LuaState vm)
        {
            // An ArgumentException thrown in any case becomes a Lua error naming this function.
            // For example, repeated with a zero period raises "bad argument #3 expected a positive
            // number to repeated".
            try
            {
                // Each case returns the number of values it pushed on the Lua stack. Returning 0
                // gives the Lua caller no values, which reads as nil.
                switch (opcode)
                {
                    case 2:
                        {
                            return 0;
                        }
                    case 200:
                        {
                            // The callback is stored only when the current page is an ElranexPage;
                            // on any other page it is created and discarded.
                            SysClosureCallback requestCallback = checkSysCallbackArg(vm, 1);
                            PhoneApplicationPage page =
                                (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
                            if (page is ElranexPage)
                            {
                                ((ElranexPage)page).request = requestCallback;
                            }

                            return 0;
                        }
                    case 201:
                        {
                            // checkudata requires argument 1 to be userdata wrapping an
                            // ElranexPage; any other argument fails the check.
                            ElranexPage page = (ElranexPage)vm.checkudata(1, typeof(ElranexPage));

                            // Convert the Lua table into a String[]

                            LTable table = vm.checktable(2);

                            // The header table is flattened with toNativeArray and passed to the
                            // page together with the body string.
                            object[] headersObj = table.toNativeArray();
                            String body = vm.checkstring(3);

                            page.OnResponse(headersObj, body);

                            return 0;
                        }
                    // ==============================================================
                    // media
                    // ==============================================================
                    case 47: // playlist(table)
                        {
                            // Argument 1 only has to be a Playback userdata. The playlist always
                            // goes to the single playback implementation of sys.media.
                            vm.checkudata(1, typeof(Playback));
                            vm.checktable(2);
                            bool success = false;
                            String err = "unable to parse playlist";

                            LValue plp = vm.topointer(2);

                            if (plp is LTable) {
                                TordaBexType me = TordaBexType.getTordaBex();
                                PlaylistItem[] pl = parsePlaylist((LTable)plp);
                                if (pl != null) {
                                    // Setting the playlist and starting playback are queued
                                    // together on the UI thread. success therefore only means the
                                    // playlist parsed; playback problems arrive later through the
                                    // media callbacks.
                                    UIQueueDelegate ial = (Object[] param0) =>
                                    {
                                        this.sys.media.getPlaybackImpl().setPlaylist(me, pl);
                                        this.sys.media.getPlaybackImpl().start();
                                    };
                                    UiInvoker.queueOnUiThread(ial);
                                    success = true;
                                }
                            }
                            vm.pushboolean(success);
                            if (!success) {
                                vm.pushlstring(LString.valueOf(err));
                                return 2;
                            }
                            return 1;
                        }
                    case 48: // queuelist(table)
                        {
                            vm.checkudata(1, typeof(Playback));
                            vm.checktable(2);
                            bool success = false;
                            String err = "unable to parse playlist";

                            LValue plp = vm.topointer(2);
                            if (plp is LTable) {
                                TordaBexType me = TordaBexType.getTordaBex();
                                PlaylistItem[] pl = parsePlaylist((LTable)plp);
                                if (pl != null) {
                                    UIQueueDelegate ial = (Object[] param0) =>
                                    {
                                        // queuelist hands the items to queuePlaylist and, unlike
                                        // playlist, does not call start.
                                        this.sys.media.getPlaybackImpl().queuePlaylist(me, pl);
                                    };
                                    UiInvoker.queueOnUiThread(ial);
                                    success = true;
                                }
                            }
                            vm.pushboolean(success);
                            if (!success) {
                                vm.pushlstring(LString.valueOf(err));
                                return 2;
                            }
                            return 1;
                        }                    
                    case 50: // player(callback, options)
                        {
                            // The callback is required. The options may be nil, and when present
                            // they must be a table.
                            SysClosureCallback mcc = checkSysCallbackArg(vm, 1);
                            LValue move = vm.topointer(2);

                            if (!(move is LNil)) {
                                vm.checktable(2);
                            }

                            MediaImpl.PlaybackImpl playback = (MediaImpl.PlaybackImpl)sys.media.getPlaybackImpl();

                            playback.setCallback(mcc);
                            // The result of setMediaOptions is ignored here, so a rejected license
                            // still returns a player object; play reports the same failure as
                            // false.
                            setMediaOptions(move);

                            // closed is cleared so that a later close() will again stop playback
                            // and send the close notification.
                            playback.closed = false;
                            // Every call wraps the same playback object in new userdata, and the
                            // metatable gives that userdata the media functions as methods.
                            vm.pushlvalue(new LUserData(playback, MEDIA_METATABLE));

                            return 1;
                        }
                    case 59: // play(url, options)
                        {
                            Playback playback = (Playback)vm.checkudata(1, typeof(Playback));
                            vm.checklstring(2); // sanity check url
                            bool success = false;
                            String err = "invalid url";
                            MediaImpl.PlaybackImpl mpb = (MediaImpl.PlaybackImpl)sys.media.getPlaybackImpl();
                            mpb.closed = false;
                            LValue _url = vm.topointer(2);

                            // Options Table                
                            LValue options = vm.topointer(3);

                            // Use the options table to populate the media stuff ...
                            if (!setMediaOptions(options)) {
                                err = "invalid options";
                                vm.pushboolean(success);
                                vm.pushlstring(LString.valueOf(err));
                                return 2;
                            }

                            // The options were applied before the URL is set, so a license or
                            // policy is in place by the time playback starts.
                            TordaBexType me = TordaBexType.getTordaBex();

                            // When no TordaBex instance exists, success stays false and the call
                            // returns false with "invalid url".
                            if (_url is LString && me != null) {
                                // callOnUiThread is used here so that success, which is set inside
                                // the delegate, has its final value before it is pushed.
                                UICallDelegate pb = (Object[] param0) =>
                                {
                                    this.sys.media.getPlaybackImpl().setUrl(me, _url.toNativeString());
                                    this.sys.media.getPlaybackImpl().start();
                                    success = true;
                                    return null;
                                };
                                UiInvoker.callOnUiThread(pb);
                            }

                            vm.pushboolean(success);
                            if (!success) {
                                vm.pushlstring(LString.valueOf(err));
                                return 2;
                            }
                            return 1;
                        }
                    case 51: // stop()
                        {
                            vm.checkudata(1, typeof(Playback));
                            // stop, pause and resume call the playback implementation directly on
                            // the calling thread. Only pause and resume return true.
                            this.sys.media.getPlaybackImpl().stop();
                            return 0;
                        }
                    case 52: // close()
                        {
                            vm.checkudata(1, typeof(Playback));
                            MediaImpl.PlaybackImpl pbi = (MediaImpl.PlaybackImpl)sys.media.getPlaybackImpl();
                            // The stop-and-notify step runs only while closed is false, that is,
                            // on the first close after player or play. Repeated closes only leave
                            // closed set.
                            if (pbi != null && !pbi.closed) {
                                UICallDelegate pb = (Object[] param0) =>
                                {
                                    TordaBexType me = TordaBexType.getTordaBex();
                                    // Only a playing element is stopped. A paused or buffering
                                    // element still gets the onClosed notification but no stop.
                                    if (me.CurrentState == MediaElementState.Playing)
                                    {
                                        this.sys.media.getPlaybackImpl().stop();
                                    }
                                    if (pbi.notifications != null)
                                    {
                                        // To ensure consistency in the behavior, stop the media as well...
                                        pbi.notifications.onClosed(pbi);
                                    }
                                    return null;
                                };
                                UiInvoker.callOnUiThread(pb);
                            }
                            pbi.closed = true;
                            return 0;
                        }
                    case 53: // pause()
                        {
                            vm.checkudata(1, typeof(Playback));
                            this.sys.media.getPlaybackImpl().pause();
                            vm.pushboolean(true);
                            return 1;
                        }
                    case 54: // get time
                        {
                            vm.checkudata(1, typeof(Playback));                            

                            // Both results are pushed from inside the UI-thread delegate, so
                            // returning 2 depends on callOnUiThread having run it: first the media
                            // time, then a table with Url, Item-Time and Tot-Time. Url is nil when
                            // the position has no URL.
                            UICallDelegate nb = (Object[] param0) =>
                            {
                                int mediaTime = this.sys.media.getPlaybackImpl().MediaTime;
                                Fmp4Position fmp4 = this.sys.media.getPlaybackImpl().Fmp4Time;

                                vm.pushinteger(mediaTime);
                                LTable table = new LTable();
                                table.put("Url", fmp4.url != null ? (LValue)LString.valueOf(fmp4.url) : new LNil());
                                table.put("Item-Time", (int)fmp4.itemtime);
                                table.put("Tot-Time", (int)fmp4.totaltime);
                                vm.pushlvalue(table);
                                return null;
                            };
                            UiInvoker.callOnUiThread(nb);
                            return 2;
                        }
                    case 55: // set time
                        {
                            vm.checkudata(1, typeof(Playback));
                            vm.checkinteger(2);

                            // Argument 2 was already checked to be an integer. It is read again
                            // inside the delegate, and the LInteger test only guards the
                            // conversion.
                            UICallDelegate ib = (Object[] param0) =>
                            {
                                LValue time = vm.topointer(2);
                                if (time is LInteger) {
                                    this.sys.media.getPlaybackImpl().MediaTime = time.toNativeInt();
                                }
                                return null;
                            };
                            UiInvoker.callOnUiThread(ib);
                            return 0;
                        }
                    case 56: // get volume
                        {
                            vm.checkudata(1, typeof(Playback));
                            
                            // The volume is read and pushed on the UI thread, so the returned
                            // count of 1 depends on the delegate having run before callOnUiThread
                            // returns.
                            UICallDelegate rb = (Object[] args) =>
                            {
                                vm.pushinteger(this.sys.media.getPlaybackImpl().Volume);
                                return null;
                            };
                            UiInvoker.callOnUiThread(rb);
                            return 1;
                        }
                    case 57: // set volume
                        {
                            vm.checkudata(1, typeof(Playback));
                            vm.checkinteger(2);

                            UICallDelegate vb = (Object[] param0) =>
                            {
                                LValue volume = vm.topointer(2);
                                if (volume is LInteger) {
                                    this.sys.media.getPlaybackImpl().Volume = volume.toNativeInt();
                                }
                                return null;
                            };
                            UiInvoker.callOnUiThread(vb);

                            return 0;
                        }
                    case 49: // resume()
                        {
                            vm.checkudata(1, typeof(Playback));
                            this.sys.media.getPlaybackImpl().start();
                            vm.pushboolean(true);
                            return 1;
                        }
                    // ==============================================================
                    // evnt
                    // ==============================================================
                    case 29:
                        { // isforeground
                            // isforeground answers true in every case.
                            vm.pushboolean(true);
                            return 1;
                        }
                    case 3:
                        { // sethandler(func)                                    
                            // Passing nil removes the event handler. Otherwise the function is
                            // wrapped in a SysClosureCallback that runs through sys.schedule.
                            if (vm.isnil(1)) {
                                this.sys.evnt.setHandler(null);
                            }
                            else {
                                LFunction f = vm.checkfunction(1);
                                this.sys.evnt.setHandler(new SysClosureCallback(vm, f, this.sys.schedule));
                            }
                            return 0;
                        }
                    case 4:
                        { // post(evt)
                            // The event table must have an integer code field. When its t field is
                            // missing it is filled with the current apptime, so posting an event
                            // with only a code adds the time before queuing. A non-integer t is an
                            // error.
                            LTable e = vm.checktable(1);
                            if (!e.getValu(SysConstants.CODE).Integer) {
                                vm.argerror(1, "event must have an integer \"code\" field");
                            }
                            LValue t = e.getValu(SysConstants.T);
                            if (t is LNil) {
                                e.put(SysConstants.T, LInteger.valueOf(this.sys.schedule.apptime()));
                            }
                            else if (!t.Integer) {
                                vm.argerror(1, "event must have an integer \"t\" field");
                            }
                            Handler handler = this.sys.evnt.getHandler();
                            // Only a ClosureCallback handler receives the event; with no handler
                            // set, the post is dropped without an error.
                            if (handler is ClosureCallback)
                            {
                                this.sys.schedule.queue((ClosureCallback)handler, e);
                            }
                            return 0;
                        }
                    // ==============================================================
                    // schedule
                    // ==============================================================
                    case 5:
                        { // queue(func)
                            // queue returns a Task or null, and pushTask pushes task userdata or
                            // nil accordingly.
                            pushTask(vm, this.sys.schedule.queue(checkCallbackArg(vm, 1)));
                            return 1;
                        }
                    case 6:
                        { // delay(func, millis)
                            // millis goes through checkNatural, so it is required and
                            // non-negative, and a fractional value is accepted and truncated.
                            pushTask(vm, this.sys.schedule.schedule(checkCallbackArg(vm, 1), null, checkNatural(vm, 2), 0, 1));
                            return 1;
                        }
                    case 7:
                        { // repeated(func, delay, period, fixed_delay)
                            Callback run = checkCallbackArg(vm, 1);
                            int delay = checkNatural(vm, 2);
                            int period = checkNatural(vm, 3);
                            // Argument 4 must be a non-negative integer and defaults to 0. A zero
                            // period is rejected unless argument 4 is given as 1: repeated(f, 0,
                            // 0, 1) is accepted while repeated(f, 0, 0) throws.
                            int rateFunc = optNatural(vm, 4, 0, false);
                            if (!vm.isnoneornil(4)) {
                                if (rateFunc != 1 && period == 0)
                                    throw new ArgumentException("#3 expected a positive number");
                            } else if (period == 0) {
                                throw new ArgumentException("#3 expected a positive number");
                            }

                            pushTask(vm, this.sys.schedule.schedule(run, null, delay, period, rateFunc));
                            return 1;
                        }
                    case 8:
                        { // cancel(task)
                            // Task userdata reaches here as t:cancel() through SCHEDULE_METATABLE,
                            // and the boolean returned by Task.cancel is passed back to Lua.
                            vm.pushboolean(toTask (vm, 1).cancel ());
                            return 1;
                        }
                    case 9:
                        { // apptime()
                            vm.pushinteger(this.sys.schedule.apptime());
                            return 1;
                        }
                    case 120:
                        {// request gps from schedule (repeat gps update)                                                 
                            SysClosureCallback callback = checkSysCallbackArg(vm, 1);                                                       
                            // With only a callback, a single location request is made. Giving any
                            // of arguments 2 to 4 switches to the repeating form, which is
                            // validated like repeated.
                            if (vm.isnoneornil(2) && vm.isnoneornil(3) && vm.isnoneornil(4)) {   
                                pushTask(vm, this.sys.gps.location(callback));                                                      
                            } else {                               
                                int delay = checkNatural(vm, 2);  
                                int period = checkNatural(vm, 3);
                                int rateFunc = optNatural(vm, 4, 0, false);
                                if (!vm.isnil(4)) {                                    
                                    if (rateFunc != 1 && period <= 0)
                                        throw new ArgumentException("#3 expected a positive number");
                                } else if (period <= 0) {
                                    throw new ArgumentException("#3 expected a positive number");
                                }
                                pushTask(vm, this.sys.gps.location(callback, delay, period, rateFunc, null));
                            }
                            return 1;
                        }
                    case 136:
                        { // add events to device phone calendar                         
                            string frequency = "";
                            int endTime = 0; //value of 0 implies the event will continously repeat according to the specified frequency
                            string name = vm.checkstring(1);
                            string message = vm.checkstring(2);
                            int start = vm.checkint(3);
                            int end = vm.checkint(4);
                            // Arguments 5 and 6 are optional. When they are omitted, frequency
                            // stays "" and endTime stays 0.
                            if (!vm.isnil(5)) { frequency = vm.checkstring(5); }
                            if (!vm.isnil(6)) { endTime = vm.checkint(6); };
                            
                            // Seconds are multiplied by TicksPerSecond and shifted by a fixed tick
                            // offset to build a DateTime, which is then converted to local time.
                            // The listing in case 137 applies the reverse conversion, so the
                            // seconds values round-trip.
                            long ticks = start * TimeSpan.TicksPerSecond + 621355968000000000L;
                            DateTime scheduledTime = new DateTime(ticks);
                            DateTime startTime = scheduledTime.ToLocalTime();
                                
                            long conTicks = end * TimeSpan.TicksPerSecond + 621355968000000000L;
                            DateTime contTime = new DateTime(conTicks);
                            DateTime expirationTime = contTime.ToLocalTime();
                                
                            long untilTicks = endTime * TimeSpan.TicksPerSecond + 621355968000000000L;
                            DateTime reccurUntilTime = new DateTime(untilTicks);
                            DateTime endRecurrInterval = reccurUntilTime.ToLocalTime();
                                
                            DateTime time = DateTime.Now;
                            Microsoft.Phone.Scheduler.Reminder reminder = new Reminder(time.ToString());  //make this unique so as to not conflict with schedule.function previously defined
                            
                            // BeginTime and ExpirationTime take the local times computed above,
                            // and title and content come from arguments 1 and 2.
                            reminder.BeginTime = startTime;
                            reminder.Title = name;//title;
                            reminder.Content = message;//message;
                            reminder.ExpirationTime = expirationTime;//contTime;
                            
                            // Only daily, weekly, monthly and yearly set a recurrence. "hourly"
                            // and every other string, including the default, give a reminder with
                            // no recurrence.
                            if (frequency == "daily"){
                                reminder.RecurrenceType = RecurrenceInterval.Daily;
                            } else if (frequency == "weekly") {
                                reminder.RecurrenceType = RecurrenceInterval.Weekly;
                            } else if (frequency == "monthly") {
                                reminder.RecurrenceType = RecurrenceInterval.Monthly;
                            } else if (frequency == "hourly") {
                                reminder.RecurrenceType = RecurrenceInterval.None;
                            } else if (frequency == "yearly") {
                                reminder.RecurrenceType = RecurrenceInterval.Yearly;
                            } else {
                                reminder.RecurrenceType = RecurrenceInterval.None;
                            }

                                try
                                {
                                    ScheduledActionService.Add(reminder);
                                }
                                catch (InvalidOperationException e)
                                {
                                    // Only a start-time rejection is retried, with the start moved
                                    // to 5 seconds from now. Any other InvalidOperationException
                                    // returns nil instead of a task handle.
                                    if (e.Message.Contains("start time"))
                                    {
                                        DateTime dateTime = DateTime.Now;
                                        DateTime newStartTime = dateTime.AddSeconds(5);
                                        reminder.BeginTime = newStartTime;

                                        // The retry is outside any handler, so an exception from
                                        // this second Add propagates out of invoke.
                                        ScheduledActionService.Add(reminder);
                                    }
                                    else
                                    {
                                        vm.pushnil();
                                        return 1;
                                    }
                                }
                                
                            // The returned task wraps only the reminder's name, which is the link
                            // from the Lua task to the scheduled reminder.
                            BasicSchedule.TaskReminder taskReminder = new BasicSchedule.TaskReminder(reminder.Name);

                                pushTask(vm, taskReminder);

                                        return 1;

                        }                    
                    
                   case 137:
                        { // query all calendar events in device

                            //create an empty LTable object to push different shedule types
                            LTable tlist = new LTable();
                            
                                int count = 0;

                                // Lists every Reminder the service returns, numbered from 1 in
                                // enumeration order.
                                foreach(var calEvent in ScheduledActionService.GetActions<Microsoft.Phone.Scheduler.Reminder>())
                                {
                   
                                        
                                    string name, message, freq;
                                    long start, end, endInterval;

                                    // Each entry is filled twice: as positional slots 1 to 7 and
                                    // as named fields. Both forms share the same task userdata.
                                    // Slot 6 holds nil and rep_until holds 0, so no recurrence end
                                    // is reported.
                                    LTable lb = new LTable ();
        
                                    
                                    //get start time of event                    
                                    DateTime startDate = calEvent.BeginTime;
                                    startDate = startDate.ToUniversalTime();
                                    Int64 stime = startDate.Ticks;
                                    // Reverses the conversion done in calendar: a BeginTime built
                                    // from 1000 seconds yields start = 1000 again, because the
                                    // time is turned back to UTC before the offset is removed.
                                    start = (stime - 621355968000000000L) / TimeSpan.TicksPerSecond;
                                        
                                    //get expiration time of event 
                                    DateTime endDate = calEvent.ExpirationTime;
                                    endDate = endDate.ToUniversalTime();
                                    Int64 etime = endDate.Ticks;
                                    end = (etime - 621355968000000000L) / TimeSpan.TicksPerSecond;
                                        
                                    BasicSchedule.TaskReminder taskReminder = new BasicSchedule.TaskReminder(calEvent.Name);
                                    LUserData ud = new LUserData (taskReminder);
                                        
                                    name = calEvent.Title;
                                    message = calEvent.Content;
                                    freq = calEvent.RecurrenceType.ToString();
                                    endInterval = 0;
                                        
                                    //add in array to be consisted with video usage
                                    lb.put(1, LString.valueOf(name));
                                    lb.put(2, LString.valueOf(message));
                                    // Positions 3 and 4 hold the times as strings made from the
                                    // number, while start and end_time hold integers.
                                    lb.put(3, LString.valueOf((double)start));
                                    lb.put(4, LString.valueOf((double)end));
                                    lb.put(5, LString.valueOf(freq));
                                    lb.put(6, new LNil());
                                    lb.put(7, ud);

                                    //add in table form
                                    lb.put("title", LString.valueOf(name));
                                    lb.put("body", LString.valueOf(message));
                                    lb.put("start", LInteger.valueOf(start));
                                    lb.put("end_time", LInteger.valueOf(end));
                                    lb.put("rep_interval", LString.valueOf(freq));
                                    lb.put("rep_until", LInteger.valueOf(endInterval));
                                    lb.put("task", ud);
                                    count++;
                                        
                                    tlist.put(count, lb);
                                }
                            
                            
                            //create a name for user data from device               
                                LTable lb1 = new LTable();//will store parameters required to add ScheduledTask
                                // The list is wrapped as { calendar = list }, so scripts read
                                // entries as result.calendar[1].title.
                                lb1.put("calendar", tlist); 
                                vm.pushlvalue(lb1);
                            
                                return 1;

                        }

                    // ==============================================================
                    // paint
                    // ==============================================================
                    case 10:
                        { // setroot
                            // setroot draws nothing; it only advances both counters, which
                            // paint.counter reports.
                            paintOpsCompleteCounter++;
                            paintOpsStartedCounter++;
                            return 0;
                        }
                    case 11:
                        { // fill
                            // fill, trans, clip, glyph, video, var, buffer, font and text only
                            // validate their arguments and return no value. Optional arguments are
                            // checked only when they are not nil.
                            vm.checknumber(1);
                            if (!vm.isnil(2)) vm.checknumber(2);
                            if (!vm.isnil(3)) vm.checknumber(3);
                            if (!vm.isnil(4)) vm.checknumber(4);
                            if (!vm.isnil(5)) vm.checknumber(5);
                            return 0;
                        }
                    case 12:
                        { // image
                            vm.checkstring(1);
                            if (!vm.isnil(2)) vm.checknumber(2);
                            if (!vm.isnil(3)) vm.checknumber(3);
                            // After its checks, image delegates to PaintOpFuncs and returns
                            // however many values that pushed.
                            return PaintOpFuncs.image(vm, sys);
                        }
                    case 13:
                        { // trans
                            vm.checknumber(2);
                            if (!vm.isnil(3)) vm.checknumber(3);
                            return 0;
                        }
                    case 14:
                        { // clip
                            vm.checkpaintop(1);
                            vm.checknumber(2);
                            vm.checknumber(3);
                            if (!vm.isnil(4)) vm.checknumber(4);
                            if (!vm.isnil(5)) vm.checknumber(5);
                            return 0;
                        }
                    case 15:
                        { // glyph
                            vm.checkpaintop(1);
                            vm.checknumber(2);
                            vm.checknumber(3);
                            vm.checknumber(4);
                            vm.checknumber(5);
                            if (!vm.isnil(6)) vm.checknumber(6);
                            if (!vm.isnil(7)) vm.checknumber(7);
                            if (!vm.isnil(8)) vm.checknumber(8);
                            if (!vm.isnil(9)) vm.checknumber(9);
                            return 0;
                        }
                    case 39:
                        { // ninepatch
                            return 0;
                        }
                    case 16:
                        { // list(parent,divider)
                            // list accepts nil for either argument; anything else must be a paint
                            // op.
                            if (!vm.isnil(1)) vm.checkpaintop(1);
                            if (!vm.isnil(2)) vm.checkpaintop(2);
                            return 0;
                        }
                    case 17:
                        { // video(x,y,width,height)
                            vm.checknumber(1);
                            vm.checknumber(2);
                            vm.checknumber(3);
                            vm.checknumber(4);
                            return 0;
                        }
                    case 18:
                        { // var(name)
                            vm.checknumber(1);
                            return 0;
                        }
                    case 19:
                        { // getvars(po)
                            return 0;
                        }
                    case 20:
                        { // setvars(po, vars)
                            return 0;
                        }
                    case 28:
                        { // counter()                                                                        
                            // The complete count is pushed before the started count. Both are
                            // changed only by setroot, so they always hold the same value.
                            vm.pushinteger(paintOpsCompleteCounter);
                            vm.pushinteger(paintOpsStartedCounter);
                            return 2;
                        }
                    case 130:
                        { // decode(img)
                            return 0;
                        }
                    case 131:
                        { // size(img)
                            return 0;
                        }
                    case 21:
                        { // buffer(width, height)
                            vm.checknumber(1);
                            vm.checknumber(2);
                            return 0;
                        }
                    case 22:
                        { // render
                            return 0; // op is now removed
                        }
                    case 23:
                        { // toimage
                            vm.checkpaintbuffer(1);
                            return 0;
                        }
                    case 30:
                        { // aio.tcp (host,port,callback,timeout,options)
                            String host = vm.checkstring(1);
                            // The port must be an integral number; 80.5 raises "bad argument #2"
                            // before checkint is reached.
                            if (!(vm.checknumber(2) is LInteger))
                                vm.error("bad argument #2");
                            int port = vm.checkint(2);
                            SysClosureCallback cb = checkSysCallbackArg(vm, 3);
                            int timeout = -1;
                            NetOptions options = null;
                            if (!vm.isnoneornil(4)) {
                                // Options are read only when a timeout is given, and in that case
                                // argument 5, if present, must be a table.
                                timeout = vm.checkint(4);
                                if (!vm.isnoneornil(5))
                                    options = optNetOptions(vm, 5);
                            }

                            // pushSocket returns 1 with the socket, or 2 with nil and a message
                            // when sys.net returned null.
                            return pushSocket(vm, this.sys.net.socket(host, port, cb, timeout, options));
                        }
                    case 31:
                        { // aio.udp(host,port,callback,options)
                            String host = vm.checkstring(1);
                            if (!(vm.checknumber(2) is LInteger))
                                vm.error("bad argument #2");
                            int port = vm.checkint(2);
                            SysClosureCallback cb = checkSysCallbackArg(vm, 3);
                            NetOptions options = null;
                            // Unlike tcp, udp reads the options from argument 4 whether or not any
                            // timeout is given.
                            if (!vm.isnoneornil(4))
                                options = optNetOptions(vm, 4);

                            return pushSocket(vm, this.sys.net.dgram(host, port, cb, options));
                        }
                    case 34:
                        { // aio.http(url,callback,headers,body,method,timeout,options)
                            String url = vm.checkstring(1);
                            SysClosureCallback cb = checkSysCallbackArg(vm, 2);
                            // The headers may be nil; otherwise they must be a table, converted by
                            // LTable.toHeaders.
                            String[][] headers = toHeaders(vm, 3);
                            
                            ByteSegment body = optByteSegment(vm, 4);
                            
                            // The method defaults to POST when a body is given and to GET
                            // otherwise. Matching is done on the upper-cased name, so "put"
                            // becomes PUT, while an unlisted method such as "patch" falls back to
                            // GET.
                            String method = optHttpMethod(vm, 5, body != null ? "POST" : "GET");
                            
                            // The timeout may be nil, which gives 0, or a number.
                            if ((!vm.isnil(6)) && (!vm.isnumber(6)))
                                vm.error("bad argument #6");
                            int timeout = vm.optint(6, 0);
                            
                            NetOptions options = optNetOptions(vm, 7);
                            return pushSocket(vm, this.sys.net.http(url, cb, headers, body, method, timeout, options));
                        }
                    case 35:
                        { // aio.sms(phone,body,callback)
                            vm.checkstring(1);
                            vm.checkstring(2);
                            checkSysCallbackArg(vm, 3);

                            // sms still validates all three arguments, then returns nil and a
                            // message without sending anything.
                            vm.pushnil();
                            vm.pushlstring(LString.valueOf("sms not supported"));
                            return  2;
                        }
                    case 36:
                        { // aio.dir(path, callback)
                            // When no socket is created, pushSocket pushes nil and a message, but
                            // this case returns 1, so the caller receives only the nil.
                            pushSocket(vm, this.sys.net.dir(vm.optstring(1, null), checkSysCallbackArg(vm, 2)));
                            return 1;
                        }
                    case 110:
                        { // aio.file (path, seek, callback)
                            // Argument 4 may be absent or a boolean; its value is not read beyond
                            // this check.
                            if (!(vm.isnoneornil(4) || vm.isboolean(4)))
                                vm.error("bad argument #4");

                            // optNatural with a default of -1 rejects a missing argument, because
                            // the default itself fails the non-negative test. The position
                            // argument 2 is therefore required and must be a non-negative integer.
                            pushSocket(vm, this.sys.net.file(vm.checkstring(1),
                                optNatural(vm, 2, -1, false),
                                checkSysCallbackArg(vm, 3)));
                            return 1;
                        }
                    case 111:
                        { // aio.read(n)
                            // Without a count, the read asks for int.MaxValue bytes. The data is
                            // delivered through the socket's callback, not returned here.
                            toSocket(vm, 1).read(optNatural(vm, 2, int.MaxValue, false));
                            return 0;
                        }
                    case 37:
                        { // aio.fread(path, callback)
                            // fread opens the file with position value 1, starts a read of
                            // int.MaxValue bytes at once and returns the socket; the contents
                            // arrive through the callback.
                            CSISocket s = this.sys.net.file(vm.checkstring(1), 1, checkSysCallbackArg(vm, 2));
                            s.read(int.MaxValue);
                            pushSocket(vm, s);
                            return 1;
                        }
                    case 112:
                        { // aio.seek(file, offset <origin>)
                            if (!(vm.checknumber(2) is LInteger))
                                vm.error("bad argument #2");
                            // The offset must be integral. The origin comes from optOrigin and
                            // defaults to 16, the value of SEEK_START.
                            toSocket(vm, 1).seek(vm.checklong(2), optOrigin (vm, 3));
                            return 0;
                        }
                    case 113:
                        { // aio.size(file)
                            toSocket(vm, 1).size();
                            return 0;
                        }
                    case 38:
                        { // aio.shutdown(socket, opt)
                            toSocket(vm, 1).shutdown(vm.tointeger(2));
                            return 0;
                        }
                    case 32:
                        { // aio.write(socket,data,offset)
                            // The offset defaults to 0. The data argument is converted to a
                            // ByteSegment over the Lua string's bytes.
                            toSocket(vm, 1).write(checkByteSegment(vm, 2), vm.optint(3, 0));
                            return 0;
                        }
                    case 33:
                        {// aio.close(socket)
                            // An IOException from close is reported as the number 1 plus the
                            // exception text instead of raising a Lua error. Success pushes a
                            // single nil.
                            try
                            {
                                toSocket(vm, 1).close();
                                vm.pushnil();
                                return 1;
                            }
                            catch (IOException e)
                            {
                                vm.pushinteger(1);
                                vm.pushstring(e.ToString());
                                return 2;
                            }
                        }
                    case 114:
                        { // aio.remove(path, callback)
                            // remove returns nothing. mkdir and rmdir return true immediately,
                            // whatever their callbacks later report.
                            this.sys.net.remove(vm.checkstring(1), checkSysCallbackArg(vm, 2));
                            return 0;
                        }
                    case 115:
                        { // aio.mkdir(path, callback)
                            this.sys.net.mkdir(vm.checkstring(1), checkSysCallbackArg(vm, 2));
                            vm.pushboolean(true);
                            return 1;
                        }
                    case 116:
                        { // aio.rmdir(path, callback)
                            this.sys.net.rmdir(vm.checkstring(1), checkSysCallbackArg(vm, 2));
                            vm.pushboolean(true);
                            return 1;
                        }
                    case 117:
                        { // aio.availfs()
                            // availfs returns four sizes in the fixed order internal, sd, music
                            // and videos. A negative size leaves its key out of the table.
                            long[] avail = this.sys.net.availfs();
                            LTable table = new LTable();
                            if (avail[0] >= 0)
                                table.put("internal", LDouble.numberOf(avail[0]));
                            if (avail[1] >= 0)
                                table.put("sd", LDouble.numberOf(avail[1]));
                            if (avail[2] >= 0)
                                table.put("music", LDouble.numberOf(avail[2]));
                            if (avail[3] >= 0)
                                table.put("videos", LDouble.numberOf(avail[3]));
                            vm.pushlvalue(table);
                            return 1;
                        }

                    case 24:
                        {// font(name, size, style, width <, height>) -> fontName, size, style, width, height            
                            vm.checkstring(1);
                            vm.checknumber(2);
                            vm.checknumber(3);
                            if (!vm.isnil(4)) vm.checknumber(4);                            
                            return 0;
                        }
                    case 25:
                        {// text(font,string) -> string                            
                            vm.checksysfont(1);
                            vm.checkstring(2);
                            vm.checknumber(3);
                            vm.checknumber(4);
                            return 0;
                        }
                    case 26:
                        {//text(font string)
                            // font.text pushes the paint op that PaintOpFuncs.font_text builds
                            // from the stack.
                            PaintOpFuncs.pushPaintOp(vm, PaintOpFuncs.font_text(vm, sys));
                            return 1;
                        }
                    case 27:
                        {// font:measure(str)
                            SysFont f = (SysFont)vm.checkudata(1, typeof(SysFont));
                            string ss = vm.tostring(2);
                            
                            // measure returns the width of the whole string, from index 0 to its
                            // length.
                            vm.pushnumber(f.stringWidth(ss, 0, ss.Length));

                            return 1;
                        }                    
                    // ==============================================================
                    // cache
                    // ==============================================================
                    case 40:
                        {
                            // keys(callback)
                            SysClosureCallback mcc = optSysCallbackArg(vm, 1);
                            // With a callback the call returns true and the keys array is not
                            // pushed. Without one, the array is turned into a 1-based Lua list.
                            string[] keys = sys.cache.keys(mcc);
                            if (mcc == null) {
                                vm.pushlvalue(toStringList(keys));
                                return 1;
                            }
                            vm.pushboolean(true);
                            return 1;
                        }
                    case 41:
                        {
                            //put(key,value,callback)
                            string key = vm.checkstring(1);
                            // The value must be present, but nil is accepted: optByteSegment turns
                            // it into a null segment before it reaches cache.put.
                            vm.checkany(2);
                            sys.cache.put(key, optByteSegment(vm, 2), optSysCallbackArg(vm, 3));
                            return 0;
                        }
                    case 42:
                        { // get (key,callback)
                            string key = vm.checkstring(1);
                            SysClosureCallback mcc = optSysCallbackArg(vm, 2);
                            // With a callback, true is pushed whatever getValu returned; without
                            // one, the cached bytes are pushed, or nil when there is no value.
                            ByteSegment value = sys.cache.getValu(key, mcc);
                            if (mcc != null) {
                                vm.pushboolean(true);
                            }
                            else if (value != null) {
                                vm.pushlstring(toLString(value));
                            }
                            else {
                                vm.pushnil();
                            }
                            return 1;
                        }
                    case 43:
                        { // clear (callback)
                            // clear, status, avail and filesize act on sys.cache. The latter two
                            // report an IOException as nil plus the exception text.
                            sys.cache.clear(optSysCallbackArg(vm, 1));
                            return 0;
                        }
                    case 44:
                        { // status (key)
                            string key = vm.checkstring(1);
                            int status = sys.cache.status(key);
                            vm.pushinteger(status);
                            return 1;
                        }
                    case 45:
                        { // avail()
                            try
                            {
                                vm.pushinteger(sys.cache.avail());
                                return 1;
                            }
                            catch (IOException e)
                            {
                                vm.pushnil();
                                vm.pushstring(e.ToString());
                                return 2;
                            }
                        }
                    case 46:
                        { // filesize(key)
                            try
                            {
                                vm.pushnumber(sys.cache.filesize(vm.checkstring(1)));
                                return 1;
                            }
                            catch (IOException e)
                            {
                                vm.pushnil();
                                vm.pushstring(e.ToString());
                                return 2;
                            }
                        }
                    // ==============================================================
                    // lua
                    // ==============================================================
                    case 1:
                        { // resource(name) -> bytes or nil
                            // A missing resource raises a Lua error naming it instead of returning
                            // nil.
                            string name = vm.tostring(1);
                            byte[] bytes = resource(vm, name);
                            if (bytes == null)
                                vm.error("not found: '" + name + "'");
                            else
                                vm.pushlstring(bytes, 0, bytes.Length);
                            return 1;
                        }
                    // ==============================================================
                    // util
                    // ==============================================================
                    case 60:
                        { // base32decode (input) -> data                            
                            // The util codecs and digests read the argument's bytes through
                            // checkByteSegment and push the resulting segment back as a Lua
                            // string.
                            vm.pushlstring(toLString(this.sys.util.base32decode(checkByteSegment(vm, 1))));
                            return 1;
                        }
                    case 61:
                        { // base32encode (data) -> input                            
                            vm.pushlstring(toLString(this.sys.util.base32encode(checkByteSegment(vm, 1))));
                            return 1;
                        }
                    case 62:
                        { // base64decode (input) -> data                            
                            vm.pushlstring(toLString(this.sys.util.base64decode(checkByteSegment(vm, 1))));                            
                            return 1;
                        }
                    case 63:
                        { // base64encode (data) -> input                            
                            vm.pushlstring(toLString(this.sys.util.base64encode(checkByteSegment(vm, 1))));                            
                            return 1;
                        }
                    case 71:
                        {// appexit (void) -> apptime, utctime                                                                        
                            // The saved AppExit record is consumed: it is removed after being
                            // read, so later calls return nothing until another record is saved.
                            if (IsolatedStorageSettings.ApplicationSettings.Contains("AppExit"))
                            {
                                AppExit aeExit = (AppExit)IsolatedStorageSettings.ApplicationSettings["AppExit"];
                                // The utc ticks are shifted by the same fixed offset used for
                                // calendar times, divided by TicksPerMillisecond and then by 1000
                                // to give whole seconds, and truncated to int for Lua.
                                long unixTimestamp = (aeExit.utc.Ticks - 621355968000000000L) / TimeSpan.TicksPerMillisecond / 1000;
                                vm.pushinteger((int)unixTimestamp);
                                vm.pushinteger(aeExit.apptime);
                                IsolatedStorageSettings.ApplicationSettings.Remove("AppExit");
                                return 2;
                            }
                            else
                            {
                                return 0;
                            }
                        }
                    case 64:
                        {
                            //crc32 (data <&initial>) -> long 
                            LString str = vm.checklstring (1);
                            // The initial value is XORed with CRC32_INIT before use, so with the
                            // default 0 the calculation starts from all ones.
                            uint initial_crc = (uint)vm.optlong (2, 0);
                            uint crc = this.sys.util.crc32 (initial_crc ^ CRC32_INIT, str.m_bytes, str.m_offset, str.m_length);
                            // Masking to the low 32 bits keeps the checksum a non-negative number
                            // on the Lua side.
                            vm.pushnumber (crc & 0x00000000FFFFFFFFL);
                            return 1;
                        }                        
                    case 65:
                        { // log (...) -> n/a
                            // log inserts the global print below its own arguments and calls it
                            // with the original count n and no results, so log(a, b) prints like
                            // print(a, b).
                            int n = vm.gettop();
                            vm.getglobal("print");
                            vm.insert(1);
                            vm.call(n, 0);
                            return 0;
                        }
                    case 66:
                        { // syslog () -> array
                            // syslog takes no arguments. It returns the lines given back by
                            // resetlog as a 1-based array.
                            if (vm.gettop() > 0) {
                                vm.error("bad argument");
                            }
                            string[] loglist = this.sys.log.resetlog();
                            LTable result = new LTable(loglist.Length, 0);
                            int i = 0;
                            // i is incremented before put, so the first line goes to index 1 and
                            // the last to index Length.
                            while (i < loglist.Length) {
                                string t0 = loglist[i++];
                                result.put(i, LString.valueOf(t0));
                            }
                            vm.pushlvalue(result);
                            return 1;
                        }
                    case 67:
                        { // packbits (...)
                            return packbits(vm);
                        }
                    case 68:
                        { // unpackbits (int, ...)
                            return unpackbits(vm);
                        }
                    case 69:
                        { // md5 (data) -> data
                            vm.pushlstring(toLString(this.sys.util.md5(checkByteSegment(vm, 1))));
                            return 1;
                        }
                    case 70:
                        { // sha1 (data) -> data
                            vm.pushlstring(toLString(this.sys.util.sha1(checkByteSegment(vm, 1))));
                            return 1;
                        }
                    case 72:
                        {
                            // jsondecode - convert from JSON to a lua table                                     
                            String json = vm.tostring(1);
                            // jsondecode reads argument 1 with tostring and pushes whatever value
                            // Elranex_Json.Decode returns.
                            vm.pushlvalue(Elranex_Json.Decode(json));
                            return 1;
                        }
                    case 73:
                        {
                            // jsonencode - encode a lua table to json                            
                            LValue table = vm.checktable(1);
                            // jsonencode requires a table and returns the JSON text as a Lua
                            // string.
                            String json = Elranex_Json.Encode(table);
                            vm.pushstring(json);
                            return 1;
                        }                    
                    case 90:
                        { // hasclass(classname)
                            string name = vm.tostring(1);
                            Type clazz = null;
                            try
                            {
                                // Type.GetType is given the name as written. A null result or any
                                // exception counts as not found, so the call answers false rather
                                // than raising an error.
                                clazz = Type.GetType(name);
                            }
                            catch (Exception)
                            {
                            }
                            vm.pushboolean(clazz != null);
                            return 1;
                        }
                    case 135:
                         { // getting the device locale                                              
                            // Only the two-letter language code of the current culture is
                            // reported, for example "en".
                            string activeLang = System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName;

                             LTable tableWithLocale =  new LTable ();
                             
                             tableWithLocale.put ("lang", LString.valueOf(activeLang));

                             vm.pushlvalue(tableWithLocale);
                             
                             return 1;
                         }
                    case 91:
                        { // network (isactive)
                            // network(1), or no argument, lists only active interfaces. Any other
                            // value includes inactive ones too.
                            bool activeOnly = vm.optint(1, 1) == 1;
                            NetworkInfo[] networks = this.sys.device.networks();
                            if (networks != null)
                            {
                                // Interfaces are keyed by class name, so a later interface of the
                                // same class overwrites an earlier one. A class outside 0 to 4
                                // builds its table but never adds it.
                                LTable ret = new LTable(0, networks.Length);
                                for (int i = 0; i < networks.Length; i++)
                                {
                                    NetworkInfo net = networks[i];
                                    if (net == null)
                                        continue;
                                    if (activeOnly && !net.active)
                                        continue;
                                    LTable table = new LTable(0, 5);
                                    if (net.netName != null)
                                        table.put("name", LString.valueOf(net.netName));
                                    // roaming is set only when true, so a non-roaming interface
                                    // has no roaming field.
                                    if (net.isRoaming)
                                        table.put("roaming", LBoolean.valueOf(net.isRoaming));
                                    if (net.mobileCountryCode != null)
                                        table.put("mcc", LString.valueOf(net.mobileCountryCode));
                                    if (net.mobileNetworkCode != null)
                                        table.put("mnc", LString.valueOf(net.mobileNetworkCode));
                                    table.put("active", LBoolean.valueOf(net.active));
                                    switch (net.netClass)
                                    {
                                        case 1: // cdma
                                            switch (net.netLevel)
                                            {
                                                case 0:
                                                    table.put("level", LString.valueOf("1XRTT"));
                                                    break;
                                                case 1:
                                                    table.put("level", LString.valueOf("EVDO"));
                                                    break;
                                                case 2:
                                                    table.put("level", LString.valueOf("DORA"));
                                                    break;
                                                default:
                                                    table.put("level", LString.valueOf("unknown"));
                                                    break;
                                            }
                                            ret.put("cdma", table);
                                            break;
                                        case 0: // gsm
                                            switch (net.netLevel)
                                            {
                                                case 0:
                                                    table.put("level", LString.valueOf("GPRS"));
                                                    break;
                                                case 1:
                                                    table.put("level", LString.valueOf("EDGE"));
                                                    break;
                                                case 2:
                                                    table.put("level", LString.valueOf("UMTS"));
                                                    break;
                                                case 3:
                                                    table.put("level", LString.valueOf("HSDPA"));
                                                    break;
                                                case 4:
                                                    table.put("level", LString.valueOf("HSUPA"));
                                                    break;
                                                case 5:
                                                    table.put("level", LString.valueOf("HSPA"));
                                                    break;
                                                default:
                                                    table.put("level", LString.valueOf("unknown"));
                                                    break;
                                            }
                                            ret.put("gsm", table);
                                            break;
                                        case 3: // wimax
                                            ret.put("wimax", table);
                                            break;
                                        case 2: // wifi
                                            ret.put("wifi", table);
                                            break;
                                        case 4: // eth
                                            ret.put("eth", table);
                                            break;
                                    }
                                }
                                vm.pushlvalue(ret);
                            }
                            else
                            {
                                vm.pushnil();
                            }
                            return 1;
                        }
                    case 92:
                        { // promptuser(key, callback, desc)                            
                            // The key is mapped by deviceIdKey. An unknown name gives -1, which
                            // ends in the nil, false result below.
                            int result = deviceIdKey(vm.checkstring(1));
                            int callbackid = -1;
                            // callbackid stays -1 unless argument 2 is a number.
                            if (vm.isnumber(2))
                            {
                                callbackid = vm.checkint(2);
                            }

                            // The permissions form reads permission names from argument 3 onward.
                            // promptuser("permissions", 5, "internet", "media") maps the names to
                            // {31, 33} and returns "undefined", the prompted flag, then one
                            // boolean per permission.
                            if (result == 7) // permissions
                            {
                                bool[] prompted_output = new bool[1];
                                int size = vm.gettop ();
                                // Fewer than two arguments raises an error. With exactly two, the
                                // permission list is empty.
                                if (size < 2) {
                                    vm.error("number of arguments have to be > 2");
                                }
                                size = size - 2;
                                int[] int_list = new int[size];
                                for (int i = 0; i < size; i++) {
                                    string str_key = vm.checkstring(i + 3);
                                    int_list[i]= permissionIdKey (str_key);
                                    if (int_list[i] == -1) {
                                        vm.error("Invalid permission specified " + str_key);
                                    }
                                }

                                bool[] values = this.sys.device.getProtectedData(int_list, prompted_output, callbackid);
                                // The stack is cleared first, so the returned values are exactly
                                // the ones pushed below.
                                vm.settop(0);
                                vm.pushstring ("undefined");
                                vm.pushboolean(prompted_output[0]);
                                for (int i = 0; i < values.Length; i++) {
                                    vm.pushboolean(values[i]);
                                }
                                return values.Length + 2;
                            }
                            else if (result >= 0)
                            {
                                bool[] prompted_output = new bool[1];
                                // Other known keys return the protected value string and whether
                                // the user was prompted for it.
                                string prompt_result = this.sys.device.getProtectedData(result, callbackid, prompted_output);
                                vm.pushstring(prompt_result);
                                vm.pushboolean(prompted_output[0]);
                            }
                            else
                            {
                                vm.pushnil();
                                vm.pushboolean(false);
                            }
                            return 2;
                        }
                    case 100:
                        { // credentials (results, key)                            
                            // Used as the credentials __index: argument 1 is the credentials table
                            // and argument 2 the missing key. A found value is stored in the
                            // table, so later reads find it directly and skip this lookup.
                            LTable results = vm.checktable(1);
                            LString name = vm.tolstring(2);
                            int result = deviceIdKey(name.toNativeString());

                            // An unknown key maps to -1 and is passed to getProtectedData
                            // unchanged.
                            string value = this.sys.device.getProtectedData(result, 1, null);
                            if (value != null)
                            {
                                LString mobivalue = LString.valueOf(value);
                                results.put(name, mobivalue);
                                vm.pushlstring(mobivalue);
                            }
                            else
                            {
                                vm.pushnil();
                            }
                            return 1;
                        }
                    case 132:
                        { // __index
                            vm.checktable(1);
                            string k = vm.checkstring(2);

                            // device.player reports the app version. Any other absent device field
                            // reads as nil, and macaddr also shows a platform warning.
                            if (k == "player")
                            {
                                vm.pushlvalue(new LString(this.sys.device.AppVersion));
                            }
                            else if (k == "macaddr")
                            {
                                SysWarning.ShowWarning(warning_id.device_macaddr, "device.macaddr not supported on wp7");
                                vm.pushnil();
                            } else {
                                vm.pushnil();
                            }
                            return 1;
                        }
                    case 133:
                        { // __newindex
                            vm.checktable(1);
                            String k = vm.checkstring(2);
                            LValue v = vm.checkany(3);

                            // The value is never stored in device. For every key but player it is
                            // pushed back.
                            if (k != "player")
                                vm.pushlvalue(v);  // for compatibility

                            return 1;
                        }
                    case 93:
                        { // showkeyboard(show)
                            // showkeyboard only checks that its argument is a boolean and returns
                            // nil.
                            if (!vm.isboolean(1))
                                vm.error("bad argument #1");
                            vm.pushnil();
                            return 1;
                        }
                    case 96:
                        { // return current signal level
                            vm.pushnil();
                            return 1;
                        }
                    case 107:
                        {// WP doesn't have caps, return default values for androidd & ios
                            // The capability table is fixed, not read from the device. The same
                            // six entries are returned on every call.
                            LTable table = new LTable(0, 3);                            
                            table.put("rtspseek", LBoolean.TRUE);
                            table.put("pgdlseek", LBoolean.TRUE);
					        table.put("fmp4", LBoolean.TRUE);
					        table.put("pgdl", LBoolean.TRUE);
					        table.put("lte", LBoolean.FALSE);
					        table.put("http_cache", LBoolean.TRUE);
                            vm.pushlvalue(table);
                            return 1;                            
                        }
                    case 105:
                        {// upgrade(execute, callback, interval)
                            // execute must be a boolean, callback nil or a function, and interval
                            // nil or a string. Each is checked before anything is passed to
                            // device.upgrade.
                            if (!vm.isboolean(1))
                                vm.error("bad argument #1");
                            if (!(vm.isnil(2) || vm.isfunction(2)))
                                vm.error("bad argument #2");
                            if (!(vm.isnil(3) || vm.isstring(3)))
                                vm.error("bad argument #3");

                            bool execute = vm.toboolean(1);
                            SysClosureCallback cb = optSysCallbackArg(vm, 2);
                            string interval = null;
                            if (!vm.isnoneornil(3))
                                interval = vm.checkstring(3);

                            this.sys.device.upgrade(execute, cb, interval);
                            
                            return 0;                            
                        }
                    case 134:
                        {// pushenabled (WP7 does not have concept of push notification)
                            vm.pushboolean(true);                           
                            return 1;                           
                        }
                    case 106:
                        {// pushregister (maps to http notification in WP7)

                            // The channel is looked up by a fixed name on each call, so a channel
                            // that already exists under that name is reused.
                            var channelName = "prirovel_push_channel";
                            pushChannel = HttpNotificationChannel.Find(channelName);

                            if (!vm.isboolean(1)) {
                                vm.error("bad argument #1");                                                                
                            }
                            if (!(vm.isnil(2) || vm.istable(2)))
                                vm.error("bad argument #2");
                                
                            bool enable = vm.toboolean(1);
                            // pushregister(false) closes any existing channel and returns false.
                            if (!enable) {
                                if (pushChannel != null)
                                {
                                    pushChannel.Close();
                                }
                                vm.pushboolean(false);
                                return 1;
                            }

                            
                            if (pushChannel == null)
                            {                                                                       
                                // A new channel gets the four handlers and is opened. Its register
                                // event is posted later, from pushChannel_ChannelUriUpdated, once
                                // a URI arrives.
                                pushChannel = new HttpNotificationChannel(channelName);
                                pushChannel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>(pushChannel_ChannelUriUpdated);
                                pushChannel.ErrorOccurred += new EventHandler<NotificationChannelErrorEventArgs>(pushChannel_ErrorOccurred);
                                pushChannel.ShellToastNotificationReceived += new EventHandler<NotificationEventArgs>(pushChannel_ShellToastNotificationReceived);
                                pushChannel.HttpNotificationReceived += new EventHandler<HttpNotificationEventArgs>(pushChannel_HttpNotificationReceived);
                                pushChannel.Open();

                            }
                            else
                            {
                                // For an existing channel, each enabling call binds toast and tile
                                // when needed, attaches the four handlers, and posts the current
                                // URI as a successful registration straight away.
                                if (!pushChannel.IsShellToastBound) { pushChannel.BindToShellToast(); }
                                if (!pushChannel.IsShellTileBound) { pushChannel.BindToShellTile(); }
                                pushChannel.ChannelUriUpdated += new EventHandler<NotificationChannelUriEventArgs>(pushChannel_ChannelUriUpdated);
                                pushChannel.ErrorOccurred += new EventHandler<NotificationChannelErrorEventArgs>(pushChannel_ErrorOccurred);
                                pushChannel.ShellToastNotificationReceived += new EventHandler<NotificationEventArgs>(pushChannel_ShellToastNotificationReceived);
                                pushChannel.HttpNotificationReceived += new EventHandler<HttpNotificationEventArgs>(pushChannel_HttpNotificationReceived);
                                channelUri = pushChannel.ChannelUri.ToString();
                                
                                WinmoEvent evnt = WinmoEvent.getWinmoEvnet();
                                
                                if (evnt != null)
                                {
                                    String error = string.Empty;
                                    bool status = true;
                                    bool valid = true;
                                    evnt.postPushRegisterEvent(error, status, valid, channelUri);
                                    
                                }
                            }

                            vm.pushboolean(true);                           
                            return 1;
                       }

                    case 97:
                        {// availmem
                            vm.pushnumber(this.sys.device.getAvailMemory());
                            return 1;
                        }
                    case 95:
                        {// battery
                            bool powervalue = false;
                            // battery returns nil for the level, then true only when the device
                            // runs on external power.
                            if (DeviceStatus.PowerSource == PowerSource.External) {
                                powervalue = true;
                            } else { 
                                powervalue = false;
                            }                            
                            vm.pushnil();
                            vm.pushboolean(powervalue);
                            return 2;
                        }
                    case 94:
                        {// getmode
                            // getmode(2) answers the airplane question by network availability:
                            // true when no network is available. getmode(3) returns nil, and any
                            // other type raises an error.
                            int type = vm.tointeger(1);
                            if (type == 2) {
                                if (DeviceNetworkInformation.IsNetworkAvailable == true) {
                                    vm.pushboolean(false);
                                } else {
                                    vm.pushboolean(true);
                                }
                            } else if (type == 3) {
                                //tvout not applicable to WP7
                                vm.pushnil();
                            } else {
                                vm.error("bad argument #1");
                            }
                            return 1;
                        }
                    case 98:
                        {// totalmem
                            vm.pushnumber(this.sys.device.getTotalMemory());
                            return 1;
                        }
                    case 99:
                        { // browser(url) 
                            // The browser options use the same table format as the network calls
                            // and go through optNetOptions.
                            vm.pushboolean(sys.device.openBrowser(vm.checkstring(1), optNetOptions(vm, 2)));
                            return 1;
                        }
                    case 101:
                        { // vibrate(time_ms)
                            // The duration must be an integral number of milliseconds.
                            if (!vm.checknumber(1).Integer)
                                vm.error("bad argument #1");
                            this.sys.device.vibrate(vm.checkint(1));
                            return 0;
                            
                        }
                    case 102:
                        { // set custom menu key
                            vm.checktable(1);
                            // setmenus validates its table, then returns false with "not
                            // implemented".
                            vm.pushboolean(false);
                            vm.pushstring("not implemented");
                            return 2;
                        }
                    case 103:
                        { // __index                                                                               
                            LTable t = vm.checktable(1);
                            LString key = vm.tolstring(2);

                            // Only "sd" and "internal" map to path codes (10 and 11); other keys
                            // pass -1 to getPath. A non-null path is stored in device.paths, so
                            // later reads of that key skip this lookup.
                            int keyType = devicePathKey(key.toNativeString());                                                        
                            string result = this.sys.device.getPath(keyType);
                            if (result != null)
                            {
                                LString resultString = LString.valueOf(result);
                                t.put(key, resultString);
                                vm.pushlstring(resultString);
                            }
                            else
                            {                                                            
                                    vm.pushnil();                                                            
                            }
                            return 1;                                                        
                        }
                    case 104:
                        { // gps           
                            LTable ret = new LTable(3, 0);
				            // gps() returns a boolean array read at indexes 1 to 3 against
				            // Gps_Modes.modes; index 0 is not read.
				            bool[] gps_sources = this.sys.gps.gps();

				            for(int i = 1; i <= 3; i++) {
					            ret.put(Gps_Modes.modes[i], LBoolean.valueOf(gps_sources[i]));
				            }

				            vm.pushlvalue(ret);
				            return 1;                            
                        }
                    case 109:
                        { // not implemented error
                            // Shared by every unsupported function (store, haptic, tvout and the
                            // torvabex menus), each returning a single nil.
                            vm.pushnil();
                            return 1;
                        }
                    case 123:
                        {//newindex
                            // Assignments to UI proxy tables are handed to SysBindingUI together
                            // with the uiElements registry.
                            return SysBindingUI.Sys_UI_Load_New_Index.UILoadNewIndex(vm, this.sys, uiElements);
                        }
                    // ==============================================================
                    // data
                    // ==============================================================
                    case 119:
                        {
                            // Reads on UI proxy tables, including the table returned by
                            // selectdata, are resolved by SysBindingUI against uiElements.
                            return SysBindingUI.Sys_UI_Load_Index.UILoadIndex(vm, this.sys, uiElements);
                        }
                    case 118:
                        { // selectdata
                            // selectdata records the running state and Sys for the static fire*
                            // methods. Each later call overwrites them with its own.
                            myLuaState = vm;
                            mySys = this.sys;

                            // Argument 1 is optional and defaults to "MainPage".
                            string name = vm.optstring(1, "MainPage");
                            
                            LTable tn = new LTable(); // Data table
                            LTable metatable = new LTable();
                            SysBinding.setFunction(metatable, mySys, "__index", 119);
                            tn.luaSetMetatable(metatable);

                            LTable back = new LTable();
                            LTable backmetatable = new LTable();
                            // The back-button proxy is named "device_btn_back", the same prefix
                            // OnBackKeyPress uses when it looks up "device_btn_back.onclick".
                            back.hashSet(new LString("Name"), "device_btn_back");
                            SysBinding.setFunction(backmetatable, mySys, "__index", 119);
                            SysBinding.setFunction(backmetatable, mySys, "__newindex", 123);
                            back.luaSetMetatable(backmetatable);
                            // The entry is replaced on each selectdata call, so a later call
                            // gets a fresh back button entry.
                            uiElements["device_btn_back"] = back;

                            // poplvalue removes the top stack value, then the metatabled data
                            // table is pushed as the only result.
                            vm.poplvalue();

                            vm.pushlvalue(tn);

                            return 1;
                        }
                    default:
                        {
                            return 0;
                        }
                }
            } catch (ArgumentException e) {
                vm.error("bad argument " + e.Message + " to " + name);
                return 0;
            }            
        }

        /// <summary>
        /// Raw push: the body stream is read to its end as text and posted as RawData with a fixed
        /// message. Nothing is posted when no WinmoEvent exists.
        /// </summary>
        void pushChannel_HttpNotificationReceived(object sender, HttpNotificationEventArgs e)
        {
            WinmoEvent evnt = WinmoEvent.getWinmoEvnet();
            String stringEvent = string.Empty;
            String message = "Raw Data Push";
            LTable rawdata = new LTable();            

            if (evnt != null) {                         
                using (System.IO.StreamReader sr = new System.IO.StreamReader(e.Notification.Body)) {
                    stringEvent = sr.ReadToEnd();
                }
                rawdata.put("RawData", LString.valueOf(stringEvent));
                evnt.postPushReceivedEvent(message, rawdata);
            }
        }

        /// <summary>
        /// Toast push: Text1 becomes the event text, and the Param field is turned into key/value
        /// fields of the posted table.
        /// </summary>
        void pushChannel_ShellToastNotificationReceived(object sender, NotificationEventArgs e)
        {
            WinmoEvent evnt = WinmoEvent.getWinmoEvnet();
            String stringEvent = string.Empty;
            String title = string.Empty;
            String body = string.Empty;
            String toast = string.Empty;
            String param = string.Empty;

            if (evnt != null) {
                if (e.Collection.ContainsKey("wp:Text1")) {
                    title = e.Collection["wp:Text1"].ToString();
                }
                if (e.Collection.ContainsKey("wp:Text2")) {
                    body = e.Collection["wp:Text2"].ToString ();
                }
                if (e.Collection.ContainsKey("wp:Param")) {
                    param = e.Collection["wp:Param"].ToString ();
                }
                stringEvent = title;
                LTable rawdata = new LTable ();
                string [] delimiters = new string[] {"?","&"};
                // Param is split on "?" and "&". For "/Page.xaml?id=5&x=a" the parts are
                // "/Page.xaml", which is dropped because it has no "=", then "id=5" and "x=a".
                string [] tempList = param.Split (delimiters, StringSplitOptions.RemoveEmptyEntries);
                foreach(string pair in tempList){
                    // Only the text between the first and second "=" is kept as the value, so
                    // "a=b=c" stores a = "b". Keys are trimmed of "?" and spaces.
                    string [] keyValue = pair.Split ('=');
                    if (keyValue.Length > 1) {
                        string key = keyValue[0].Trim (new char[]{'?', ' '});
                        string value = keyValue[1].Trim ();
                        rawdata.put (key, LString.valueOf (value));
                    }
                }

                evnt.postPushReceivedEvent(stringEvent, rawdata);
            }

        }

        /// <summary>
        /// Channel errors are posted as a register event with valid false, carrying the last known
        /// channel URI, which may be null.
        /// </summary>
        void pushChannel_ErrorOccurred(object sender, NotificationChannelErrorEventArgs e)
        {
            WinmoEvent evnt = WinmoEvent.getWinmoEvnet();
            if (evnt != null)
            {
                string error = e.ErrorType + " " + e.Message + " "+ e.ErrorCode + " " + e.ErrorAdditionalData;
                bool status = true;
                bool valid = false;
                evnt.postPushRegisterEvent(error, status, valid, channelUri);
                
            }
        }

        /// <summary>
        /// Each new URI binds the channel to toast and tile when needed and posts a successful
        /// registration with that URI, which is kept in channelUri for later error reports.
        /// </summary>
        void pushChannel_ChannelUriUpdated(object sender, NotificationChannelUriEventArgs e)
        {
            if (!pushChannel.IsShellToastBound) { pushChannel.BindToShellToast(); }
            if (!pushChannel.IsShellTileBound) { pushChannel.BindToShellTile(); }
            
            WinmoEvent evnt = WinmoEvent.getWinmoEvnet();
            if (evnt != null)
            {
                String error = string.Empty;
                bool status = true;
                bool valid = true;
                channelUri  = e.ChannelUri.ToString();
                evnt.postPushRegisterEvent(error, status, valid, channelUri);                
            }
        }

        // ======================================================================
        // Utilities
        // ======================================================================
        private HttpNotificationChannel pushChannel;
        /// <summary>
        /// Last channel URI seen, either from ChannelUriUpdated or read from an existing channel in
        /// pushregister; it stays null until then.
        /// </summary>
        private string channelUri;
        /// <summary>
        /// Per-instance state set by the constructor: sys is the Sys every opcode acts on, name the
        /// Lua-visible name used in error messages, and opcode the invoke case to run.
        /// </summary>
        private com.prirovel.client.sys.Sys sys;
        private string name;
        private int opcode;

        
        /// <summary>
        /// Converts the array to a 1-based Lua list: {"a","b"} becomes {[1]="a", [2]="b"}.
        /// </summary>
        internal static LValue toStringList(string[] keys)
        {
            int n = keys.Length;
            LTable t = new LTable(n, 0);
            for (int i = 0; i < n; i++)
                t.put(i + 1, LString.valueOf(keys[i]));
            return t;
        }

        /// <summary>
        /// Raises a type error for a non-boolean value instead of converting it.
        /// </summary>
        private static bool checkBoolean(LuaState vm, int index)
        {
            if (!vm.isboolean(index))
                vm.typerror(index, 1);
            return vm.toboolean(index);
        }

        /// <summary>
        /// nil headers give null; any other value must be a table, converted by LTable.toHeaders.
        /// </summary>
        public static String[][] toHeaders(LuaState vm, int index)
        {
            if (vm.isnil(index))
                return null;
            LTable t = vm.checktable(index);
            return t.toHeaders();
        }

        /// <summary>
        /// Each [name, value] pair becomes a field with the name lower-cased, so "Content-Type" is
        /// read as t["content-type"]. Pairs shorter than two entries are skipped, and a later pair
        /// with the same name overwrites an earlier one. null headers give nil.
        /// </summary>
        public static LValue toTable(String[][] headers)
        {
            if (headers == null)
                return LNil.NIL;
            int n = headers.Length;
            LTable t = new LTable(n, 0);
            for (int i = 0; i < n; i++)
            {
                if (headers[i] != null && headers[i].Length >= 2)
                {
                    t.put(headers[i][0].ToLower(), new LString(headers[i][1]));
                }
            }
            return t;
        }

        /// <summary>
        /// Builds an LString over the segment's bytes, offset and length, so it can be pushed to
        /// Lua.
        /// </summary>
        public static LString toLString(ByteSegment val)
        {
            return new LString(val.m_bytes, val.m_offset, val.m_length);
        }
        /// <summary>
        /// Builds a segment over the byte range that tolstring returns for the argument.
        /// </summary>
        private ByteSegment checkByteSegment(LuaState vm, int index)
        {
            LString value = vm.tolstring(index);
            return new ByteSegment(value.m_bytes, value.m_offset, value.m_length);
        }

        /// <summary>
        /// nil gives null; any other value must be a string.
        /// </summary>
        private ByteSegment optByteSegment(LuaState vm, int index)
        {
            if (vm.isnil(index))
                return null;
            LString value = vm.checklstring(index);
            return new ByteSegment(value.m_bytes, value.m_offset, value.m_length);
        }

        /// <summary>
        /// Returns defvalue for nil or a missing argument. With allowFloats false, a non-integer
        /// number becomes -1 and fails. Because the default is tested too, a negative default turns
        /// omission into an error. For example, optNatural(vm, 4, 0, false) raises an error for 2.5
        /// and returns 0 for nil.
        /// </summary>
        private static int optNatural(LuaState vm, int narg, int defvalue, bool allowFloats)
        {
            LNumber v = vm.optnumber(narg, null);
            int result = (v == null ? defvalue : ((v.Integer || allowFloats) ? v.toNativeInt() : -1));
            if (result < 0)
                vm.argerror(narg, "expected nil or non-negative int");
            return result;
        }

        /// <summary>
        /// checkNatural accepts fractional numbers, which are truncated by toNativeInt. Its -1
        /// default makes the argument required.
        /// </summary>
        public static int checkNatural(LuaState vm, int narg)
        {
            return optNatural(vm, narg, -1, true);
        }

        /// <summary>
        /// Matching is case-insensitive because the input is upper-cased first, and the upper-cased
        /// form is returned.
        /// </summary>
        private String optHttpMethod(LuaState vm, int narg, String defvalue)
        {
            String method = vm.optstring(narg, defvalue).ToUpper();
            if ("GET".Equals(method) || "POST".Equals(method) || "HEAD".Equals(method) || "TRACE".Equals(method)
                || "PUT".Equals(method) || "OPTIONS".Equals(method) || "DELETE".Equals (method))
            {
                return method;
            }
            return "GET";
        }

        /// <summary>
        /// nil gives null. Otherwise every key of the table is type-checked with argcheck. helper
        /// and ni start at 0 and stay 0 when their keys are absent.
        /// </summary>
        private NetOptions optNetOptions(LuaState vm, int narg)
        {
            if (vm.isnil(narg))
                return null;
            LTable t = vm.checktable(narg);
            String proxy = null;
            int proxyport = 0;
            int bufferOption = 0;
            int helper = 0; // auto
            String apn = null;
            int ni = 0; // auto
            String username = null;
            String password = null;
            byte[] license = null; int licenseOffset = 0, licenseLength = 0;
            LValue k = LNil.NIL;
            while (t.next(vm, k, false))
            {
                k = vm.tolstring(-2);
                if (k.Equals(SysConstants.USE_PROXY))
                {
                    vm.argcheck(vm.type(-1) == Lua.LUA_TBOOLEAN, narg, string.Concat (k.toNativeString(), ": boolean expected, got ", vm.typename(-1)));
                    // The proxy flag sets helper to 1 for true and 2 for false.
                    helper = (vm.toboolean(-1) ? 1 : 2); // proxy : direct
                }
                else if (k.Equals ((LValue)SysConstants.NET_INTERFACE))
                {
                    vm.argcheck (vm.isstring (-1), narg, string.Concat (k.toNativeString(), ": string expected, got ", vm.typename(-1)));
                    string netIf = vm.tostring (-1);
                    // "wifi" gives 2, "mobile" gives 1 and any other string gives -1.
                    if ("wifi".Equals (netIf)) {
                        ni = 2;
                    } else if ("mobile".Equals (netIf)) {
                        ni = 1;
                    } else {
                        ni = -1;
                    }
                }
                else if (k.Equals(SysConstants.PROXY_HOST))
                {
                    vm.argcheck(vm.isstring(-1), narg, string.Concat (k.toNativeString(), ": string expected, got ", vm.typename(-1)));
                    proxy = vm.tostring(-1);
                }
                else if (k.Equals(SysConstants.PROXY_PORT))
                {
                    vm.argcheck(vm.isnumber(-1), narg, string.Concat (k.toNativeString(), ": number expected, got ", vm.typename(-1)));
                    proxyport = vm.tointeger(-1);
                }
                else if(k.Equals(SysConstants.APN))
                {
                    vm.argcheck(vm.isstring(-1), narg, string.Concat(k.toNativeString(), ": string expected, got ", vm.typename(-1)));
                    apn = vm.tostring(-1);
                }                
				else if(k.Equals(SysConstants.APN_USERNAME))
				{
					vm.argcheck(vm.isstring(-1), narg, string.Concat(k.toNativeString(), ": string expected, got ", vm.typename(-1)));
					username = vm.tostring(-1);
				}
				else if(k.Equals(SysConstants.APN_PASSWORD))
				{
					vm.argcheck(vm.isstring(-1), narg, string.Concat(k.toNativeString(), ": string expected, got ", vm.typename(-1)));
					password = vm.tostring(-1);
				}
                else if (k.Equals (SysConstants.TV_OUT)) {
                    vm.argcheck (vm.isboolean (-1), narg, string.Concat (k.toNativeString(), ": boolean expected, got ", vm.typename(-1)) );
                }
                else if (k.Equals (SysConstants.BUFFER_OPTION)) {
                    vm.argcheck (vm.isnumber (-1), narg, string.Concat (k.toNativeString(), ": boolean expected, got ", vm.typename(-1)) );
                    bufferOption = vm.tointeger (-1);
                }
                else if (k.Equals (SysConstants.LICENSE)) {
                    LString lic = vm.checklstring (-1);
                    license = lic.m_bytes;
                    licenseOffset = lic.m_offset;
                    licenseLength = lic.m_length;
                }
                else
                {
                    vm.argcheck(vm.isnumber(-1), narg, string.Concat (k.toNativeString(), ": number expected, got ", vm.typename(-1)));
                    proxyport = vm.tointeger(-1);
                }						
				vm.pop(2);
            }                        
            vm.pop(1);
            
            NetOptions netOption = new NetOptions(apn, username, password, proxy, proxyport, helper, ni, license, licenseOffset, licenseLength, bufferOption);
            return netOption;
        }

        /// <summary>
        /// nil gives 16, the SEEK_START value. Any other argument must be an integer, so 17.5 or
        /// "end" raises "bad argument #3".
        /// </summary>
        private int optOrigin(LuaState vm, int narg) {
            int origin = 16;
            if (!vm.isnil (narg)) {
                if (vm.isnumber (narg)) {
                    LValue orig = vm.topointer (narg);
                    if (orig is LInteger) {
                        origin = ((LInteger)orig).toNativeInt();
                    } else {
                        vm.error ("bad argument #3");
                    }
                } else {
                    vm.error ("bad argument #3");
                }
            }
            return origin;
        }

        /// <summary>
        /// Load an application resource.
        /// </summary>
        /// <returns>null if not found, contents of resource otherwise</returns>
        private byte[] resource(LuaState vm, string name)
        {
            // Reads _PACKAGE from the calling function's environment. A string package name
            // becomes a path prefix with dots turned into slashes, so package "ui.widgets." and
            // name "a.lua" give "ui/widgets/a.lua".
            vm.pushlvalue(vm.getStackFrame(0).closure.env);
            vm.getfield(-1, SysConstants._PACKAGE);
            if (vm.isstring(-1)) 
                name = vm.tostring(-1).Replace('.', '/') + name;

            System.IO.Stream @in = Platform.Instance.openFile(name);
            if (@in == null)
                return null;
            try
            {
                try
                {
                    // The file is copied into memory in 2048-byte chunks and the input is closed
                    // in finally. Any exception is logged and reported as null, the same as a
                    // missing file.
                    System.IO.MemoryStream stream = new System.IO.MemoryStream();
                    const int chunk = 2048;
                    byte[] buf = new byte[chunk];
                    int count;
                    while ((count = @in.Read(buf, 0, buf.Length)) > 0)
                    {
                        stream.Write(buf, 0, count);
                    }
                    return stream.ToArray();
                }
                finally
                {
                    @in.Close();
                }
            }
            catch (Exception e)
            {
                this.sys.log.log("resource threw " + e);
                return null;
            }
        }

        /// <summary>
        /// Allocate a new lua Task and push it onto the stack.
        /// </summary>
        /// <param name="task">Task object or null if scheduler unavailable</param>        
        private void pushTask(LuaState vm, Task task) {
                if (task != null) {
                vm.pushlvalue(new LUserData(task, SCHEDULE_METATABLE));
                } else {
                vm.pushnil();
            }
        }

        /// <summary>
        /// Allocate a new lua Socket and push it onto the stack.
        /// </summary>
        /// <param name="s">socket or null if net unavailable</param>        
        private int pushSocket(LuaState vm, CSISocket s)
        {
            // The failure message is the same "tcp socket failed" for every kind of socket,
            // including http, file and dir.
            if (s != null)
            {
                vm.pushlvalue(new LUserData(s, AIO_METATABLE));
                return 1;
            }
            vm.pushnil();
            vm.pushlstring(LString.valueOf("tcp socket failed"));
            return 2;
        }

        /// <summary>
        /// Fetch a Callback argument from the Lua stack. 
        /// </summary>
        /// <param name="index">stack index containing an LFunction</param>
        private Callback checkCallbackArg(LuaState vm, int index)
        {
            // The plain schedule callbacks (queue, delay, repeated) use ClosureCallback. The aio,
            // cache, media and event callbacks use SysClosureCallback bound to sys.schedule.
            return new ClosureCallback(vm, vm.checkfunction(index));
        }

        // ------------------------------------------------------------

        private LFunction optFunction(LuaState vm, int index)
        {
            // nil or a missing argument gives null; anything else must be a function.
            if (!vm.isnil(index))
                return (LFunction)vm.checktype(index, Lua.LUA_TFUNCTION);
            return null;
        }

        private SysClosureCallback optSysCallbackArg(LuaState vm, int index)
        {
            LFunction callback = optFunction(vm, index);
            if (callback != null)
                return new SysClosureCallback(vm, callback, this.sys.schedule);
            return null;
        }

        private SysClosureCallback checkSysCallbackArg(LuaState vm, int index)
        {
            return new SysClosureCallback(vm, vm.checkfunction(index), this.sys.schedule);
        }

        internal static CSISocket toSocket(LuaState vm, int i)
        {
            // checkudata checks the wrapped object's type, so passing the wrong kind of userdata
            // raises a Lua error.
            return (CSISocket)vm.checkudata(i, typeof(CSISocket));
        }

        internal static Task toTask(LuaState vm, int i)
        {
            return (Task)vm.checkudata(i, typeof(Task));
        }

        internal static Playback toPlayback(LuaState vm, int i)
        {
            return (Playback)vm.checkudata(i, typeof(Playback));
        }

        /// <summary>
        /// Reads userdata from an integer key of a table argument. nil is accepted only with
        /// allowNil. Other Lua types, or a wrapped object of the wrong class, raise an error naming
        /// the expected and actual types.
        /// </summary>
        private object checkudata(LuaState vm, LTable args, int key, Type expected, bool allowNil)
        {
            LValue lv = args.getValu(key);
            if (lv.luaGetType() == Lua.LUA_TUSERDATA)
            {
                object o = lv.toNativeInstance();
                if (expected.IsInstanceOfType(o))
                {
                    return o;
                }
                vm.error("bad argument #" + key + " (expected " + expected.FullName + ", got " + o.GetType().FullName + ")");
            }
            else if (!lv.Nil || !allowNil)
            {
                vm.error("bad argument #" + key + " (expected userdata, got " + lv.luaGetTypeName().toNativeString() + ")");
            }
            return null;
        }
        
        /// <summary>
        /// Identity names map to the codes passed to getProtectedData. "permissions" (7) switches
        /// promptuser to its list form, and unknown names give -1.
        /// </summary>
        private int deviceIdKey(string key)
        {
            if ("permissions".Equals(key))
            {
                return 7;
            }
            if ("mdn".Equals (key)) {                
                return 0;
            }
            if ("nai".Equals(key)) {                
                return 1;
            }
            if ("esn".Equals(key)) {                
                return 2;
            }
            if ("meid".Equals(key)) {                
                return 3;
            }
            if ("imsi".Equals(key))
            {
                return 4;
            }
            if ("imei".Equals(key))
            {
                return 5;
            }
            if ("pin".Equals(key))
            {
                return 6;
            }
            if ("serial".Equals(key))
            {
                return 12;
            }            
            if ("wifi".Equals(key))
            {
                return 8;
            }
            return -1;
        }

        /// <summary>
        /// Permission names map to codes 20 to 41 for promptuser's permissions form. A name must
        /// match the spelling used here exactly, or it gives -1 and promptuser raises an error.
        /// </summary>
        private int permissionIdKey(string key)
        {
            
            if ("application_mangement".Equals(key))
            {
                return 20;
            }
            if ("bluetooth".Equals(key))
            {
                return 21;
            }
            if ("browser_filter".Equals(key))
            {
                return 22;
            }
            if ("cross_application_communication".Equals(key))
            {
                return 23;
            }
            if ("device_settings".Equals(key))
            {
                return 24;
            }            
            if ("email".Equals(key))
            {
                return 26;
            }            
            if ("file_api".Equals(key))
            {
                return 28;
            }            
            if ("idle_timer".Equals(key))
            {
                return 29;
            }
            if ("input_simulation".Equals (key))
            {
                return 30;
            }
            if ("internet".Equals(key))
            {
                return 31;
            }
            if ("location_data".Equals(key))
            {
                return 32;
            }
            if ("media".Equals(key))
            {
                return 33;
            }
            if ("orgranizer_data".Equals(key))
            {
                return 34;
            }
            if ("phone".Equals(key))
            {
                return 35;
            }
            if ("recording".Equals(key))
            {
                return 36;
            }
            if ("security_data".Equals(key))
            {
                return 37;
            }
            if ("server_network".Equals(key))
            {
                return 38;
            }
            if ("themes".Equals(key))
            {
                return 39;
            }
            if ("usb".Equals(key))
            {
                return 40;
            }
            if ("wifi".Equals(key))
            {
                return 41;
            }
            return -1;
        }
                
        /// <summary>
        /// Only "sd" and "internal" are known path keys.
        /// </summary>
        private int devicePathKey(string key)
        {
            if ("sd".Equals(key))
            {
                return 10;
            }
            else if ("internal".Equals(key))
            {
                return 11;
            }
            return -1;
        }


        /**
         * packbits(int1,w1,int2,w2,...)
         *  Pack a series of bit fields into an integer.
         *  Each field is w bits wide, and the total bits consumed cannot exceed 32.
         *  (LUA)
         */
        public static int packbits(LuaState vm)
        {
            // Arguments are read in pairs as (width, value), and earlier fields end up in higher
            // bits. packbits(4, 3, 8, 255) gives (3 << 8) | 255 = 1023. A trailing unpaired
            // argument is ignored because the loop needs k < n.
            int n = vm.gettop();
            int value = 0;
            int k = 1, total = 0;
            while (k < n)
            {
                int bits = vm.checkint(k++);
                int v = vm.checkint(k++);
                total += bits;
                value <<= bits;
                // Each value is masked to its width, so extra high bits are dropped; width 4 with
                // value 18 contributes 18 & 15 = 2.
                value |= v & ((1 << bits) - 1);
            }
            // The 32-bit limit is checked only after all fields are packed, so an oversized
            // request still ends in this error.
            if (total > 32)
                vm.error("width of all bit fields exceeds 32");
            vm.pushinteger(value);
            return 1;
        }


        /**
         * unpackbits(int,w1,w2,...) -> i1,...,iN
         *  Unpack a an integer into a series of bit fields w bits wide.
         *  (LUA)
         */
        public static int unpackbits(LuaState vm)
        {
            // The packed value is taken as 32 unsigned bits. Fields are then read from the last
            // width argument backward, lowest bits first.
            int v = (int)(vm.checklong(1) & 0x00000000FFFFFFFFL);
            int n = vm.gettop();
            int k;
            // For unpackbits(1023, 4, 8) the loop first takes width 8 and pushes 1023 & 255 = 255,
            // shifts the value down to 3, then takes width 4 and pushes 3 & 15 = 3. The results
            // sit on the stack in reverse order.
            for (k = n; k > 1; --k)
            {
                int bits = vm.checkint(k);
                vm.pushinteger(v & ((1 << bits) - 1));
                v >>= bits;
            }
            // The results are reversed by copying with pushvalue at -1, -3, -5 and so on. Each
            // push moves the stack up by one, so a step of 2 reaches the next earlier result. The
            // top m values then follow the order of the width arguments, giving 3, 255 in the
            // example.
            int m = n - 1, j = 1, x = -1;
            while (j <= m)
            {
                vm.pushvalue(x);
                j++;
                x -= 2;
            }
            return m;
        }        
    }
}
