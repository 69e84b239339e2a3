/*
 * Static helpers that build and show the dialogs used around route calculation: settings
 * conflicts, an unreachable start or destination, stopping navigation, license and country limits,
 * and a missing connection or voice. Each method creates a Dialog, fills in resource strings and
 * buttons, and shows it on the given IDialogPage. Callers pass the actions to run when the dialog
 * closes. Most close callbacks ignore which way the dialog was closed; a few branch on
 * CloseReason. The two stop dialogs have fixed names and are not shown if a dialog with that name
 * is already in the page's dialog container.
 */
using System;
using Drive.Common.Assets.i18n;
using Drive.FrameworkExtensions;
using Drive.Utils;
using Drive.Presenters.CommonActions;
using System.Windows.Controls;
using System.Windows;

namespace Drive.Presenters
{
    public static class RoutingErrorDialogPresenter
    {
        /// <summary>
        /// Three-way outcome: the first button runs enableAllAction, the second runs routeSettings,
        /// and any other close reason runs backAction. Every way of closing therefore leads to
        /// exactly one of the three actions.
        /// </summary>
        public static void ShowRouteSettingsErrorDialog(Action enableAllAction, Action routeSettings,
                                                        Action backAction, IDialogPage parentPage)
        {
            var dialog = new Dialog
                             {
                                 Message = StringResources.wp7_drive_route_cal_route_settings_dis_err,
                                 FirstButtonText = StringResources.wp7_drive_enable_all_btn,
                                 SecondButtonText = StringResources.wp7_drive_route_settings_hdr,
                                 ButtonsLayout = ButtonLayout.Vertical,
                                 CloseCallback = closeReason =>
                                                     {
                                                         switch (closeReason)
                                                         {
                                                             case CloseReason.FirstButton:
                                                                 enableAllAction.Invoke();
                                                                 break;
                                                             case CloseReason.SecondButton:
                                                                 routeSettings.Invoke();
                                                                 break;
                                                             default:
                                                                 backAction.Invoke();
                                                                 break;
                                                         }
                                                     }
                             };
            dialog.Show(parentPage);
        }

        /// <summary>
        /// The callback ignores the close reason, so action runs however the dialog is closed.
        /// </summary>
        public static void ShowInvalidStartPointDialog(Action action, IDialogPage parentPage)
        {
            var dialog = new Dialog
                             {
                                 Message = StringResources.wp7_drive_route_cal_start_not_reachable_err,
                                 FirstButtonText = StringResources.wp7_drive_ok_btn_short,
                                 CloseCallback = closeReason => action.Invoke()
                             };

            dialog.Show(parentPage);
        }


        /// <summary>
        /// Only the first (yes) button runs okAction; any other way of closing does nothing.
        /// </summary>
        public static void ShowStopCurrentNavigationDialog(Action okAction, IDialogPage parentPage)
        {
            var stopCurrentNavigationDialog = new Dialog
                                                  {
                                                      Name = "stopCurrentNavigationDialog", 
                                                      Message = StringResources.wp7_drive_dlg_DoYouWantToStop,
                                                      FirstButtonText = StringResources.wp7_drive_yes_btn_short,
                                                      SecondButtonText = StringResources.wp7_drive_no_btn_short,
                                                      CloseCallback = closeReason =>
                                                                          {
                                                                              if (CloseReason.FirstButton == closeReason)
                                                                              {
                                                                                  okAction.Invoke();
                                                                              }
                                                                          }
                                                  };

            // FindName looks up the fixed dialog name in the page's dialog container. If a dialog
            // with that name is already there, the new one is dropped, so repeated requests show a
            // single dialog.
            if (parentPage.DialogContainer.FindName(stopCurrentNavigationDialog.Name) == null)
            {
                stopCurrentNavigationDialog.Show(parentPage);
            }
        }

        public static void ShowStopCurrentMyRouteAssistanceDialog(Action okAction, IDialogPage parentPage)
        {
            var myRouteAssistanceStopDialog = new Dialog
            {
                Name = "stopCurrentMyRouteAssistanceDialog",
                Message = StringResources.wp7_drive_MyCommute_dlg_Exit,
                FirstButtonText = StringResources.wp7_drive_yes_btn_short,
                SecondButtonText = StringResources.wp7_drive_no_btn_short,
                CloseCallback = closeReason =>
                {
                    if (CloseReason.FirstButton == closeReason)
                    {
                        okAction.Invoke();
                    }
                }
            };

            // Same duplicate check as the stop-navigation dialog but with its own name, so the two
            // stop dialogs do not block each other.
            if (parentPage.DialogContainer.FindName(myRouteAssistanceStopDialog.Name) == null)
            {
                myRouteAssistanceStopDialog.Show(parentPage);
            }
        }

        /// <summary>
        /// Has no close callback, so the caller is not told when the dialog closes.
        /// </summary>
        public static void ShowRouteCalculationFailedDialog(IDialogPage parentPage)
        {
            var dialog = new Dialog
                             {
                                 Message = StringResources.wp7_drive_route_cal_no_route_err,
                                 FirstButtonText = StringResources.wp7_drive_refine_destination_btn
                             };
            dialog.Show(parentPage);
        }

        /// <summary>
        /// Same message as ShowRouteCalculationFailedDialog, but with an OK button instead of
        /// refine-destination.
        /// </summary>
        public static void ShowGenericRoutingFailureDialog(IDialogPage parentPage)
        {
            var dialog = new Dialog
                             {
                                 FirstButtonText = StringResources.wp7_drive_ok_btn,
                                 Message = StringResources.wp7_drive_route_cal_no_route_err
                             };
            dialog.Show(parentPage);
        }

        /// <summary>
        /// The callback ignores the close reason, so action runs on any close.
        /// </summary>
        public static void ShowInvalidDestinationDialog(Action action, IDialogPage parentPage)
        {
            var dialog = new Dialog
                             {
                                 Message = StringResources.wp7_drive_route_cal_not_reachable_err,
                                 FirstButtonText = StringResources.wp7_drive_refine_destination_btn,
                                 CloseCallback = closeReason => action.Invoke()
                             };

            dialog.Show(parentPage);
        }

        /// <summary>
        /// Delegates to CommonDialogHelper with the offline route-calculation message, passing
        /// okAction and cancelAction through to it.
        /// </summary>
        public static void ShowGoOnlineDialog(Action okAction, Action cancelAction, IDialogPage parentPage)
        {
            var message = StringResources.wp7_drive_route_cal_offline_try_online_err;
            CommonDialogHelper.ShowGoOnlineDialog(message, okAction, parentPage, false, cancelAction, StringResources.wp_drive_button_1, String.Empty);
        }

        /// <summary>
        /// A full-screen dialog whose callback runs action on any close.
        /// </summary>
        public static void ShowCountryNotNavigableDialog(Action action, IDialogPage parentPage)
        {            
            var dialog = new Dialog
                             {
                                 Message = StringResources.wp_drive_error_licence_title_2,
                                 Description = StringResources.wp_drive_licence_error_3,
                                 FirstButtonText = StringResources.wp7_drive_ok_btn_short,
                                 FullScreen = true,
                                 CloseCallback = closeReason => action.Invoke()
                             };
            dialog.Show(parentPage);
        }

        public static void ShowCountryPartiallyNavigableDialog(Action action, Action cancelAction, IDialogPage parentPage)
        {
            var settings = ApplicationContext.Services.AppSettings;
            // Once the user has ticked the checkbox, the setting is true and no dialog is shown;
            // action runs straight away.
            if (!settings.AllowPartiallyNavigationAlways)
            {
                var dialog = new Dialog
                                 {
                                     Description = FwUtils.ReplaceBreakTags(StringResources.WP_Drive_Error_BetaCountries),
                                     FirstButtonText = StringResources.wp7_drive_ok_btn_short,
                                     FullScreen = true,
                                     CloseCallback =
                                         closeReason =>
                                             {
                                                 // Only the OK button counts as acceptance; any other
                                                 // close runs cancelAction.
                                                 if (CloseReason.FirstButton == closeReason)
                                                     action.Invoke();
                                                 else
                                                     cancelAction.Invoke();
                                             }
                                 };

                var dontWarnMeAgain = new CheckBox
                                          {
                                              Content = StringResources.WP_Drive_Error_Checkbox_Dont_warn_me_again,
                                              Foreground =
                                                  AppResources.Get<System.Windows.Media.SolidColorBrush>(
                                                      "UI_Application_Foreground_Brush"),
                                              FontFamily =
                                                  AppResources.Get<System.Windows.Media.FontFamily>(
                                                      "UI_Application_FontFamily"),
                                              FontSize = AppResources.Get<double>("PhoneFontSizeMediumLarge"),
                                              Margin = new Thickness(-12, 0, -12, 0)
                                          };
                dontWarnMeAgain.Click += (sender, e) =>
                                             {
                                                 // Written on every click, so unticking before
                                                 // closing clears the setting again. A null IsChecked
                                                 // counts as false.
                                                 settings.AllowPartiallyNavigationAlways =
                                                     dontWarnMeAgain.IsChecked.HasValue &&
                                                     dontWarnMeAgain.IsChecked.Value;
                                             };
                // The checkbox is appended to the dialog after its description.
                dialog.AppendUIElement(dontWarnMeAgain);

                dialog.Show(parentPage);
            }
            else
            {
                action();
            }
        }

        public static void ShowLicenseErrorDialog(Action action, IDialogPage parentPage)
        {
            // When the DisableShowRouteButton feature is enabled, the first button text is null.
            var firstButtonText = !FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.DisableShowRouteButton) ? StringResources.wp_drive_button_SHOWROUTE : null;
            // Unlike the other dialogs here, this one sets CanConsumeBackButtonEvent to false;
            // action runs on any close.
            var dialog = new Dialog
                             {
                                 Message = StringResources.wp_drive_error_licence_title_2,
                                 FirstButtonText = firstButtonText,
                                 CanConsumeBackButtonEvent = false,
                                 CloseCallback = closeReason => action.Invoke()
                             };

            // With the upgrade feature on, the body is built from the error text, an upgrade link
            // that opens the in-app purchase page, and follow-up text, with newlines on either
            // side of the link. Otherwise only the error text is used, as the description.
            if (FeatureSwitcher.IsEnabled(FeatureSwitcher.Feature.PossibilityToUpgrade))
            {
                var licenceTitle = StringResources.wp_drive_licence_upgrade;
                var upgradeLink = new HyperlinkButton
                                      {
                                          TargetName = "_blank",
                                          Style = AppResources.Get<Style>("HyperlinkButtonTextWrap"),
                                          HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                                          Margin = new Thickness(-12, 0, -12, 0),
                                          Content = licenceTitle
                                      };
                upgradeLink.Click += (s, e) => OpenInAppPurchasingAction.OpenInAppPurchasePage();
                dialog.AppendText(StringResources.wp_drive_RoutePreview_error_9 + "\n");
                dialog.AppendUIElement(upgradeLink);
                dialog.AppendText("\n" + StringResources.wp_drive_RoutePreview_error_9_1);
            }
            else
            {
                dialog.Description = StringResources.wp_drive_RoutePreview_error_9;
            }

            dialog.Show(parentPage);
        }

        /// <summary>
        /// The callback ignores the close reason, so action runs however the dialog is closed.
        /// </summary>
        public static void ShowCheckConnectionDialog(Action action, IDialogPage parentPage)
        {
            var dialog = new Dialog
                             {
                                 Message = StringResources.wp7_drive_route_calculation_online_con_needed_dlg,
                                 FirstButtonText = StringResources.wp7_drive_ok_btn_short,
                                 CloseCallback = closeReason => action.Invoke()
                             };

            dialog.Show(parentPage);
        }

        /// <summary>
        /// The caller's callback is installed as is, so it receives the close reason and decides
        /// for itself between yes and later.
        /// </summary>
        public static void ShowNoVoiceDialog(Action<CloseReason> closeCallback, IDialogPage parentPage)
        {
            var dialog = new Dialog
                             {
                                 Message = StringResources.wp7_drive_bo_voice_err,
                                 FirstButtonText = StringResources.wp7_drive_yes_btn_short,
                                 SecondButtonText = StringResources.wp7_drive_voice_later_btn,
                                 CloseCallback = closeCallback
                             };
            dialog.Show(parentPage);
        }
    }
}
