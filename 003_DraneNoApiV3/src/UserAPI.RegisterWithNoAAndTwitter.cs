/*
 * Registers or signs in a user by sending an external account's credentials (NoA or Twitter), plus
 * profile, paging and client-environment fields, to a remote User endpoint. Every outcome becomes
 * either a returned RegisterResultV3 or a thrown APIException. Both methods follow the same path:
 * copy request properties into a Query, let api.AppendDefaultParameters merge its parameters, and
 * read "format" and "compressed" from the merged set to pick a transport. Non-binary, uncompressed
 * formats go through api.GetAsync as text; binary or compressed responses go through
 * api.GetDataAsync as bytes. Each path has a WebException handler that deserializes the error body
 * and a general handler that retries deserialization of whatever was received.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;

namespace DraneNo.ApiV3{
    /// <summary>
    /// Holds two registration calls whose bodies are near copies, so a change to error handling in
    /// one usually needs the same change in the other. Both use the api member, which is not
    /// declared here, for parameter merging and HTTP calls.
    /// </summary>
    public class UserAPI : DraneNoAPIV3Base{
        #region  POST METHODS

        /// <summary>
        ///     Register a new user account using a verified NoA account. If it is already associated with an DraneNo account, it
        ///     will sign the user in to that account, returning an DraneNo token and
        ///     UserSessionKey.
        /// </summary>
        /// <param name="req">Your API request containing the parameters for this method call.</param>
        /// <returns>
        ///     <RegisterResultV3>DraneNo.WindowsPhone8.Model.Models.RegisterResultV3</RegisterResultV3>
        /// </returns>
        public async Task<RegisterResultV3> RegisterWithNoAAsync(RegisterWithNoARequest req){
            // A null request is accepted: the query then stays empty, and format and compression
            // come only from whatever AppendDefaultParameters supplies.
            Query query = new Query();
            if (req != null){
                // Keys on this endpoint are all lowercase, while RegisterWithTwitterAsync uses
                // camelCase keys; every value passes through format before being stored.
                query["noaaccountid"] = format(req.NoAAccountId);
                query["noaemailaddress"] = format(req.NoAEmailAddress);
                query["noatoken"] = format(req.NoAToken);
                query["noafirstname"] = format(req.NoAFirstName);
                query["noalastname"] = format(req.NoALastName);
                query["noalanguage"] = format(req.NoALanguage);
                query["noacountry"] = format(req.NoACountry);
                query["noagender"] = format(req.NoAGender);
                query["noasignedinusername"] = format(req.NoASignedInUserName);
                query["noasecondarytoken"] = format(req.NoASecondaryToken);
                query["followerspagesize"] = format(req.FollowersPageSize);
                query["followerspageindex"] = format(req.FollowersPageIndex);
                query["followeduserspagesize"] = format(req.FollowedUsersPageSize);
                query["followeduserspageindex"] = format(req.FollowedUsersPageIndex);
                query["userfeedpageindex"] = format(req.UserFeedPageIndex);
                query["userfeedpagesize"] = format(req.UserFeedPageSize);
                query["email"] = format(req.Email);
                query["passwordhash"] = format(req.PasswordHash);
                query["username"] = format(req.Username);
                query["displayname"] = format(req.DisplayName);
                query["birthdate"] = format(req.BirthDate);
                query["gender"] = format(req.Gender);
                query["description"] = format(req.Description);
                query["skipdefaultlists"] = format(req.SkipDefaultLists);
                query["token"] = format(req.Token);
                query["uniqueid"] = format(req.UniqueId);
                query["countrycode"] = format(req.CountryCode);
                query["osversion"] = format(req.OsVersion);
                query["clientversion"] = format(req.ClientVersion);
                query["currentuiculture"] = format(req.CurrentUICulture);
                query["currentculture"] = format(req.CurrentCulture);
                query["schemaversion"] = format(req.SchemaVersion);
                query["format"] = format(req.Format);
                query["networkinterfacetype"] = format(req.NetworkInterfaceType);
                query["screenpixelheight"] = format(req.ScreenPixelHeight);
                query["screenpixelwidth"] = format(req.ScreenPixelWidth);
                query["statistics"] = format(req.Statistics);
                query["nocache"] = format(req.NoCache);
                query["companionapp"] = format(req.CompanionApp);
                query["previewmode"] = format(req.PreviewMode);
                query["deviceid"] = format(req.DeviceId);
                query["region"] = format(req.Region);
                query["devicetype"] = format(req.DeviceType);
                query["platformfilter"] = format(req.PlatformFilter);
                query["clientplatform"] = format(req.ClientPlatform);
                query["clientappid"] = format(req.ClientAppId);
            }
            // Undefined and false are the fallbacks when the merged parameters lack these keys or
            // hold values that cannot be parsed.
            DataFormat dataFormat = DataFormat.Undefined;
            Boolean flag = false;
            // Format and compression are read from the dictionary AppendDefaultParameters returns,
            // not from query itself, so parameters it adds can decide which transport path runs.
            Dictionary<string, string> appendDefaultParameters = api.AppendDefaultParameters(query);
            string value;
            if (appendDefaultParameters.TryGetValue("format", out value))
                try{
                    // Parsing ignores case, so "binary" and "Binary" both give DataFormat.Binary.
                    // An unknown name throws ArgumentException, which is swallowed, leaving
                    // dataFormat as Undefined.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                } catch (ArgumentException){
                }

            bool result;
            // Boolean.TryParse accepts only true or false in any letter case, so "1" or "yes"
            // leaves flag false and the response is treated as uncompressed.
            if (appendDefaultParameters.TryGetValue("compressed", out value) && Boolean.TryParse(value, out result))
                flag = result;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            headers.Add("Content-Encoding",
                flag
                    ? "gzip"
                    : (dataFormat == DataFormat.Binary
                        ? "binary"
                        : "UTF-8"));
            // The text path runs only when the format is not binary and compression is off.
            // Example: format "binary" with compressed "false" goes to the byte path below, as
            // does any format with compressed "true"; Undefined with no compression stays here.
            if (dataFormat != DataFormat.Binary && !flag) {
                string body = string.Empty;
                RegisterResultV3 resultObject = null;
                try {
                    // body stays the empty string if GetAsync throws, and the general handler
                    // below then tries to deserialize that empty string.
                    body = await api.GetAsync("User/RegisterWithNoA", query).ConfigureAwait(false);
                    resultObject = body.Deserialize<RegisterResultV3>(dataFormat);
                    // A non-success ResultCode becomes an exception, so this path returns only
                    // successful results. The exception passes through the catch blocks below,
                    // which rebuild an APIException from body. If Deserialize returns null,
                    // reading ResultCode throws NullReferenceException and is handled by the same
                    // catch blocks.
                    if (resultObject.ResultCode != EnumResultCode.Success) {
                        RegisterResultV3 registerResult = body.Deserialize<RegisterResultV3>(dataFormat);
                        throw new APIException<RegisterResultV3>(registerResult, WebExceptionStatus.Success);
                    }
                } catch (WebException ex) {
                    // str keeps the raw error text for DebugInfo; it stays null if reading the
                    // response fails before ReadToEnd returns.
                    String str = null;
                    try{
                        RegisterResultV3 registerResult = null;
                        if (ex.Response != null){
                            bool isGzip = false;
                            // String == is exact and ordinal, so only the value "gzip" triggers
                            // decompression; "GZIP" or "gzip, deflate" is read as plain UTF-8.
                            if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
                                isGzip = true;
                            using (Stream responseStream = ex.Response.GetResponseStream())
                            using (Stream stream = isGzip
                                ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress)
                                : responseStream)
                            using (StreamReader streamReader = new StreamReader(stream, System.Text.Encoding.UTF8))
                                str = streamReader.ReadToEnd();
                            // The error body is parsed with the same dataFormat as a success body,
                            // on the expectation that the server also sends a RegisterResultV3 on
                            // failure.
                            registerResult = str.Deserialize<RegisterResultV3>(dataFormat);
                            // When the error body does not deserialize, a 404 status maps to
                            // NullResultObject and any other status maps to
                            // DeserializationFailure, with the raw text kept in DebugInfo.
                            if (registerResult == null) {
                                HttpWebResponse httpWebResponse = ex.Response as HttpWebResponse;
                                if (httpWebResponse != null && httpWebResponse.StatusCode==HttpStatusCode.NotFound)
                                    registerResult = new RegisterResultV3(){ResultCode = EnumResultCode.NullResultObject};
                                else
                                    registerResult = new RegisterResultV3(){ResultCode = EnumResultCode.DeserializationFailure, DebugInfo = str};
                            }
                        } else
                            registerResult = new RegisterResultV3(){ResultCode = EnumResultCode.NullResultObject};
                        // Each branch above ends here, so a WebException whose body could be
                        // handled surfaces as APIException<RegisterResultV3> with the original
                        // WebExceptionStatus. The catch(APIException) that follows rethrows it
                        // without rewrapping.
                        throw new APIException<RegisterResultV3>(registerResult, ex.Status);
                    } catch (APIException){
                        throw;
                    }catch (Exception){
                        // Failures while reading, decompressing or deserializing the error body
                        // end here. The result keeps whatever text was read and still reports the
                        // network status from ex.
                        throw new APIException<RegisterResultV3>(new RegisterResultV3(){ResultCode = EnumResultCode.DeserializationFailure,DebugInfo = str}, ex.Status);
                    }
                } catch (Exception){
                    // Reached for failures that are not web errors, including the non-success
                    // exception thrown above and a successful response whose deserialization
                    // failed.
                    try{
                        RegisterResultV3 registerResult = body.Deserialize<RegisterResultV3>(dataFormat);
                        throw new APIException<RegisterResultV3>(registerResult, WebExceptionStatus.Success);
                    } catch(APIException){
                        throw;
                    }catch (Exception){
                        // When body itself cannot be deserialized, the exception is
                        // APIException<ErrorResultV3>, so callers that catch only
                        // APIException<RegisterResultV3> will miss it. DebugInfo holds the raw
                        // body, which is empty if GetAsync threw.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3(){ResultCode = EnumResultCode.DeserializationFailure, DebugInfo = body}, WebExceptionStatus.Success);
                    }
                    
                }
                // Reached only when the first deserialization produced a result whose ResultCode
                // is Success.
                return resultObject;
            }
            // Byte path for binary or compressed responses; bytes stays null if GetDataAsync
            // throws something other than a WebException.
            byte[] bytes = (byte[]) null;
            try{
                bytes = await api.GetDataAsync("User/RegisterWithNoA", query).ConfigureAwait(false);
                // The compressed flag is passed to DeserializeStream along with the format. Unlike
                // the text path, ResultCode is not checked, so a non-success result is returned to
                // the caller rather than thrown.
                return new MemoryStream(bytes).DeserializeStream<RegisterResultV3>(dataFormat,flag);
            } catch (WebException ex){
                byte[] buffer = null;
                try{
                    RegisterResultV3 registerResult = null;
                    if (ex.Response != null){
                        // The raw bytes of the error response are deserialized with the same
                        // format and flag as a success payload; this path does not check
                        // Content-Encoding.
                        buffer = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                        registerResult = new MemoryStream(buffer).DeserializeStream<RegisterResultV3>(dataFormat, flag);
                    }
                    // With no response object, registerResult is still null, so the exception
                    // carries a null result alongside ex.Status.
                    throw new APIException<RegisterResultV3>(registerResult, ex.Status);
                } catch(APIException){
                    throw;
                }catch (Exception){
                    // Unlike the text path, a failure to read the error body here reports
                    // WebExceptionStatus.Success instead of ex.Status, and no DebugInfo is
                    // attached.
                    throw new APIException<RegisterResultV3>(new RegisterResultV3(){ResultCode = EnumResultCode.DeserializationFailure}, WebExceptionStatus.Success);
                }
            } catch (Exception){
                try{
                    // If GetDataAsync threw, bytes is null and new MemoryStream(null) throws
                    // ArgumentNullException. That exception lands in the next catch and becomes a
                    // DeserializationFailure result.
                    RegisterResultV3 registerResult = new MemoryStream(bytes).DeserializeStream<RegisterResultV3>(dataFormat, flag);
                    throw new APIException<RegisterResultV3>(registerResult, WebExceptionStatus.Success);
                } catch(APIException){
                    throw;
                } catch (Exception){
                    throw new APIException<RegisterResultV3>(new RegisterResultV3(){ResultCode = EnumResultCode.DeserializationFailure},WebExceptionStatus.Success);
                }
            }
        }

        /// <summary>
        ///     Register a new user account using a verified Twitter account. If it is already associated with an DraneNo account
        ///     it
        ///     will sign the user in to that account, returning an DraneNo
        ///     token and UserSessionKey.
        /// </summary>
        /// <param name="req">Your API request containing the parameters for this method call.</param>
        /// <returns>
        ///     <RegisterResultV3>DraneNo.WindowsPhone8.Model.Models.RegisterResultV3</RegisterResultV3>
        /// </returns>
        public async Task<RegisterResultV3> RegisterWithTwitterAsync(RegisterWithTwitterRequest req){
            // There is no null check here, unlike RegisterWithNoAAsync, so a null req throws
            // NullReferenceException while this initializer runs, before any request is made. Keys
            // on this endpoint use camelCase.
            Query query = new Query{
                {"twitterAccessToken", format(req.TwitterAccessToken)},
                {"twitterAccessTokenSecret", format(req.TwitterAccessTokenSecret)},
                {"twitterUserId", format(req.TwitterUserId)},
                {"twitterScreenName", format(req.TwitterScreenName)},
                {"followersPageSize", format(req.FollowersPageSize)},
                {"followersPageIndex", format(req.FollowersPageIndex)},
                {"followedUsersPageSize", format(req.FollowedUsersPageSize)},
                {"followedUsersPageIndex", format(req.FollowedUsersPageIndex)},
                {"userFeedPageSize", format(req.UserFeedPageSize)},
                {"userFeedPageIndex", format(req.UserFeedPageIndex)},
                {"email", format(req.Email)},
                {"passwordHash", format(req.PasswordHash)},
                {"username", format(req.Username)},
                {"displayName", format(req.DisplayName)},
                {"birthDate", format(req.BirthDate)},
                {"gender", format(req.Gender)},
                {"description", format(req.Description)},
                {"skipDefaultLists", format(req.SkipDefaultLists)},
                {"token", format(req.Token)},
                {"uniqueId", format(req.UniqueId)},
                {"countryCode", format(req.CountryCode)},
                {"osVersion", format(req.OsVersion)},
                {"clientVersion", format(req.ClientVersion)},
                {"currentUiCulture", format(req.CurrentUICulture)},
                {"currentCulture", format(req.CurrentCulture)},
                {"schemaVersion", format(req.SchemaVersion)},
                {"format", format(req.Format)},
                {"networkInterfaceType", format(req.NetworkInterfaceType)},
                {"screenPixelHeight", format(req.ScreenPixelHeight)},
                {"screenPixelWidth", format(req.ScreenPixelWidth)},
                {"statistics", format(req.Statistics)},
                {"noCache", format(req.NoCache)},
                {"companionApp", format(req.CompanionApp)},
                {"previewMode", format(req.PreviewMode)},
                {"deviceId", format(req.DeviceId)},
                {"region", format(req.Region)},
                {"deviceType", format(req.DeviceType)},
                {"platformFilter", format(req.PlatformFilter)},
                {"clientPlatform", format(req.ClientPlatform)},
                {"clientAppId", format(req.ClientAppId)}
            };
            DataFormat dataFormat = DataFormat.Undefined;
            Boolean flag = false;
            // From here the flow mirrors RegisterWithNoAAsync step for step against the
            // User/RegisterWithTwitter endpoint: the same parsing of format and compressed, the
            // same choice of path and the same exception mapping.
            Dictionary<string, string> appendDefaultParameters = api.AppendDefaultParameters(query);
            string value;
            if (appendDefaultParameters.TryGetValue("format", out value))
                try{
                    // As in the NoA method, a name that does not match leaves dataFormat at
                    // Undefined, which keeps the request on the text path unless compression is
                    // on.
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
                } catch (ArgumentException){
                }

            bool result;
            if (appendDefaultParameters.TryGetValue("compressed", out value) && Boolean.TryParse(value, out result))
                flag = result;
            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", dataFormat.ConvertToContentType());
            headers.Add("Content-Encoding",
                flag
                    ? "gzip"
                    : (dataFormat == DataFormat.Binary
                        ? "binary"
                        : "UTF-8"));
            // Only Undefined or another non-binary format with compression off reaches the text
            // branch; everything else falls through to the byte path.
            if (dataFormat != DataFormat.Binary && !flag){
                string body = string.Empty;
                RegisterResultV3 resultObject = null;
                try{
                    body = await api.GetAsync("User/RegisterWithTwitter",query).ConfigureAwait(false);                    
                    resultObject = body.Deserialize<RegisterResultV3>(dataFormat);
                    // A non-success code is thrown rather than returned, so the return at the end
                    // of this block only ever hands back a Success result.
                    if (resultObject.ResultCode != EnumResultCode.Success){
                        RegisterResultV3 registerResult = body.Deserialize<RegisterResultV3>(dataFormat);
                        throw new APIException<RegisterResultV3>(registerResult, WebExceptionStatus.Success);
                    }
                } catch (WebException ex){
                    String str = null;
                    try{
                        RegisterResultV3 registerResult = null;
                        if (ex.Response != null){
                            bool isGzip = false;
                            // The header is looked up by its name string, the same header the NoA
                            // method reads through HttpRequestHeader.ContentEncoding; the match is
                            // still the exact value "gzip".
                            if (ex.Response.Headers["Content-Encoding"] == "gzip")
                                isGzip = true;
                            using (Stream responseStream = ex.Response.GetResponseStream())
                            using (Stream stream = isGzip
                                ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress)
                                : responseStream)
                            using (StreamReader streamReader = new StreamReader(stream, System.Text.Encoding.UTF8))
                                str = streamReader.ReadToEnd();
                            registerResult = str.Deserialize<RegisterResultV3>(dataFormat);
                            if (registerResult == null) {
                                HttpWebResponse httpWebResponse = ex.Response as HttpWebResponse;
                                if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.NotFound)
                                    registerResult = new RegisterResultV3(){ResultCode = EnumResultCode.NullResultObject};
                                else
                                    registerResult = new RegisterResultV3(){ResultCode = EnumResultCode.DeserializationFailure, DebugInfo = str};
                            }
                        } else
                            registerResult = new RegisterResultV3(){ResultCode = EnumResultCode.NullResultObject};
                        // A missing response gives NullResultObject, a 404 with an unreadable body
                        // also gives NullResultObject, and any other unreadable body gives
                        // DeserializationFailure with the raw text.
                        throw new APIException<RegisterResultV3>(registerResult, ex.Status);
                    } catch (APIException){
                        throw;
                    } catch (Exception){
                        throw new APIException<RegisterResultV3>(new RegisterResultV3(){ResultCode = EnumResultCode.DeserializationFailure, DebugInfo = str}, ex.Status);
                    }
                    
                } catch (Exception){
                    try{
                        RegisterResultV3 registerResult = body.Deserialize<RegisterResultV3>(dataFormat);
                        throw new APIException<RegisterResultV3>(registerResult, WebExceptionStatus.Success);
                    } catch (APIException){
                        throw;
                    }catch (Exception){
                        // As in the NoA method, an unreadable body is reported as
                        // APIException<ErrorResultV3>, not APIException<RegisterResultV3>.
                        throw new APIException<ErrorResultV3>(new ErrorResultV3(){ResultCode = EnumResultCode.DeserializationFailure, DebugInfo = body}, WebExceptionStatus.Success);
                    }
                    
                }
                return resultObject;
            }
            byte[] bytes = (byte[]) null;
            try{
                bytes = await api.GetDataAsync("User/RegisterWithTwitter",query).ConfigureAwait(false);
                // A success result is returned without a ResultCode check, as in the NoA byte
                // path.
                return new MemoryStream(bytes).DeserializeStream<RegisterResultV3>(dataFormat,flag);
            } catch (WebException ex){
                byte[] buffer = null;
                try{
                    RegisterResultV3 registerResult = null;
                    if (ex.Response != null){
                        buffer = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                        // A null Response skips this step, so the exception thrown next carries a
                        // null result with ex.Status.
                        registerResult = new MemoryStream(buffer).DeserializeStream<RegisterResultV3>(dataFormat,flag);
                    }
                    throw new APIException<RegisterResultV3>(registerResult, ex.Status);
                } catch (APIException){
                    throw;
                }
                catch (Exception){
                    // Errors while reading the error bytes are reported with
                    // WebExceptionStatus.Success and no DebugInfo.
                    throw new APIException<RegisterResultV3>(new RegisterResultV3(){ResultCode = EnumResultCode.DeserializationFailure}, WebExceptionStatus.Success);
                }
            } catch (Exception){
                try{
                    // bytes is null here when GetDataAsync itself failed, so this attempt throws
                    // and the next catch reports DeserializationFailure.
                    RegisterResultV3 registerResult = new MemoryStream(bytes).DeserializeStream<RegisterResultV3>(dataFormat, flag);
                    throw new APIException<RegisterResultV3>(registerResult, WebExceptionStatus.Success);
                }catch (APIException){
                    throw;
                }catch (Exception){
                    throw new APIException<RegisterResultV3>(new RegisterResultV3(){ResultCode = EnumResultCode.DeserializationFailure}, WebExceptionStatus.Success);
                }
            }
        }

        #endregion
    }
}
