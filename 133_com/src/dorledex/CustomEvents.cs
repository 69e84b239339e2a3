/*
 * Forwards events from the custom controls to a single static handler as an element, an event kind
 * and an argument array. Each method builds the payload for its kind and casts the sender to
 * UIElement. Payloads include a rounded slider position, seconds for a date, a lowercase swipe
 * name, or a row converted through toLuaTable together with a control name. Until setEventHandler
 * has been called, every method does nothing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using com.prirovel.client.luaj;
using System.Windows.Resources;
using dorledex.CustomControls;

namespace dorledex {
    public class CustomEvents {

        public enum Direction { Up, Down, Left, Right};

        private static event CustomEventDelegate OnEvent;

        /// <summary>
        /// Only the first handler is kept; while one is set, later calls are ignored, and nothing
        /// here removes it.
        /// </summary>
        public static void setEventHandler(CustomEventDelegate handler) {
            if (OnEvent == null) {
                OnEvent += handler;
            }
        }

        public static void OnChangeChecked(ICustom sender, bool checked_) {
            if( OnEvent != null ) { OnEvent((UIElement)sender, SysUIAttribute.onchange, new object[] { checked_ }); }
        }

        public static void OnChangeDate(ICustom sender, DateTime date) {
            // Counts whole seconds from the epoch built here to the given date by subtracting
            // ticks, so a date one day later gives 86400; the date's Kind is not considered.
            int seconds = (int)((date.Ticks - new DateTime(1970, 1, 1).Ticks) / TimeSpan.TicksPerSecond);
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onchange, new object[] { seconds }); } 
        }

        public static void OnChangePosition(ICustom sender, double position, double minval, double maxval) {
            // Adding 0.5 before the truncating cast rounds halves up for non-negative positions,
            // so 3.5 gives 4 and 3.4 gives 3; min and max are only truncated, so 9.9 gives 9.
            int pos = (int)(position + 0.5);
            int min = (int)(minval);
            int max = (int)(maxval);
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onchange, new object[] { pos, min, max }); }
        }

        public static void OnChangeText(ICustom sender, string text) {
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onchange, new object[] { text }); }
        }

        public static void OnClick(ICustom sender) {
            // A plain click sends null instead of an argument array.
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onclick, null); }
        }

        public static void OnClickIndex(ICustom sender, int index) {
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onclick, new object[] { index }); }
        }

        public static void OnRowClick(ICustom sender, IElranexTableRow row, string name) {
            // The cast requires the row to be a ElranexTableRowImpl; any other implementation
            // throws InvalidCastException.
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onrowclick, new object[] { ((ElranexTableRowImpl)row).toLuaTable(), name }); }
        }

        public static void OnRowChange(ICustom sender, IElranexTableRow row, string name) {
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onrowchange, new object[] { ((ElranexTableRowImpl)row).toLuaTable(), name }); }
        }

        public static void OnHold(ICustom sender, int index) {
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onlongpress, new object[] { index }); }
        }

        public static void OnRowHold(ICustom sender, IElranexTableRow row, string name) {
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onrowlongpress, new object[] { ((ElranexTableRowImpl)row).toLuaTable(), name }); }
        }

        public static void OnSwipe(ICustom sender, Direction direction) {
            // A Direction value outside the four cases leaves the string empty.
            string swipe = "";
            switch (direction) {
            case Direction.Up   : swipe = "up"; break;
            case Direction.Down : swipe = "down"; break;
            case Direction.Left : swipe = "left"; break;
            case Direction.Right: swipe = "right"; break;
            }
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onswipe, new object[] { swipe }); }
        }

        public static void OnLoaded(ICustom sender, string content, string url) {
            if (OnEvent != null) { OnEvent((UIElement)sender, SysUIAttribute.onloaded, new object[] { content, url }); }
        }

        /// <summary>
        /// Passes any event kind with arguments built by the caller, unchanged.
        /// </summary>
        public static void OnAny(ICustom sender, SysUIAttribute evnt, object[] args) {
            if (OnEvent != null) { OnEvent((UIElement)sender, evnt, args); }
        }
    }
}
