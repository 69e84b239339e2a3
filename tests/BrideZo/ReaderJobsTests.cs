using System;
using System.IO;
using System.Threading;
using NewsstandServer;
using PhoneHost;
using Xunit;

namespace Tests.BrideZo
{
    /// <summary>
    /// The magazine reader, started once through PhoneHost against the newsstand's replacement (its managers are
    /// process-wide, as the phone runs one app a process), signed in as the data's reader; each job starts from the
    /// library page.
    /// </summary>
    public sealed class ReaderSession : IDisposable
    {
        public readonly NewsstandService Server;
        public readonly Host Host = new Host();

        public ReaderSession()
        {
            string data = null;
            for (var dir = new DirectoryInfo(AppContext.BaseDirectory); data == null; dir = dir.Parent)
                if (File.Exists(Path.Combine(dir.FullName, "stubs/NewsstandServer/newsstand.xml")))
                    data = File.ReadAllText(Path.Combine(dir.FullName, "stubs/NewsstandServer/newsstand.xml"));
            Server = new NewsstandService(data);
            Environment.SetEnvironmentVariable("NEWSSTAND_SERVICE_URL", Server.Address.ToString());
            Host.Start("135_BrideZo", "/LibraryPage.xaml");
            Host.Execute("tap sign in");
            Host.Execute("text txtUser reader@example.com");
            Host.Execute("text txtPassword secret1");
            Host.Execute("tap btnSignIn");
            Until("MARCH 2014");
            Host.Execute("answer no");
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("NEWSSTAND_SERVICE_URL", null);
            Server.Dispose();
        }

        /// <summary>Shows the page until it holds every text (the service answers asynchronously).</summary>
        public string Until(params string[] texts)
        {
            string output = "";
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end; Thread.Sleep(50))
            {
                output += Host.Execute("show");
                if (Array.TrueForAll(texts, output.Contains)) return output;
            }
            throw new Xunit.Sdk.XunitException("never shown: " + string.Join(", ", texts) + "\n" + output);
        }
    }

    [Collection("PhoneHost")]
    public class ReaderJobsTests : IClassFixture<ReaderSession>
    {
        private readonly ReaderSession app;
        private readonly Host host;

        public ReaderJobsTests(ReaderSession app)
        {
            this.app = app;
            host = app.Host;
            host.Execute("go /LibraryPage.xaml");
            app.Until("LibraryPage", "MARCH 2014");
        }

        [Fact]
        public void SignIn_WrongPasswordShowsTheServicesMessage()
        {
            host.Execute("go /Views/Settings/AccountPage.xaml");
            host.Execute("text txtUser reader@example.com");
            host.Execute("text txtPassword wrong");
            host.Execute("tap btnSignIn");
            app.Until("txtError (TextBlock) text=\"The e-mail address or password is not correct.\"");
        }

        [Fact]
        public void Join_AnEmailInUseIsRefused()
        {
            host.Execute("go /Views/Settings/JoinPage.xaml");
            host.Execute("text txtUser reader@example.com");
            host.Execute("text txtPassword secret2");
            host.Execute("text txtPassword1 secret2");
            host.Execute("appbar reset");
            app.Until("txtError (TextBlock) text=\"An account with this e-mail address already exists.\"");
        }

        [Fact]
        public void Join_ANewEmailSignsInToItsEmptyLibrary()
        {
            host.Execute("go /Views/Settings/JoinPage.xaml");
            host.Execute("text txtUser newreader@example.com");
            host.Execute("text txtPassword secret3");
            host.Execute("text txtPassword1 secret3");
            host.Execute("appbar reset");
            try
            {
                app.Until("LibraryPage", "There are no issues in your library.");
            }
            finally
            {
                host.Execute("answer no");
                host.Execute("go /Views/Settings/AccountPage.xaml");
                host.Execute("text txtUser reader@example.com");
                host.Execute("text txtPassword secret1");
                host.Execute("tap btnSignIn");
                app.Until("MARCH 2014");
                host.Execute("answer no");
            }
        }

        [Fact]
        public void Library_ListsTheOwnedIssues()
        {
            string shown = app.Until("Kitchen Table", "MAY 2014", "APRIL 2014");
            Assert.DoesNotContain("JUNE 2014", shown);
        }

        [Fact]
        public void Issue_DownloadsOpensTurnsAndBookmarksThenDeletes()
        {
            host.Execute("hold APRIL 2014");
            host.Execute("tap download");
            string folder = Path.Combine(global::Windows.Storage.ApplicationData.Current.LocalFolder.Path, "metadata", "users", "1001", "501", "2002");
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); !File.Exists(Path.Combine(folder, "download_completed")) && DateTime.UtcNow < end; Thread.Sleep(50)) host.Execute("show");
            host.Execute("tap APRIL 2014");
            app.Until("BrideZo.Reader", "PagesPortrait (RadSlideView) items=8");
            host.Execute("select PagesPortrait 3");
            Assert.Contains("The page has been bookmarked.", host.Execute("appbar bookmark"));
            host.Execute("answer OK");
            Assert.Contains("<pageNum>4</pageNum>", File.ReadAllText(Path.Combine(Path.GetDirectoryName(folder), "..", "Bookmarks", "bookmarks.xml")));
            host.Execute("go /BookmarksPage.xaml");
            app.Until("ReadingList (LongListSelector)", "\"Wander\"");

            host.Execute("go /LibraryPage.xaml");
            app.Until("APRIL 2014");
            string menu = host.Execute("hold APRIL 2014");
            Assert.Contains("delete (", menu);
            string deleted = host.Execute("tap " + menu.Substring(menu.IndexOf("delete (")).Split(new[] { " | " }, StringSplitOptions.None)[0]);
            Assert.Contains("has been deleted from this phone", deleted);
            host.Execute("answer OK");
            Assert.False(Directory.Exists(folder));
        }

        [Fact]
        public void Interests_ListTheExploreCategories()
        {
            host.Execute("go /InterestsPage.xaml?fromReadingList");
            app.Until("\"Travel\"", "\"Food\"");
        }

        [Fact]
        public void Search_FindsAPublicationAndItsPageOpensTheShop()
        {
            host.Execute("go /Views/General/SearchPage.xaml");
            host.Execute("text PhoneTextBox kitchen");
            host.Execute("tap PhoneTextBox");
            app.Until("SearchList (LongListSelector)", "\"Kitchen Table\"");
            host.Execute("tap Kitchen Table");
            app.Until("BrideZo.ProductPage", "txtTagline (TextBlock) text=\"Cook at home\"", "text=\"Recipes for every week of the year.\"", "SingleIssuesList (LongListSelector)\n      \"MAY 2014\"");
            string bought = "";
            for (DateTime end = DateTime.UtcNow.AddSeconds(20); !bought.Contains("[Launcher]") && DateTime.UtcNow < end; Thread.Sleep(50))
                bought += bought.Length == 0 ? host.Execute("tap Buy issue") : host.Execute("show");
            Assert.Contains("checkout?productId=502&skuId=2103", bought);
        }

        [Fact]
        public async System.Threading.Tasks.Task Settings_WifiDownloadChoicesPersist()
        {
            host.Execute("go /Views/Settings/WifiAutoDownloadsPage.xaml");
            host.Execute("tap rdoDownload30");
            host.Execute("tap rdoDelete60");
            global::FenreVo.Model.Shared.SettingsInfo saved = await global::FenreVo.Util.SettingManager.LoadSettingsInfo();
            Assert.Equal(new[] { 30, 60 }, new[] { saved.AutoDownloadDays, saved.AutoDeleteDays });
            host.Execute("go /Views/Settings/WifiAutoDownloadsPage.xaml");
            app.Until("rdoDownload30 (RadioButton) content=\"30 days\" checked=True");
            // auto-delete would remove the other jobs' downloads (the data's issues are years old)
            host.Execute("tap rdoDeleteNever");
        }

        [Fact]
        public void DeepLink_OpensTheLibrary()
        {
            host.Execute("go /Protocol?encodedLaunchUri=talnono%3A%2F%2FLibrary%2F");
            app.Until("page: BrideZo.LibraryPage /Protocol", "MARCH 2014");
        }

        // The rules the jobs rest on: the library merge and the bookmark store.
        [Fact]
        public void LibraryMerge_KeepsTheDevicesIssuesAndAddsTheServicesNewOnes()
        {
            string file = Path.Combine(global::FenreVo.Util.SettingManager.Instance.CurrentUserDirectory.Path, "library.xml");
            string saved = "<library><libraryPublication><publication><pubId>501</pubId><displayName>Wander</displayName><rating>4</rating>"
                + "<thumbnailUrl>t</thumbnailUrl></publication><libraryIssue><issue><issueId>1999</issueId><title>Winter 2013</title>"
                + "<issueDate>2013-12-01</issueDate><coverDate><year>2013</year><month>12</month></coverDate><thumbnailUrl>t</thumbnailUrl>"
                + "<isArchived>true</isArchived></issue></libraryIssue></libraryPublication></library>";
            try
            {
                File.WriteAllText(file, saved);
                global::FenreVo.Util.AppManager.Instance.Clear();
                host.Execute("go /LibraryPage.xaml");
                string shown = app.Until("WINTER 2013", "MAY 2014", "APRIL 2014", "MARCH 2014");
                Assert.True(shown.LastIndexOf("WINTER 2013") > shown.LastIndexOf("ArchiveList"));
                Assert.Contains("<issueId>2102</issueId>", File.ReadAllText(file));
            }
            finally
            {
                File.Delete(file);
                global::FenreVo.Util.AppManager.Instance.Clear();
                host.Execute("go /LibraryPage.xaml");
                app.Until("MARCH 2014");
            }
        }

        [Fact]
        public void BookmarkStore_ReadsBackWhatItSaved()
        {
            var sm = global::FenreVo.Util.SettingManager.Instance;
            var bookmark = new global::FenreVo.ViewModels.ReadingListItemViewModel(0, "502", "2102", "", "", "", true, false, "", "Kitchen Table", "",
                "MAY 2014", "2014-05-01", "", "t", new DateTime(2014, 5, 2, 10, 30, 0), 5);
            sm.Bookmarks.Insert(0, bookmark);
            sm.SaveBookmarks();
            try
            {
                sm.LoadBookmarks();
                var read = sm.Bookmarks[0];
                Assert.Equal(new object[] { "502", "2102", 5, "Kitchen Table", new DateTime(2014, 5, 2, 10, 30, 0), true },
                    new object[] { read.PublicationId, read.IssueId, read.PageNumber, read.PublicationName, read.Created, read.IsIssue });
            }
            finally
            {
                sm.Bookmarks.RemoveAt(0);
                sm.SaveBookmarks();
            }
        }

        [Fact]
        public void ArticleText_TextOutsideTheBlocksIsShownAsPlainText()
        {
            var blocks = new global::BrideZo.Common.HtmlToText().ConvertHtmlToStringCollection("<body>By the sea<h1>Harbours</h1><p>Ten of them.</p></body>");
            Assert.Equal(new[] { "By the sea|", "Harbours|h1", "Ten of them.|p" }, System.Linq.Enumerable.Select(blocks, b => b.text + "|" + b.tag));
            var plain = new global::BrideZo.Common.HtmlToText().ConvertHtmlToStringCollection("<body>Just <b>words</b></body>");
            Assert.Equal(new[] { "Just words|" }, System.Linq.Enumerable.Select(plain, b => b.text + "|" + b.tag));
        }

        [Fact]
        public void ArticleText_ABlankParagraphLeavesTheNextBlocksTagAndClass()
        {
            var blocks = new global::BrideZo.Common.HtmlToText().ConvertHtmlToStringCollection("<body><h1>Harbours</h1><p class=\"byline\"> </p><p>Ten of them.</p></body>");
            Assert.Equal(new[] { "Harbours|h1|", "|p|byline", "Ten of them.|p|" }, System.Linq.Enumerable.Select(blocks, b => b.text + "|" + b.tag + "|" + b.classname));
        }
    }
}
