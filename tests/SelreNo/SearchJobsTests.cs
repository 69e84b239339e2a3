using System;
using System.IO;
using System.Threading;
using System.Windows.Controls.Primitives;
using PhoneHost;
using SelreNoServer;
using Xunit;

namespace Tests.SelreNo
{
    /// <summary>
    /// The local search app, started once through PhoneHost against the directory's replacement (its state is
    /// process-wide): terms accepted, current location refused, San Francisco entered as the location.
    /// </summary>
    public sealed class SearchSession : IDisposable
    {
        public readonly DirectoryServer Server;
        public readonly Host Host = new Host();

        public SearchSession()
        {
            string data = null;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); data == null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "stubs/SelreNoServer/selreno.json")))
                    data = File.ReadAllText(Path.Combine(dir.FullName, "stubs/SelreNoServer/selreno.json"));
            Server = new DirectoryServer(data, 0);
            Environment.SetEnvironmentVariable("SELRENO_SERVER", Server.Address);
            Host.Start("134_SelreNo");
            Host.Execute("tap eulaOK");
            Host.Execute("answer Cancel");
            Locate("San Francisco, CA");
        }

        /// <summary>Enters a place in the change-location popup; back on the main page once its deals are in.</summary>
        public string Locate(string place)
        {
            Host.Execute("go /MainPage.xaml");
            Host.Execute("tap locationDisplay");
            Host.Execute("text locationView.inputText " + place);
            Host.Execute("tap locationDone");
            return Until("locationText (TextBlockTrimming) text=\"" + place + "\"", "hotDealCategory");
        }

        public void Dispose()
        {
            // the app's popups left open would be looked in first by later tests' commands
            foreach (Popup popup in Popup.OpenPopups) popup.IsOpen = false;
            Environment.SetEnvironmentVariable("SELRENO_SERVER", null);
            Server.Dispose();
        }

        /// <summary>Shows the page until it holds every text (the services answer asynchronously).</summary>
        public string Until(params string[] texts)
        {
            return After("show", texts);
        }

        /// <summary>Runs the command, then shows the page until the output holds every text.</summary>
        public string After(string command, params string[] texts)
        {
            string output = Host.Execute(command);
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end; Thread.Sleep(50))
            {
                output += Host.Execute("show");
                if (Array.TrueForAll(texts, output.Contains)) return output;
            }
            throw new Xunit.Sdk.XunitException("never shown: " + string.Join(", ", texts) + "\n" + output);
        }
    }

    [Collection("PhoneHost")]
    public class SearchJobsTests : IClassFixture<SearchSession>
    {
        private readonly SearchSession app;
        private readonly Host host;

        public SearchJobsTests(SearchSession app)
        {
            this.app = app;
            host = app.Host;
        }

        [Fact]
        public void Search_WhatFromTheInputAssistListsTheBusinessesNearby()
        {
            host.Execute("go /MainPage.xaml");
            host.Execute("tap searchTermTap");
            host.Execute("text searchTermView.inputText pi");
            app.Until("lb (ListBox) items=1", "\"Pizza\"");
            host.Execute("select inputAssistView.lb 0");
            host.Execute("text locationView.inputText San Francisco, CA");
            host.Execute("tap searchButton");
            string results = app.Until("SERPPage.xaml?searchTerm=Pizza", "lbSERPListing (ListBox) items=2");
            Assert.Contains("\"North Beach Pizza | 1462 Grant Ave | San Francisco | 1.6\"", results);
            Assert.Contains("\"Embarcadero Slice | 2 Embarcadero Ctr | San Francisco | 1.6\"", results);
        }

        [Fact]
        public void Search_WithoutWhatAsksForIt()
        {
            host.Execute("go /MainPage.xaml");
            host.Execute("tap searchTermTap");
            host.Execute("text locationView.inputText San Francisco, CA");
            Assert.Contains("Please enter a search query.", host.Execute("tap searchButton"));
            host.Execute("answer OK");
            host.Execute("tap cancel");
        }

        [Fact]
        public void Details_OpenTheBusinessPage()
        {
            host.Execute("go /SERPPage.xaml?searchTerm=coffee");
            app.Until("lbSERPListing (ListBox) items=1", "Ferry Coffee Bar");
            app.After("select lbSERPListing 0", "[browser] Navigate http://" + app.Server.Address + "/get_business?business_id=1003");
            host.Execute("back");
        }

        [Fact]
        public void ChangeLocation_AnAmbiguousPlaceIsPickedFromItsMatches()
        {
            host.Execute("go /MainPage.xaml");
            host.Execute("tap locationDisplay");
            host.Execute("text locationView.inputText Springfield");
            Assert.Contains("We found multiple locations for", host.Execute("tap locationDone"));
            host.Execute("answer OK");
            app.Until("\"Springfield, IL\"", "\"Springfield, MA\"");
            host.Execute("select inputAssistView.lb 1");
            host.Execute("tap locationDone");
            app.Until("locationText (TextBlockTrimming) text=\"Springfield, MA\"", "noDealsMsg (StackPanel)\n");
            app.Locate("San Francisco, CA");
        }

        [Fact]
        public void ChangeLocation_APlaceOutsideTheUnitedStatesIsNotFound()
        {
            host.Execute("go /MainPage.xaml");
            host.Execute("tap locationDisplay");
            host.Execute("text locationView.inputText Toronto");
            app.After("tap locationDone", "No location were found for 'Toronto'.");
            host.Execute("answer OK");
            host.Execute("tap cancel");
        }

        [Fact]
        public void Logs_SendingAllWithNothingQueuedReturns()
        {
            // what the app does when deactivated or closed before any log was queued
            var syndication = new global::SelreNo.CSyndication();
            Assert.True(System.Threading.Tasks.Task.Run(() => syndication.sendAllLogs()).Wait(TimeSpan.FromSeconds(10)));
        }

        [Fact]
        public void HotDeals_PageOnAndOpenACoupon()
        {
            string deals = app.Locate("San Francisco, CA");
            deals = app.Until("LayoutRoot (ListBox) items=4", "moreButton (Button) content=\"more\"\n");
            Assert.Contains("\"20% off brake service | Bay Auto Repair | 0.9 mi\"", deals);
            host.Execute("tap moreButton");
            app.Until("LayoutRoot (ListBox) items=6", "moreButton (Button) content=\"more\" collapsed");
            app.After("select hotDeals.LayoutRoot 0", "[browser] Navigate http://" + app.Server.Address + "/San Francisco-CA/mip/bay-auto-repair-1004/coupon/0?coupon_id=c-1004");
        }
    }
}
