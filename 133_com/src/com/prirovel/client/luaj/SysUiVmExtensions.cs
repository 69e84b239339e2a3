using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using dorledex;
using com.prirovel.client.luaj.vm;
using com.prirovel.client.luaj.parser.ast;
using com.prirovel.client.sys;
using com.prirovel.client.sys.evnt;
using com.prirovel.client.util;

using org.luaj.vm;

namespace com.prirovel.client.luaj
{
    public static class SysUiVmExtensions
    {
        static com.prirovel.client.sys.Sys mSysInstance;

        /** Return the value of the specified argument as a UIBundle. */
        internal static UIBundle checkuibundle(this LuaState vm, int index)
        {
            return (UIBundle)vm.checkudata(index, typeof(UIBundle));
        }

        /** Return the value of the specified argument as a UIElement. */
        internal static UIElement checkuielement(this LuaState vm, int index)
        {
            return (UIElement)vm.checkudata(index, typeof(UIElement));
        }

        /** Return the value of the specified argument as a UIElement, or null. */
        internal static UIElement optUIElement(this LuaState vm, int index)
        {
            return vm.optudata(index, typeof(UIElement)) as UIElement;
        }

        /** Return the value of the specified argument as an IElranexTableRow. */
        internal static IElranexTableRow checkrow(this LuaState vm, int index)
        {
            return (IElranexTableRow)vm.checkudata(index, typeof(IElranexTableRow));
        }

        /** Return the value of the specified argument as a UIAttribute enum. */
        internal static SysUIAttribute optuiattribute(this LuaState vm, int index)
        {
            // An unknown name is logged and returned as noop rather than raising a Lua error.
            // SysInstance has to be set before this runs.
            string attrString = vm.checkstring(index);
            SysUIAttribute attr = toAttr(attrString);
            if (attr == SysUIAttribute.noop)
            {
                string msg = string.Format("unknown attribute \"{0}\"", attrString);
                mSysInstance.log.log(msg);
            }
            return attr;
        }

        /** Convert a key to a SysUIAttribute enum. */
        internal static SysUIAttribute toAttr(this string key)
        {
            /* Some enum values are decorated with a trailing underscore to avoid reserved keywords */
            if (!Enum.IsDefined(typeof(SysUIAttribute), key))
            {
                // The name is tried as given first, then with "_" added, e.g. "default" can match
                // a member written as "default_". The match is case-sensitive.
                if (!Enum.IsDefined(typeof(SysUIAttribute), (key += "_")))
                {
                    return SysUIAttribute.noop;
                }
            }
            return (SysUIAttribute)Enum.Parse(typeof(SysUIAttribute), key, false);
        }

        /** Store a reference to our Sys instance in case we need to access it in reentrant ways. */
        public static com.prirovel.client.sys.Sys SysInstance
        {
            set { mSysInstance = value; }
        }
    }

}
