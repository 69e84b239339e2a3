using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Imaging;
using com.prirovel.client.sys;
using dorledex;
using Microsoft.Phone.Controls;
using org.luaj.vm;

namespace com.prirovel.client.luaj
{
    /// <summary>
    /// Reads and writes an element's attribute for the script (element.text, element.visible...),
    /// on the UI thread. Custom controls take the attribute through ICustom, tables through
    /// IElranexTable; an attribute an element does not have reads as nil and is not written.
    /// </summary>
    public partial class SysUi
    {
        private static object getUIElementProperty(UIElement e, SysUIAttribute attr)
        {
            ICustom custom = e as ICustom;
            switch (attr)
            {
                case SysUIAttribute.name:
                    return e is FrameworkElement ? ((FrameworkElement)e).Name : null;
                case SysUIAttribute.visible:
                    return e.Visibility == Visibility.Visible;
                case SysUIAttribute.enabled:
                    return e is Control ? ((Control)e).IsEnabled : true;
                case SysUIAttribute.text:
                    if (custom != null) return custom.Text;
                    if (e is TextBlock) return ((TextBlock)e).Text;
                    if (e is TextBox) return ((TextBox)e).Text;
                    if (e is ElranexButton) return ((ElranexButton)e).ElranexButtonText;
                    if (e is ContentControl) return ((ContentControl)e).Content as string;
                    return null;
                case SysUIAttribute.checked_:
                    if (custom != null) return custom.Checked;
                    if (e is ToggleButton) return ((ToggleButton)e).IsChecked == true;
                    return null;
                case SysUIAttribute.position:
                case SysUIAttribute.value:
                    if (custom != null) return custom.Position;
                    return e is RangeBase ? (object)((RangeBase)e).Value : null;
                case SysUIAttribute.minvalue:
                    return e is RangeBase ? (object)((RangeBase)e).Minimum : custom != null ? (object)custom.MinValue : null;
                case SysUIAttribute.maxvalue:
                    return e is RangeBase ? (object)((RangeBase)e).Maximum : custom != null ? (object)custom.MaxValue : null;
                case SysUIAttribute.selected:
                    if (custom != null) return custom.Selected;
                    if (e is Selector) return ((Selector)e).SelectedIndex;
                    return null;
                case SysUIAttribute.page:
                    if (custom != null) return custom.Page;
                    return e is PageView ? (object)((PageView)e).Page : null;
                case SysUIAttribute.date:
                    return custom != null ? (object)custom.Date : null;
                case SysUIAttribute.uielement:
                    return e;
                default:
                    return null;
            }
        }

        private static void setUIElementProperty(UIElement e, SysUIAttribute attr, object value, LuaState vm)
        {
            ICustom custom = e as ICustom;
            LValue lv = value as LValue;
            string text = lv != null && !lv.Nil ? lv.toNativeString() : value as string;
            switch (attr)
            {
                case SysUIAttribute.visible:
                    bool visible = lv != null && lv.toNativeBoolean();
                    if (custom != null) custom.Visible = visible;
                    else e.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                    break;
                case SysUIAttribute.enabled:
                    if (e is Control) ((Control)e).IsEnabled = lv != null && lv.toNativeBoolean();
                    break;
                case SysUIAttribute.text:
                    if (custom != null) custom.Text = text;
                    else if (e is TextBlock) ((TextBlock)e).Text = text ?? "";
                    else if (e is TextBox) ((TextBox)e).Text = text ?? "";
                    else if (e is ElranexButton) ((ElranexButton)e).ElranexButtonText = text;
                    else if (e is ContentControl) ((ContentControl)e).Content = text;
                    break;
                case SysUIAttribute.placeholder:
                    if (custom != null) custom.Placeholder = text;
                    break;
                case SysUIAttribute.url:
                    if (custom != null) custom.URL = text;
                    else if (e is Image && text != null) ((Image)e).Source = new BitmapImage(new Uri(text, UriKind.RelativeOrAbsolute));
                    else if (e is WebBrowser && text != null) ((WebBrowser)e).Navigate(new Uri(text, UriKind.RelativeOrAbsolute));
                    break;
                case SysUIAttribute.checked_:
                    if (custom != null) custom.Checked = lv != null && lv.toNativeBoolean();
                    else if (e is ToggleButton) ((ToggleButton)e).IsChecked = lv != null && lv.toNativeBoolean();
                    break;
                case SysUIAttribute.position:
                case SysUIAttribute.value:
                    if (custom != null) custom.Position = lv.toNativeDouble();
                    else if (e is RangeBase) ((RangeBase)e).Value = lv.toNativeDouble();
                    break;
                case SysUIAttribute.minvalue:
                    if (custom != null) custom.MinValue = lv.toNativeDouble();
                    else if (e is RangeBase) ((RangeBase)e).Minimum = lv.toNativeDouble();
                    break;
                case SysUIAttribute.maxvalue:
                    if (custom != null) custom.MaxValue = lv.toNativeDouble();
                    else if (e is RangeBase) ((RangeBase)e).Maximum = lv.toNativeDouble();
                    break;
                case SysUIAttribute.selected:
                    if (e is IElranexTable) ((IElranexTable)e).setSelected(lv == null ? null : LTable.ToNative(lv), true);
                    else if (custom != null) custom.Selected = lv.toNativeInt();
                    else if (e is Selector) ((Selector)e).SelectedIndex = lv.toNativeInt();
                    break;
                case SysUIAttribute.page:
                    if (custom != null) custom.Page = lv.toNativeInt();
                    else if (e is PageView) ((PageView)e).Page = lv.toNativeInt();
                    break;
                case SysUIAttribute.pages:
                    if (e is PageView) ((PageView)e).Page = 0;
                    break;
                case SysUIAttribute.properties:
                    if (custom != null) custom.Properties = (IDictionary<string, object>)value;
                    break;
                case SysUIAttribute.templates:
                    IDictionary<string, IElranexTableTemplate> templates = (IDictionary<string, IElranexTableTemplate>)value;
                    if (e is IElranexTable) ((IElranexTable)e).setTemplates(templates);
                    else if (custom != null) custom.Templates = templates;
                    break;
                case SysUIAttribute.data:
                    if (e is IElranexTable) ((IElranexTable)e).setData((IElranexTableRow[])value);
                    else if (custom != null) custom.Data = (IElranexTableRow[])value;
                    else if (e is ListPicker) ((ListPicker)e).ItemsSource = (System.Collections.IEnumerable)value;
                    break;
                case SysUIAttribute.player:
                    sys.media.MediaImpl.PlaybackImpl playback = lv is LUserData ? ((LUserData)lv).m_instance as sys.media.MediaImpl.PlaybackImpl : null;
                    if (playback != null) playback.createPlayer(e);
                    break;
                case SysUIAttribute.fullscreen:
                    if (e is TordaBexType) ((TordaBexType)e).UpdateFullscreen();
                    break;
                default:
                    break;
            }
        }
    }
}
