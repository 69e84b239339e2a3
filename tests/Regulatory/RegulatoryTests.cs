using System;
using System.Collections.Generic;
using System.IO;
using System.IO.IsolatedStorage;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Threading;
using Microsoft.Phone.Controls;
using PhoneHost;
using Xunit;
using Reg = global::Regulatory;

namespace Tests.Regulatory
{
    [Collection("PhoneHost")]
    public class RegulatoryTests
    {
        private static string WithRegistry(string content, Func<string> run)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllText(file, content);
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", file);
                return run();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_REGISTRY", null);
                File.Delete(file);
            }
        }

        [Fact]
        public void DialingTheColourCode_ShowsTheColourOfThePhonesFirmware()
        {
            Environment.SetEnvironmentVariable("PHONE_FIRMWARE", "8.10.14219.341");
            try
            {
                Host host = new Host();
                host.Start("Launcher", "/MainPage.xaml?DialString=*%23634");
                Assert.IsType<Reg.ColorVariantPage>(host.Page);
                Assert.Contains("VariantName (TextBlock) text=\"Denim\"", host.Execute("show"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PHONE_FIRMWARE", null);
            }
        }

        [Fact]
        public void DialingTheInfoCode_ShowsOnlyTheSarFigures_WhenTheRegistryHasThem()
        {
            string shown = WithRegistry("[Software\\OEM\\Regulatory]\n\"MaxSARICNIRP\"=\"0.9 W/kg\"\n\"CountryOfOrigin\"=\"Made in Finland\"\n", delegate
            {
                Host host = new Host();
                host.Start("Launcher", "/MainPage.xaml?DialString=*%2307");
                Assert.IsType<Reg.MainPage>(host.Page);
                return host.Execute("show");
            });
            Assert.Contains("MaxSARICNIRP (TextBlock) text=\"0.9 W/kg\"", shown);
            Assert.Contains("TitlePanel (StackPanel) collapsed", shown);
            Assert.DoesNotContain("SARPanel (StackPanel) collapsed", shown);
        }

        [Fact]
        public void StartedOnItsOwn_TheMainPageShowsEverythingButTheMissingSar()
        {
            Host host = new Host();
            host.Start("Regulatory");
            string shown = host.Execute("show");
            Assert.Contains("SARPanel (StackPanel) collapsed", shown);
            Assert.DoesNotContain("TitlePanel (StackPanel) collapsed", shown);
        }

        [Fact]
        public void DialingTheResetCode_AsksFirst_ThenResetsOrCloses()
        {
            const string multivariant = "[Software\\Microsoft\\Multivariant]\n\"Enable\"=dword:00000001\n";
            string reset = WithRegistry(multivariant, delegate
            {
                Host host = new Host();
                string started = host.Start("Launcher", "/MainPage.xaml?DialString=*%23777");
                Assert.Contains("special phone reset", started);
                CustomMessageBox.OpenBoxes.Last().Dismiss(CustomMessageBoxResult.LeftButton);
                return host.Execute("show");
            });
            Assert.Contains("SpecialPhoneReset", reset);

            string cancelled = WithRegistry(multivariant, delegate
            {
                Host host = new Host();
                host.Start("Launcher", "/MainPage.xaml?DialString=*%23777");
                CustomMessageBox.OpenBoxes.Last().Dismiss(CustomMessageBoxResult.RightButton);
                return host.Execute("show");
            });
            Assert.Contains("[app] Terminate", cancelled);
            Assert.DoesNotContain("SpecialPhoneReset", cancelled);
        }

        [Fact]
        public void PoliciesLink_OpensThePrivacyPage_WhoseLinksOpenTheBrowser()
        {
            Host host = new Host();
            host.Start("Regulatory");
            host.Execute("tap PoliciesAndAgreements");
            Reg.privacy page = Assert.IsType<Reg.privacy>(host.Page);
            Hyperlink link = ((System.Windows.Controls.RichTextBox)page.FindName("PrivacyInfo")).Blocks.OfType<Paragraph>().SelectMany(p => p.Inlines).OfType<Hyperlink>().First();
            link.RaiseClick();
            Assert.Contains("[launcher] WebBrowserTask http://www.vendor.example/mmo-serviceterms", host.Execute("show"));

            host.Execute("tap Improvement program");
            Assert.IsType<Reg.NokiaImprovementProgramPage>(host.Page);
        }

        [Fact]
        public void ReleaseInfo_OpensTheUpdatePageInTheBrowser()
        {
            Host host = new Host();
            host.Start("Regulatory");
            Assert.Contains("[launcher] WebBrowserTask http://www.vendor.example/lumia-update", host.Execute("tap ReleaseInfoHeader"));
        }

        [Fact]
        public void ReturningFromTheUpdatePage_LeavesItWithoutOpeningTheBrowserAgain()
        {
            Host host = new Host();
            host.Start("Regulatory");
            host.Execute("tap ReleaseInfoHeader");
            host.Execute("go /privacy.xaml");
            // Back onto the update page, as on the return from the browser.
            string returned = host.Execute("back");
            Assert.IsType<Reg.MainPage>(host.Page);
            Assert.DoesNotContain("WebBrowserTask", returned);
        }

        [Fact]
        public void TestPage_ShowsTheLoggedMemoryExtremesAndTheLastLimit()
        {
            Host host = new Host();
            host.Start("Regulatory");
            using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication())
            using (StreamWriter writer = new StreamWriter(store.CreateFile("memlog.txt")))
            {
                writer.Write("300 900\nbroken line here\n100 950\n200 x\n");
            }
            try
            {
                host.Execute("go /TestPage.xaml");
                DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(1.5));
                string shown = host.Execute("show");
                Assert.Contains("MaxMem (TextBlock) text=\"300\"", shown);
                Assert.Contains("MinMem (TextBlock) text=\"100\"", shown);
                Assert.Contains("MemLimit (TextBlock) text=\"950\"", shown);
                Assert.Contains("MemoryList (ListBox) items=3", shown);
            }
            finally
            {
                using (IsolatedStorageFile store = IsolatedStorageFile.GetUserStoreForApplication()) store.DeleteFile("memlog.txt");
            }
        }

        [Fact]
        public void BuildParagraph_LinksKnownTokens_KeepsUnknownAndBlankTargetsAsText()
        {
            Dictionary<string, Reg.RichTextItem> items = new Dictionary<string, Reg.RichTextItem>
            {
                { "{1}", new Reg.RichTextItem { Text = "terms", UriString = "http://terms.example/" } },
                { "{2}", new Reg.RichTextItem { Text = "plain" } }
            };
            foreach (Reg.RichTextItem item in items.Values) item.Initialize();

            Paragraph paragraph = Reg.RichTextItem.BuildParagraph("See {1}, {2} and {9}.", "[{][^}]+[}]", items);
            List<Inline> inlines = paragraph.Inlines.ToList();
            Assert.Same(items["{1}"].Link, inlines[1]);
            Assert.Equal(new[] { "See ", ", ", "plain", " and ", "{9}", "." }, inlines.OfType<Run>().Select(r => r.Text));
            Assert.IsType<LineBreak>(inlines.Last());
        }

        [Theory]
        [InlineData("8.10.11600.0", "Cyan")]
        [InlineData("8.10.12499.0", "Cyan")]
        [InlineData("8.10.14000.0", "Denim")]
        [InlineData("8.10.13000.0", null)]
        public void ColourVariant_MatchesTheBuildInThousands(string version, string name)
        {
            Reg.AkMapping mapping = Reg.AkMappingTable.GetColorForAkVersion(new Version(version));
            Assert.Equal(name, mapping == null ? null : mapping.Name);
        }
    }
}
