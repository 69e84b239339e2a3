using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using FenreVo.Model.Library;
using FenreVo.Model.Reader;
using FenreVo.Model.Search;
using FenreVo.Model.Shared;
using FenreVo.Model.Shop;
using FenreVo.Util;

namespace FenreVo.Services
{
    /// <summary>
    /// Sends the newsstand service's XML requests (TalnonoService builds them) and hands the answers to the data
    /// helpers. The service's address is TalnonoServiceConstants.BaseURL unless the NEWSSTAND_SERVICE_URL setting
    /// names another (e.g. http://127.0.0.1:5420).
    /// </summary>
    public class WebServiceHelper
    {
        private static WebServiceHelper _instance;
        private readonly HttpClient client = new HttpClient();

        public static WebServiceHelper Instance
        {
            get
            {
                if (_instance == null) _instance = new WebServiceHelper();
                return _instance;
            }
        }

        /// <summary>The service endpoint's address, moved to the NEWSSTAND_SERVICE_URL setting's host when it is set.</summary>
        internal static string ServiceUrl(string url)
        {
            string setting = Environment.GetEnvironmentVariable("NEWSSTAND_SERVICE_URL");
            return string.IsNullOrEmpty(setting) ? url : setting.TrimEnd('/') + url.Substring(TalnonoServiceConstants.BaseURL.Length);
        }

        private async Task<string> Post(string url, string request)
        {
            HttpResponseMessage response = await client.PostAsync(ServiceUrl(url), new StringContent(request, Encoding.UTF8, "text/xml"));
            response.EnsureSuccessStatusCode();
            return await response.Content.ReadAsStringAsync();
        }

        private async Task<string> Get(string url)
        {
            return await client.GetStringAsync(url);
        }

        /// <summary>
        /// Signs in; on success the profile is kept as the signed-in user's and the configuration is read for them.
        /// A service that can't be reached gives a failed response with HasNetworkException.
        /// </summary>
        public async Task<TalnonoWSResponse> SignIn(string email, string password)
        {
            TalnonoWSResponse response;
            try
            {
                response = GenericDataHelper.ParseLoginResponse(await Post(TalnonoServiceConstants.AuthenticateUserURL, TalnonoService.CreateSignInRequest(email, password)));
            }
            catch (HttpRequestException)
            {
                return new TalnonoWSResponse { Succeeded = false, HasNetworkException = true };
            }
            if (response.Succeeded)
            {
                SettingManager.Instance.SetProfile((Profile)response.model);
                AppManager.Instance.Clear();
                await GetConfiguration();
            }
            return response;
        }

        public async Task<TalnonoWSResponse> Register(string firstName, string lastName, string email, string password, bool allowInternalContact, bool allowExternalContact)
        {
            try
            {
                return GenericDataHelper.ParseRegisterResponse(await Post(TalnonoServiceConstants.RegisterUserURL,
                    TalnonoService.CreateRegisterUserRequest(firstName, lastName, email, password, allowInternalContact, allowExternalContact)));
            }
            catch (HttpRequestException)
            {
                return new TalnonoWSResponse { Succeeded = false, HasNetworkException = true };
            }
        }

        /// <summary>
        /// Reads the configuration (the newsstands) for the signed-in user, or for none; null when it fails.
        /// </summary>
        public async Task<Configuration> GetConfiguration()
        {
            Profile profile = SettingManager.Instance.Profile;
            try
            {
                Configuration configuration = GenericDataHelper.ParseConfigurationResponse(await Post(TalnonoServiceConstants.ConfigurationURL,
                    TalnonoService.CreateConfigurationRequest(profile != null ? profile.Email : string.Empty, profile != null ? profile.ProfileId : string.Empty)));
                if (configuration.Succeeded)
                {
                    SettingManager.Instance.SetConfiguration(configuration);
                    return configuration;
                }
            }
            catch (HttpRequestException)
            {
            }
            return null;
        }

        /// <summary>The signed-in user's library as the service lists it.</summary>
        public async Task<Library> GetLibrary()
        {
            return LibraryDataHelper.ParseLibraryContent(await Post(TalnonoServiceConstants.LibraryServiceURL, TalnonoService.CreateLibraryServiceRequest()));
        }

        public async Task<FenreVo.Model.Explore.Explore> GetExplore()
        {
            return ExploreDataHelper.ParseExploreContent(await Post(TalnonoServiceConstants.ExploreServiceURL, TalnonoService.CreateStandardServiceRequest()));
        }

        /// <summary>An issue of the user's library, with its pages, PDF password and articles; null when refused.</summary>
        public async Task<Issue> GetIssueWithArticleInfo(string pubId, string issueId)
        {
            try
            {
                string content = await Post(TalnonoServiceConstants.IssueDataRequestURL, TalnonoService.CreateIssueDataRequest(pubId, issueId));
                return new IssueDataHelper().Parse(content, false, SettingManager.Instance.CurrentUserDirectory.Path + "\\" + pubId, issueId);
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        /// <summary>
        /// An excerpt of an issue, kept under the excerpts folder; with no excerpt id, the issue's own data (its
        /// table of contents).
        /// </summary>
        public async Task<Issue> GetExcerptDataFeed(string pubId, string issueId, string excerptId)
        {
            try
            {
                string content = await Post(TalnonoServiceConstants.ExcerptDataRequestURL, TalnonoService.CreateExcerptDataRequest(pubId, issueId, excerptId));
                if (string.IsNullOrEmpty(excerptId))
                {
                    return new IssueDataHelper().Parse(content, false, SettingManager.Instance.CurrentUserDirectory.Path + "\\" + pubId, issueId);
                }
                return new ExcerptDataHelper().Parse(content, true, SettingManager.Instance.ExcerptsFolder.Path + "\\" + pubId + "\\" + issueId, excerptId);
            }
            catch (HttpRequestException)
            {
                return null;
            }
        }

        /// <summary>A publication's page (its atom link); null when it can't be read.</summary>
        public async Task<FenreVo.Model.Shop.Publication> GetPublicationFeed(string url)
        {
            try
            {
                return await PublicationDataHelper.Parse(await Get(url));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<PubTitleSearchResult> SearchByTitle(string query)
        {
            string url = string.Format(TalnonoServiceConstants.SearchServiceURL, Uri.EscapeDataString(SettingManager.Instance.DefaultNewsstandId ?? ""),
                Uri.EscapeDataString(TalnonoServiceConstants.ApplicationName), Uri.EscapeDataString(query ?? ""));
            return SearchDataHelper.ParseSearchContent(await Get(ServiceUrl(url)));
        }

        /// <summary>Whether the user already has the issue or subscription (its sku); false when the check fails.</summary>
        public async Task<bool> CheckAccess(string skuId)
        {
            try
            {
                TalnonoWSResponse response = GenericDataHelper.ParseAccessCheckResponse(await Post(TalnonoServiceConstants.ExistingAccessCheckURL, TalnonoService.CreateAccessCheckRequest(skuId)));
                return response.Succeeded && (bool)response.model;
            }
            catch (HttpRequestException)
            {
                return false;
            }
        }
    }
}
