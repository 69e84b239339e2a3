/*
 * Shows a promotional toast from a background run unless a registration named "VoiceActivation OEM
 * Switch Task" exists. It initializes ModelController, scans all background task registrations for
 * that name and returns on a match. Otherwise, when
 * VoiceActivationUtilities.IsVoiceActivationSupported accepts the user's language, speech language
 * and region, it builds the text from two resource strings and passes it to
 * ModelController.SendToast with the app id.
 */
using System;

namespace VoiceActivationBgTask
{
    using System.Collections.Generic;
    using Windows.ApplicationModel.Background;
    using Windows.ApplicationModel.Store;
    using VoiceActivationRuntime;

    public sealed class AdvertisementTask : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            ModelController.Initialize();

            if (ETWLogger.Instance != null)
            {
                ETWLogger.Instance.LogInfo("VoiceActivationAdvertisementTask");
            }

            string VAOemSwitchTaskName = "VoiceActivation OEM Switch Task";
            // A registration with exactly this name, compared case-sensitively, ends the run
            // before any toast is built.
            foreach (KeyValuePair<System.Guid, IBackgroundTaskRegistration> task in BackgroundTaskRegistration.AllTasks)
            {
                if (task.Value.Name == VAOemSwitchTaskName)
                {
                    return;
                }
            }

            if (ETWLogger.Instance != null)
            {
                ETWLogger.Instance.LogInfo("Showing ad toast");
            }

            // Show ad toast
            if (VoiceActivationUtilities.IsVoiceActivationSupported())
            {
                // Index 0 of the promo text gets an empty string and index 1 gets the Var1 text.
                string toastString = string.Format(StringResources.GetString("NLCortanaVoiceActivationPromoToastText"), string.Empty, StringResources.GetString("NLCortanaVoiceActivationVar1Text"));
                SendToast(toastString, string.Empty);
            }
        }

        private void SendToast(string toastText, string navigationUri)
        {
            ModelController.SendToast(CurrentApp.AppId, navigationUri, string.Empty, toastText);
        }
    }
}
