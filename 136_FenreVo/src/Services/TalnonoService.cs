/*
 * Builds the XML request bodies for the talnono service as plain strings, filling string.Format
 * templates with values from SettingManager.Instance and from caller arguments. Most requests
 * share a requestHeader made of an authorization section, a device section, an application section
 * and a locale. That header and a request-specific body element are wrapped in a
 * talnonoServiceRequest root. Caller-supplied and settings-derived text passes through EscapeXml
 * before it is inserted, while constants from TalnonoServiceConstants go in as-is. Nothing is
 * cached, so each call reflects the profile, locale and newsstand held by the settings at that
 * moment.
 */
using System;

using FenreVo.Util;

namespace FenreVo.Services
{
    /// <summary>
    /// Holds no state and every member is static, so it is used without an instance.
    /// </summary>
    public class TalnonoService
    {
        /// <summary>
        /// Replaces the five XML special characters so a value can sit in element text or in a
        /// double-quoted attribute. The ampersand is replaced first so the ampersands added by the
        /// later replacements are not escaped again; for example "a&lt;b&amp;c" becomes
        /// "a&amp;lt;b&amp;amp;c", not "a&amp;amp;lt;b&amp;amp;c".
        /// </summary>
        private static string EscapeXml(string value)
        {
            // Null and empty input come back unchanged, and string.Format then renders a null
            // argument as empty element content.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&apos;");
        }

        /// <summary>
        /// Produces a request holding only the shared header with no body element;
        /// CreateLibraryServiceRequest returns exactly this.
        /// </summary>
        internal static string CreateStandardServiceRequest()
        {
            SettingManager sm = SettingManager.Instance;

            string reqHeader;
            // With no signed-in profile, the login and profileId are sent as empty elements, while
            // the device, locale and newsstand values still come from settings.
            if (sm.Profile != null)
            {
                reqHeader = TalnonoService.CreateRequestHeader(sm.Profile.Email, sm.Profile.ProfileId, sm.DeviceId, sm.InstallationUUID, sm.Locale, sm.DefaultNewsstandId);
            }
            else
            {
                reqHeader = TalnonoService.CreateRequestHeader(string.Empty, string.Empty, sm.DeviceId, sm.InstallationUUID, sm.Locale, sm.DefaultNewsstandId);
            }

            String retStr = string.Format("<talnonoServiceRequest>{0}</talnonoServiceRequest>", reqHeader);

            return retStr;
        }

        /// <summary>
        /// Assembles the common header in a fixed element order: authorization, device,
        /// application, locale, then the optional newsstand section.
        /// </summary>
        internal static string CreateRequestHeader(string email, string profileId, string deviceId, string installationId, string locale, string newsstandId)
        {
            string authSection = TalnonoService.CreateAuthorizationSection(email);
            string deviceSection = TalnonoService.CreateDeviceSection(profileId, deviceId, installationId);
            string appSection = TalnonoService.CreateApplicationSection();
            // When the newsstand id is null or empty, the newsstandId element is left out entirely
            // rather than sent empty.
            string nsSection = (string.IsNullOrEmpty(newsstandId)) ? string.Empty : TalnonoService.CreateNewsstandSection(newsstandId);

            string retStr = string.Format(
                                          "<requestHeader>{0}{1}{2}<locale>{3}</locale>{4}</requestHeader>",
                                          authSection,
                                          deviceSection,
                                          appSection,
                                          TalnonoService.EscapeXml(locale),
                                          nsSection);

            return retStr;
        }

        /// <summary>
        /// Combines the shared header, with the usual no-profile fallback, with an
        /// excerptDownloadRequest that names the issue and the excerpt.
        /// </summary>
        internal static string CreateExcerptDataRequest(string pubId, string issueId, string excerptId)
        {
            SettingManager sm = SettingManager.Instance;

            string reqHeader;
            if (sm.Profile != null)
            {
                reqHeader = TalnonoService.CreateRequestHeader(sm.Profile.Email, sm.Profile.ProfileId, sm.DeviceId, sm.InstallationUUID, sm.Locale, sm.DefaultNewsstandId);
            }
            else
            {
                reqHeader = TalnonoService.CreateRequestHeader(string.Empty, string.Empty, sm.DeviceId, sm.InstallationUUID, sm.Locale, sm.DefaultNewsstandId);
            }

            string issueRequest = string.Format("<excerptDownloadRequest><issueId>{0}</issueId><excerptId>{1}</excerptId></excerptDownloadRequest>", TalnonoService.EscapeXml(issueId), TalnonoService.EscapeXml(excerptId));

            string retStr = string.Format("<talnonoServiceRequest>{0}{1}</talnonoServiceRequest>", reqHeader, issueRequest);

            return retStr;
        }

        /// <summary>
        /// Has the same shape as the excerpt request, but its body is a libraryIssueDataRequest
        /// carrying both the publication id and the issue id.
        /// </summary>
        internal static string CreateIssueDataRequest(string pubId, string issueId)
        {
            SettingManager sm = SettingManager.Instance;

            string reqHeader;
            if (sm.Profile != null)
            {
                reqHeader = TalnonoService.CreateRequestHeader(sm.Profile.Email, sm.Profile.ProfileId, sm.DeviceId, sm.InstallationUUID, sm.Locale, sm.DefaultNewsstandId);
            }
            else
            {
                reqHeader = TalnonoService.CreateRequestHeader(string.Empty, string.Empty, sm.DeviceId, sm.InstallationUUID, sm.Locale, sm.DefaultNewsstandId);
            }

            string issueRequest = string.Format("<libraryIssueDataRequest><pubId>{0}</pubId><issueId>{1}</issueId></libraryIssueDataRequest>", TalnonoService.EscapeXml(pubId), TalnonoService.EscapeXml(issueId));

            string retStr = string.Format("<talnonoServiceRequest>{0}{1}</talnonoServiceRequest>", reqHeader, issueRequest);

            return retStr;
        }

        /// <summary>
        /// Wraps the escaped id in a newsstandId element; CreateRequestHeader calls this only for a
        /// non-empty id.
        /// </summary>
        internal static string CreateNewsstandSection(string newsstandId)
        {
            string retStr = String.Format("<newsstandId>{0}</newsstandId>", TalnonoService.EscapeXml(newsstandId));

            return retStr;
        }

        /// <summary>
        /// Produces an authorization section carrying only the login, with no password.
        /// </summary>
        internal static string CreateAuthorizationSection(string loginEmail)
        {
            String retStr = String.Format("<authorization><login>{0}</login></authorization>", TalnonoService.EscapeXml(loginEmail));

            return retStr;
        }

        /// <summary>
        /// Overload that adds a password element; CreateChangePasswordRequest uses it to send the
        /// current password.
        /// </summary>
        internal static string CreateAuthorizationSection(string loginEmail, string pwd)
        {
            String retStr = String.Format("<authorization><login>{0}</login><password>{1}</password></authorization>", TalnonoService.EscapeXml(loginEmail), TalnonoService.EscapeXml(pwd));

            return retStr;
        }

        /// <summary>
        /// The device name and OS version are read from SettingManager, and the other ids come from
        /// the parameters. CRLF breaks separate the elements and end up as whitespace text between
        /// them. PlatformDescription is a constant and is inserted without escaping.
        /// </summary>
        internal static string CreateDeviceSection(String profileId, String deviceId, String uuid)
        {
            string retStr = String.Format(
                                          "<device>\r\n" +
                                          "<profileId>{0}</profileId>\r\n" +
                                          "<deviceId>{1}</deviceId>\r\n" +
                                          "<deviceName>{2}</deviceName>\r\n" +
                                          "<installationUUID>{3}</installationUUID>\r\n" +
                                          "<platformDescription>{4}</platformDescription>\r\n" +
                                          "<osVersion>{5}</osVersion>\r\n" +
                                          "</device>",
                                          TalnonoService.EscapeXml(profileId),
                                          TalnonoService.EscapeXml(deviceId),
                                          TalnonoService.EscapeXml(SettingManager.Instance.DeviceName),
                                          TalnonoService.EscapeXml(uuid),
                                          TalnonoServiceConstants.PlatformDescription,
                                          TalnonoService.EscapeXml(SettingManager.Instance.OsVersion));

            return retStr;
        }

        /// <summary>
        /// Uses the OEM application name from settings, escaped, when one is set, and otherwise the
        /// built-in ApplicationName. ApplicationVersion fills both the applicationVersion element
        /// and the application entry in versions, so changing that constant changes both.
        /// </summary>
        internal static string CreateApplicationSection()
        {
            string retStr = String.Format(
                                          "<application>\r\n" +
                                          "<applicationName>{0}</applicationName>\r\n" +
                                          "<applicationVersion>{1}</applicationVersion>\r\n" +
                                          "<versions>\r\n" +
                                          "<version key=\"application\" value=\"{2}\"/>\r\n" +
                                          "<version key=\"reader\" value=\"{3}\"/>\r\n" +
                                          "<version key=\"security\" value=\"{4}\"/>\r\n" +
                                          "</versions>\r\n" +
                                          "</application>",
                                          (!string.IsNullOrEmpty(SettingManager.Instance.OEMApplicationName)) ? TalnonoService.EscapeXml(SettingManager.Instance.OEMApplicationName) : TalnonoServiceConstants.ApplicationName,
                                          TalnonoServiceConstants.ApplicationVersion,
                                          TalnonoServiceConstants.ApplicationVersion,
                                          TalnonoServiceConstants.ReaderVersion,
                                          TalnonoServiceConstants.SecurityVersion);

            return retStr;
        }

        /// <summary>
        /// Builds its header inline rather than through CreateRequestHeader, so profileId is always
        /// sent empty and no newsstand section is added, even when a profile exists.
        /// </summary>
        internal static string CreateConfigurationRequest(string email, string profileId)
        {
            SettingManager sm = SettingManager.Instance;

            string locale = TalnonoService.EscapeXml(sm.Locale);

            string authSection = string.Format("<authorization><login>{0}</login></authorization>", TalnonoService.EscapeXml(email));
            string deviceSection = TalnonoService.CreateDeviceSection(string.Empty, sm.DeviceId, sm.InstallationUUID);

            string appSection = TalnonoService.CreateApplicationSection();

            string reqHeader = string.Format("<requestHeader>{0}{1}{2}<locale>{3}</locale></requestHeader>",
                                              authSection,
                                              deviceSection,
                                              appSection,
                                              locale);

            // The verbatim template keeps its line breaks and indentation as whitespace between
            // elements, and the escaped locale appears twice, once in the header and once in the
            // configurationRequest body.
            string retVal = string.Format(@"<talnonoServiceRequest>
                                                            {0}
                                                            <configurationRequest>
                                                            <locale>{1}</locale>
                                                            </configurationRequest>
                                                            </talnonoServiceRequest>", reqHeader, locale);

            return retVal;
        }

        /// <summary>
        /// The whole sign-in request is the root element holding only a header whose authorization
        /// includes the password. There is no separate body element, and profileId is sent empty.
        /// </summary>
        internal static string CreateSignInRequest(string email, string password)
        {
            SettingManager sm = SettingManager.Instance;

            string locale = TalnonoService.EscapeXml(sm.Locale);

            string authSection = string.Format("<authorization><login>{0}</login><password>{1}</password></authorization>", TalnonoService.EscapeXml(email), TalnonoService.EscapeXml(password));
            string deviceSection = TalnonoService.CreateDeviceSection(string.Empty, sm.DeviceId, sm.InstallationUUID);

            string appSection = TalnonoService.CreateApplicationSection();

            // Despite its name, this variable holds the complete request, root element included.
            string reqHeader = string.Format(@"<talnonoServiceRequest><requestHeader>
                                                    {0}
                                                    {1}
                                                    {2}
                                                    <locale>{3}</locale>
                                                    </requestHeader></talnonoServiceRequest>",
                                              authSection,
                                              deviceSection,
                                              appSection,
                                              locale);

            return reqHeader;
        }

        /// <summary>
        /// Library requests need only the shared header, so this delegates to
        /// CreateStandardServiceRequest.
        /// </summary>
        internal static string CreateLibraryServiceRequest()
        {
            string retVal = TalnonoService.CreateStandardServiceRequest();

            return retVal;
        }

        /// <summary>
        /// Registration sends no authorization section in the header; the login and password travel
        /// in the registerUserRequest body instead.
        /// </summary>
        internal static string CreateRegisterUserRequest(String firstName, String lastName, String email, String pwd, bool allowInternalContact, bool allowExternalContact)
        {
            SettingManager sm = SettingManager.Instance;

            String locale = TalnonoService.EscapeXml(sm.Locale);

            String deviceSection = TalnonoService.CreateDeviceSection(string.Empty, sm.DeviceId, sm.InstallationUUID);

            String appSection = TalnonoService.CreateApplicationSection();

            String reqHeader = string.Format(@"<requestHeader>
                                                    {0}
                                                    {1}
                                                    <locale>{2}</locale>
                                                    </requestHeader>",
                                              deviceSection,
                                              appSection,
                                              locale);

            // The two flags are formatted by bool.ToString, so they appear as True or False with a
            // capital first letter.
            String regReq = string.Format(@"<registerUserRequest>
                                                    <login>{0}</login>
                                                    <password>{1}</password>
                                                    <firstName>{2}</firstName>
                                                    <lastName>{3}</lastName>
                                                    <allowInternalContact>{4}</allowInternalContact>
                                                    <allowExternalContact>{5}</allowExternalContact>
                                                    </registerUserRequest>",
                                          TalnonoService.EscapeXml(email),
                                          TalnonoService.EscapeXml(pwd),
                                          TalnonoService.EscapeXml(firstName),
                                          TalnonoService.EscapeXml(lastName),
                                          allowInternalContact,
                                          allowExternalContact
                                         );

            string retVal = string.Format(@"<talnonoServiceRequest>
                                                {0}
                                                {1}
                                                </talnonoServiceRequest>",
                                                reqHeader,
                                                regReq);

            return retVal;
        }

        /// <summary>
        /// The header carries device, application and locale but no authorization; the email goes
        /// only in the forgotPasswordRequest body.
        /// </summary>
        internal static string CreateForgotPasswordRequest(string email)
        {
            SettingManager sm = SettingManager.Instance;

            String locale = TalnonoService.EscapeXml(sm.Locale);

            String forgotPwdReq = string.Format("<forgotPasswordRequest><login>{0}</login></forgotPasswordRequest>", TalnonoService.EscapeXml(email));

            String deviceSection = TalnonoService.CreateDeviceSection(string.Empty, sm.DeviceId, sm.InstallationUUID);

            String appSection = TalnonoService.CreateApplicationSection();

            // Placeholder {0}, the forgotPasswordRequest body, sits after the closing
            // requestHeader tag, so the arguments are listed in a different order from where they
            // appear in the output.
            String reqHeader = string.Format(@"<talnonoServiceRequest><requestHeader>
                                                    {1}
                                                    {2}
                                                    <locale>{3}</locale>
                                                    </requestHeader>{0}</talnonoServiceRequest>",
                                                forgotPwdReq,
                                              deviceSection,
                                              appSection,
                                              locale);

            return reqHeader;
        }

        /// <summary>
        /// Reads the email and profileId from sm.Profile without a null check, so a signed-in
        /// profile is required; with none, the property access throws NullReferenceException.
        /// </summary>
        internal static string CreateChangePasswordRequest(String currentPassword, String newPassword)
        {
            SettingManager sm = SettingManager.Instance;

            String authSection = TalnonoService.CreateAuthorizationSection(sm.Profile.Email, currentPassword);

            String deviceSection = TalnonoService.CreateDeviceSection(sm.Profile.ProfileId, sm.DeviceId, sm.InstallationUUID);

            String appSection = TalnonoService.CreateApplicationSection();

            string locale = TalnonoService.EscapeXml(sm.Locale);

            string reqHeader = string.Format("<requestHeader>{0}{1}{2}<locale>{3}</locale></requestHeader>",
                                              authSection,
                                              deviceSection,
                                              appSection,
                                              locale);

            // Only the new password goes into the body, since the current one is already in the
            // header's authorization section.
            String retVal = string.Format(@"<talnonoServiceRequest>
                                                            {0}
                                                            <changePasswordRequest>
                                                                <newPassword>{1}</newPassword>
                                                            </changePasswordRequest>
                                                           </talnonoServiceRequest>",
                                                 reqHeader,
                                                 TalnonoService.EscapeXml(newPassword));

            return retVal;
        }

        /// <summary>
        /// Asks about existing access to a SKU, using the shared header with the same profile
        /// fallback as the other header-based requests.
        /// </summary>
        internal static string CreateAccessCheckRequest(string skuId)
        {
            SettingManager sm = SettingManager.Instance;

            string reqHeader;
            if (sm.Profile != null)
            {
                reqHeader = TalnonoService.CreateRequestHeader(sm.Profile.Email, sm.Profile.ProfileId, sm.DeviceId, sm.InstallationUUID, sm.Locale, sm.DefaultNewsstandId);
            }
            else
            {
                reqHeader = TalnonoService.CreateRequestHeader(string.Empty, string.Empty, sm.DeviceId, sm.InstallationUUID, sm.Locale, sm.DefaultNewsstandId);
            }

            string issueRequest = string.Format("<existingAccessRequest><talnonoSkuId>{0}</talnonoSkuId></existingAccessRequest> ", TalnonoService.EscapeXml(skuId));

            string retStr = string.Format("<talnonoServiceRequest>{0}{1}</talnonoServiceRequest>", reqHeader, issueRequest);

            return retStr;
        }
    }
}
