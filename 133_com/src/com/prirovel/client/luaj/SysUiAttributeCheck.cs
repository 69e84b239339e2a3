/*
 * Validates UI attribute assignments against two static tables. One table lists the value type
 * names each attribute accepts, the other lists the element kinds it may be set on. The static
 * constructor fills both before either check can run. Each check reports valid, invalid or
 * not_found, depending on whether the attribute has an entry and whether the given name matches
 * it. The tables are independent, so an attribute can be known to one check and unknown to the
 * other.
 */
using System.Collections.Generic;

namespace com.prirovel.client.luaj
{
    public static class SysUiAttributeCheck
    {
        /// <summary>
        /// Maps each attribute to the value type names it accepts; CheckAttributeType treats an
        /// entry of "*" as matching any type.
        /// </summary>
        private static Dictionary<SysUIAttribute, string[]> attributeTypes;
        /// <summary>
        /// Maps each attribute to the element kind names it may be applied to; an entry of "*"
        /// matches any element.
        /// </summary>
        private static Dictionary<SysUIAttribute, string[]> attributeElements;
        /// <summary>
        /// Outcome of a check: valid on a match, invalid when the attribute has a list but nothing
        /// in it matches, and not_found when the attribute has no entry at all.
        /// </summary>
        public enum AttributeCheckType
        {
            valid,
            not_found,
            invalid
        }
        /// <summary>
        /// Scans the attribute's list in order and returns valid on the first exact, case-sensitive
        /// match or "*" entry. For example, visible with "LNil" is valid and visible with "LString"
        /// is invalid. An attribute missing from the table gives not_found, whatever the type.
        /// </summary>
        public static AttributeCheckType CheckAttributeType(SysUIAttribute attr, string type)
        {
            string[] valid_types = null;
            if (attributeTypes.TryGetValue(attr, out valid_types))
            {
                for (int i = 0; i < valid_types.Length; i++)
                {
                    if (valid_types[i] == type || valid_types[i] == "*")
                    {
                        return AttributeCheckType.valid;
                    }
                }
                return AttributeCheckType.invalid;
            }
            return AttributeCheckType.not_found;
        }
        /// <summary>
        /// Same scan as CheckAttributeType, but against the element table. An attribute mapped to
        /// an empty list, such as minwindow or onselect, yields invalid for every element because
        /// the loop body never runs.
        /// </summary>
        public static AttributeCheckType CheckAttributeElement(SysUIAttribute attr, string element)
        {
            string[] valid_elements = null;
            if (attributeElements.TryGetValue(attr, out valid_elements))
            {
                for (int i = 0; i < valid_elements.Length; i++)
                {
                    if (valid_elements[i] == element || valid_elements[i] == "*")
                    {
                        return AttributeCheckType.valid;
                    }
                }
                return AttributeCheckType.invalid;
            }
            return AttributeCheckType.not_found;
        }

        /// <summary>
        /// Runs once, before the class is first used, so both dictionaries are always populated
        /// when a check looks them up.
        /// </summary>
        static SysUiAttributeCheck()
        {
            // Numeric attributes list several numeric type names because the caller's type string
            // must equal one of them exactly. Event attributes that also accept "LNil" allow that
            // handler to be given a nil value.
            attributeTypes = new Dictionary<SysUIAttribute, string[]>()
            {
                {SysUIAttribute.visible, new string[]{"LBoolean", "LNil" }},
                {SysUIAttribute.enabled, new string[]{"LBoolean", "LNil" }},
                {SysUIAttribute.transition, new string[]{"LString"} },
                {SysUIAttribute.url, new string[]{"LString", "LNil"}},
                {SysUIAttribute.text, new string[]{"LString", "LNil"}},
                {SysUIAttribute.checked_, new string[]{"LBoolean"}},
                {SysUIAttribute.date, new string[]{"LDouble", "LNumber", "LInteger"}},
                {SysUIAttribute.page, new string[]{"LInteger"}},
                {SysUIAttribute.pages, new string[]{"LInteger"}},
                {SysUIAttribute.position, new string[]{"LDouble", "LNumber", "LInteger"}},
                {SysUIAttribute.labels, new string[]{"LTable"}},
                {SysUIAttribute.urls, new string[]{"LTable"}},
                {SysUIAttribute.selected, new string[]{"LInteger", "LString", "LNil"}},
                {SysUIAttribute.minvalue, new string[]{"LDouble", "LNumber", "LInteger"}},
                {SysUIAttribute.minwindow, new string[]{"LDouble", "LNumber", "LInteger"}},
                {SysUIAttribute.maxvalue, new string[]{"LDouble", "LNumber", "LInteger"}},
                {SysUIAttribute.maxwindow, new string[]{"LDouble", "LNumber", "LInteger"}},
                {SysUIAttribute.data, new string[]{"LTable"}},
                {SysUIAttribute.templates, new string[]{"LTable"}},
                {SysUIAttribute.placeholder, new string[]{"LString"}},
                {SysUIAttribute.fullscreen, new string[]{"LBoolean"}},
                {SysUIAttribute.imgdata, new string[]{"LString"}},
                {SysUIAttribute.onchange, new string[]{"LClosure"}},
                {SysUIAttribute.onclick, new string[]{"LClosure", "LNil"}},
                {SysUIAttribute.onrowclick, new string[]{"LClosure", "LNil"}},
                {SysUIAttribute.onrowchange, new string[]{"LClosure", "LNil"}},
                {SysUIAttribute.onlongpress, new string[]{"LClosure", "LNil"}},
                {SysUIAttribute.onrowlongpress, new string[]{"LClosure", "LNil"}},
                {SysUIAttribute.onselect, new string[]{"LClosure", "LNil"}},
                {SysUIAttribute.onswipe, new string[]{"LClosure", "LNil"}},
                {SysUIAttribute.onloaded, new string[]{"LClosure", "LNil"}},
                {SysUIAttribute.tabs, new string[]{"LTable"}},
                {SysUIAttribute.player, new string[]{"LUserData"}}
            };
            // Element names are compared as plain strings, so a caller passing a derived control's
            // name will not match an entry such as "RangeBase" unless that exact name is listed.
            attributeElements = new Dictionary<SysUIAttribute, string[]>()
            {
                {SysUIAttribute.visible, new string[]{"*"}},
                {SysUIAttribute.enabled, new string[]{"*"}},
                {SysUIAttribute.transition, new string[]{"*"}},
                {SysUIAttribute.url, new string[]{"WebBrowser", "Button", "ElranexButton", "Image"}},
                {SysUIAttribute.text, new string[]{"TextBox","TextBlock" ,"Button", "ElranexButton", "PivotItem", "Panorama", "HyperlinkButton"}},
                {SysUIAttribute.checked_, new string[]{"CheckBox", "ToggleSwitch"}},
                {SysUIAttribute.date, new string[]{"DatePicker", "TimePicker"}},
                {SysUIAttribute.page, new string[]{"PageView"}},
                {SysUIAttribute.pages, new string[]{"PageView"}},
                {SysUIAttribute.position, new string[]{"RangeBase", "ProgressBar", "Slider" }},
                {SysUIAttribute.labels, new string[]{"RadioButtonGroupCSI"}},
                {SysUIAttribute.urls, new string[]{"RadioButtonGroupCSI"}},
                {SysUIAttribute.selected, new string[]{"*"}},
                {SysUIAttribute.minvalue, new string[]{"RangeBase", "ProgressBar", "Slider"}},
                {SysUIAttribute.minwindow, new string[]{ }},
                {SysUIAttribute.maxvalue, new string[]{"RangeBase", "ProgressBar", "Slider"}},
                {SysUIAttribute.maxwindow, new string[]{ }},
                {SysUIAttribute.data, new string[]{"VerticalListBox", "HorizontalListBox", "IElranexTable", "ListPicker"}},
                {SysUIAttribute.templates, new string[]{"VerticalListBox", "HorizontalListBox", "IElranexTable"}},
                {SysUIAttribute.placeholder, new string[]{"TextBox"}},
                {SysUIAttribute.fullscreen, new string[]{"TordaBexType"}},
                {SysUIAttribute.player, new string[]{"TordaBexType"}},
                {SysUIAttribute.imgdata, new string[]{"Image"}},
                {SysUIAttribute.onchange, new string[]{"CheckBox", "DatePicker", "TimePicker", "RangeBase", "TextBox", "Slider", "ToggleSwitch"}},
                {SysUIAttribute.onclick, new string[]{"*"}},
                {SysUIAttribute.onrowclick, new string[]{"VerticalListBox", "HorizontalListBox", "IElranexTable", "ListPicker"}},
                {SysUIAttribute.onrowchange,new string[]{"VerticalListBox", "HorizontalListBox", "IElranexTable"}},
                {SysUIAttribute.onrowselect, new string[]{"VerticalListBox", "HorizontalListBox", "IElranexTable"}},
                {SysUIAttribute.onlongpress, new string[]{"*"}},
                {SysUIAttribute.onrowlongpress, new string[]{"VerticalListBox", "HorizontalListBox", "IElranexTable"}},
                {SysUIAttribute.onselect, new string[]{}},
                {SysUIAttribute.onswipe, new string[]{"*"}},
                {SysUIAttribute.onloaded, new string[]{"WebBrowser"}},
                {SysUIAttribute.tabs, new string[]{"Pivot", "Panorama"} }
            };
        }
    }
}
