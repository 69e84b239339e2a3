/*
 * Static helpers that check device conditions for voice activation and register its background
 * tasks. The support check compares the speech language from ModelController with the UI culture
 * and country, and accepts only three languages. The audio check reports whether the current
 * output endpoint is one of three accepted routes, and the power check reads the saving mode.
 * Registration scans the existing background tasks by name, asks for background access, then
 * registers each missing task against a manufacturer notification trigger whose name comes from
 * ModelController.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Windows;
using VoiceActivationRuntime;
using Windows.ApplicationModel.Background;
using Windows.Phone.System.UserProfile;
using Microsoft.Phone.UserData;
using System.Runtime.InteropServices;

namespace VoiceActivationUI.Utils
{
    class Utilities
    {
        public static bool IsVoiceActivationSupported()
        {
            var SpeechLang = ModelController.Instance.SpeechLanguage;
            var Culture = CultureInfo.CurrentUICulture.Name;
            var Country = ModelController.Instance.Country;
            // All three conditions must hold: speech "en-GB", country "GB" and UI culture "en-GB"
            // give true, while speech "en-GB" with UI culture "en-US" gives false.
            if (SpeechLang.EndsWith(Country))
            {
                if (SpeechLang == Culture)
                {
                    if (SpeechLang == "en-US" || SpeechLang == "zh-CN" || SpeechLang =="en-GB" )
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        public static bool IsDefaultAudioEndPoint()
        {
            var AudioEndPoint = Windows.Phone.Media.Devices.AudioRoutingManager.GetDefault().GetAudioEndpoint();

            // Any endpoint besides these three yields false.
            if (AudioEndPoint == Windows.Phone.Media.Devices.AudioRoutingEndpoint.Default
                || AudioEndPoint == Windows.Phone.Media.Devices.AudioRoutingEndpoint.Speakerphone || AudioEndPoint == Windows.Phone.Media.Devices.AudioRoutingEndpoint.WiredHeadsetSpeakerOnly)
                return true;

            return false;
        }

        public static bool IsPowerSavingOn()
        {
            return (Windows.Phone.System.Power.PowerManager.PowerSavingMode == Windows.Phone.System.Power.PowerSavingMode.On ? true : false);
        }



        /// <summary>
        /// Declared async void, so callers cannot await it or see failures; every exception is
        /// caught and dropped.
        /// </summary>
        public static async void RegisterOEMBackgroundTasks()
        {
            try
            {
                const string OEMSwitchTaskName = @"VoiceActivation OEM Switch Task";
                bool shouldRegisterSwitchTask = true;
                const string OEMCortanaTaskName = @"VoiceActivation OEM Cortana Task";
                bool shouldRegisterCortanaTask = true;

                // A task found with one of the two names counts as already registered, so repeated
                // calls do not add duplicates.
                foreach (KeyValuePair<Guid, IBackgroundTaskRegistration> task in BackgroundTaskRegistration.AllTasks)
                {
                    if (task.Value.Name == OEMSwitchTaskName)
                    {
                        shouldRegisterSwitchTask = false;
                    }
                    else if (task.Value.Name == OEMCortanaTaskName)
                    {
                        shouldRegisterCortanaTask = false;
                    }
                }

                // Background access is requested before either registration runs.
                var BackgroundStatus = await BackgroundExecutionManager.RequestAccessAsync();

                if (shouldRegisterSwitchTask)
                {

                    var OEMSwitchTaskBuilder = new BackgroundTaskBuilder();
                    // The false argument makes the trigger repeat rather than fire once; the entry
                    // point string must match a task class in the background task component.
                    var OEMSwitchTaskTrigger = new DeviceManufacturerNotificationTrigger(
                        ModelController.RecognitionStateTriggerName, false);
                    OEMSwitchTaskBuilder.SetTrigger(OEMSwitchTaskTrigger);
                    OEMSwitchTaskBuilder.TaskEntryPoint = "VoiceActivationBgTask.LiveTileUpdateTask";
                    OEMSwitchTaskBuilder.Name = OEMSwitchTaskName;
                    OEMSwitchTaskBuilder.Register();

                }

                if (shouldRegisterCortanaTask)
                {

                    var OEMCortanaTaskBuilder = new BackgroundTaskBuilder();
                    var OEMCortanaTaskTrigger = new DeviceManufacturerNotificationTrigger(
                        ModelController.CortanaStateTriggerName, false);
                    OEMCortanaTaskBuilder.SetTrigger(OEMCortanaTaskTrigger);
                    OEMCortanaTaskBuilder.TaskEntryPoint = "VoiceActivationBgTask.CortanaToastTask";
                    OEMCortanaTaskBuilder.Name = OEMCortanaTaskName;
                    OEMCortanaTaskBuilder.Register();
                }
            }
            catch (Exception)
            {
                
            }
        }



    }
}
