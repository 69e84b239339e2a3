using System;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using FamilyMap.UI;
using Microsoft.Phone.Maps.Controls;
using Newtonsoft.Json.Linq;
using PhoneHost;
using Xunit;
using static Tests.FamilyMap.FamilyMapApp;

namespace Tests.FamilyMap
{
    /// <summary>The family locator's jobs, from the sign-in page on, against the replacement locator service.</summary>
    [Collection("PhoneHost")]
    public class FamilyMapJobsTests
    {
        private static JObject Account(string phone)
        {
            return (JObject)Server.Data["accounts"].First(a => (string)a["phone"] == phone);
        }

        [Fact]
        public void SignIn_RefusesAWrongPassword_ThenShowsTheMembersOnTheMap()
        {
            Host host = Start();
            host.Execute("text txt_phone_number 4255550100");
            host.Execute("text txt_password wrong");
            Until(host, "[messagebox] Sign in failed: The phone number or password is incorrect.", "tap btn_signin");

            host.Execute("text txt_password anna123");
            string map = Until(host, "\"Cara | locate now", "tap btn_signin");
            Assert.Contains("\"Ben | locate now", map);
            Assert.Contains("\"places | schedules | history | settings | log out\"", map);
        }

        [Fact]
        public void ForgotPassword_MailsTheAccountAResetLink()
        {
            Host host = Start();
            host.Execute("tap forgot_password");
            host.Execute("text txt_phone_number (425) 555-0100");
            string box = Until(host, "A link to reset your password was sent to your email.", "tap btn_forgot");
            Assert.Contains("[mail to anna@contoso.example] reset your password", Messages.ToString());
            host.Execute("answer ok");
            Assert.Contains("page: FamilyMap.UI.LoginPage", host.Execute("show"));
        }

        [Fact]
        public void SignUp_VerifiesTheCodeSentToThePhone_AndMakesTheAccountWithItsFamily()
        {
            Host host = Start();
            host.Execute("tap sign_up");
            host.Execute("text txt_phone_number 2065550140");
            host.Execute("text txt_email dan@contoso.example");
            host.Execute("text txt_password dan12345");
            Until(host, "A verification code was sent to (206) 555-0140.", "tap btn_signup");

            host.Execute("text tb_code " + Server.CodeFor("2065550140"));
            Until(host, "\"(206) 555-0141\"", "tap btn_verify");
            Until(host, "\"(206) 555-0141 | locate now", "tap btn_locate");

            JObject account = Account("2065550140");
            Assert.Equal("dan@contoso.example", (string)account["email"]);
            Assert.Equal(new[] { "2065550140", "2065550141" }, account["members"].Select(m => (string)m["phone"]));
        }

        [Fact]
        public void LocateNow_IsPending_ThenShowsWhereTheMemberIs()
        {
            Host host = SignIn("4255550100", "anna123");
            Until(host, "\"Ben | locating...", "tap btn_locate");
            Thread.Sleep(1100);
            DispatcherLoop.Current.Advance(TimeSpan.FromSeconds(11));
            string map = Until(host, "(WITHIN 50 YARDS)");
            Assert.Contains("txt_address (TextBlock) text=\"Near 2200 Shattuck Ave\nBerkeley, CA 94704\"", map);
        }

        [Fact]
        public void History_ListsAMembersLocatedPlaces_ByDay()
        {
            Host host = SignIn("4255550100", "anna123");
            host.Execute("tap txt_history");
            Thread.Sleep(1100);
            string history = Until(host, "Ben wasn't located yesterday.");
            Assert.Contains("page: FamilyMap.UI.HistoryPage /CoreUI/History/HistoryPage.xaml?assetId=11", history);
            Assert.Contains("\"Today | Home | ", history);
        }

        [Fact]
        public void History_OfAnAccountWithNoMembers_OpensEmpty()
        {
            Host host = SignIn("4255550300", "secret1");
            host.Execute("tap history");
            Thread.Sleep(1100);
            string history = host.Execute("show");
            Assert.DoesNotContain("[exception]", history);
            Assert.Contains("pivot_history (Panorama) items=0", history);
        }

        [Fact]
        public void Places_AreAddedByAddress_RenamedAndDeleted()
        {
            Host host = SignIn("4255550300", "secret1");
            Until(host, "longListSelector (LongListSelector)", "tap places");
            host.Execute("appbar add");
            host.Execute("text txt_name Office");
            host.Execute("text txt_street 1 broadway");
            host.Execute("text txt_city oakland");
            host.Execute("text txt_state CA");
            Until(host, "\"Office\"", "appbar save");
            Assert.Equal(37796400, (long)Account("4255550300")["places"].Last()["latitude"]);

            host.Execute("tap Office");
            host.Execute("appbar Edit");
            host.Execute("text TextBox Work");
            host.Execute("answer ok");
            Until(host, "\"Work\"", "back");

            host.Execute("tap Work");
            host.Execute("appbar Delete");
            string places = Until(host, "\"Home\"", "answer delete");
            Assert.DoesNotContain("Work", places);
            Assert.Equal(new[] { "Home" }, Account("4255550300")["places"].Select(p => (string)p["name"]));
        }

        [Fact]
        public void AddPlace_KeepsSaveOff_UntilTheWholeAddressIsGiven()
        {
            Host host = SignIn("4255550300", "secret1");
            Until(host, "longListSelector (LongListSelector)", "tap places");
            host.Execute("appbar add");
            host.Execute("text txt_name Office");
            host.Execute("text txt_state CA");
            Assert.Contains("appbar button: save (disabled)", host.Execute("show"));
        }

        [Fact]
        public void Schedule_IsAddedForAMemberAtAPlace()
        {
            Host host = SignIn("4255550400", "secret1");
            host.Execute("tap schedules");
            Thread.Sleep(1100);
            Until(host, "\"Check that | Finn throughout the day.");
            host.Execute("appbar add");
            string schedules = Until(host, "\"Home | At ", "appbar save");
            Assert.Contains("[toast] Finn | schedule created", schedules);

            JToken check = Account("4255550400")["schedules"].Single();
            Assert.Equal(new[] { 41L, 42L }, new[] { (long)check["assetId"], (long)check["landmarkId"] });
            Assert.Equal(new[] { "MONDAY", "TUESDAY", "WEDNESDAY", "THURSDAY", "FRIDAY" }, check["daysToFire"].Select(d => (string)d));
        }

        [Fact]
        public void ChangePassword_TakesTheOldOne_AndSignsInWithTheNewOne()
        {
            Host host = SignIn("4255550200", "secret1");
            host.Execute("tap settings");
            host.Execute("tap password");
            host.Execute("tap change_password");
            host.Execute("text pb_oldPassword secret1");
            host.Execute("text pb_newPassword secret2");
            host.Execute("text pb_confirmedNewPassword secret2");
            Until(host, "[messagebox] Your password was changed.", "appbar save");
            Assert.Equal("secret2", (string)Account("4255550200")["password"]);
            SignIn("4255550200", "secret2");
        }

        [Fact]
        public void MyEmail_IsKeptWhenItsEditIsCancelled()
        {
            Host host = SignIn("4255550100", "anna123");
            host.Execute("tap settings");
            host.Execute("tap my_email");
            host.Execute("text TextBox anna@fabrikam.example");
            host.Execute("answer cancel");
            Thread.Sleep(500);
            Assert.Contains("txt_Email (TextBlock) text=\"anna@contoso.example\"", host.Execute("show"));
            Assert.Equal("anna@contoso.example", (string)Account("4255550100")["email"]);
        }

        [Fact]
        public void AddFamilyMember_AddsOneOfTheAccountsPhones()
        {
            Host host = SignIn("4255550500", "secret1");
            host.Execute("tap settings");
            Until(host, "\"Gus | (425) 555-0501\"", "tap my_family");
            Thread.Sleep(500);
            Until(host, "\"(425) 555-0502\"", "appbar add");
            host.Execute("tap (425) 555-0502");
            host.Execute("text TextBox Hal");
            host.Execute("answer done");
            Until(host, "\"Hal | (425) 555-0502\"", "back");
            Assert.Equal(new[] { "Gus", "Hal" }, Account("4255550500")["members"].Select(m => (string)m["name"]));
        }

        [Fact]
        public void CancelAccount_ShowsHowToCancel()
        {
            Host host = SignIn("4255550100", "anna123");
            host.Execute("tap settings");
            string page = host.Execute("tap cancel_account") + host.Execute("show");
            Assert.Contains("page=\"<html><body><p>To cancel your FamilyMap account, call Customer Support at 1-800-555-0100.</p></body></html>\"", page);
        }

        [Fact]
        public void LargeMap_AddsAPlaceWhereTheMapIsHeld_WithItsAddress()
        {
            Host host = SignIn("4255550100", "anna123");
            host.Execute("go /CoreUI/MainLargeMapPage/MainLargeMapPage.xaml?assetId=11");
            host.Execute("hold mapPageControl");
            Map map = (Map)((FrameworkElement)((FrameworkElement)host.Page).FindName("mapPageControl")).FindName("map");
            ((PlaceIconViewUC)map.Layers.Last()[0].Content).addPlaceCallDelegate();
            string page = Until(host, "page: FamilyMap.UI.AddPlacePage");
            Assert.Matches("txt_street \\(WatermarkTextBox\\) text=\"[^\"]+\"", page);
        }

        [Fact]
        public void AppBarButtons_OnTheMenuPageOfAnAccountWithNoMembers_DoNothing()
        {
            Host host = SignIn("4255550300", "secret1");
            string output = host.Execute("appbar message") + host.Execute("appbar call") + host.Execute("appbar refresh") + host.Execute("show");
            Assert.DoesNotContain("[exception]", output);
            Assert.Contains("page: FamilyMap.UI.MainPage", output);
        }
    }
}
