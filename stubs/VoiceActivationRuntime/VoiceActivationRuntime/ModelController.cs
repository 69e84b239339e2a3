// Stands in for the phone's native VoiceActivationRuntime.ModelController: the voice-activation engine's languages,
// its on/off state and the user's voice models, kept in the engine's state file (see VoiceState). Voice activation
// is active when it is enabled and the assistant is on. A user model is made from the kept recordings (at least
// one is needed). Toasts, the assistant's settings launch and the engine's notifications go to the host.
using System;
using System.Globalization;
using PhoneHostRuntime;

namespace VoiceActivationRuntime
{
    public sealed class ModelController
    {
        public enum ModelType
        {
            User = 0
        }

        /// <summary>The manufacturer notifications the engine raises when recognition or the assistant is switched.</summary>
        public const string RecognitionStateTriggerName = "VoiceActivationRecognitionState";
        public const string CortanaStateTriggerName = "VoiceActivationCortanaState";

        private static readonly ModelController instance = new ModelController();

        private ModelController()
        {
        }

        public static ModelController Instance
        {
            get { return instance; }
        }

        public static void Initialize()
        {
            VoiceState.Load();
        }

        public static string GetLocalizedLocaleName(string locale)
        {
            return new CultureInfo(locale).DisplayName;
        }

        public static void SendToast(Guid appId, string navigationUri, string title, string text)
        {
            HostRecords.Add("toast", (string.IsNullOrEmpty(title) ? "" : title + ": ") + text);
        }

        public string SpeechLanguage
        {
            get { return VoiceState.Get("SpeechLanguage"); }
        }

        public string Country
        {
            get { return VoiceState.Get("Country"); }
        }

        public string ModelLanguage
        {
            get { return VoiceState.Get("ModelLanguage"); }
        }

        public bool IsCortanaActive
        {
            get { return VoiceState.Flag("CortanaActive"); }
        }

        public bool IsEngineActive
        {
            get { return VoiceState.Flag("EngineActive"); }
        }

        public bool IsEnabled
        {
            get { return VoiceState.Flag("Enabled"); }
            set
            {
                if (value == IsEnabled) return;
                VoiceState.Set("Enabled", value ? "1" : "0");
                HostRecords.Add("voice", "voice activation " + (value ? "enabled" : "disabled"));
            }
        }

        public bool IsActive
        {
            get { return IsEnabled && IsCortanaActive; }
        }

        public string GetKeywordPhrase(int index)
        {
            return "Hey Cortana";
        }

        public bool UserModelExists(ModelType type, int index)
        {
            return VoiceState.Numbers("UserModel").Contains(index);
        }

        public bool CreateUserModel(ModelType type, int index, string userName)
        {
            if (AudioController.Instance.GetRecordings().Length == 0)
                return false;
            var models = VoiceState.Numbers("UserModel");
            if (!models.Contains(index)) models.Add(index);
            VoiceState.SetNumbers("UserModel", models);
            HostRecords.Add("voice", "user model " + index + " created for " + userName);
            return true;
        }

        public void DeleteUserModel(ModelType type, int index)
        {
            var models = VoiceState.Numbers("UserModel");
            if (models.Remove(index))
            {
                VoiceState.SetNumbers("UserModel", models);
                HostRecords.Add("voice", "user model " + index + " deleted");
            }
        }

        public void LaunchCortanaSetting()
        {
            HostRecords.Add("launcher", "assistant settings");
        }
    }
}
