/*
 * Builds requests for several Home endpoints of the HTTP API as part of the HomeAPI partial class,
 * using the inherited api client and format helper. Each method copies the optional request
 * object's fields into a Query under lowercase parameter names, then runs
 * api.AppendDefaultParameters and reads "format" and "compressed" from the combined parameters.
 * The GetUrlFor methods stop there and return api.GetUrl for the endpoint path. The async methods
 * send the query and deserialize the reply. Failed calls surface as APIException objects carrying
 * a result whose ResultCode marks a client or remote error.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using DraneNo.WindowsPhone8.Model.Models;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;

using System.IO;
using DraneNo.WindowsPhone8.Model.Models.Requests;

namespace DraneNo.ApiV3
{
    public partial class HomeAPI : DraneNoAPIV3Base
    {
        /// <summary>
        /// Returns the URL for Home/UpdateLeaderboard without sending a request. On top of the
        /// twenty parameters shared with the other methods, it adds page size, leaderboard version,
        /// token and unique id. With req null, no request parameters are put in the query.
        /// </summary>
        public string GetUrlForUpdateLeaderboard(LeaderBoardRequestV3 req = null)
        {
            var dict = new Query();
            if (req != null)
            {
                dict["pagesize"] = format(req.PageSize);
                dict["leaderboardversion"] = format(req.LeaderBoardVersion);
                dict["token"] = format(req.Token);
                dict["uniqueid"] = format(req.UniqueId);
                dict["countrycode"] = format(req.CountryCode);
                dict["osversion"] = format(req.OsVersion);
                dict["clientversion"] = format(req.ClientVersion);
                dict["currentuiculture"] = format(req.CurrentUICulture);
                dict["currentculture"] = format(req.CurrentCulture);
                dict["schemaversion"] = format(req.SchemaVersion);
                dict["format"] = format(req.Format);
                dict["networkinterfacetype"] = format(req.NetworkInterfaceType);
                dict["screenpixelheight"] = format(req.ScreenPixelHeight);
                dict["screenpixelwidth"] = format(req.ScreenPixelWidth);
                dict["statistics"] = format(req.Statistics);
                dict["nocache"] = format(req.NoCache);
                dict["companionapp"] = format(req.CompanionApp);
                dict["previewmode"] = format(req.PreviewMode);
                dict["deviceid"] = format(req.DeviceId);
                dict["region"] = format(req.Region);
                dict["devicetype"] = format(req.DeviceType);
                dict["platformfilter"] = format(req.PlatformFilter);
                dict["clientplatform"] = format(req.ClientPlatform);
                dict["clientappid"] = format(req.ClientAppId);
            }
            // AppendDefaultParameters returns the combined parameter set, and that set is searched
            // for "format" and "compressed" below.
            var x = api.AppendDefaultParameters(dict);
            string str;
            if (x.TryGetValue("format", out str))
            {
                DataFormat dataFormat;
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (x.TryGetValue("compressed", out str))
            {
                bool flag;
                bool.TryParse(str, out flag);
            }
            // The URL is built from dict, the query filled from req above, and the endpoint path.
            return api.GetUrl("Home/UpdateLeaderboard", dict);
        }
        /// <summary>
        /// Sends a GET to Home/UsersWorthFollowing and deserializes the text reply as a list of
        /// users. A WebException becomes an APIException holding the server's error body when there
        /// is one. Any other failure retries deserialization of whatever text arrived, and falls
        /// back to ERROR_CLIENT if that also fails.
        /// </summary>
        public async Task<ListResultV3<UserV3>> UsersWorthFollowing(RequestBaseV3 req = null)
        {
            Query dictionary = new Query();
            if (req != null)
            {
                dictionary["countrycode"] = format(req.CountryCode);
                dictionary["osversion"] = format(req.OsVersion);
                dictionary["clientversion"] = format(req.ClientVersion);
                dictionary["currentuiculture"] = format(req.CurrentUICulture);
                dictionary["currentculture"] = format(req.CurrentCulture);
                dictionary["schemaversion"] = format(req.SchemaVersion);
                dictionary["format"] = format(req.Format);
                dictionary["networkinterfacetype"] = format(req.NetworkInterfaceType);
                dictionary["screenpixelheight"] = format(req.ScreenPixelHeight);
                dictionary["screenpixelwidth"] = format(req.ScreenPixelWidth);
                dictionary["statistics"] = format(req.Statistics);
                dictionary["nocache"] = format(req.NoCache);
                dictionary["companionapp"] = format(req.CompanionApp);
                dictionary["previewmode"] = format(req.PreviewMode);
                dictionary["deviceid"] = format(req.DeviceId);
                dictionary["region"] = format(req.Region);
                dictionary["devicetype"] = format(req.DeviceType);
                dictionary["platformfilter"] = format(req.PlatformFilter);
                dictionary["clientplatform"] = format(req.ClientPlatform);
                dictionary["clientappid"] = format(req.ClientAppId);
            }
            var x = api.AppendDefaultParameters(dictionary);
            string str;
            if (x.TryGetValue("format", out str))
            {
                DataFormat dataFormat;
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (x.TryGetValue("compressed", out str))
            {
                bool flag;
                bool.TryParse(str, out flag);
            }
            // text stays null until GetAsync returns, so the handlers below can tell whether a
            // reply body was received before the failure.
            string text = null;
            try
            {
                // Only WebException is handled separately. A deserialization failure on the next
                // line goes to the general clause, where text already holds the reply.
                var result = await api.GetAsync("Home/UsersWorthFollowing", dictionary);
                text = result;
                return SerializationHelper.Deserialize<ListResultV3<UserV3>>(text);
            }
            catch (WebException ex)
            {
                text = null;
                try
                {
                    ListResultV3<UserV3> resultV = null;
                    // When the server answered with an error status, its body is read in full,
                    // decoded as UTF-8 and deserialized so the caller sees the server's result
                    // code. Without a response, resultV stays null and the APIException carries
                    // only ex.Status.
                    if (ex.Response != null)
                    {
                        byte[] content = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
                        text = Encoding.UTF8.GetString(content, 0, content.Length);
                        resultV = SerializationHelper.Deserialize<ListResultV3<UserV3>>(text);
                    }
                    throw new APIException<ListResultV3<UserV3>>(resultV, ex.Status);
                }
                catch (APIException)
                {
                    // Rethrowing lets the APIException just thrown pass unchanged instead of being
                    // replaced by the general clause below.
                    throw;
                }
                catch (Exception)
                {
                    // Reading or parsing the error body failed, so ERROR_CLIENT is reported with
                    // whatever text was decoded, which may be null. The status is Success rather
                    // than ex.Status.
                    throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>
                    {
                        ResultCode = EnumResultCode.ERROR_CLIENT,
                        DebugInfo = text
                    }, WebExceptionStatus.Success);
                }
            }
            catch (Exception)
            {
                // This clause is reached when GetAsync fails without a WebException or the reply
                // does not deserialize. Sibling catch clauses are separate, so exceptions thrown
                // from the WebException handler never arrive here.
                try
                {
                    // This is a second attempt on the same text. If it yields an object, that
                    // object is reported as the result of the failed call.
                    ListResultV3<UserV3> t = SerializationHelper.Deserialize<ListResultV3<UserV3>>(text);
                    throw new APIException<ListResultV3<UserV3>>(t, WebExceptionStatus.Success);
                }
                catch (APIException)
                {
                    throw;
                }
                catch (Exception)
                {
                    // The last resort uses ErrorResultV3, so its exception's type argument differs
                    // from the list type used everywhere else in this method.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3
                    {
                        ResultCode = EnumResultCode.ERROR_CLIENT,
                        DebugInfo = text
                    }, WebExceptionStatus.Success);
                }
            }
        }
        /// <summary>
        /// Builds the same query as UsersWorthFollowing and returns it as a URL for
        /// Home/UsersWorthFollowing instead of sending it.
        /// </summary>
        public string GetUrlForUsersWorthFollowing(RequestBaseV3 req = null)
        {
            Query dictionary = new Query();
            if (req != null)
            {
                dictionary["countrycode"] = format(req.CountryCode);
                dictionary["osversion"] = format(req.OsVersion);
                dictionary["clientversion"] = format(req.ClientVersion);
                dictionary["currentuiculture"] = format(req.CurrentUICulture);
                dictionary["currentculture"] = format(req.CurrentCulture);
                dictionary["schemaversion"] = format(req.SchemaVersion);
                dictionary["format"] = format(req.Format);
                dictionary["networkinterfacetype"] = format(req.NetworkInterfaceType);
                dictionary["screenpixelheight"] = format(req.ScreenPixelHeight);
                dictionary["screenpixelwidth"] = format(req.ScreenPixelWidth);
                dictionary["statistics"] = format(req.Statistics);
                dictionary["nocache"] = format(req.NoCache);
                dictionary["companionapp"] = format(req.CompanionApp);
                dictionary["previewmode"] = format(req.PreviewMode);
                dictionary["deviceid"] = format(req.DeviceId);
                dictionary["region"] = format(req.Region);
                dictionary["devicetype"] = format(req.DeviceType);
                dictionary["platformfilter"] = format(req.PlatformFilter);
                dictionary["clientplatform"] = format(req.ClientPlatform);
                dictionary["clientappid"] = format(req.ClientAppId);
            }
            var x = api.AppendDefaultParameters(dictionary);
            string str;
            if (x.TryGetValue("format", out str))
            {
                DataFormat dataFormat;
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (x.TryGetValue("compressed", out str))
            {
                bool flag;
                bool.TryParse(str, out flag);
            }
            return api.GetUrl("Home/UsersWorthFollowing", dictionary);
        }
        /// <summary>
        /// Sends a parameterless GET to Home/Version with only the default parameters. The reply
        /// text is not handed back, so awaiting the task only reports completion or the exception
        /// from GetAsync.
        /// </summary>
        public async Task Version()
        {
            Query query = new Query();
            var x = api.AppendDefaultParameters(query);
            string str;
            if (x.TryGetValue("format", out str))
            {
                DataFormat dataFormat;
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (x.TryGetValue("compressed", out str))
            {
                bool flag;
                bool.TryParse(str, out flag);
            }
            var result = await api.GetAsync("Home/Version", query);
        }
        /// <summary>
        /// Returns the Home/Version URL built from an empty query, without sending anything.
        /// </summary>
        public string GetUrlForVersion()
        {
            Query query = new Query();
            var x = api.AppendDefaultParameters(query);
            string str;
            if (x.TryGetValue("format", out str))
            {
                DataFormat dataFormat;
                try
                {
                    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), str, true);
                }
                catch (ArgumentException)
                {
                }
            }
            if (x.TryGetValue("compressed", out str))
            {
                bool flag;
                bool.TryParse(str, out flag);
            }
            return api.GetUrl("Home/Version", query);
        }
/// <summary>
/// Fetches cover images from Home/CoverImagesWP8 and chooses a byte-based or text-based download
/// from the effective format and compression settings. Failures become
/// APIException&lt;EntityResultV3&lt;CoverImagesV4&gt;&gt;, except the final fallback of the text
/// path, which uses ErrorResultV3.
/// </summary>
public async System.Threading.Tasks.Task<EntityResultV3<CoverImagesV4>> CoverImagesWP8(CoverImageRequest req = null)
		{
			
			var dict = new Query();
			if(req != null)
			{
								dict["countrycode"] = format(req.CountryCode);
								dict["osversion"] = format(req.OsVersion);
								dict["clientversion"] = format(req.ClientVersion);
								dict["currentuiculture"] = format(req.CurrentUICulture);
								dict["currentculture"] = format(req.CurrentCulture);
								dict["schemaversion"] = format(req.SchemaVersion);
								dict["format"] = format(req.Format);
								dict["networkinterfacetype"] = format(req.NetworkInterfaceType);
								dict["screenpixelheight"] = format(req.ScreenPixelHeight);
								dict["screenpixelwidth"] = format(req.ScreenPixelWidth);
								dict["statistics"] = format(req.Statistics);
								dict["nocache"] = format(req.NoCache);
								dict["companionapp"] = format(req.CompanionApp);
								dict["previewmode"] = format(req.PreviewMode);								
								dict["deviceid"] = format(req.DeviceId);
								dict["region"] = format(req.Region);								
								dict["devicetype"] = format(req.DeviceType);
								dict["platformfilter"] = format(req.PlatformFilter);
								dict["clientplatform"] = format(req.ClientPlatform);
								dict["clientappid"] = format(req.ClientAppId);								
			}
			// These defaults hold when the combined parameters lack the key or hold a value that
			// does not parse.
			var dataFormat = DataFormat.Unspecified;
			bool compressed = false;
			var combined = api.AppendDefaultParameters(dict);
			string formatStr;
			if (combined.TryGetValue("format", out formatStr))
			{
				try
				{
					// The parse ignores case, so "binary" and "Binary" both select
					// DataFormat.Binary. An unknown name throws ArgumentException, which is
					// swallowed and leaves Unspecified.
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException){}
			}
			string compressedStr;
			if (combined.TryGetValue("compressed", out compressedStr))
			{
				bool comp;
				// Only a value that bool.TryParse accepts changes the flag. "true" sets it, while
				// "1" or "yes" leave it false.
				if (bool.TryParse(compressedStr, out comp))
				{
					compressed = comp;
				}
			}
			
			var headers = new Dictionary<string,string>();
			headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
			// The encoding is gzip when compressed, otherwise "binary" for the Binary format,
			// otherwise UTF-8. For example, format=binary with compressed=false gives "binary",
			// and format=binary with compressed=true gives "gzip".
			headers.Add("Content-Encoding", (compressed)?"gzip":(dataFormat == DataFormat.Binary)?"binary":"UTF-8");
			
			// Compressed or binary replies cannot be handled as a string. They go through
			// GetDataAsync and DeserializeStream, which receives both the format and the
			// compression flag.
			if(dataFormat == DataFormat.Binary || compressed)
			{
				byte[] data = null;
				try
				{
					var result = await api.GetDataAsync("Home/CoverImagesWP8",dict);
					data = result;
					return SerializationHelper.DeserializeStream<EntityResultV3<CoverImagesV4>>(new MemoryStream(data),dataFormat,compressed);
				}
				catch(WebException wex)
				{
					byte[] content = null;
					try
					{
						EntityResultV3<CoverImagesV4> result = null;
						if(wex.Response != null)
						{
							// The error body is passed raw to DeserializeStream with the same
							// flags, which leaves any decompression to it. The text path below
							// unzips the body itself.
							content = StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
							result = SerializationHelper.DeserializeStream<EntityResultV3<CoverImagesV4>>(new MemoryStream(content),dataFormat,compressed);
						}
						throw new APIException<EntityResultV3<CoverImagesV4>>(result,wex.Status);
						
					}
					catch(APIException){throw;}
					catch(Exception){throw new APIException<EntityResultV3<CoverImagesV4>>(new EntityResultV3<CoverImagesV4>{ResultCode = EnumResultCode.ERROR_CLIENT}, WebExceptionStatus.Success);}
				}
				catch(Exception)
				{
					try
					{
						// If GetDataAsync itself failed, data is still null and new
						// MemoryStream(null) throws ArgumentNullException. That leads to the
						// ERROR_CLIENT result below.
						EntityResultV3<CoverImagesV4> retobj = SerializationHelper.DeserializeStream<EntityResultV3<CoverImagesV4>>(new MemoryStream(data),dataFormat,compressed);
						throw new APIException<EntityResultV3<CoverImagesV4>>(retobj, WebExceptionStatus.Success);
					}
					catch(APIException){throw;}
					catch(Exception)
					{
						throw new APIException<EntityResultV3<CoverImagesV4>>(new EntityResultV3<CoverImagesV4>{ResultCode = EnumResultCode.ERROR_CLIENT}, WebExceptionStatus.Success);
					}
				}
			}  //if (binary)
			else
			{
				// ret starts as an empty string rather than null, and keeps that value when
				// GetAsync fails without a WebException.
				string ret = string.Empty;
				try
				{
					string result = await api.GetAsync("Home/CoverImagesWP8",dict);
					ret = result;
					var obj = SerializationHelper.Deserialize<EntityResultV3<CoverImagesV4>>(ret, dataFormat);
					// Non-success codes from the server are turned into exceptions. This
					// APIException is not a WebException, so the general clause below catches it,
					// deserializes ret again and throws an equivalent APIException with status
					// Success.
					if(obj.ResultCode != EnumResultCode.SUCCESS)
					{
						var error = SerializationHelper.Deserialize<EntityResultV3<CoverImagesV4>>(ret,dataFormat);
						throw new APIException<EntityResultV3<CoverImagesV4>>(error, WebExceptionStatus.Success);
					}
					return obj;
				}
				catch(WebException wex)
				{
					string body = null;
					try
					{
						EntityResultV3<CoverImagesV4> retobj = null;
						if(wex.Response != null)
						{
							bool gzipped = false;
							// The header comparison is exact and case-sensitive, so only a value
							// of exactly "gzip" wraps the stream in a GZipStream for
							// decompression.
							if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
								gzipped = true;
							}
							using (var s = wex.Response.GetResponseStream())
							{
								// The nested using blocks dispose the reader, the optional
								// decompressor and the response stream in reverse order once the
								// body has been read as UTF-8.
								using (var c = (!gzipped)?s:new GZipStream(s, CompressionMode.Decompress))
								{
									using(var r = new StreamReader(c,Encoding.UTF8))
									{
										body = r.ReadToEnd();
									}
								}
							}
							retobj = SerializationHelper.Deserialize<EntityResultV3<CoverImagesV4>>(body,dataFormat);
							// A body that deserializes to null is classified by HTTP status. A 404
							// gives ERROR_REMOTE_NOTFOUND, and any other status gives ERROR_CLIENT
							// with the raw body kept as DebugInfo.
							if(retobj == null)
							{
								var webresp = wex.Response as HttpWebResponse;
								if (webresp != null && webresp.StatusCode == HttpStatusCode.NotFound)
								{
									retobj = new EntityResultV3<CoverImagesV4>{ResultCode = EnumResultCode.ERROR_REMOTE_NOTFOUND};
								}
								else
								{
									retobj = new EntityResultV3<CoverImagesV4>{ResultCode = EnumResultCode.ERROR_CLIENT, DebugInfo = body};
								}
							} // (retobj == null)
						} // (wex.Response != null)
						else
						{
							// A WebException with no response at all is reported as
							// ERROR_REMOTE_NOTFOUND, with the transport status kept in wex.Status.
							retobj = new EntityResultV3<CoverImagesV4>{ResultCode = EnumResultCode.ERROR_REMOTE_NOTFOUND};
						}
						throw new APIException<EntityResultV3<CoverImagesV4>>(retobj, wex.Status);
					}
					catch(APIException){throw;}
					catch(Exception)
						{
							// Unlike the other fallbacks, this one keeps wex.Status instead of
							// Success. body is still null if the failure happened before reading
							// finished.
							throw new APIException<EntityResultV3<CoverImagesV4>>(new EntityResultV3<CoverImagesV4>{ResultCode = EnumResultCode.ERROR_CLIENT, DebugInfo = body}, wex.Status);
						}
				}  //end catch (WebException);
				catch(Exception)
				{
					// This clause is reached when GetAsync fails without a WebException, when
					// deserialization throws, or when a non-success APIException comes from the
					// success path above. It retries deserialization of ret.
					try
				{
					EntityResultV3<CoverImagesV4> t = SerializationHelper.Deserialize<EntityResultV3<CoverImagesV4>>(ret,dataFormat);
					throw new APIException<EntityResultV3<CoverImagesV4>>(t, WebExceptionStatus.Success);
				}
					catch(APIException){throw;}
					catch(Exception)
					{
						// The final fallback uses ErrorResultV3 with ret as debug info, so callers
						// see a different exception type argument than in every other failure of
						// this method.
						throw new APIException<ErrorResultV3>(new ErrorResultV3{ResultCode = EnumResultCode.ERROR_CLIENT, DebugInfo = ret}, WebExceptionStatus.Success);
					}
				}
			}  // else (binary)
		} //Function ends
	 }
}
