/*
 * Static helpers that build and show the app's standard dialogs: a disk-full notice and a yes/no
 * prompt to go online. Each builds a Dialog with localized text and a CloseCallback that maps the
 * close reason to the caller's actions. It then shows the dialog on the given page or, when none
 * is given, on the page hosted by the root frame.
 */
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Drive.Utils
{
    public class CommonDialogHelper
    {
        public static void ShowDiskFullErrorDialog(Action okAction = null, IDialogPage parentPage = null)
        {
            Dialog dialog = new Dialog()
            {
                Message = StringResources.wp7_maploader_not_enough_disk_space_txt,
                FirstButtonText = StringResources.wp7_drive_ok_btn_short,
                CloseCallback = (reason) =>
                {
                    // okAction runs only for the first button. Closing any other way, or with no
                    // action given, just dismisses the dialog.
                    if (reason == CloseReason.FirstButton && okAction != null)
                    {
                        okAction();
                    }
                }
            };

            dialog.Show(parentPage ?? CurrentPage());
        }

        public static void ShowDiskFullErrorDialog(Action okAction, Action cancelAction)
        {
            // Only one action can be forwarded. cancelAction is used only when okAction is null,
            // and either way it runs only on the OK button.
            ShowDiskFullErrorDialog(okAction ?? cancelAction);
        }

        public static void ShowGoOnlineDialog(string message, Action okAction, IDialogPage parentPage = null, bool closeCallbackAfterAnimation = false, Action cancelAction = null, string yesButtonText = null, string noButtonText = null)
        {
            CheckBox stayOnline = new CheckBox();
            stayOnline.Content = StringResources.WP_Drive_Online_Chkbox_StayOnline;
            stayOnline.FontSize = AppResources.Get<Double>("UI_Application_FontSizeNormal");
            stayOnline.FontFamily = AppResources.Get<FontFamily>("UI_Application_FontFamily");

            stayOnline.Foreground = AppResources.Get<Brush>("UI_Dialog_Foreground");
            // Negative left and right margins move the checkbox 12 units outward on each side.
            stayOnline.Margin = new Thickness(-12d, 0d, -12d, 0d);
 
            Dialog dialog = new Dialog()
            {
                Message = message,
                FirstButtonText = yesButtonText ?? StringResources.wp7_drive_yes_btn_short,
                SecondButtonText = noButtonText ?? StringResources.wp7_drive_no_btn_short,
                CloseCallbackAfterAnimation = closeCallbackAfterAnimation,
                CloseCallback = (closeReason) =>
                {
                    if (closeReason == CloseReason.FirstButton)
                    {
                        // The Online setting is saved before okAction runs, so when the box is
                        // ticked the action already sees it switched on.
                        if (stayOnline.IsChecked.Value)
                        {
                            ApplicationContext.Services.AppSettings.Online = true;
                        }

                        okAction();
                    }
                    else
                    {
                        if (cancelAction != null)
                        {
                            cancelAction();
                        }
                    }

                }
            };

            dialog.AppendUIElement(stayOnline);

            dialog.Show(parentPage ?? CurrentPage());
        }

        /// <summary>
        /// Returns null when the root frame's content does not implement IDialogPage.
        /// </summary>
        public static IDialogPage CurrentPage()
        {
            Frame root = Application.Current.RootVisual as Frame;
            return root.Content as IDialogPage;
        }
    }
}
