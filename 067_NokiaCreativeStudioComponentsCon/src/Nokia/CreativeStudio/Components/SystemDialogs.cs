using System;
using Nokia.CreativeStudio.L10n.Resx;
using Microsoft.Xna.Framework.GamerServices;
using System.Linq;

namespace Nokia.CreativeStudio.Components
{
    /// <summary>
    /// System dialog buttons
    /// </summary>
    /// 
    public enum DialogButtons
    {
        /// <summary>
        /// Only ok button
        /// </summary>
        Ok,
        /// <summary>
        /// Yes and No buttons
        /// </summary>
        YesAndNo,
        /// <summary>
        /// Custom set of buttons
        /// </summary>
        Custom
    }

    /// <summary>
    /// Shows system dialogs and holds the constants used with them.
    /// </summary>
    public static class SystemDialogs
    {
        /// <summary>
        /// Constant to indicate the Yes button of the dialog is pressed.
        /// </summary>
        public const int BUTTON_YES = 0;

        /// <summary>
        /// Constant to indicate the No button of the dialog is pressed.
        /// </summary>
        public const int BUTTON_NO = 1;

        /// <summary>
        /// Constant to indicate the Exit button of the dialog is pressed.
        /// </summary>
        public const int BUTTON_EXIT = 1;

        /// <summary>
        /// Shows save confirmation dialog.
        /// </summary>
        /// <param name="callback">Asynchronous callback to get notified when the end user close the dialog.</param>
        public static void ShowSaveConfirmationDialog(AsyncCallback callback)
        {
            // With YesAndNo, a result of 0 means Yes and 1 means No. Compare the result with
            // BUTTON_YES and BUTTON_NO rather than with literal numbers.
            ShowDialog(callback,
                        AppResources.NLNokiaCreativeStudioSaveDialogTitleText,
                        AppResources.NLNokiaCreativeStudioSaveDialogText,
                        DialogButtons.YesAndNo);
        }

        /// <summary>
        /// Shows file not found error dialog.
        /// </summary>
        /// <param name="callback">Asynchronous callback to get notified when the end user close the dialog.</param>
        public static void ShowFileNotFoundErrorDialog(AsyncCallback callback)
        {
            ShowDialog(callback,
                        AppResources.NLNokiaCreativeStudioErrorPicNotFoundTitleText,
                        AppResources.NLNokiaCreativeStudioErrorPicNotFoundText,
                        DialogButtons.Ok);
        }

        /// <summary>
        /// Shows error dialog for file saving errors.
        /// </summary>
        /// <param name="callback">Asynchronous callback to get notified when the end user close the dialog.</param>
        public static void ShowSaveErrorDialog(AsyncCallback callback = null)
        {
            ShowDialog(callback,
                        AppResources.NLNokiaCreativeStudioErrorSavingTitleText,
                        AppResources.NLNokiaCreativeStudioErrorSavingText,
                        DialogButtons.Ok);
        }

        /// <summary>
        /// Shows generic error dialog.
        /// </summary>
        /// <param name="callback">Asynchronous callback to get notified when the end user close the dialog.</param>
        public static void ShowGenericErrorDialog(AsyncCallback callback)
        {
            ShowDialog(callback,
                        AppResources.NLNokiaCreativeStudioErrorGenericTitleText,
                        AppResources.NLNokiaCreativeStudioErrorGenericText,
                        DialogButtons.Ok);
        }

        /// <summary>
        /// Shows an error if the image type is not supported
        /// </summary>
        /// <param name="callback">Asynchronous callback to get notified when the end user close the dialog.</param>
        public static void ShowPictureNotSupportedDialog(AsyncCallback callback)
        {
            ShowDialog(callback,
                        AppResources.NLNokiaCreativeStudioErrorFiletypeTitleText,
                        AppResources.NLNokiaCreativeStudioErrorFiletypeText,
                        DialogButtons.Ok);
        }

        
        /// <summary>
        /// Shows dialog based on given parameters.
        /// </summary>
        /// <param name="callback">Asynchronous callback to get notified when the end user close the dialog. 
        /// If no configured, null can be passed.</param>
        /// <param name="title">Dialog's Title.</param>
        /// <param name="text">Dialog's body text.</param>
        /// <param name="mode">Dialogs buttons to be shown</param>
        /// <param name="buttonStrings">Dialog button strings</param>
        private static void ShowDialog(AsyncCallback callback, string title, string text, DialogButtons mode, string[] buttonStrings = null)
        {
            // When a dialog is already up, this returns silently, so the callback is never invoked
            // and the caller gets no notice that this dialog was skipped.
            if (IsSomeDialogAlreadyShown())
            {
                // Do not allow to stack dialogs.
                return;
            }
            string[] buttons;
            switch (mode)
            {
                case DialogButtons.Ok:
                    buttons = new []{ AppResources.NLNokiaCreativeStudioOkButtonText };
                    break;
                case DialogButtons.YesAndNo:
                    // Order matters: the pressed index is the position in this array, so Yes must
                    // stay first and No second to match BUTTON_YES (0) and BUTTON_NO (1).
                    buttons = new[] { AppResources.NLNokiaCreativeStudioYesButtonText, AppResources.NLNokiaCreativeStudioNoButtonText };
                    break;
                case DialogButtons.Custom:
                    // A null or empty array is rejected because the message box needs at least one
                    // button.
                    if(buttonStrings != null && buttonStrings.Any())
                    {
                        // The caller's array is used as passed, so index 0 of it becomes the
                        // focused button.
                        buttons = buttonStrings;
                    }
                    else
                    {
                        throw new ArgumentException("buttonStrings");
                    }
                    
                    break;
                default:
                    throw new ArgumentException("Unknown DialogButton value");
            }

            // Focus starts on button 0 (Ok or Yes). The callback runs when the box closes and may
            // be null. The state object is null, so callers cannot tell dialogs apart through it.
            Guide.BeginShowMessageBox(title, text, buttons, 0, MessageBoxIcon.None, callback, null);
        }
       
  
        /// <summary>
        /// Finishes the async show message box task
        /// </summary>
        /// <param name="result">asynchronous operation</param>
        /// <returns>index of the pressed button, or null if nothing was pressed</returns>
        public static int? EndShowMessageBox(IAsyncResult result)
        {
            // The result passed here must be the one handed to the callback. Callers need to
            // handle null, because the box can close without any button being pressed.
            return Guide.EndShowMessageBox(result);
        }
		
	 /// <summary>
	   /// Checks whether system dialog is visible or not.
	   /// </summary>
	   /// <returns>True if a system dialog is visible.</returns>
        private static bool IsSomeDialogAlreadyShown()
        {
            // This is true while any Guide overlay is visible, not only message boxes opened by
            // this class.
            return Guide.IsVisible;
         }
        
    }
}
