using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using global::FenreVo.Model.Library;
using global::FenreVo.Model.Reader;
using global::FenreVo.Model.Shared;
using global::FenreVo.Services;
using global::FenreVo.Util;
using Xunit;

namespace Tests.FenreVo
{
    /// <summary>The service library's reading of the newsstand's XML answers.</summary>
    public class ResponseParsingTests
    {
        private const string Atom = "xmlns:atom=\"http://www.w3.org/2005/Atom\"";

        [Fact]
        public void Login_GivesTheProfileOrTheServicesError()
        {
            TalnonoWSResponse ok = GenericDataHelper.ParseLoginResponse("<r><status>1</status><profileId>7</profileId><keywords>"
                + "<entry key=\"email\" value=\"a@b.c\"/><entry key=\"userDeviceId\" value=\"7-d\"/></keywords></r>");
            Profile profile = (Profile)ok.model;
            Assert.True(ok.Succeeded);
            Assert.Equal(new[] { "7", "a@b.c", "7-d" }, new[] { profile.ProfileId, profile.Email, profile.UserDeviceId });

            TalnonoWSResponse refused = GenericDataHelper.ParseLoginResponse("<r><status>0</status><error><code>INVALID_CREDENTIALS</code><message>No.</message></error></r>");
            Assert.False(refused.Succeeded);
            Assert.Equal(new[] { "INVALID_CREDENTIALS", "No." }, new[] { refused.ErrorCode, refused.ErrorMessage });
        }

        [Fact]
        public void IssueData_PairsTheFoliosCoverFirstAndMapsArticlesToPages()
        {
            Issue issue = new IssueDataHelper().Parse("<r><status>1</status><issueData><pubId>501</pubId><pubName>W</pubName><issueId>2001</issueId>"
                + "<title>March</title><pages>" + string.Concat(Enumerable.Range(1, 6).Select(n => "<page number=\"" + n + "\" folio=\"" + n + "\"/>"))
                + "</pages><folios><folio>6</folio><folio>1</folio><folio>2</folio><folio>3</folio><folio>4</folio><folio>5</folio></folios>"
                + "<assetUri>http://a/</assetUri><toc><section title=\"S\"><article title=\"T\" folio=\"2\" page=\"2\" file=\"a.html\"/></section></toc>"
                + "</issueData></r>", false, "dir", "2001");
            Assert.Equal(new[] { "-1", "2-3", "4-5", "6-" }, issue.FolioPairs.Select(fp => (fp.LeftPage != null ? fp.LeftPage.Number.ToString() : "") + "-" + (fp.RightPage != null ? fp.RightPage.Number.ToString() : "")));
            Assert.Equal("a.html", issue.PageNumberToArticlesMapping[2].Single().FileName);
            Assert.Equal(string.Empty, issue.PdfPassword);
            Assert.Null(new IssueDataHelper().Parse("<r><status>0</status></r>", false, "dir", "2001"));
        }

        [Fact]
        public void IssueData_AnOddFolioCountLeavesTheLastInnerSpreadOnePage()
        {
            Issue issue = new IssueDataHelper().Parse("<r><status>1</status><issueData><pubId>501</pubId><pubName>W</pubName><issueId>2001</issueId>"
                + "<title>March</title><pages>" + string.Concat(Enumerable.Range(1, 7).Select(n => "<page number=\"" + n + "\" folio=\"" + n + "\"/>"))
                + "</pages><folios><folio>7</folio>" + string.Concat(Enumerable.Range(1, 6).Select(n => "<folio>" + n + "</folio>")) + "</folios>"
                + "<assetUri>http://a/</assetUri></issueData></r>", false, "dir", "2001");
            Assert.Equal(new[] { "-1", "2-3", "4-5", "6-", "7-" }, issue.FolioPairs.Select(fp => (fp.LeftPage != null ? fp.LeftPage.Number.ToString() : "") + "-" + (fp.RightPage != null ? fp.RightPage.Number.ToString() : "")));
        }

        [Fact]
        public void Search_ReadsTheFirstListsPublicationsAndLinks()
        {
            var result = SearchDataHelper.ParseSearchContent("<s " + Atom + "><lists><publicationList total=\"1\" type=\"title\" index=\"0\">"
                + "<publication index=\"0\" id=\"501\"><displayName>Wander</displayName><atom:link rel=\"self\" type=\"x\" href=\"http://p/501\"/>"
                + "<media><thumbnail><atom:link rel=\"t\" type=\"x\" href=\"http://i/501\"/></thumbnail></media></publication></publicationList></lists></s>");
            var found = result.PublicationLists[0].PublicationInfos.Single();
            Assert.Equal(new[] { "501", "Wander", "http://p/501", "http://i/501" }, new[] { found.PublicationId, found.DisplayName, found.AtomLink.Href, found.ThumbnailAtomLink.Href });
        }

        [Fact]
        public async Task ExcerptCategory_AnExcerptWithoutAPublicationIsKept()
        {
            string file = Path.GetTempFileName();
            File.WriteAllText(file, "<excerptCategory id=\"11\" " + Atom + "><displayName>Travel</displayName><excerpts><excerpt id=\"e1\"><displayName>Salt</displayName><lead>Roads</lead>"
                + "<media><categoryThumbnail><atom:link href=\"http://i/1\"/></categoryThumbnail><spreadPageImage><atom:link href=\"http://i/2\"/></spreadPageImage></media></excerpt></excerpts></excerptCategory>");
            var category = await ExcerptCategoryDataHelper.GetExcerptCategory(file);
            File.Delete(file);
            Assert.Equal("e1", category.Excerpts.Single().Id);
            Assert.Null(category.Excerpts.Single().PublicationInfo);
        }

        [Fact]
        public void PinUri_AnArticleTitleOrBlurbWithAnAmpersandReachesTheReaderWhole()
        {
            var item = new global::FenreVo.ViewModels.ReadingListItemViewModel(0, "501", "2002", "11", "TRAVEL", "e2002", false, false, "http://p/501", "Wander",
                "Sand & salt", "APRIL 2014", "2014-04-01", "Salt & sea", "http://i/2002", System.DateTime.Now);
            var query = System.Web.HttpUtility.ParseQueryString(new System.Uri("http://phone" + Utils.GetPinUri(item)).Query);
            Assert.Equal(new[] { "Salt & sea", "Sand & salt", "e2002" }, new[] { query["articleTitle"], query["blurb"], query["excerptId"] });
        }

        [Fact]
        public void MergeLibrary_WithNoSavedFile_SavesTheDownloadedLibrary()
        {
            MethodInfo parse = typeof(LibraryDataHelper).GetMethod("ParseLibraryContent", BindingFlags.NonPublic | BindingFlags.Static);
            Library downloaded = (Library)parse.Invoke(null, new object[] { "<library><libraryPublication><publication><pubId>501</pubId>"
                + "<displayName>Wander</displayName><rating>4</rating><thumbnailUrl>http://i/501</thumbnailUrl></publication><libraryIssue><issue>"
                + "<issueId>2001</issueId><title>March</title><issueDate>2014-03-01</issueDate><coverDate><year>2014</year><month>3</month></coverDate>"
                + "<thumbnailUrl>http://i/2001</thumbnailUrl></issue></libraryIssue></libraryPublication></library>" });
            string file = Path.Combine(SettingManager.Instance.CurrentUserDirectory.Path, "library.xml");
            File.Delete(file);

            Task<Library> merged = (Task<Library>)typeof(LibraryDataHelper).GetMethod("MergeLibrary", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { downloaded, null });

            Assert.Same(downloaded, merged.Result);
            Assert.True(File.Exists(file));
            Library saved = (Library)parse.Invoke(null, new object[] { File.ReadAllText(file) });
            Assert.Equal("2001", saved.IssueInfos.Single().IssueId);
        }
    }
}
