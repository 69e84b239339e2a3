/*
 * Connects platform control events to Lua closures. setElementEventClosureCallback records a
 * closure bound to a Lua state for each UI element and event attribute, and setElementEventHandler
 * attaches a type-specific native handler to the element. When the control raises its event, that
 * handler turns the event data into Lua values and calls queueElementEventClosureCallback. That
 * call looks up the closure under the map's lock and hands it, with its arguments, to
 * SysUi.sys.schedule. The two setup calls can come in either order, but an event queues nothing
 * until a closure has been set for that element and attribute.
 */
using System;
using System.Collections.Generic;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using dorledex;
using org.luaj.vm;
using Newtonsoft.Json;
using System.Windows.Navigation;

namespace com.prirovel.client.luaj
{
    public static class SysUIEventManager
    {
        /// <summary>
        /// The outer key is the element instance and the inner key is the event attribute; every
        /// read and write at both levels happens inside a lock on this dictionary.
        /// </summary>
        private static Dictionary<UIElement, Dictionary<SysUIAttribute, ClosureCallback>> uielementHandlers = 
            new Dictionary<UIElement, Dictionary<SysUIAttribute, ClosureCallback>>();

        /// <summary>
        /// A Lua function installs or replaces the closure for that attribute; any other value,
        /// such as nil, removes it, and the inner map is created only when a function is first
        /// stored.
        /// </summary>
        internal static void setElementEventClosureCallback(UIElement element, SysUIAttribute attr, LValue value, LuaState vm)
        {
            Dictionary<SysUIAttribute, ClosureCallback> uielementMap = null;
            lock (uielementHandlers)
            {
                uielementHandlers.TryGetValue(element, out uielementMap);
                if (value is LFunction)
                {
                    if (uielementMap == null)
                        uielementHandlers[element] = uielementMap = new Dictionary<SysUIAttribute, ClosureCallback>();
                    uielementMap[attr] = new ClosureCallback(vm, (LFunction)value);
                }
                else
                {
                    if (uielementMap != null)
                        uielementMap.Remove(attr);
                }
            }
        }

        /// <summary>
        /// Returns false when the element or attribute has no closure, so callers such as the
        /// back-key handler can react; the lookup is done under the lock, but the schedule call
        /// happens after the lock is released.
        /// </summary>
        internal static bool queueElementEventClosureCallback(UIElement element, SysUIAttribute attr, Object[] args)
        {
            ClosureCallback handler = null;
            lock (uielementHandlers)
            {
                Dictionary<SysUIAttribute, ClosureCallback> uielementMap;
                if (!uielementHandlers.TryGetValue(element, out uielementMap) ||
                    !uielementMap.TryGetValue(attr, out handler))
                    return false;
            }
            SysUi.sys.schedule.queue(handler, args);
            return true;
        }

        /// <summary>
        /// Reports the page HTML and its absolute URL to onloaded; when the browser has no Source,
        /// the URL argument is an empty string.
        /// </summary>
        private static void browserNavigatedEventHandler(object sender, NavigationEventArgs e)
        {
            if (!(sender is Microsoft.Phone.Controls.WebBrowser))
                return;
            Microsoft.Phone.Controls.WebBrowser browserControl = sender as Microsoft.Phone.Controls.WebBrowser;

            string urlString = "";
            if (browserControl.Source != null)
                urlString = browserControl.Source.AbsoluteUri;
            
            string htmlString = browserControl.SaveToString();

            SysUIEventManager.queueElementEventClosureCallback(browserControl, SysUIAttribute.onloaded, new LValue[] { LString.valueOf(htmlString), LString.valueOf(urlString)});            
        }

        /// <summary>
        /// Null or empty input gives null rather than an empty array; LValue items pass through
        /// unchanged and all others go through LValue.fromNativeValue, so for { an LString, 5 } the
        /// string is kept as it is and only 5 is converted.
        /// </summary>
        public static LValue[] argsToLua(Object[] args)
        {
            if (args == null || args.Length == 0)
                return null;
            LValue[] values = new LValue[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is LValue)
                    values[i] = (LValue)args[i];
                else
                    values[i] = LValue.fromNativeValue(args[i]);
            }
            return values;
        }

        /// <summary>
        /// Registered with CustomEvents in setElementEventHandler; the event attribute comes from
        /// the caller, not from the control type.
        /// </summary>
        public static void CustomEventHandler(UIElement sender, SysUIAttribute evnt, Object[] args)
        {
            queueElementEventClosureCallback(sender, evnt, argsToLua(args));
        }

        /// <summary>
        /// The group's index is passed to Lua as given, with no +1 shift.
        /// </summary>
        private static void RadioButtonGroupClickHandler(object obj, int index)
        {
            queueElementEventClosureCallback(obj as UIElement, SysUIAttribute.onclick, new LValue[1] { LInteger.valueOf(index) });            
        }

        /// <summary>
        /// Attached to Hold on each ButtonBase element; it sends onlongpress with no arguments.
        /// </summary>
        private static EventHandler<System.Windows.Input.GestureEventArgs> buttonLongPressHandler = new System.EventHandler<System.Windows.Input.GestureEventArgs>((object sender, System.Windows.Input.GestureEventArgs e) =>
        {
            if (sender is ButtonBase)
            {
                queueElementEventClosureCallback(sender as ButtonBase, SysUIAttribute.onlongpress, null);
            }
        });

        /// <summary>
        /// CheckBox derives from ButtonBase, so it is tested first and sends onchange with its
        /// checked state instead of a bare onclick.
        /// </summary>
        private static RoutedEventHandler buttonEventHandler = new RoutedEventHandler((object sender, RoutedEventArgs e) => 
        {
            if (sender is CheckBox)
            {
                CheckBox button = sender as CheckBox;
                queueElementEventClosureCallback(sender as CheckBox, SysUIAttribute.onchange, new LValue[] { LBoolean.valueOf((button.IsChecked)) });
            }                        
            else if (sender is ToggleSwitch)
            {
                ToggleSwitch tsw = sender as ToggleSwitch;
                queueElementEventClosureCallback(sender as ToggleSwitch, SysUIAttribute.onchange, new LValue[] { LBoolean.valueOf((tsw.IsChecked)) });
            }
            else if (sender is ButtonBase)
            {
                queueElementEventClosureCallback(sender as ButtonBase, SysUIAttribute.onclick, null);
            }
        });

        /// <summary>
        /// Subscribed to both Checked and Unchecked, so each flip sends the new IsChecked value as
        /// onchange.
        /// </summary>
        private static EventHandler<RoutedEventArgs> toggleEventHandler = new System.EventHandler<RoutedEventArgs>((object sender, RoutedEventArgs e) =>
        {
            if (sender is ToggleSwitch)
            {
                ToggleSwitch tsw = sender as ToggleSwitch;
                queueElementEventClosureCallback(sender as ToggleSwitch, SysUIAttribute.onchange, new LValue[] { LBoolean.valueOf((tsw.IsChecked)) });
            }
        });

        private static ElranexButton.OnSelectEventHandler mobibuttonEventHandler = new ElranexButton.OnSelectEventHandler((object sender, RoutedEventArgs e) =>
        {
            if (sender is ElranexButton)
            {
                queueElementEventClosureCallback(sender as ElranexButton, SysUIAttribute.onclick, null);
            }
        });

        /// <summary>
        /// Each text change sends the whole current text, not only the edited part.
        /// </summary>
        private static TextChangedEventHandler textboxEventHandler = new TextChangedEventHandler((object sender, TextChangedEventArgs e) =>
        {
            if (sender is TextBox)
            {
                TextBox tb = sender as TextBox;
                queueElementEventClosureCallback(tb, SysUIAttribute.onchange, new LValue[] { LString.valueOf(tb.Text) });
            }
        });

        public static void listpickerEventHandler(object sender, SelectionChangedEventArgs e)
        {
            if (sender is ListPicker)
            {
                ListPicker picker = sender as ListPicker;
                // Only changes that removed an item are reported, so a selection that merely fills
                // an empty picker sends nothing.
                if (e.RemovedItems.Count > 0)
                    queueElementEventClosureCallback(sender as ListPicker, SysUIAttribute.onrowclick, new LValue[] { listPickerToLuaTable(picker) });
            }
            else if (sender is Pivot)
            {
                // Pivot and Panorama send a 1-based page index as onclick, so SelectedIndex 0 is
                // sent as 1.
                queueElementEventClosureCallback(sender as Pivot, SysUIAttribute.onclick, new LValue[] { LInteger.valueOf(((Pivot)sender).SelectedIndex + 1) });
                // When the current bundle has an entry at navigate[1], that entry also gets the
                // 1-based index, but only when a previous page was actually left.
                if (UIBundle.CurrentBundle != null && UIBundle.CurrentBundle.navigate[1] != null)
                {
                    if (e.RemovedItems.Count > 0 && e.RemovedItems[0] != null)
                        UIBundle.CurrentBundle.navigate[1].onChange(((Pivot)sender).SelectedIndex + 1);
                 }
            }
             else if (sender is Panorama)
            {
                // Same handling as the Pivot branch above.
                queueElementEventClosureCallback(sender as Panorama, SysUIAttribute.onclick, new LValue[] { LInteger.valueOf(((Panorama)sender).SelectedIndex + 1) });
                if (UIBundle.CurrentBundle != null && UIBundle.CurrentBundle.navigate[1] != null)
                {
                    if (e.RemovedItems.Count > 0 && e.RemovedItems[0] != null)
                        UIBundle.CurrentBundle.navigate[1].onChange(((Panorama)sender).SelectedIndex + 1);
                }
            }

        }

        /// <summary>
        /// Builds a table whose only entry is "index", holding SelectedIndex + 1: the first item
        /// gives 1 and no selection (-1) gives 0.
        /// </summary>
        private static LValue listPickerToLuaTable(ListPicker list)
        {
            LTable luaRowData = new LTable();
            luaRowData.hashSet(LString.valueOf("index"), LInteger.valueOf(list.SelectedIndex + 1));
            return luaRowData;
        }

        // Held weakly, so an app bar item of a page that has gone does not stay referenced here.
        private static System.Runtime.CompilerServices.ConditionalWeakTable<object, EventHandler> appBarItemClickHandlers = new System.Runtime.CompilerServices.ConditionalWeakTable<object, EventHandler>();

        /// <summary>Replaces the Click handler that an earlier call gave this app bar item.</summary>
        private static void setAppBarItemClickHandler(IApplicationBarMenuItem item, EventHandler handler)
        {
            // ConditionalWeakTable.Add throws for a key that is already present, so the earlier
            // entry is removed, and its handler unsubscribed, before the new one is stored; this
            // keeps one Click handler per item across repeated setup calls.
            EventHandler oldHandler;
            if (appBarItemClickHandlers.TryGetValue(item, out oldHandler))
            {
                item.Click -= oldHandler;
                appBarItemClickHandlers.Remove(item);
            }
            appBarItemClickHandlers.Add(item, handler);
            item.Click += handler;
        }

        private static void appBarEventHandler(ElranexAppBar sender, int index)
        {
            //index is the 1-indexed item clicked in the appbar, starting with buttons
            queueElementEventClosureCallback(sender, SysUIAttribute.onclick, new LValue[] { LInteger.valueOf(index) });
        }

        /// <summary>
        /// The default back navigation is cancelled only when a Lua onclick closure exists for
        /// SysUi.device_btn_back; otherwise Cancel is false and the back press goes ahead.
        /// </summary>
        public static void backKeyPressEventHandler(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if(queueElementEventClosureCallback(SysUi.device_btn_back, SysUIAttribute.onclick, null))
                e.Cancel = true;
            else
                e.Cancel = false;
        }

        public static void radioRowClickHandler(UIElement sender, IElranexTableRow row, string uielename, int index)
        {
            // The row index is turned to 1-based for Lua; the row must be a ElranexTableRowImpl or
            // the cast gives null and toLuaTable throws.
            queueElementEventClosureCallback(sender, SysUIAttribute.onrowclick,
                        new LValue[] { (row as com.prirovel.client.luaj.ElranexTableRowImpl).toLuaTable(),
                            LString.valueOf(uielename), LInteger.valueOf(index + 1) });
        }

        /// <summary>
        /// Sends value, minimum and maximum truncated to int, in that order, which is the same
        /// argument layout the slider handler uses.
        /// </summary>
        public static void positionUpdate(RangeBase r)
        {
            queueElementEventClosureCallback(r, SysUIAttribute.onchange,
                        new LValue[] { LInteger.valueOf((int)r.Value), LInteger.valueOf((int)r.Minimum), LInteger.valueOf((int)r.Maximum)});
        }

        /// <summary>
        /// Holds the ticks of the latest onchange queued for each range control, updated each time
        /// the handler below queues one.
        /// </summary>
        private static Dictionary<RangeBase, long> mLastSliderEventCall = new Dictionary<RangeBase, long>();
        /// <summary>
        /// Holds the last known position for each range control; the handler below only reads it,
        /// and a control with no entry reads as 0.
        /// </summary>
        public static Dictionary<RangeBase, double> mLastSliderPosition = new Dictionary<RangeBase, double>();

        public static RoutedPropertyChangedEventHandler<double> rangeEventHandler = new RoutedPropertyChangedEventHandler<double>((object sender, RoutedPropertyChangedEventArgs<double> e) =>
        {
            if (sender is RangeBase)
            {
                RangeBase r = sender as RangeBase;
                if (r.LargeChange == 0.0)
                    return; //there was never a seekbar setup for the slider

                double lastUIPosition = 0;
                mLastSliderPosition.TryGetValue(r, out lastUIPosition);
                // An event is queued only when Value differs from the stored position, so for a
                // control with no entry a move to exactly 0 sends nothing.
                if (lastUIPosition != r.Value)
                {
                    // only call onchange() again if the value has changed from last time.

                    //round to the nearest int
                    long lastSliderEventCall = 0;
                    mLastSliderEventCall.TryGetValue(r, out lastSliderEventCall);
                    mLastSliderEventCall[r] = DateTime.Now.Ticks;
                    // Adding 0.5 before the int cast rounds halves up for positive values: 3.5
                    // gives 4 and 3.49 gives 3.
                    int newVal = (int)(r.Value + 0.5);
                    SysUIEventManager.queueElementEventClosureCallback(r, SysUIAttribute.onchange,
                                new LValue[] { LInteger.valueOf(newVal), LInteger.valueOf((int)r.Minimum), LInteger.valueOf((int)r.Maximum) });
                }
            }
        });
        
        private static void datePickerEventHandler(object sender, DateTimeValueChangedEventArgs e)
        {
            if (sender is DatePicker)
            {
                DatePicker datepicker = sender as DatePicker;
                DateTime date = datepicker.Value.Value.ToUniversalTime();
                // Subtracts a fixed tick offset from the UTC ticks and divides by 10,000,000 ticks
                // per second, giving whole seconds as an int for Lua.
                int lua_time = (int)((date.Ticks - 621355968000000000) / 10000000);

                SysUIEventManager.queueElementEventClosureCallback(sender as DatePicker, SysUIAttribute.onchange,
                            new LValue[] { LInteger.valueOf(lua_time) });
            }
        }

        private static void timePickerEventHandler(object sender, DateTimeValueChangedEventArgs e)
        {
            if (sender is TimePicker)
            {
                TimePicker timepicker = sender as TimePicker;
                DateTime date= timepicker.Value.Value.ToUniversalTime();
                // Uses the same seconds conversion as the date picker, so the whole DateTime value
                // is sent, its date part included.
                int lua_time = (int)((date.Ticks - 621355968000000000) / 10000000);

                SysUIEventManager.queueElementEventClosureCallback(sender as TimePicker, SysUIAttribute.onchange,
                            new LValue[] { LInteger.valueOf(lua_time) });
            }
        }

        /// <summary>
        /// Row handlers turn the row into a Lua table with toLuaTable, which needs an
        /// ElranexTableRowImpl; the select handler sends only that table.
        /// </summary>
        private static ElranexTableSelectHandler tableRowSelectHandler = new ElranexTableSelectHandler((UIElement sender, IElranexTableRow row) =>
        {
            queueElementEventClosureCallback(sender, SysUIAttribute.onrowclick,
                        new LValue[] { (row as com.prirovel.client.luaj.ElranexTableRowImpl).toLuaTable()});
        });

        private static ElranexTableRowClickHandler tableRowClickHandler = new ElranexTableRowClickHandler((UIElement sender, IElranexTableRow row, string uielename) =>
        {
            // Sends the row table followed by uielename as a string.
            queueElementEventClosureCallback(sender, SysUIAttribute.onrowclick,
                        new LValue[] { (row as com.prirovel.client.luaj.ElranexTableRowImpl).toLuaTable(), LString.valueOf(uielename)});
        });

        private static ElranexTableRowChangedHandler tableRowChangeHandler = new ElranexTableRowChangedHandler((UIElement sender, IElranexTableRow row, String uielename, Object[] args) =>
        {
            // Lua gets the row table, then uielename, then each extra argument converted in order,
            // so two extra arguments give four values.
            LValue[] lvalArgs = new LValue[2 + args.Length];
            lvalArgs[0] = (row as com.prirovel.client.luaj.ElranexTableRowImpl).toLuaTable();
            lvalArgs[1] = LString.valueOf(uielename);
            int i = 2;
            for (int j = 0; j < args.Length; j++)
            {
                lvalArgs[i++] = LValue.fromNativeValue(args[j]);
            }
            queueElementEventClosureCallback(sender, SysUIAttribute.onrowchange, lvalArgs);
        });

        /// <summary>
        /// A long press on a row sends the same two arguments as a row click, under onrowlongpress.
        /// </summary>
        private static ElranexTableRowLongPressHandler tableRowLongPressHandler = new ElranexTableRowLongPressHandler((UIElement sender, IElranexTableRow row, String uielename) =>
        {
            queueElementEventClosureCallback(sender, SysUIAttribute.onrowlongpress, new LValue[] { (row as com.prirovel.client.luaj.ElranexTableRowImpl).toLuaTable(), LString.valueOf(uielename) });
        });

        public static void FlickHandler(UIElement sender, string direction)
        {
            // The direction string is the only argument: one of the words FlickEventHandler
            // produces, or whatever a TordaBexType passes.
            queueElementEventClosureCallback(sender, SysUIAttribute.onswipe, new LValue[] { LString.valueOf(direction) });
        }

        private static void FlickEventHandler(Object sender, FlickGestureEventArgs args)
        {
            String direction = "unknown";
            // The dominant axis picks the word: positive horizontal velocity gives "right" and
            // anything else, zero included, gives "left"; vertically, positive velocity gives
            // "down" because screen y grows downward.
            if (args.Direction == System.Windows.Controls.Orientation.Horizontal)
            {
                if (args.HorizontalVelocity > 0)
                    direction = "right";
                else
                    direction = "left";
            }
            else
            {
                if (args.VerticalVelocity > 0)
                    direction = "down";
                else
                    direction = "up";
            }

            FlickHandler((UIElement)sender, direction);
        }

        public static void ClickHandler(TordaBexType sender)
        {
            queueElementEventClosureCallback(sender, SysUIAttribute.onclick, null);
        }

        /// <summary>
        /// Each branch removes the handler before adding it, so repeated calls for the same element
        /// leave one subscription. The handlers live in static fields or are static methods, so the
        /// removed delegate matches the added one. Only the first matching type branch runs, in the
        /// order written.
        /// </summary>
        public static void setElementEventHandler(UIElement element, IApplicationBar appBar)
        {
            // Catches CheckBox and the other ButtonBase types and routes them to
            // buttonEventHandler; a ToggleSwitch or ElranexButton reaches its own branch only if
            // it is not a ButtonBase.
            if (element is ButtonBase)
            {
                (element as ButtonBase).Click -= buttonEventHandler;
                (element as ButtonBase).Click += buttonEventHandler;
                (element as ButtonBase).Hold -= buttonLongPressHandler;
                (element as ButtonBase).Hold += buttonLongPressHandler;
            } 
            else if (element is ToggleSwitch)
            {
                (element as ToggleSwitch).Checked -= toggleEventHandler;
                (element as ToggleSwitch).Checked += toggleEventHandler;
                (element as ToggleSwitch).Unchecked -= toggleEventHandler;
                (element as ToggleSwitch).Unchecked += toggleEventHandler;
            }
            else if (element is ElranexButton)
            {
                (element as ElranexButton).Select -= mobibuttonEventHandler;
                (element as ElranexButton).Select += mobibuttonEventHandler;
            }
            else if (element is TextBox)
            {
                (element as TextBox).TextChanged -= textboxEventHandler;
                (element as TextBox).TextChanged += textboxEventHandler;
            }
            else if (element is RangeBase)
            {
                (element as RangeBase).ValueChanged -= rangeEventHandler;
                (element as RangeBase).ValueChanged += rangeEventHandler;
            }
            else if (element is ListPicker)
            {
                (element as ListPicker).SelectionChanged -= listpickerEventHandler;
                (element as ListPicker).SelectionChanged += listpickerEventHandler;
            }
            else if (element is Pivot)
            {
                (element as Pivot).SelectionChanged -= listpickerEventHandler;
                (element as Pivot).SelectionChanged += listpickerEventHandler;
            }
            else if (element is Panorama)
            {
                (element as Panorama).SelectionChanged -= listpickerEventHandler;
                (element as Panorama).SelectionChanged += listpickerEventHandler;
            }
            else if (element is Microsoft.Phone.Controls.WebBrowser)
            {
                (element as Microsoft.Phone.Controls.WebBrowser).Navigated -= browserNavigatedEventHandler;
                (element as Microsoft.Phone.Controls.WebBrowser).Navigated += browserNavigatedEventHandler;
            }
            else if (element is ElranexAppBar && appBar != null)
            {
                // With three buttons, button i = 0 clicks as 1 and menu item i = 0 clicks as 4;
                // each delegate captures its own globalIndex, declared inside the loop body.
                ElranexAppBar cAppBar = element as ElranexAppBar;
                //A global menuitem index is needed for the onclick, because the menu items are serarated into two UI objects.
                //So when handling those clicks, this makes sure that both buttons and menuitems share a global index space
                for(int i = 0; i < appBar.Buttons.Count; i++)
                {
                    ApplicationBarIconButton button = (ApplicationBarIconButton)appBar.Buttons[i];
                    if (button != null)
                    {
                        int globalIndex = i + 1;
                        setAppBarItemClickHandler(button, delegate(object s, EventArgs re)
                        {
                            cAppBar.ItemClick(globalIndex);
                        });
                    }
                }
                for (int i = 0; i < appBar.MenuItems.Count; i ++)
                {
                    ApplicationBarMenuItem mItem = appBar.MenuItems[i] as ApplicationBarMenuItem;
                    if (mItem != null)
                    {
                        int globalIndex = i + appBar.Buttons.Count + 1;
                        setAppBarItemClickHandler(mItem, delegate(object s, EventArgs re)
                        {
                            cAppBar.ItemClick(globalIndex);
                        });
                    }
                }
                // appBarEventHandler forwards the index it receives from SelectionChanged to Lua,
                // unchanged, as onclick.
                cAppBar.SelectionChanged -= appBarEventHandler;
                cAppBar.SelectionChanged += appBarEventHandler;
            }
            else if (element is IElranexTable)
            {
                // Tables take their four delegates through setters rather than events, so this
                // branch has no removal step.
                IElranexTable elranexTable = (IElranexTable)element;
                elranexTable.setOnRowSelect(tableRowSelectHandler);
                elranexTable.setOnRowClick(tableRowClickHandler);
                elranexTable.setOnRowChanged(tableRowChangeHandler);
                elranexTable.setOnRowLongPress(tableRowLongPressHandler);
            }
            else if (element is TordaBexType)
            {
                (element as TordaBexType).Flicked -= FlickHandler;
                (element as TordaBexType).Clicked -= ClickHandler;
                (element as TordaBexType).Flicked += FlickHandler;
                (element as TordaBexType).Clicked += ClickHandler;
            } 
            else if (element is ICustom)
            {
                // The handler is registered globally with CustomEvents, and the element itself is
                // not passed.
                CustomEvents.setEventHandler(CustomEventHandler);
            }
            else if (element is Image)
            {
                Image image = element as Image;
                // Flicks on an Image come from the toolkit gesture listener attached to it, not
                // from an event on the Image itself.
                GestureListener listener = GestureService.GetGestureListener(image);
                listener.Flick -= FlickEventHandler;
                listener.Flick += FlickEventHandler;

            }
            else if (element is DatePicker)
            {
                DatePicker datepicker = element as DatePicker;
                datepicker.ValueChanged -= datePickerEventHandler;
                datepicker.ValueChanged += datePickerEventHandler;
            }
            else if (element is TimePicker)
            {
                TimePicker timepicker= element as TimePicker;
                timepicker.ValueChanged -= timePickerEventHandler;
                timepicker.ValueChanged += timePickerEventHandler;
            }
            else if (element is RadioButtonGroupCSI)
            {
                RadioButtonGroupCSI group = element as RadioButtonGroupCSI;
                group.ClickHandler -= RadioButtonGroupClickHandler;
                group.ClickHandler += RadioButtonGroupClickHandler;
            }
        }
    }
}
