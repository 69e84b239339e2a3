/*
 * Calls the Social endpoints of a remote REST service: linking and unlinking Facebook and Twitter
 * accounts, finding friends, and the Twitter OAuth steps. Each operation builds a Query from an
 * optional request object and passes it to api.AppendDefaultParameters. The "format" and
 * "compressed" entries of the returned dictionary then choose between a byte path
 * (api.GetDataAsync) and a text path (api.GetAsync). Both paths deserialize into the operation's
 * result type and turn failures into APIException objects that carry a result and a
 * WebExceptionStatus. Each operation has a GetUrlFor companion that builds the same query and
 * returns api.GetUrl for the same path without sending anything. The only shared state is the api
 * member supplied through the constructor.
 */
#pragma warning disable 1591

namespace DraneNo.ApiV3
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Threading.Tasks;
	using Raldavan.Common;
	using Raldavan.Common.REST;
	using Raldavan.Common.Serialization;
	using DraneNo.WindowsPhone8.Model.Models;
	using DraneNo.WindowsPhone8.Model.Models.Requests;
	using DraneNo.WindowsPhone8.Model.REST;
	using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
	using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

	/// <summary>
	/// Every operation targets one relative path under Social/ and is paired with a GetUrlFor
	/// method that sets the same query keys in the same order. A key added to or removed from one
	/// of the pair has to be changed in the other as well, or the URL and the real call will
	/// differ.
	/// </summary>
	public class SocialAPI : DraneNoAPIV3Base
	{
		/// <summary>
		/// The api instance is handed to the base class, and every method below uses it for default
		/// parameters, requests and URL building. The class declares no fields of its own, so
		/// instances hold no state beyond what the base keeps.
		/// </summary>
		public SocialAPI(IApi api) : base(api) { }

        /// <summary>
        /// Links a Facebook account using the token in the request. A null request sends only what
        /// AppendDefaultParameters adds. On success this returns the parsed result; on failure it
        /// throws an APIException, never returning a non-Success result from the text path.
        /// </summary>
        public async Task<SocialMediaResultV3> AttachFacebook(FacebookAttachRequest req = null)
        {
          
              // Keys are the lower-cased request property names, with the Facebook token first.
              // The shared personalization keys that follow, token through clientappid, are the
              // same list that the PersonalizedRequest-based methods further down send.
              var query = new Query();
              if(req != null)
              {
                query["facebooktoken"] = format(req.FacebookToken);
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
			// default(DataFormat) is the enum's zero member. It remains the format when the
			// defaults have no "format" entry or its value fails to parse.
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              // Format and compression are read from the dictionary returned here, not from the
              // query built above, so these two lookups see whatever AppendDefaultParameters put
              // in its result.
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    // Parsing ignores case, so "binary" or "BINARY" both select DataFormat.Binary.
				    // An unknown name throws ArgumentException, and a null value throws
				    // ArgumentNullException, which derives from it, so both are swallowed and the
				    // default format is kept. A numeric string such as "7" parses even if no
				    // member has that value.
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  // bool.TryParse accepts only "true" or "false" in any letter case, with
                  // surrounding white space allowed. A value such as "1" or "yes" fails, and
                  // compression stays off.
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
			// The encoding value is chosen in this order: compression on gives gzip whatever the
			// format. Otherwise Binary gives binary, and any other format gives UTF-8. For
			// example, format=Binary with compressed=false yields binary, and the same format with
			// compressed=true yields gzip.
			var contentHeaders = new Dictionary<string, string>
			{
				{ "Content-Type", dataFormat.ConvertToContentType() },
				{ "Content-Encoding", useCompression ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" }
			}; 
			
			// A compressed response always takes the byte path, even for a text format. Only the
			// case of compression off and a format other than Binary reads the body as a string.
			if(dataFormat == DataFormat.Binary || useCompression)
			{
				// This stays null if GetDataAsync throws before returning. The general catch below
				// then fails on new MemoryStream(null) and falls through to the
				// UnknownError result.
				var __data = (byte[])null;
				// Unlike the text branch, this path returns the deserialized result without
				// checking ResultCode. A non-Success code from the server therefore reaches the
				// caller as a normal return value rather than as an APIException.
				SocialMediaResultV3 binaryResult;
				try
				{
					// GetDataAsync returns the raw body. The same useCompression flag tells
					// DeserializeStream whether to decompress the bytes before parsing them in
					// dataFormat.
					__data = await api.GetDataAsync("Social/AttachFacebook", query);
					binaryResult = SerializationHelper.DeserializeStream<SocialMediaResultV3>(new MemoryStream(__data), dataFormat, useCompression);
				}
				catch (WebException ex) 
				{
					// The error body is read as raw bytes and given to the same deserializer with
					// the same compression flag. Decompression here follows useCompression, not
					// the response's Content-Encoding header as in the text branch.
					byte[] data = null;
					try {
						SocialMediaResultV3 errorResult = null;
						// With no response object, errorResult stays null. The APIException is
						// then raised with a null result and ex.Status, whereas the text branch
						// substitutes a NetworkError result in that case.
						if (ex.Response != null) {
							data = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<SocialMediaResultV3>(new MemoryStream(data), dataFormat, useCompression);
						}
						// This is thrown inside the try so that the catch(APIException) clause
						// right after passes it out unchanged. Without that clause,
						// catch(Exception) would replace it with an UnknownError result.
						throw new APIException<SocialMediaResultV3>(errorResult, ex.Status);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						// Any failure while reading or parsing the error body ends in
						// UnknownError. The status reported is WebExceptionStatus.Success, not the
						// ex.Status of the original failure.
						throw new APIException<SocialMediaResultV3>(new SocialMediaResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception) 
				{
					try {
					// This is reached when a non-web exception escaped the try, for example a
					// parse failure on a successful body. The same bytes are parsed a second time
					// and thrown as the result. If that parse also throws, the result is
					// UnknownError.
					var errorResult = SerializationHelper.DeserializeStream<SocialMediaResultV3>(new MemoryStream(__data), dataFormat, useCompression);
						throw new APIException<SocialMediaResultV3>(errorResult, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						throw new APIException<SocialMediaResultV3>(new SocialMediaResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				return binaryResult;
			}
			else 
			{ // must be text of some sort.
				// data starts as the empty string, so the general catch always has text to
				// re-parse, even when GetAsync threw before assigning it.
				string data = string.Empty;
				SocialMediaResultV3 result;
				try
				{
					// GetAsync is called with two null trailing arguments and returns the body as
					// a string. That string is parsed in dataFormat and kept in data for the catch
					// blocks below.
					data = await api.GetAsync("Social/AttachFacebook", query, null, null);
					result = SerializationHelper.Deserialize<SocialMediaResultV3>(data, dataFormat);
					// A non-Success code from the server is turned into an exception here. This
					// APIException is then caught by the general catch below, which parses the
					// same text again and throws an equivalent APIException.
					if (result.ResultCode != EnumResultCode.Success) {
						var deserializedObject = SerializationHelper.Deserialize<SocialMediaResultV3>(data, dataFormat);
						throw new APIException<SocialMediaResultV3>(deserializedObject, WebExceptionStatus.Success);
					}
				}
                catch (WebException ex) 
                {
                	// This is declared outside the inner try so the last-resort handler can still
                	// put any text already read into DebugInfo. It stays null if reading the
                	// response failed.
                	string responseText = null;
                	try {
                		SocialMediaResultV3 errorResult = null;
                		if (ex.Response != null) {
                			// The body is gunzipped only when Content-Encoding equals "gzip" under
                			// C#'s case-sensitive string comparison. A header such as "GZIP" or
                			// "x-gzip" is read as plain UTF-8 text.
                			var isGZip = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                			using (var responseStream = ex.Response.GetResponseStream())
                			using (var stream = isGZip ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                			using (var reader = new StreamReader(stream, Encoding.UTF8))
                			{
                				// After optional decompression the whole body is read as UTF-8.
                				// The three nested using blocks dispose the reader, the stream and
                				// the response stream when reading ends.
                				responseText = reader.ReadToEnd();
                			}
                			errorResult = SerializationHelper.Deserialize<SocialMediaResultV3>(responseText, dataFormat);
                			// An empty or unparseable body that gives null is mapped from the HTTP
                			// status. A 404 becomes NetworkError; anything else becomes
                			// UnknownError with the raw text kept for diagnosis.
                			if (errorResult == null) {
                				var httpResponse = ex.Response as HttpWebResponse;
                				if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) errorResult = new SocialMediaResultV3 { ResultCode = EnumResultCode.NetworkError };
                				else errorResult = new SocialMediaResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
                			}
                		} else {
                			// With no response at all, as with a timeout or DNS failure, the
                			// result is reported as NetworkError and ex.Status tells the two apart.
                			errorResult = new SocialMediaResultV3 { ResultCode = EnumResultCode.NetworkError };
                		}
                		// ex.Status is carried into the exception, so callers can tell a
                		// ProtocolError (an HTTP error status) apart from a connection-level
                		// status such as a timeout.
                		throw new APIException<SocialMediaResultV3>(errorResult, ex.Status);
                	} catch (APIException) {
                	    throw;
                	} catch(Exception) {
                    	// Unlike the byte branch, this last resort keeps ex.Status, and it puts
                    	// any text read so far into DebugInfo.
                    	throw new APIException< SocialMediaResultV3 >(new SocialMediaResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
                	}
				}
				catch (Exception) 
				{
					try {
						// data holds whatever GetAsync returned, or the empty string if GetAsync
						// threw first. If Deserialize gives null for that text, reading
						// result.ResultCode above throws NullReferenceException and control
						// arrives here. The re-parse then yields the same null, so the
						// APIException carries a null result.
						var deserializedObject = SerializationHelper.Deserialize<SocialMediaResultV3>(data, dataFormat);
						throw new APIException< SocialMediaResultV3 >(deserializedObject, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						// This fallback throws APIException<ErrorResultV3>, not
						// APIException<SocialMediaResultV3>. Generic class instantiations are
						// unrelated types, so a caller that catches only the latter misses this
						// one.
						throw new APIException< ErrorResultV3 >(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = data }, WebExceptionStatus.Success);
					}
				}
				// This is reached only when the parsed ResultCode is Success.
				return result;
			}
		}
		
        /// <summary>
        /// Builds exactly the query AttachFacebook sends, including the same default-parameter
        /// step, and returns the address for Social/AttachFacebook. No request is made and no
        /// response is parsed.
        /// </summary>
        public string GetUrlForAttachFacebook(FacebookAttachRequest req = null)
        {
              var query = new Query();
              if(req != null)
              {
                query["facebooktoken"] = format(req.FacebookToken);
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              // The defaults are computed here as in the sending method, but only the path and the
              // query are passed to GetUrl below.
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
            // The returned URL is whatever GetUrl builds from the path and query. A null req gives
            // a URL whose query holds only what the api adds, if anything.
            return api.GetUrl("Social/AttachFacebook", query);
		}
		
        /// <summary>
        /// Follows the same flow as AttachFacebook, with a Twitter access token and token secret
        /// instead of the Facebook token. It returns SocialMediaResultV3 through the same byte or
        /// text handling.
        /// </summary>
        public async Task<SocialMediaResultV3> AttachTwitter(TwitterAttachRequest req = null)
        {
          
              var query = new Query();
              if(req != null)
              {
                // Both Twitter credentials are sent as query keys ahead of the shared
                // personalization keys. GetUrlForAttachTwitter sets the same two keys, so they
                // also appear in the URL it returns.
                query["twitteraccesstoken"] = format(req.TwitterAccessToken);
                query["twitteraccesstokensecret"] = format(req.TwitterAccessTokenSecret);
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              // As in every method here, format and compression come from this call's result. A
              // request Format that the defaults override or drop has no effect on the branch
              // chosen.
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
			// The header values are derived as in AttachFacebook. With compression off and a
			// non-Binary format, Content-Encoding is UTF-8.
			var contentHeaders = new Dictionary<string, string>
			{
				{ "Content-Type", dataFormat.ConvertToContentType() },
				{ "Content-Encoding", useCompression ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" }
			}; 
			
			// compressed=true sends even a text format down this byte path. The same flag then
			// drives decompression inside DeserializeStream.
			if(dataFormat == DataFormat.Binary || useCompression)
			{
				// This is null until GetDataAsync returns, so a failure before that ends in
				// UnknownError through the general catch.
				var __data = (byte[])null;
				SocialMediaResultV3 binaryResult;
				try
				{
					__data = await api.GetDataAsync("Social/AttachTwitter", query);
					// The returned result is not checked for a Success ResultCode on this path.
					binaryResult = SerializationHelper.DeserializeStream<SocialMediaResultV3>(new MemoryStream(__data), dataFormat, useCompression);
				}
				catch (WebException ex) 
				{
					byte[] data = null;
					try {
						SocialMediaResultV3 errorResult = null;
						if (ex.Response != null) {
							// The error body is read to the end as bytes. StreamHelper.ReadToEnd
							// is passed false as its second argument.
							data = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<SocialMediaResultV3>(new MemoryStream(data), dataFormat, useCompression);
						}
						// A missing response gives a null result here, with ex.Status kept.
						throw new APIException<SocialMediaResultV3>(errorResult, ex.Status);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						// A failed read or parse of the error body reports UnknownError with
						// status Success.
						throw new APIException<SocialMediaResultV3>(new SocialMediaResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception) 
				{
					try {
					// If the failure came before GetDataAsync returned, __data is null and new
					// MemoryStream(null) throws. The inner catch then turns that into
					// UnknownError.
					var errorResult = SerializationHelper.DeserializeStream<SocialMediaResultV3>(new MemoryStream(__data), dataFormat, useCompression);
						throw new APIException<SocialMediaResultV3>(errorResult, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						throw new APIException<SocialMediaResultV3>(new SocialMediaResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				return binaryResult;
			}
			else 
			{ // must be text of some sort.
				// The empty starting value means a GetAsync failure that is not a WebException is
				// re-parsed from an empty string in the general catch.
				string data = string.Empty;
				SocialMediaResultV3 result;
				try
				{
					// Same relative path as GetUrlForAttachTwitter, so the URL that method returns
					// names this exact call.
					data = await api.GetAsync("Social/AttachTwitter", query, null, null);
					result = SerializationHelper.Deserialize<SocialMediaResultV3>(data, dataFormat);
					// A non-Success result is raised as APIException and then re-parsed by the
					// general catch, so the caller still receives the server's own result object.
					if (result.ResultCode != EnumResultCode.Success) {
						var deserializedObject = SerializationHelper.Deserialize<SocialMediaResultV3>(data, dataFormat);
						throw new APIException<SocialMediaResultV3>(deserializedObject, WebExceptionStatus.Success);
					}
				}
                catch (WebException ex) 
                {
                	string responseText = null;
                	try {
                		SocialMediaResultV3 errorResult = null;
                		if (ex.Response != null) {
                			// This is the same ordinal check for the exact text "gzip" as in
                			// AttachFacebook.
                			var isGZip = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                			using (var responseStream = ex.Response.GetResponseStream())
                			using (var stream = isGZip ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                			using (var reader = new StreamReader(stream, Encoding.UTF8))
                			{
                				responseText = reader.ReadToEnd();
                			}
                			// The text is parsed in the format chosen for the request, on the
                			// assumption that the error body uses that same format.
                			errorResult = SerializationHelper.Deserialize<SocialMediaResultV3>(responseText, dataFormat);
                			// A null parse maps 404 to NetworkError and anything else to
                			// UnknownError with the body text.
                			if (errorResult == null) {
                				var httpResponse = ex.Response as HttpWebResponse;
                				if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) errorResult = new SocialMediaResultV3 { ResultCode = EnumResultCode.NetworkError };
                				else errorResult = new SocialMediaResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
                			}
                		} else {
                			// No response object, such as after a name-resolution failure or a
                			// timeout, yields a NetworkError result. ex.Status says which failure
                			// it was.
                			errorResult = new SocialMediaResultV3 { ResultCode = EnumResultCode.NetworkError };
                		}
                		throw new APIException<SocialMediaResultV3>(errorResult, ex.Status);
                	} catch (APIException) {
                	    throw;
                	} catch(Exception) {
                    	// The catch(APIException) clause above keeps the deliberate throw from
                    	// landing here. Only unexpected failures during reading or parsing reach
                    	// this UnknownError.
                    	throw new APIException< SocialMediaResultV3 >(new SocialMediaResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
                	}
				}
				catch (Exception) 
				{
					try {
						// If re-parsing the text succeeds, the caller receives the server's own
						// result object with status Success.
						var deserializedObject = SerializationHelper.Deserialize<SocialMediaResultV3>(data, dataFormat);
						throw new APIException< SocialMediaResultV3 >(deserializedObject, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						// This is thrown as APIException<ErrorResultV3>, with the raw text in
						// DebugInfo, when even the re-parse fails.
						throw new APIException< ErrorResultV3 >(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = data }, WebExceptionStatus.Success);
					}
				}
				return result;
			}
		}
		
        /// <summary>
        /// Builds the AttachTwitter query and returns its URL without sending it. The URL's query
        /// string carries both Twitter credential values.
        /// </summary>
        public string GetUrlForAttachTwitter(TwitterAttachRequest req = null)
        {
              var query = new Query();
              if(req != null)
              {
                query["twitteraccesstoken"] = format(req.TwitterAccessToken);
                query["twitteraccesstokensecret"] = format(req.TwitterAccessTokenSecret);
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    // The parse has no effect on the result: only the path and the query reach
				    // GetUrl below.
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
            // Same path string as AttachTwitter, so the two stay aligned only while both literals
            // match.
            return api.GetUrl("Social/AttachTwitter", query);
		}
		
        /// <summary>
        /// Sends the shared personalization keys to Social/AttachTwitterOAuth and completes when
        /// GetAsync does. The response body is discarded and nothing is deserialized.
        /// </summary>
        public async Task AttachTwitterOAuth(PersonalizedRequest req = null)
        {
          
              // A null req leaves this query empty, so only whatever AppendDefaultParameters
              // contributes is involved.
              var query = new Query();
              if(req != null)
              {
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    // As elsewhere, an unparseable format leaves the default, though neither value
				    // changes how the request below is sent.
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
			// No try block wraps this call. Any exception from GetAsync, a WebException included,
			// reaches the caller as it is, not translated into an APIException.
			await api.GetAsync("Social/AttachTwitterOAuth", query, null, null);
		}
		
        /// <summary>
        /// Returns the URL for the same call AttachTwitterOAuth makes, built from the same
        /// personalization keys.
        /// </summary>
        public string GetUrlForAttachTwitterOAuth(PersonalizedRequest req = null)
        {
              var query = new Query();
              if(req != null)
              {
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
            // Only the path and query determine the result; the format and compression values read
            // above are not passed on.
            return api.GetUrl("Social/AttachTwitterOAuth", query);
		}
		
        /// <summary>
        /// Sends only the shared personalization keys, with no social-network credential, to
        /// Social/DetachFacebook. It returns BaseResultV3 through the same byte or text handling as
        /// the attach methods.
        /// </summary>
        public async Task<BaseResultV3> DetachFacebook(PersonalizedRequest req = null)
        {
          
              var query = new Query();
              if(req != null)
              {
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              // The branch below depends only on the "format" and "compressed" entries of this
              // returned dictionary.
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
			var contentHeaders = new Dictionary<string, string>
			{
				{ "Content-Type", dataFormat.ConvertToContentType() },
				{ "Content-Encoding", useCompression ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" }
			}; 
			
			// Binary format or compression takes the byte path. Every other combination reads a
			// string.
			if(dataFormat == DataFormat.Binary || useCompression)
			{
				// This stays null if the request throws, and the general catch then reports
				// UnknownError.
				var __data = (byte[])null;
				BaseResultV3 binaryResult;
				try
				{
					__data = await api.GetDataAsync("Social/DetachFacebook", query);
					// On this path a BaseResultV3 with any ResultCode is returned as it is. Only
					// the text path raises failure codes as exceptions.
					binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(__data), dataFormat, useCompression);
				}
				catch (WebException ex) 
				{
					byte[] data = null;
					try {
						BaseResultV3 errorResult = null;
						if (ex.Response != null) {
							// The error body is read as bytes, whatever header the response
							// carries. Decompression, if any, follows useCompression inside
							// DeserializeStream.
							data = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, useCompression);
						}
						throw new APIException<BaseResultV3>(errorResult, ex.Status);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						// Reading or parsing errors here give UnknownError with status Success,
						// and the original ex.Status is lost.
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception) 
				{
					try {
					// This is the second parse of the same bytes. When __data is still null,
					// constructing the MemoryStream throws and the result becomes UnknownError.
					var errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(__data), dataFormat, useCompression);
						throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				return binaryResult;
			}
			else 
			{ // must be text of some sort.
				// Starting from the empty string guarantees the general catch below never passes
				// null to Deserialize.
				string data = string.Empty;
				BaseResultV3 result;
				try
				{
					data = await api.GetAsync("Social/DetachFacebook", query, null, null);
					// The result is parsed once here and, for a failure code, a second time below.
					// Both parses read the same string, so they yield matching objects.
					result = SerializationHelper.Deserialize<BaseResultV3>(data, dataFormat);
					// Failure codes are raised as exceptions, so a returned result always has
					// ResultCode Success.
					if (result.ResultCode != EnumResultCode.Success) {
						var deserializedObject = SerializationHelper.Deserialize<BaseResultV3>(data, dataFormat);
						throw new APIException<BaseResultV3>(deserializedObject, WebExceptionStatus.Success);
					}
				}
                catch (WebException ex) 
                {
                	string responseText = null;
                	try {
                		BaseResultV3 errorResult = null;
                		if (ex.Response != null) {
                			// The body is decompressed only for an exact "gzip" Content-Encoding
                			// header.
                			var isGZip = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                			using (var responseStream = ex.Response.GetResponseStream())
                			using (var stream = isGZip ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                			using (var reader = new StreamReader(stream, Encoding.UTF8))
                			{
                				responseText = reader.ReadToEnd();
                			}
                			// A body that parses into a result is passed through unchanged,
                			// whatever the HTTP status.
                			errorResult = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
                			// A 404 with no parseable body becomes NetworkError; other statuses become
                			// UnknownError with the raw text.
                			if (errorResult == null) {
                				var httpResponse = ex.Response as HttpWebResponse;
                				if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                				else errorResult = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
                			}
                		} else {
                			errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                		}
                		// The APIException keeps the original ex.Status, for example ProtocolError
                		// when the server answered with an error status.
                		throw new APIException<BaseResultV3>(errorResult, ex.Status);
                	} catch (APIException) {
                	    throw;
                	} catch(Exception) {
                    	// This is reached only if something other than the deliberate APIException
                    	// failed while reading or parsing.
                    	throw new APIException< BaseResultV3 >(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
                	}
				}
				catch (Exception) 
				{
					try {
						// This re-parse is what delivers the server's failure result to the caller
						// when the code above threw for a non-Success ResultCode.
						var deserializedObject = SerializationHelper.Deserialize<BaseResultV3>(data, dataFormat);
						throw new APIException< BaseResultV3 >(deserializedObject, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						// The fallback type here is APIException<ErrorResultV3>, which differs
						// from the APIException<BaseResultV3> thrown elsewhere in this method.
						throw new APIException< ErrorResultV3 >(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = data }, WebExceptionStatus.Success);
					}
				}
				return result;
			}
		}
		
        /// <summary>
        /// Returns the Social/DetachFacebook URL for the same personalization keys DetachFacebook
        /// sends. Nothing is sent.
        /// </summary>
        public string GetUrlForDetachFacebook(PersonalizedRequest req = null)
        {
              var query = new Query();
              if(req != null)
              {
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
            // Only the path and the query shape the returned string.
            return api.GetUrl("Social/DetachFacebook", query);
		}
		
        /// <summary>
        /// Same as DetachFacebook, but for Social/DetachTwitter. It sends only the shared
        /// personalization keys and returns BaseResultV3.
        /// </summary>
        public async Task<BaseResultV3> DetachTwitter(PersonalizedRequest req = null)
        {
          
              var query = new Query();
              if(req != null)
              {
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              // The format and compression lookups below read this returned dictionary, not the
              // query built from req.
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
			var contentHeaders = new Dictionary<string, string>
			{
				{ "Content-Type", dataFormat.ConvertToContentType() },
				{ "Content-Encoding", useCompression ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" }
			}; 
			
			// compressed=true with any format, or format=Binary, selects the byte path.
			if(dataFormat == DataFormat.Binary || useCompression)
			{
				// This stays null until GetDataAsync returns. A failure before then that is not a
				// WebException reaches the general catch with no bytes, and ends in UnknownError.
				var __data = (byte[])null;
				BaseResultV3 binaryResult;
				try
				{
					__data = await api.GetDataAsync("Social/DetachTwitter", query);
					// Parsing uses the same dataFormat and useCompression that chose this branch.
					// The result is returned without a ResultCode check.
					binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(__data), dataFormat, useCompression);
				}
				catch (WebException ex) 
				{
					byte[] data = null;
					try {
						BaseResultV3 errorResult = null;
						if (ex.Response != null) {
							// The error body's bytes are decoded by the same deserializer settings
							// as a success body.
							data = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, useCompression);
						}
						// With no response, errorResult is still null, so this throws an
						// APIException with a null result.
						throw new APIException<BaseResultV3>(errorResult, ex.Status);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception) 
				{
					try {
					// Re-parses the success body after an unexpected failure. Any exception from
					// this second attempt becomes UnknownError.
					var errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(__data), dataFormat, useCompression);
						throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				return binaryResult;
			}
			else 
			{ // must be text of some sort.
				string data = string.Empty;
				BaseResultV3 result;
				try
				{
					// The body text is kept in data so the catch blocks can re-parse it or place
					// it in DebugInfo.
					data = await api.GetAsync("Social/DetachTwitter", query, null, null);
					result = SerializationHelper.Deserialize<BaseResultV3>(data, dataFormat);
					// A non-Success code becomes an exception, and the general catch re-parses the
					// text to rethrow it.
					if (result.ResultCode != EnumResultCode.Success) {
						var deserializedObject = SerializationHelper.Deserialize<BaseResultV3>(data, dataFormat);
						throw new APIException<BaseResultV3>(deserializedObject, WebExceptionStatus.Success);
					}
				}
                catch (WebException ex) 
                {
                	string responseText = null;
                	try {
                		BaseResultV3 errorResult = null;
                		if (ex.Response != null) {
                			// A case-sensitive comparison with "gzip" decides whether the error
                			// body is decompressed.
                			var isGZip = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                			using (var responseStream = ex.Response.GetResponseStream())
                			using (var stream = isGZip ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                			using (var reader = new StreamReader(stream, Encoding.UTF8))
                			{
                				responseText = reader.ReadToEnd();
                			}
                			// A body that does not parse into a result gives null and falls into
                			// the status mapping below.
                			errorResult = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
                			// An empty error body is told apart only by HTTP status: 404 becomes
                			// NetworkError, anything else UnknownError.
                			if (errorResult == null) {
                				var httpResponse = ex.Response as HttpWebResponse;
                				if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                				else errorResult = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
                			}
                		} else {
                			// With no HTTP response at all the caller gets NetworkError, and
                			// ex.Status gives the transport status.
                			errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                		}
                		throw new APIException<BaseResultV3>(errorResult, ex.Status);
                	} catch (APIException) {
                	    throw;
                	} catch(Exception) {
                    	// This last resort records the text read, which may still be null, and
                    	// keeps ex.Status.
                    	throw new APIException< BaseResultV3 >(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
                	}
				}
				catch (Exception) 
				{
					try {
						// The server's non-Success result arrives here through the deliberate
						// throw above and is re-parsed from data.
						var deserializedObject = SerializationHelper.Deserialize<BaseResultV3>(data, dataFormat);
						throw new APIException< BaseResultV3 >(deserializedObject, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						// If the text cannot be parsed at all, the raw string goes into DebugInfo
						// of an ErrorResultV3.
						throw new APIException< ErrorResultV3 >(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = data }, WebExceptionStatus.Success);
					}
				}
				return result;
			}
		}
		
        /// <summary>
        /// Builds the DetachTwitter query and returns its URL without making a request.
        /// </summary>
        public string GetUrlForDetachTwitter(PersonalizedRequest req = null)
        {
              var query = new Query();
              if(req != null)
              {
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
            // Same path literal as DetachTwitter.
            return api.GetUrl("Social/DetachTwitter", query);
		}
		
        /// <summary>
        /// Sends the shared personalization keys to Social/FindFriends and returns a ListResultV3
        /// of UserV3, using the same byte or text handling and exception translation as the other
        /// result-returning methods.
        /// </summary>
        public async Task<ListResultV3<UserV3>> FindFriends(PersonalizedRequest req = null)
        {
          
              var query = new Query();
              if(req != null)
              {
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              // As in the other methods, this result decides the branch taken, so a format set on
              // req matters only if it appears in the returned dictionary.
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
			var contentHeaders = new Dictionary<string, string>
			{
				{ "Content-Type", dataFormat.ConvertToContentType() },
				{ "Content-Encoding", useCompression ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" }
			}; 
			
			// The byte path is used for Binary or compressed responses; otherwise the list is
			// parsed from text.
			if(dataFormat == DataFormat.Binary || useCompression)
			{
				// This is null until the bytes arrive, so an early failure ends in
				// UnknownError.
				var __data = (byte[])null;
				ListResultV3<UserV3> binaryResult;
				try
				{
					__data = await api.GetDataAsync("Social/FindFriends", query);
					// The whole list is deserialized in one step from the byte stream. A
					// non-Success code is returned as it is on this path.
					binaryResult = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(__data), dataFormat, useCompression);
				}
				catch (WebException ex) 
				{
					byte[] data = null;
					try {
						ListResultV3<UserV3> errorResult = null;
						if (ex.Response != null) {
							// The error body's bytes go to the same list deserializer. A failure
							// there gives an UnknownError list result with status Success.
							data = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(data), dataFormat, useCompression);
						}
						throw new APIException<ListResultV3<UserV3>>(errorResult, ex.Status);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						// The UnknownError result created here has no DebugInfo, unlike the text
						// branch's fallback.
						throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3> { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception) 
				{
					try {
					// If __data is still null because the request failed early, this throws and
					// ends in UnknownError.
					var errorResult = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(__data), dataFormat, useCompression);
						throw new APIException<ListResultV3<UserV3>>(errorResult, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3> { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				return binaryResult;
			}
			else 
			{ // must be text of some sort.
				string data = string.Empty;
				ListResultV3<UserV3> result;
				try
				{
					// GetAsync returns the whole list as a single string before parsing starts.
					data = await api.GetAsync("Social/FindFriends", query, null, null);
					result = SerializationHelper.Deserialize<ListResultV3<UserV3>>(data, dataFormat);
					// Only a Success result is returned, so an empty list means no matches rather
					// than an error.
					if (result.ResultCode != EnumResultCode.Success) {
						var deserializedObject = SerializationHelper.Deserialize<ListResultV3<UserV3>>(data, dataFormat);
						throw new APIException<ListResultV3<UserV3>>(deserializedObject, WebExceptionStatus.Success);
					}
				}
                catch (WebException ex) 
                {
                	string responseText = null;
                	try {
                		ListResultV3<UserV3> errorResult = null;
                		if (ex.Response != null) {
                			// The ordinal check for the exact "gzip" header value matches the
                			// other text branches.
                			var isGZip = ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
                			using (var responseStream = ex.Response.GetResponseStream())
                			using (var stream = isGZip ? (Stream)new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
                			using (var reader = new StreamReader(stream, Encoding.UTF8))
                			{
                				responseText = reader.ReadToEnd();
                			}
                			// The error text is parsed into the list result type, so a server
                			// error body is expected in that shape.
                			errorResult = SerializationHelper.Deserialize<ListResultV3<UserV3>>(responseText, dataFormat);
                			// An unparseable body maps 404 to NetworkError and anything else to
                			// UnknownError with the raw text.
                			if (errorResult == null) {
                				var httpResponse = ex.Response as HttpWebResponse;
                				if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) errorResult = new ListResultV3<UserV3> { ResultCode = EnumResultCode.NetworkError };
                				else errorResult = new ListResultV3<UserV3> { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
                			}
                		} else {
                			// A missing response is mapped to NetworkError, and ex.Status is kept
                			// on the exception below.
                			errorResult = new ListResultV3<UserV3> { ResultCode = EnumResultCode.NetworkError };
                		}
                		throw new APIException<ListResultV3<UserV3>>(errorResult, ex.Status);
                	} catch (APIException) {
                	    throw;
                	} catch(Exception) {
                    	// This ListResultV3 fallback keeps ex.Status and the text read, which may
                    	// be null.
                    	throw new APIException< ListResultV3<UserV3> >(new ListResultV3<UserV3> { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
                	}
				}
				catch (Exception) 
				{
					try {
						// On this re-parse the caller receives the server's own failure result,
						// including whatever list content it carried.
						var deserializedObject = SerializationHelper.Deserialize<ListResultV3<UserV3>>(data, dataFormat);
						throw new APIException< ListResultV3<UserV3> >(deserializedObject, WebExceptionStatus.Success);
					} catch(APIException) {
						throw;
					} catch(Exception) {
						// If even the re-parse fails, the thrown type changes to
						// APIException<ErrorResultV3>, with the raw text in DebugInfo.
						throw new APIException< ErrorResultV3 >(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = data }, WebExceptionStatus.Success);
					}
				}
				return result;
			}
		}
		
        /// <summary>
        /// Returns the Social/FindFriends URL for the same keys FindFriends sends. No request is
        /// made.
        /// </summary>
        public string GetUrlForFindFriends(PersonalizedRequest req = null)
        {
              var query = new Query();
              if(req != null)
              {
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
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
            // The path and query alone decide the returned string.
            return api.GetUrl("Social/FindFriends", query);
		}
		
        /// <summary>
        /// Sends a single state value to Social/TwitterOAuthCallback, with no personalization keys.
        /// Like AttachTwitterOAuth, it awaits GetAsync, discards the body and translates no
        /// exceptions.
        /// </summary>
        public async Task TwitterOAuthCallback(string state = null)
        {
          
              var query = new Query();
              // A null state adds no key, so the query holds only what AppendDefaultParameters may
              // contribute.
              if(state != null)
              {
                query["state"] = format(state);
              }
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
			// Errors from GetAsync reach the caller unchanged, because this method has no try
			// block or result parsing.
			await api.GetAsync("Social/TwitterOAuthCallback", query, null, null);
		}
		
        /// <summary>
        /// Returns the Social/TwitterOAuthCallback URL with the optional state key. Nothing is
        /// sent.
        /// </summary>
        public string GetUrlForTwitterOAuthCallback(string state = null)
        {
              var query = new Query();
              if(state != null)
              {
                query["state"] = format(state);
              }
			DataFormat dataFormat = default(DataFormat);
			var useCompression = false;
              string value;
              var defaultParams = api.AppendDefaultParameters(query);
              if(defaultParams.TryGetValue("format", out value))
              {
			    try
			    {
				    dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
			    }
			    catch (ArgumentException) {}
              }
              
              if(defaultParams.TryGetValue("compressed", out value))
              {
                  var compressedVar = false;
                  if (bool.TryParse(value, out compressedVar))
                  {
                      useCompression = compressedVar;
                  }
              }
            // With a null state the URL carries no state parameter from this method.
            return api.GetUrl("Social/TwitterOAuthCallback", query);
		}
	}
}
#pragma warning restore 1591
