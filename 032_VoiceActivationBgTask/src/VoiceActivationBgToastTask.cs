/*
 * Holds the language gate used by the other tasks, plus a task that toasts the voice activation
 * state. IsVoiceActivationSupported passes only when the user's first preferred language, the
 * model's speech language and the home region form one of three fixed combinations.
 * CortanaToastTask initializes ModelController and, only when IsEnabled is true, sends the on or
 * off text chosen by IsCortanaActive.
 */
using System;
using VoiceActivationRuntime;
using Windows.ApplicationModel;
using Windows.ApplicationModel.Background;
using Windows.ApplicationModel.Store;
using Windows.Foundation;
using Windows.Globalization;
using Windows.System.UserProfile;

namespace VoiceActivationBgTask
{
    public sealed class VoiceActivationUtilities
    {
        public static bool IsVoiceActivationSupported()
        {
            string speechLang = ModelController.Instance.SpeechLanguage;
            GeographicRegion region = new GeographicRegion();
            string sRegion = region.Code;
            // Only the first preferred language is considered, so a user with en-US listed second
            // fails every check.
            string lang = GlobalizationPreferences.Languages[0];

            if (ETWLogger.Instance != null)
            {
                ETWLogger.Instance.LogInfo("VA bg tasks languages " + speechLang + " " + sRegion + " " + lang);
            }
            // English US check
            if ((lang == "en-US" && speechLang == "en-US" && sRegion.EndsWith("US")))
            {
                return true;
            }
            // English Great Britain check
            else if ((lang == "en-GB" && speechLang == "en-GB" && sRegion.EndsWith("GB")))
            {
                return true;
            }
            // Chinese China test
            else if ((lang == "zh-Hans-CN" && speechLang == "zh-CN" && sRegion.EndsWith("CN")))
            {
                return true;
            }
            // Language tags must match exactly, while the region only has to end with the country
            // code. For example, en-US, en-US and region US returns true, but en-US with region GB
            // reaches this line. The Chinese case pairs zh-Hans-CN with the speech language zh-CN.
            return false;
        }
    }


    public sealed class CortanaToastTask : IBackgroundTask
    {
        public void Run(IBackgroundTaskInstance taskInstance)
        {
            ModelController.Initialize();

            if (ETWLogger.Instance != null)
            {
                ETWLogger.Instance.LogInfo("VoiceActivationBgCortanaTask");
            }

            if (ModelController.Instance.IsEnabled)
            {
                string toastStr = string.Empty;
                if (ModelController.Instance.IsCortanaActive)
                {
                    // Index 2 of either resource string receives the Var2 text, and indices 0 and
                    // 1 receive empty strings.
                    toastStr = string.Format(StringResources.GetString("NLCortanaVoiceActivationOnToastText"), string.Empty, string.Empty, StringResources.GetString("NLCortanaVoiceActivationVar2Text"));
                }
                else
                {
                    toastStr = string.Format(StringResources.GetString("NLCortanaVoiceActivationOffToastText"), string.Empty, string.Empty, StringResources.GetString("NLCortanaVoiceActivationVar2Text"));
                }
                SendToast(toastStr, string.Empty);
            }
        }

        private void SendToast(string toastText, string navigationUri)
        {
            ModelController.SendToast(CurrentApp.AppId, navigationUri, string.Empty, toastText);
        }
    }
}
