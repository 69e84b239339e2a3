using System;
using System.Globalization;
using System.IO;
using PhoneHost;
using Tests.StandbySettings;
using VoiceActivationRuntime;
using Xunit;

namespace Tests.VoiceActivationUI
{
    /// <summary>The voice activation app and its background tasks over the voice engine's state file, in a language
    /// that voice activation supports.</summary>
    [Collection("PhoneHost")]
    public class VoiceActivationTests : IDisposable
    {
        private readonly string voice = Path.Combine(Path.GetTempPath(), "voice-" + Guid.NewGuid().ToString("N") + ".txt");
        private readonly CultureInfo culture = CultureInfo.DefaultThreadCurrentUICulture, uiCulture = CultureInfo.CurrentUICulture;
        private string started;

        public VoiceActivationTests()
        {
            Environment.SetEnvironmentVariable("PHONE_VOICE", voice);
            Environment.SetEnvironmentVariable("PHONE_APPDATA", Path.Combine(Path.GetTempPath(), "voice-app-" + Guid.NewGuid().ToString("N")));
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.CurrentUICulture = new CultureInfo("en-US");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PHONE_VOICE", null);
            Environment.SetEnvironmentVariable("PHONE_APPDATA", null);
            CultureInfo.DefaultThreadCurrentUICulture = culture;
            CultureInfo.CurrentUICulture = uiCulture;
            File.Delete(voice);
        }

        private Host Start(string userModel, string part = "VoiceActivationUI", string confidence = "80")
        {
            File.WriteAllLines(voice, new[] { "SpeechLanguage=en-US", "Country=US", "ModelLanguage=en-US", "CortanaActive=1", "Enabled=0",
                "EngineActive=1", "UserModel=" + userModel, "Recordings=", "Confidence=" + confidence });
            ModelController.Initialize();
            Host host = new Host();
            started = host.Start(part);
            return host;
        }

        [Fact]
        public void VoiceActivation_TheSwitchTurnsItOnAndOff()
        {
            Host host = Start("0");
            Assert.Contains("[voice] voice activation enabled", host.Execute("tap LaunchToggle"));
            Assert.Contains("Enabled=1", File.ReadAllText(voice));
            Assert.Contains("[voice] voice activation disabled", host.Execute("tap LaunchToggle"));
        }

        [Fact]
        public void Training_FiveTakesMakeTheModelAndTurnVoiceActivationOn()
        {
            Host host = Start("");
            Assert.Contains("BtnPanel (Grid)\n", host.Execute("show"));
            host.Execute("tap TrainingBtn");
            Assert.Contains("InstructionText (RichTextBox)\n", host.Execute("show"));

            string trained = host.Execute("tap StartButton");
            Assert.Contains("[voice] recording 0 taken", trained);
            for (int take = 1; take < 5; take++)
                trained += host.Execute("tap ContinueButton");
            Assert.Contains("[voice] recording 4 taken", trained);
            Assert.Contains("[voice] user model 0 created", trained);
            Assert.Contains("[voice] voice activation enabled", trained);
        }

        [Fact]
        public void Training_ATakeHeardWithTooLittleConfidenceIsTakenAgain()
        {
            Host host = Start("", confidence: "40,90");
            host.Execute("tap TrainingBtn");
            Assert.Contains("[voice] recording 0 taken", host.Execute("tap StartButton"));
            string problem = host.Execute("show");
            Assert.Contains("ProblemsPanel (Grid)\n", problem);
            Assert.Contains("TryAgainCancelGrid (Grid)\n", problem);

            host.Execute("tap TryAgainButton");
            Assert.Contains("[voice] recording 0 taken", host.Execute("tap ContinueButton"));
            Assert.Contains("[voice] recording 1 taken", host.Execute("tap ContinueButton"));
        }

        [Fact]
        public void LearnMore_OpensItsPage()
        {
            Host host = Start("0");
            host.Execute("tap LearnMore");
            Assert.Contains("page: VoiceActivationUI.LearnMorePage", host.Execute("show"));
        }

        [Fact]
        public void ServiceUpdate_TheRestartPromptRebootsTheDevice()
        {
            using (UpdatePackage update = new UpdatePackage("2.0.0.0", true))
            {
                Host host = Start("0");
                Assert.Contains("[messagebox] Restart needed", started);
                Assert.Equal("2.0.0.0", update.Registered("Version"));
                Assert.Contains("[device] reboot", host.Execute("answer restart"));
                Assert.Contains("page: VoiceActivationUI.Pages.RebootPage", host.Execute("show"));
            }
        }

        [Fact]
        public void BackgroundTasks_ToastTheStateAndRegisterTheUpdateTask()
        {
            // The promotion is toasted only while the app has never been opened: once opened, its data folder holds its
            // tasks' registrations, which its tasks see (an app never opened elsewhere has none).
            Start("0");
            Assert.DoesNotContain("[toast]", Start("0", "VoiceActivationBgTask").Execute("agent AdvertisementTask"));
            Environment.SetEnvironmentVariable("PHONE_APPDATA", Path.Combine(Path.GetTempPath(), "voice-app-" + Guid.NewGuid().ToString("N")));
            Host host = Start("0", "VoiceActivationBgTask");
            Assert.DoesNotContain("[toast]", host.Execute("agent CortanaToastTask"));
            File.WriteAllText(voice, File.ReadAllText(voice).Replace("Enabled=0", "Enabled=1"));
            Assert.Contains("[toast] Voice activation is on. Say Hey Assistant to start.", host.Execute("agent CortanaToastTask"));
            Assert.Contains("[toast] Start Assistant with your voice: tap to set up voice activation.", host.Execute("agent AdvertisementTask"));
            Assert.Contains("title: Voice activation", host.Execute("agent LiveTileUpdateTask"));
            Assert.Contains("registered NLO Service Update Task -> VoiceActivationBgTask.ServiceUpdateTask", host.Execute("agent OemTriggerRegistrationTask"));
            Assert.Contains("[trace] Info Background Task Running State set to COMPLETED", host.Execute("agent ServiceUpdateTask"));
        }
    }
}
