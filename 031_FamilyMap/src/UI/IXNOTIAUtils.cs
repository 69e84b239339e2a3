/*
 * UI helpers: error popups, a map-type translation, local toasts, SMS and phone-call launchers,
 * and a styled message box. The error popups take their title and text from the error resources,
 * keyed by the exception's message. These lookups go through R, which supplies a default title and
 * message when a key is unknown.
 */
using System;
using System.Net.NetworkInformation;
using System.Resources;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Resources;
using FamilyMap.Resources;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Info;
using Microsoft.Phone.Net.NetworkInformation;
using Microsoft.Phone.Shell;
using Microsoft.Phone.Tasks;
using Microsoft.Phone.Maps.Toolkit;
using LLFinderAPI;
using Microsoft.Phone.Maps.Controls;
using CyvoTro;
using static CyvoTro.Constants;

namespace FamilyMap.UI{
    public static class IXNOTIAUtils
    {
        public static void ShowErrorPopupWithTitle(Exception ee)
        {
            if (ee != null)
            {
                // The exception's Message is used as an error-code key rather than shown directly.
                String msgCode = ee.Message;
				// For the message "E7", the title key is "E7_Title" and the content key is "E7";
				// each falls back to its default entry if missing.
				String title = R.GetErrorTitle(msgCode + "_Title");
				String msg   = R.GetErrorContent(msgCode);              
                TrackDefaultMessage(ee, msg);
                MessageBox.Show(msg, title, MessageBoxButton.OK);
            }
        }

        public static MapCartographicMode GetWP8MapType(MapViewType type) {
            // Road is returned for any view type that none of the branches below matches.
            MapCartographicMode CType = MapCartographicMode.Road;
            if (type == MapViewType.ESatelliteView) {
                CType = MapCartographicMode.Aerial;
            }else if(type == MapViewType.ETerrainView) {
                CType = MapCartographicMode.Terrain;
            }else if(type == MapViewType.EStandardView) {
                CType = MapCartographicMode.Road;
            }else if(type == MapViewType.EHybirdView){
                CType = MapCartographicMode.Hybrid;
            }

            return CType;
        }

        public static void ShowErrorPopup(Exception ee) {
            if (ee != null) {
                String msgCode = ee.Message;
                String title = R.GetErrorTitle(msgCode + "_Title");
                String msg = R.GetErrorContent(msgCode);
                TrackDefaultMessage(ee, msg);
                MessageBox.Show(msg, title, MessageBoxButton.OK);
            }
        }

        private static void TrackDefaultMessage(Exception e, String content)
        {
            // A match means the exception's code had no entry of its own, so the default text was
            // shown.
            String defError = R.GetErrorContent("DefaultMessage");
            if (defError.Equals(content))
            {
                Exception exception = e.InnerException;
            }
        }

        public static void ShowErrorPopup(String title, String msg)
        {
            // A null message shows nothing; the title is not checked.
            if (msg != null)
            {
                MessageBox.Show(msg, title, MessageBoxButton.OK);
            }
        }

        public static void ShowLocalToast(String title, String message)
        {
            // Shows the toast at once with the given title and text; no navigation target is set.
            ShellToast toast = new ShellToast();
            toast.Title = title;
            toast.Content = message;
            toast.Show();
        }








        public static void LaunchSMSComposer(string phNum, string msg)
        {
            SmsComposeTask smsComposeTask = new SmsComposeTask();

            smsComposeTask.To = phNum;
            smsComposeTask.Body = msg;
            smsComposeTask.Show();
        }

        public static void LaunchPhoneDialer(string phNum, string displayName)
        {
            PhoneCallTask phoneDialerTask = new PhoneCallTask();

            phoneDialerTask.PhoneNumber = phNum;
            phoneDialerTask.DisplayName = displayName;
            phoneDialerTask.Show();
        }

        public static Microsoft.Phone.Controls.CustomMessageBox ShowWarningMessage(string title, string message)
        {
            Microsoft.Phone.Controls.CustomMessageBox messageBox = new Microsoft.Phone.Controls.CustomMessageBox();

            // The style is looked up by key with as, so a missing or non-Style resource leaves the
            // default style instead of throwing.
            messageBox.Style = Application.Current.Resources["CustomMessageBoxStyle1"] as Style;
            messageBox.LeftButtonContent = R.GetResourceString("positive_btn_txt");
            messageBox.Caption = title;
            messageBox.Message = message;
            messageBox.Show();

            // Returned after Show so the caller can attach handlers for the user's choice.
            return messageBox;
        }
    }
}
