/*
 * Turns XML returned by web services into model objects: an Atom link, the app configuration with
 * its newsstands, login and register profiles, password-operation results, update info and an
 * access flag. Every method that takes a string loads it with XElement.Parse. All of those except
 * ParseUpdateInfo then find the first "status" element anywhere in the document and take the
 * success branch only when its text is exactly "1"; otherwise they copy "code", and sometimes
 * "message", into a failed result. The methods are static and share no state, and only
 * ParseConfigurationResponse reads the saved profile from SettingManager. Apart from
 * ParseUpdateInfo, malformed XML or a missing required element reaches the caller as an exception.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Windows.Storage;
using FenreVo.Model.Library;
using FenreVo.Model.Reader;
using FenreVo.Model.Shared;
using FenreVo.Util;
using FenreVo.Services;
using Windows.Storage.Streams;
using Microsoft.Phone.Info;

namespace FenreVo.Services
{
    public class GenericDataHelper
    {
        /// <summary>
        /// Returns an AtomLink with empty strings when the element is null or has no descendants.
        /// The element passed in is never matched itself, only its descendants. If there are
        /// descendants but none is an Atom link, FirstOrDefault yields null rather than the empty
        /// placeholder.
        /// </summary>
        public static AtomLink ParseAtomLink(XElement xml)
        {
            if (xml == null || xml.Descendants().Count() == 0)
            {
                return new AtomLink() { Rel = string.Empty, Type = string.Empty, Href = string.Empty };
            }
            else
            {
                // Descendants matches on the expanded name, so a bare "link" would not find
                // elements in the Atom namespace.
                XNamespace ns = "http://www.w3.org/2005/Atom";
                var atom = (from o in xml.Descendants(ns + "link")
                            select new AtomLink()
                            {
                                // The rel, type and href attributes are all required here; if one
                                // is absent, Value is read on null and throws.
                                Rel = o.Attribute("rel").Value,
                                Type = o.Attribute("type").Value,
                                Href = o.Attribute("href").Value
                            }).FirstOrDefault();
                return atom;
            }
        }
        /// <summary>
        /// Builds a Configuration from the response, or a failed one carrying only ErrorCode.
        /// </summary>
        public static Configuration ParseConfigurationResponse(string response)
        {
            XElement xml = XElement.Parse(response);
            var status = xml.Descendants("status").FirstOrDefault();

            // The saved profile is the fallback when the server omits email or userDeviceId; with
            // no profile, both fallbacks are empty strings.
            var profile = SettingManager.Instance.Profile;
            var email = profile != null ? profile.Email : string.Empty;
            var udi = profile != null ? profile.UserDeviceId : string.Empty;

            // The comparison is ordinal and exact, so a status of "01" or " 1" takes the failure
            // branch.
            if (status != null && status.Value.Equals("1"))
            {
                // A success response must contain a keywords element, otherwise the query below
                // dereferences null and throws.
                var keywords = xml.Descendants("keywords").FirstOrDefault();

                // Every direct entry under keywords needs a key attribute, but only the matched
                // entry needs a value.
                var profileEmail = (from e in keywords.Elements("entry")
                                    where e.Attribute("key").Value.Equals("email")
                                    select e.Attribute("value").Value
                                   ).FirstOrDefault();
                var userDeviceId = (from e in keywords.Elements("entry")
                                    where e.Attribute("key").Value.Equals("userDeviceId")
                                    select e.Attribute("value").Value
                                   ).FirstOrDefault();

                // A defaultNewsstandId element is required, because First throws when none exists.
                var config = new Configuration()
                {
                    Succeeded = true,
                    DefaultNewsstandId = xml.Descendants("defaultNewsstandId").First().Value,
                    Email = profileEmail ?? email,
                    UserDeviceId = userDeviceId ?? udi,
                    Newsstands = (from o in xml.Descendants("newsstand")
                                  let entries = o.Descendants("entry")
                                  let rateAppURL = (from e in entries
                                                    where e.Attribute("key").Value.Equals("rateAppURL")
                                                    select e.Attribute("value").Value
                                                   ).FirstOrDefault()
                                  let forgotPasswordURL = (from e in entries
                                                           where e.Attribute("key").Value.Equals("forgotPasswordURL")
                                                           select e.Attribute("value").Value
                                                          ).FirstOrDefault()
                                  let faqURL = (from e in entries
                                                where e.Attribute("key").Value.Equals("faqURL")
                                                select e.Attribute("value").Value
                                               ).FirstOrDefault()
                                  let legalURL = (from e in entries
                                                  where e.Attribute("key").Value.Equals("legalURL")
                                                  select e.Attribute("value").Value
                                                 ).FirstOrDefault()
                                  let isDefaultAttribute = o.Attribute("default")
                                  let isDefaultBoolean = isDefaultAttribute != null ? Boolean.Parse(isDefaultAttribute.Value) : false
                                  select new Newsstand
                                  {
                                      // Each newsstand needs id, commerceURL and displayName
                                      // elements plus isoCode and lexiconCode attributes. The
                                      // optional default attribute goes through Boolean.Parse, so
                                      // "True" works but "1" throws. A displayName of "Italia"
                                      // gives FlagPath "/Assets/flags/flag_Italia.png". Each URL
                                      // entry present must be absolute, or the Uri constructor
                                      // throws.
                                      Id = o.Element("id").Value,
                                      IsDefault = isDefaultBoolean,
                                      IsDefaultString = isDefaultBoolean ? "(Default)" : "",
                                      CommerceURL = o.Element("commerceURL").Value,
                                      DisplayName = o.Element("displayName").Value,
                                      FlagPath = String.Format("/Assets/flags/flag_{0}.png", o.Element("displayName").Value.ToString()),
                                      IsoCode = o.Attribute("isoCode").Value,
                                      LexiconCode = o.Attribute("lexiconCode").Value,
                                      RateAppURL = rateAppURL != null ? new Uri(rateAppURL) : null,
                                      ForgotPasswordURL = forgotPasswordURL != null ? new Uri(forgotPasswordURL) : null,
                                      FaqURL = faqURL != null ? new Uri(faqURL) : null,
                                      LegalURL = legalURL != null ? new Uri(legalURL) : null,
                                  }).ToObservableCollection()
                };
                return config;
            }
            else
            {
                // The failure branch requires a code element, because First throws without one.
                var config = new Configuration()
                {
                    Succeeded = false,
                    ErrorCode = xml.Descendants("code").First().Value
                };
                return config;
            }
        }

        /// <summary>
        /// On success, profileId and both the email and userDeviceId entries are required, because
        /// each First throws if its match is missing. On failure, both code and message are
        /// required.
        /// </summary>
        public static TalnonoWSResponse ParseLoginResponse(string responseData)
        {
            var xml = XElement.Parse(responseData);
            var status = xml.Descendants("status").FirstOrDefault();

            var response = new TalnonoWSResponse();
            if (status != null && status.Value.Equals("1"))
            {
                // The entries are searched anywhere in the document, so the first entry with a
                // matching key wins wherever it is nested.
                response.model = new Profile()
                {
                    ProfileId = xml.Descendants("profileId").First().Value,
                    Email = (from o in xml.Descendants("entry")
                             where o.Attribute("key").Value == "email"
                             select o.Attribute("value").Value).First(),
                    UserDeviceId = (from o in xml.Descendants("entry")
                                    where o.Attribute("key").Value == "userDeviceId"
                                    select o.Attribute("value").Value).First()
                };
                response.Succeeded = true;
            }
            else
            {
                response.Succeeded = false;
                response.ErrorCode = xml.Descendants("code").First().Value;
                response.ErrorMessage = xml.Descendants("message").First().Value;
            }
            return response;
        }

        /// <summary>
        /// Same success handling as login, but on failure message is optional while code is still
        /// required.
        /// </summary>
        internal static TalnonoWSResponse ParseRegisterResponse(string responseData)
        {
            var xml = XElement.Parse(responseData);
            var status = xml.Descendants("status").FirstOrDefault();

            var response = new TalnonoWSResponse();
            if (status != null && status.Value.Equals("1"))
            {
                response.model = new Profile()
                {
                    ProfileId = xml.Descendants("profileId").First().Value,
                    Email = (from o in xml.Descendants("entry")
                             where o.Attribute("key").Value == "email"
                             select o.Attribute("value").Value).First(),
                    UserDeviceId = (from o in xml.Descendants("entry")
                                    where o.Attribute("key").Value == "userDeviceId"
                                    select o.Attribute("value").Value).First()
                };
                response.Succeeded = true;
            }
            else
            {
                response.Succeeded = false;
                response.ErrorCode = xml.Descendants("code").First().Value;
                // When there is no message element, ErrorMessage keeps its default.
                if (xml.Descendants("message").FirstOrDefault() != null)
                    response.ErrorMessage = xml.Descendants("message").FirstOrDefault().Value;
            }
            return response;
        }

        /// <summary>
        /// Success carries no model; only the status is checked.
        /// </summary>
        internal static TalnonoWSResponse ParseForgotPasswordResponse(string responseData)
        {
            var xml = XElement.Parse(responseData);
            var status = xml.Descendants("status").FirstOrDefault();

            var response = new TalnonoWSResponse();
            if (status != null && status.Value.Equals("1"))
            {
                response.Succeeded = true;
            }
            else
            {
                response.Succeeded = false;
                response.ErrorCode = xml.Descendants("code").First().Value;
                if (xml.Descendants("message").FirstOrDefault() != null)
                    response.ErrorMessage = xml.Descendants("message").FirstOrDefault().Value;
            }
            return response;
        }

        internal static TalnonoWSResponse ParseChangePasswordResponse(string responseData)
        {
            // Change-password responses use the same status, code and message layout, so the same
            // parser is reused.
            return ParseForgotPasswordResponse(responseData);
        }

        /// <summary>
        /// Unlike the other parsers, AvailableVersion and IsForced are read as direct children of
        /// the root. Any exception returns null: malformed XML, a missing element, or IsForced text
        /// other than a case-insensitive true or false.
        /// </summary>
        internal static UpdateInfo ParseUpdateInfo(string responseContent)
        {
            try
            {
                XElement xml = XElement.Parse(responseContent);
                return new UpdateInfo()
                {
                    AvailableVersion = xml.Element("AvailableVersion").Value,
                    ForceUpdate = Boolean.Parse(xml.Element("IsForced").Value)
                };
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// On success, model holds a boxed bool rather than a Profile.
        /// </summary>
        internal static TalnonoWSResponse ParseAccessCheckResponse(string responseData)
        {
            var xml = XElement.Parse(responseData);
            var status = xml.Descendants("status").FirstOrDefault();

            var response = new TalnonoWSResponse();
            if (status != null && status.Value.Equals("1"))
            {
                // The comparison is case-sensitive, so "True" or "1" gives false. A hasAccess
                // element is required, because First throws without one.
                response.model = (xml.Descendants("hasAccess").First().Value == "true");
                response.Succeeded = true;
            }
            else
            {
                // Both code and message are required on failure here, as in login.
                response.Succeeded = false;
                response.ErrorCode = xml.Descendants("code").First().Value;
                response.ErrorMessage = xml.Descendants("message").First().Value;
            }
            return response;
        }
    }
}
