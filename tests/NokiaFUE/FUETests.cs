using System;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows;
using PhoneHost;
using Xunit;

namespace Tests.NokiaFUE
{
    [Collection("PhoneHost")]
    public class FUETests
    {
        private const string Variant = "[Software\\OEM\\Nokia\\MultiVariant]\n";

        private static void WithRegistry(string content, Action run)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, content);
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", file);
                run();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void Setup_WithNothingPending_AppliesTheVariantAndCloses()
        {
            WithRegistry("", () =>
            {
                Host host = new Host();
                host.Start("FUELib", "/Pages/SetupPage.xaml");
                string page = host.Execute("show");
                Assert.Contains("PageTitle (TextBlock) text=\"Updating settings\"", page);
                Assert.Contains("NextButton (Button) content=\"ok\"", page);
                Assert.Contains("ResetLink (TextBlock) text=\"skip this step\" collapsed", page);
                Assert.Contains("[device] InitiateVariant", host.Execute("tap NextButton"));
                Assert.Contains("app: terminated", host.Execute("show"));
            });
        }

        [Fact]
        public void Setup_WithAppsPending_AsksTheInstallerAndContinueAppliesTheVariant()
        {
            WithRegistry(Variant + "\"PendingApps\"=dword:00000002\n", () =>
            {
                Host host = new Host();
                Assert.Contains("[rpc] SilentInstaller.RequestBeginInstall", host.Start("FUELib", "/Pages/SetupPage.xaml"));
                string page = host.Execute("show");
                Assert.Contains("ContentTextOne (TextBlock) text=\"Your mobile operator wants to install some apps on your phone.\"", page);
                Assert.Contains("NextButton (Button) content=\"continue\"", page);
                Assert.Contains("[device] InitiateVariant", host.Execute("tap NextButton"));
            });
        }

        [Fact]
        public void Setup_WithTilesPending_ResetsOnlyAfterBothConfirmations()
        {
            WithRegistry(Variant + "\"PendingTiles\"=dword:00000001\n", () =>
            {
                Host host = new Host();
                host.Start("FUELib", "/Pages/SetupPage.xaml");
                string page = host.Execute("show");
                Assert.Contains("PageTitle (TextBlock) text=\"Apps to install\"", page);
                Assert.Contains("ResetLink (TextBlock) text=\"skip this step\"\n", page.Replace("\r", ""));
                Assert.Contains("NextButton (Button) content=\"next\"", page);

                string shown = host.Execute("tap NextButton");
                Assert.DoesNotContain("InitiateVariant", shown);
                string box = host.Execute("show").Replace("\r", "");
                Assert.Contains("RestartMessageBox (MessageBoxControl)\n", box);
                Assert.Contains("MessageBoxBodyText (TextBlock) text=\"This erases everything on your phone. Do you want to continue?\"", box);
                Assert.Contains("MessageBoxButton1 (Button) content=\"yes\"", box);

                // Cancelling at the second box brings the page back, nothing is reset.
                host.Execute("tap MessageBoxButton1");
                Assert.Contains("MessageBoxBodyText (TextBlock) text=\"Your phone will be reset and everything on it erased. Reset now?\"", host.Execute("show"));
                string cancelled = host.Execute("tap MessageBoxButton2") + host.Execute("show");
                Assert.DoesNotContain("InitiateReset", cancelled);
                Assert.Contains("RestartMessageBox2 (MessageBoxControl) collapsed", cancelled);
                Assert.Equal(1.0, ((FrameworkElement)((FrameworkElement)host.Page).FindName("TitlePanel")).Opacity);

                host.Execute("tap NextButton");
                host.Execute("tap MessageBoxButton1");
                Assert.Contains("[device] InitiateReset", host.Execute("tap MessageBoxButton1"));
                string after = host.Execute("show");
                Assert.Contains("TitlePanel (StackPanel) collapsed", after);
                Assert.DoesNotContain("app: terminated", after);
            });
        }

        [Fact]
        public void Note_NoSimAndReboot_EachCloseTheApp()
        {
            WithRegistry("", () =>
            {
                Host host = new Host();
                Assert.Contains("[registry] Software\\OEM\\Nokia\\MultiVariant\\SimNoteShown=1", host.Start("FUELib", "/Pages/NotePage.xaml?NoSim"));
                Assert.Contains("PageTitle (TextBlock) text=\"No SIM card\"", host.Execute("show"));
                string ok = host.Execute("tap OkButton");
                Assert.DoesNotContain("InitiateReboot", ok);
                Assert.Contains("[app] Terminate", ok);

                host = new Host();
                host.Start("FUELib", "/Pages/NotePage.xaml?Reboot");
                Assert.Contains("OkButton (Button) content=\"restart now\"", host.Execute("show"));
                Assert.Contains("[device] InitiateReboot", host.Execute("tap OkButton"));
            });
        }

        [Fact]
        public void Regulatory_RebootLink_OpensTheRebootNote()
        {
            Host host = new Host();
            host.Start("Regulatory", "/MainPage.xaml?encodedLaunchUri=nokiacommonui://reboot/?v=1.0");
            Assert.Contains("page: Nokia.FUE.Pages.NotePage /FUELib;component/Pages/NotePage.xaml?Reboot", host.Execute("show"));
            Assert.Contains("[device] InitiateReboot", host.Execute("tap OkButton"));
        }

        [Fact]
        public void Terms_DetailOpensTheTermsAndCloseGoesBack()
        {
            Host host = new Host();
            host.Start("FUELib", "/Pages/NotePage.xaml");
            host.Execute("go /Pages/ToUPPPage.xaml");
            Assert.Contains("\"We respect your privacy. Read the Service Terms and the Privacy Policy.\"", host.Execute("show"));
            host.Execute("tap CloseButton");
            Assert.Equal("Nokia.FUE.Pages.NotePage", host.Page.GetType().FullName);
            string shown = host.Execute("go /FUELib;component/Pages/TouPPDetailPage.xaml?ToU") + host.Execute("show");
            Assert.Contains("[browser] Navigate http://www.vendor.example/mmo-serviceterms", shown);
            // The address can't be fetched here: the page tells of the connection error and goes back.
            Assert.Contains("[messagebox] Connection error: No connection. Check your network and try again. [OK]", shown);
            Assert.Equal("Nokia.FUE.Pages.NotePage", host.Page.GetType().FullName);
        }

        [Fact]
        public void Pages_FlowRightToLeft_OnlyForTheNamedCultures()
        {
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("he-IL");
                Assert.Equal(FlowDirection.RightToLeft, new Nokia.FUE.Pages.BasePage().FlowDirection);
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("ar");
                Assert.Equal(FlowDirection.LeftToRight, new Nokia.FUE.Pages.BasePage().FlowDirection);
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }
    }
}
