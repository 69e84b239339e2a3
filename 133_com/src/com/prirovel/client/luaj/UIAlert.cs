/*
 * Shows one Lua-requested alert at a time in a Popup held in static fields, and dismisses it.
 * SysOpAlert stores the optional loaded callback and the metatable for that callback. It then
 * moves the element into the popup on the UI thread and opens it. The Opened handler positions the
 * content and invokes the callback. DismissAlert, or a call with nil, closes the popup and drops
 * its bundle registration.
 */
using System;

using Microsoft.Phone.Controls;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using Microsoft.Phone.Shell;
using com.prirovel.client.media;
using org.luaj.vm;
using com.prirovel.client.sys;
using com.prirovel.client.luaj.elranex.media;
using System.Collections.Generic;
using System.Device.Location;
using winphone_csi_lib.com.prirovel.client.locationservices;
using winphone_csi_lib.com.prirovel.client.media;
using winphone_csi_lib.com.prirovel.client.sys.util;
using winphone_csi_lib.com.prirovel.client.clickservices;

namespace com.prirovel.client.luaj
{
    public static class UIAlert
    {
        /// <summary>
        /// There is a single popup; opening a different element closes the current one first.
        /// </summary>
        private static Popup popup = null;
        private static SysClosureCallback popup_loaded_func;
        private static LTable UIAlert_Metatable;

        public static void DismissAlert()
        {
            UiInvoker.queueOnUiThread(delegate
            {
                if (popup != null)
                {
                    UIBundle thebundle = null;
                    UIBundle.PopupBundles.TryGetValue(popup, out thebundle);
                    // Only bundle-based alerts have an entry here, so the navigation-stack flag is
                    // cleared only for them.
                    if (thebundle != null)
                    {
                        UIBundle.CurrentBundle.Popup_OnNavigationStack = false;
                        UIBundle.PopupBundles.Remove(popup);
                    }

                    popup.IsOpen = false;
                    popup.Child.Visibility = System.Windows.Visibility.Collapsed;
                    popup.Child = null;
                    popup = null;
                }
            });
        }

        /// <summary>
        /// Runs once per opening because it unhooks itself first. If the popup was dismissed before
        /// Opened fired, it only unhooks the sender and returns.
        /// </summary>
        private static void popup_Loaded(object sender, EventArgs e)
        {
            if (popup != null)
            {
                popup.Opened -= popup_Loaded;
            }
            else
            {
                ((Popup)sender).Opened -= popup_Loaded;
                return;
            }
            popup.UpdateLayout();

            int width = (int)Application.Current.Host.Content.ActualWidth;
            int height = (int)Application.Current.Host.Content.ActualHeight;

            Panel panel = null;
            if (sender is Popup)
            {
                panel = ((Popup)sender).Child as Panel;
            }

            if (panel != null)
            {
                // The content is pushed 32 pixels down, clear of the visible system tray, only
                // when more than 32 pixels of height remain.
                if (SystemTray.IsVisible && height - panel.ActualHeight > 32)
                {
                    popup.VerticalOffset = 32;
                }
                else
                {
                    popup.VerticalOffset = 0;
                }
                // Centres horizontally: a 480-wide host and a 400-wide panel give an offset of 240
                // - 200 = 40.
                popup.HorizontalOffset = width / 2 - panel.ActualWidth / 2;
            }

            if (popup_loaded_func != null)
            {
                // The bundle is looked up by popup; for the element form it was stored as null.
                popup_loaded_func.onLoaded(true, UIBundle.PopupBundles[popup], UIAlert_Metatable, null);
            }
        }

        public static int SysOpAlert(LuaState vm, Sys sys, LTable uielement_metatable, LTable uibundle_metatable)
        {
            // No argument, or nil, dismisses any open alert.
            if (vm.isnoneornil(1))
            {
                DismissAlert();
                return 0;
            }
        

            {
                UIBundle uibun = null;
                System.Windows.UIElement uie = null;
                if (vm.isstring(1))
                {
                    // A string names a bundle to load, and the bundle metatable is later passed to
                    // the loaded callback.
                    UIAlert_Metatable = uibundle_metatable;
                    string bundlename = vm.checkstring(1);
                    uibun = UIBundle.Load(bundlename);
                    uie = uibun.UIElement;
                    UIBundle.CurrentBundle.Popup_OnNavigationStack = true;
                }
                else
                {
                    UIAlert_Metatable = uielement_metatable;
                    SysWarning.ShowWarning(warning_id.alert_depricate, "3.2 alert spec will be deprecated in the future");
                    uie = vm.checkuielement(1);

                }

                // Without a function argument, the previously stored callback stays in place.
                LFunction f = vm.optfunction(2);
                if (f != null)
                {
                    
                    popup_loaded_func = new SysClosureCallback(vm, vm.checkfunction(2), sys.schedule);
                }


                UiInvoker.queueOnUiThread(delegate
                {
                    // A popup already showing a different element is closed first. If it already
                    // shows this element, nothing further happens.
                    if (popup != null && popup.Child != uie)
                    {
                        popup.IsOpen = false;
                        popup.Child.Visibility = System.Windows.Visibility.Collapsed;
                        popup.Child = null;
                        popup = null;
                    }
                    if (popup == null)
                    {
                        popup = new Popup();
                        // The element is detached from its current Panel or Popup, because a UI
                        // element can have only one parent.
                        DependencyObject op = ((FrameworkElement)uie).Parent;
                        if (op is Panel)
                        {
                            Panel p = (Panel)op;
                            p.Children.Remove(uie);
                        }
                        else if (op is Popup)
                        {
                            Popup p = (Popup)op;
                            p.Child = null;
                        }
                        popup.Child = uie;
                        uie.Visibility = System.Windows.Visibility.Visible;
                        UIBundle.PopupBundles[popup] = uibun;
                        // The Opened handler is attached before IsOpen is set, so this opening
                        // reaches it.
                        popup.Opened += popup_Loaded;

                        popup.IsOpen = true;
                    }
                });
            }


            return 0;
        }
    }
}
