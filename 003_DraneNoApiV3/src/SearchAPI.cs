/*
 * Wraps six search endpoints as async calls that return typed results, each paired with a
 * GetUrlFor method that builds the same query and returns a URL instead of sending a request. Each
 * call copies request fields into a Query and passes it to api.AppendDefaultParameters. The
 * "format" and "compressed" values of the merged dictionary then choose between a text path (a
 * string response parsed with Deserialize) and a byte path (GetDataAsync parsed with
 * SerializationHelper.DeserializeStream). The two social user searches POST the serialized request
 * on the text path, and the other searches use GET. Failures reach the caller as APIException: an
 * HTTP error body is read and parsed into the result type, and anything that cannot be parsed
 * becomes an UnknownError result.
 */
using System;
using System.Net;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Raldavan.Common.REST;
using Raldavan.Common;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
	/// <summary>
	/// Declares no fields of its own. Every method builds a fresh Query and keeps format,
	/// compression and response data in locals, so calls share nothing inside this class beyond
	/// api.
	/// </summary>
	public class SearchAPI:DraneNoAPIV3Base
	{
		/// <summary>
		/// The api object goes straight to the base class. The methods below reach it as api for
		/// AppendDefaultParameters, GetAsync, GetDataAsync, PostAsync and GetUrl.
		/// </summary>
		public SearchAPI(IApi api)
			: base(api)
		{
			
		}
		
		#region Public API Functions
		
		/// <summary>
        /// Search application elements in AppStore
        /// </summary>
 		public async Task<ListResultV3<AppStoreApp>> AppStoreSearch(AppStoreSearchRequest req = null)
		{
			// When req is null no request fields are written, so format and compression come only
			// from whatever AppendDefaultParameters supplies.
			Query query = new Query();
			if (req != null)
			{
				//Process request data to parameters
				query["keyword"] = format(req.Keyword);
				query["pagesize"] = format(req.PageSize);
				query["pageindex"] = format(req.PageIndex);
				query["token"] = format(req.Token);
				query["uniqueid"] = format(req.UniqueId);
				query["countrycode"] = format(req.CountryCode);
				query["osversion"] = format(req.OsVersion);
				query["clientversion"] = format(req.ClientVersion);
				query["currentuiculture"] = format(req.CurrentUICulture);
				query["currentculture"] = format(req.CurrentCulture);
				query["schemaversion"] = format(req.SchemaVersion);
				// The value written under "format" is read back from the merged dictionary below,
				// so the format the server is asked for is also the one used to parse its reply.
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
			// These defaults apply whenever the merged parameters lack a usable format or
			// compressed value: XML text, not compressed.
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			// The returned dictionary is consulted only to pick the format and compression. The
			// network calls below receive query itself.
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			// With no "format" key at all, no parse is attempted and dataFormat stays Xml.
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					// Parsing ignores case, so "binary" and "Binary" both select
					// DataFormat.Binary. A value that does not parse throws ArgumentException,
					// which is swallowed, and DataFormat.Xml stays in use.
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			// bool.TryParse accepts "true" or "False" in any letter case. A value such as "1" or
			// "yes" fails to parse and leaves isCompressed false.
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}
						
			// Content-Encoding by case: compressed gives "gzip" whatever the format; uncompressed
			// Binary gives "binary"; uncompressed Xml or any other format gives "UTF-8".
			// Content-Type comes from the format's ConvertToContentType extension.
			var headerFields = new Dictionary<string, string>
			{
				{"Content-Type", dataFormat.ConvertToContentType()},
				{"Content-Encoding", isCompressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"}
			};			
			

			// Only uncompressed non-binary replies are read as a string. For example, format Xml
			// with compressed "true" takes the byte path below, and so does Binary with compressed
			// "false".
			if (dataFormat != DataFormat.Binary && !isCompressed)
			{
				/* text data */
				string responseStr = string.Empty;									
				// A success returns the parsed result. A WebException is turned into an
				// APIException by the first handler. Any other exception, including the
				// APIException thrown below for a non-success code, lands in the general handler,
				// which parses responseStr again and throws a new APIException.
				try
				{
					// responseStr keeps its empty starting value until this await completes, so a
					// failure inside GetAsync leaves the general handler parsing an empty string.
					responseStr=await api.GetAsync("Search/AppStoreSearch", query);
					var responseData = responseStr.Deserialize<ListResultV3<AppStoreApp>>(dataFormat);
					// If Deserialize returns null, reading ResultCode throws
					// NullReferenceException. That exception is also routed to the general handler
					// below.
					if (responseData.ResultCode != EnumResultCode.Success)
					{
						// The same responseStr is parsed a second time here rather than reusing
						// responseData, so both objects hold the same data.
						var result = responseStr.Deserialize<ListResultV3<AppStoreApp>>(dataFormat);
						// WebExceptionStatus.Success marks that the transport worked and only the
						// server's ResultCode reported a failure.
						throw new APIException<ListResultV3<AppStoreApp>>(result, WebExceptionStatus.Success);
					}
					else
					{
						return responseData;
					}
                }
				catch (WebException ex)
				{
					// content is declared outside the inner try so the fallback handler can still
					// attach whatever body was read, or null if reading failed first.
					string content = null;
					try
					{
						ListResultV3<AppStoreApp> result=null;
						// A WebException raised before any reply arrives carries no Response. The
						// else branch reports that case as NetworkError.
						if (null != ex.Response)
						{
							bool isErrorGzip = false;
							// The comparison is exact and case-sensitive. Only a header value of
							// "gzip" turns on decompression, and values such as "GZIP" or "gzip,
							// deflate" are read as plain text.
							if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
                                isErrorGzip = true;
							}
							// Disposing the reader closes the GZipStream, which closes the
							// response stream. When the body is not compressed, bodyStream is the
							// same object as stream and is disposed twice.
							using (Stream stream = ex.Response.GetResponseStream())
							using (Stream bodyStream = isErrorGzip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
							using (StreamReader sr = new StreamReader(bodyStream, Encoding.UTF8))
							{
								content = sr.ReadToEnd();
							}


							// The error body is parsed in the format the request asked for. If
							// Deserialize throws instead of returning null, the catch (Exception
							// tx) below still yields UnknownError carrying content.
							result = content.Deserialize<ListResultV3<AppStoreApp>>(dataFormat);

							// When the error body does not deserialize to a result, a 404 maps to
							// NotFound. Any other status maps to UnknownError, with the raw body
							// kept in DebugInfo for diagnosis.
							if (result == null)
							{
								// The as-cast gives null for a response that is not an
								// HttpWebResponse, and that case falls to the UnknownError branch.
								var resp = ex.Response as HttpWebResponse;
								if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
								{
									// A 404 whose body cannot be parsed is reported with
									// ResultCode NetworkError and no DebugInfo.
									result = new ListResultV3<AppStoreApp>() { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									result = new ListResultV3<AppStoreApp>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content };
								}
							}
						}
						else
						{
							// With no response there is no body to read, so content stays null and
							// only the result code is set.
							result = new ListResultV3<AppStoreApp>() {ResultCode = EnumResultCode.NetworkError};
						}
						// ex.Status is passed on so callers can tell a transport failure, such as
						// ProtocolError for an HTTP error status, from the Success status used for
						// errors the server reports in its body.
						throw new APIException<ListResultV3<AppStoreApp>>(result, ex.Status);
					}
					catch (APIException rex)
					{
						// Lets the APIException thrown just above leave unchanged. Without this
						// handler the catch-all below would replace it with an UnknownError and
						// lose the parsed result.
						throw;
					}
					catch (Exception tx)
					{
						// Any failure while reading or parsing the error body ends here, for
						// example invalid gzip data. The transport status from ex is kept.
						throw new APIException<ListResultV3<AppStoreApp>>(new ListResultV3<AppStoreApp>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content }, ex.Status);
					}
				}
				catch (Exception econv)
				{
					// Parsing responseStr again gives callers the server's own result when the
					// body is readable, even though the first attempt ended in an exception.
					try
					{
						// When the try block failed on a non-success ResultCode, this parse
						// succeeds and its data is thrown with status Success. For an empty or
						// malformed responseStr the parse fails and control drops to the last
						// handler.
						var data=responseStr.Deserialize<ListResultV3<AppStoreApp>>(dataFormat);
						throw new APIException<ListResultV3<AppStoreApp>>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						// The APIException thrown one line up passes through here untouched.
						// Otherwise the next handler would replace it with an ErrorResultV3.
						throw;
					}
					catch (Exception tx)
					{
						// This fallback is typed APIException<ErrorResultV3>, not the method's
						// result type, so a caller that catches only
						// APIException<ListResultV3<AppStoreApp>> will not match it. The raw text
						// is kept in DebugInfo.
						throw new APIException<ErrorResultV3>(new ErrorResultV3() {ResultCode = EnumResultCode.UnknownError, DebugInfo=responseStr }, WebExceptionStatus.Success);
					}
				}
			}
			else
			{
				/* data bundle */		
				byte[] response = null;
				// Same three-way handling as the text path, but on raw bytes, so both gzip and
				// binary payloads go through SerializationHelper.
				try
				{
					// isCompressed is passed along with dataFormat so the helper reads the bytes
					// in the same shape the request asked for.
					response = await api.GetDataAsync("Search/AppStoreSearch", query);
					var binaryResult = SerializationHelper.DeserializeStream<ListResultV3<AppStoreApp>>(new MemoryStream(response), dataFormat, isCompressed);
					// A non-success code thrown here is caught by the general handler below, which
					// parses response again and rethrows with status Success.
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<ListResultV3<AppStoreApp>>(binaryResult, WebExceptionStatus.Success);
					return binaryResult;
                }
				catch (WebException ex)
				{		
					// errorResponse is declared outside the inner try, but the fallback below does
					// not attach it, so no raw bytes reach the caller.
					byte[] errorResponse = null;						
					try
					{
						ListResultV3<AppStoreApp> result = null;
						// Without a response, result stays null and the APIException carries null
						// data with the transport status. The text path instead substitutes a
						// NetworkError result in this case.
						if (ex.Response != null)
						{
							// The whole error body is buffered in memory first, then parsed with
							// the same format and compression as a normal reply.
							errorResponse = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							result = SerializationHelper.DeserializeStream<ListResultV3<AppStoreApp>>(new MemoryStream(errorResponse), dataFormat, isCompressed);
						}

						throw new APIException<ListResultV3<AppStoreApp>>(result, ex.Status);
					}
					catch (APIException rex)
					{
						// Keeps ex.Status on the exception thrown in the try above by letting it
						// escape this handler as it is.
						throw;
					}
					catch (Exception tx)
					{
						// Any failure to read or parse the binary error body becomes UnknownError
						// with WebExceptionStatus.Success, so the original transport status is not
						// passed on.
						throw new APIException<ListResultV3<AppStoreApp>>(new ListResultV3<AppStoreApp>() { ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}

				}
				catch (Exception econv)
				{	
					try
					{
						// When response is still null, the MemoryStream constructor throws
						// ArgumentNullException. That lands in the generic catch below and becomes
						// UnknownError.
						var data = SerializationHelper.DeserializeStream<ListResultV3<AppStoreApp>>(new MemoryStream(response), dataFormat, isCompressed);
						// Reaching this line means the reply bytes were parsed after some other
						// failure, typically the non-success check. The parsed data is thrown with
						// status Success.
						throw new APIException<ListResultV3<AppStoreApp>>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Only the result code is set here. Neither the bytes nor the original
						// exception are attached.
						throw new APIException<ListResultV3<AppStoreApp>>(new ListResultV3<AppStoreApp>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}
		}

		/// <summary>
		/// Builds the same query as AppStoreSearch, keys and order included, and returns the
		/// address api.GetUrl produces for it without sending a request.
		/// </summary>
		public string GetUrlForAppStoreSearch(AppStoreSearchRequest req = null)
		{
			Query query = new Query();
			// A null req yields a URL whose query holds no request fields.
			if (req != null)
			{
				//Process request data to parameters
				query["keyword"] = format(req.Keyword);
				query["pagesize"] = format(req.PageSize);
				query["pageindex"] = format(req.PageIndex);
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}					
			// The path must match the one AppStoreSearch passes to GetAsync and GetDataAsync, or
			// the URL would point at a different endpoint than the call.
			return api.GetUrl("Search/AppStoreSearch", query);
		}
		
		/// <summary>
        /// Search developers who wants to find partners with their project ideas
        /// </summary>
 		public async Task<SearchResultV3> Developers(SearchMoreRequest req = null)
		{
			// Search results here come back as SearchResultV3, not a paged list type. The request
			// type SearchMoreRequest is shared with More.
			Query query = new Query();
			if (req != null)
			{
				//Process request data to parameters
				query["keyword"] = format(req.Keyword);
				// "group" is the one key this method sends that AppStoreSearch does not. All other
				// keys match AppStoreSearch's list.
				query["group"] = format(req.Group);
				query["pagesize"] = format(req.PageSize);
				query["pageindex"] = format(req.PageIndex);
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			// As in AppStoreSearch, the merged dictionary only decides format and compression.
			// GetAsync and GetDataAsync below still receive query.
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			// Example: compressed "True" sets isCompressed and forces the byte path, whatever
			// format was chosen above.
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}
						
			// Built on every call, but on this GET endpoint neither branch below passes it to the
			// api.
			var headerFields = new Dictionary<string, string>
			{
				{"Content-Type", dataFormat.ConvertToContentType()},
				{"Content-Encoding", isCompressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"}
			};			
			

			// Example trace: format "xml" with no compressed key takes the text branch, and format
			// "binary" takes the data-bundle branch.
			if (dataFormat != DataFormat.Binary && !isCompressed)
			{
				/* text data */
				string responseStr = string.Empty;									
				try
				{
					// The endpoint path is the only difference between this call and the one in
					// More, because the query is built from the same request fields.
					responseStr=await api.GetAsync("Search/Developers", query);
					var responseData = responseStr.Deserialize<SearchResultV3>(dataFormat);
					// A non-success code is re-parsed, thrown, and then caught by the general
					// handler below, which parses again and rethrows. The caller receives the
					// server's data with status Success.
					if (responseData.ResultCode != EnumResultCode.Success)
					{
						var result = responseStr.Deserialize<SearchResultV3>(dataFormat);
						throw new APIException<SearchResultV3>(result, WebExceptionStatus.Success);
					}
					else
					{
						return responseData;
					}
                }
				catch (WebException ex)
				{
					string content = null;
					try
					{
						SearchResultV3 result=null;
						if (null != ex.Response)
						{
							bool isErrorGzip = false;
							// An exact string match: "gzip" decompresses, while any other value,
							// including a different letter case, is read as UTF-8 text.
							if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
                                isErrorGzip = true;
							}
							using (Stream stream = ex.Response.GetResponseStream())
							using (Stream bodyStream = isErrorGzip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
							using (StreamReader sr = new StreamReader(bodyStream, Encoding.UTF8))
							{
								content = sr.ReadToEnd();
							}


							// A body in some other format or an HTML error page may fail here. A
							// thrown exception goes to the catch-all handler, and a null result
							// goes to the status check below.
							result = content.Deserialize<SearchResultV3>(dataFormat);

							// A null result means the body could not be read as a SearchResultV3.
							// The HTTP status then decides between NotFound and UnknownError.
							if (result == null)
							{
								var resp = ex.Response as HttpWebResponse;
								if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
								{
									// A 404 gets ResultCode NetworkError without DebugInfo, while
									// every other unparseable status keeps the raw text in
									// DebugInfo.
									result = new SearchResultV3() { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									result = new SearchResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content };
								}
							}
						}
						else
						{
							// No reply at all, for example a connection that never completed, is
							// classed as NetworkError.
							result = new SearchResultV3() {ResultCode = EnumResultCode.NetworkError};
						}
						throw new APIException<SearchResultV3>(result, ex.Status);
					}
					catch (APIException rex)
					{
						// Rethrows the APIException built above, so its parsed result and
						// ex.Status survive.
						throw;
					}
					catch (Exception tx)
					{
						// The transport status is kept even though the body could not be used.
						// content may be null if the failure came before reading finished.
						throw new APIException<SearchResultV3>(new SearchResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content }, ex.Status);
					}
				}
				catch (Exception econv)
				{
					try
					{
						// For a body whose ResultCode was not Success this parse succeeds again,
						// and the data reaches the caller with status Success.
						var data=responseStr.Deserialize<SearchResultV3>(dataFormat);
						throw new APIException<SearchResultV3>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// The last resort uses ErrorResultV3 because responseStr could not be read
						// as a SearchResultV3. DebugInfo holds the text, possibly empty.
						throw new APIException<ErrorResultV3>(new ErrorResultV3() {ResultCode = EnumResultCode.UnknownError, DebugInfo=responseStr }, WebExceptionStatus.Success);
					}
				}
			}
			else
			{
				/* data bundle */		
				byte[] response = null;
				try
				{
					// The byte path uses GetDataAsync with the same query, so the server decides
					// the payload shape from the query's format entry.
					response = await api.GetDataAsync("Search/Developers", query);
					var binaryResult = SerializationHelper.DeserializeStream<SearchResultV3>(new MemoryStream(response), dataFormat, isCompressed);
					// A non-success code is thrown and caught by the general handler below, which
					// deserializes the same bytes again.
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<SearchResultV3>(binaryResult, WebExceptionStatus.Success);
					return binaryResult;
                }
				catch (WebException ex)
				{		
					byte[] errorResponse = null;						
					try
					{
						SearchResultV3 result = null;
						// With a null Response the exception is thrown with null data and
						// ex.Status.
						if (ex.Response != null)
						{
							// The error stream is read fully before parsing, so a failed read
							// lands in the catch-all handler as UnknownError.
							errorResponse = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							result = SerializationHelper.DeserializeStream<SearchResultV3>(new MemoryStream(errorResponse), dataFormat, isCompressed);
						}

						throw new APIException<SearchResultV3>(result, ex.Status);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Both read and parse failures end here with status Success, so the
						// transport status from ex is not passed on.
						throw new APIException<SearchResultV3>(new SearchResultV3() { ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}

				}
				catch (Exception econv)
				{	
					try
					{
						// If response is still null because GetDataAsync itself threw, the
						// MemoryStream constructor throws and the last handler reports
						// UnknownError.
						var data = SerializationHelper.DeserializeStream<SearchResultV3>(new MemoryStream(response), dataFormat, isCompressed);
						throw new APIException<SearchResultV3>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// No bytes or message are attached, only ResultCode UnknownError.
						throw new APIException<SearchResultV3>(new SearchResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}
		}

		/// <summary>
		/// Returns the URL for the Developers endpoint built from the same keys that Developers
		/// sends, including "group".
		/// </summary>
		public string GetUrlForDevelopers(SearchMoreRequest req = null)
		{
			Query query = new Query();
			if (req != null)
			{
				//Process request data to parameters
				query["keyword"] = format(req.Keyword);
				// Must stay in step with Developers so the URL and the call request the same
				// search.
				query["group"] = format(req.Group);
				query["pagesize"] = format(req.PageSize);
				query["pageindex"] = format(req.PageIndex);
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}					
			// Only the path differs from GetUrlForMore, since both build the query from
			// SearchMoreRequest the same way.
			return api.GetUrl("Search/Developers", query);
		}
		
		/// <summary>
        /// Step 2 : after Facebook authentication - user can search other users with FacebookActionHandler FacebookActionHandler
        /// </summary>
 		public  async Task<ListResultV3<UserV3>> FacebookUserSearch(FacebookUserSearchRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			// IDs are written as indexed keys. For example, two IDs produce facebookids[0] and
			// facebookids[1], and a null or empty list adds none.
			Query query = new Query();
			if(req != null && req.FacebookIds!=null)
			{
				for(int i = 0; i < req.FacebookIds.Count; ++i)
				{
					// Each ID goes through format before being stored, like every scalar field
					// below.
					query[string.Format("facebookids[{0}]", i)] = format(req.FacebookIds[i]);
				}
			}
			// This request type sends no keyword, paging, token or uniqueid keys. The IDs above
			// are the search input.
			if (req != null)
			{
				//Process request data to parameters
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			// The query with the indexed IDs feeds this merge, but on the text path below the
			// request is sent as a POST body rather than through the query.
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}
						
			// Inside the text branch below, isCompressed is false and dataFormat is not Binary, so
			// Content-Encoding there is always "UTF-8".
			var headerFields = new Dictionary<string, string>
			{
				{"Content-Type", dataFormat.ConvertToContentType()},
				{"Content-Encoding", isCompressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"}
			};
			

			// The branch decides the transport as well as the parsing: the text branch POSTs the
			// serialized request, and the other branch sends a GET with query.
			if (dataFormat != DataFormat.Binary && !isCompressed)
			{
				/* text data */
				string responseStr = string.Empty;						
				// Unlike the GET methods, this try contains no ResultCode check, so only transport
				// or parse failures reach the handlers.
				try
				{
					// ms receives the serialized request. Its position sits at the end after
					// writing, so ToArray copies the bytes into a fresh stream whose position
					// starts at zero.
					using(var ms = new MemoryStream())
					{
						// Here isCompressed is always false, so the body is written uncompressed
						// in the requested text format.
						SerializationHelper.SerializeToStream(ms, req, dataFormat, isCompressed);
						// query is not among PostAsync's arguments, so req reaches the server only
						// as the body. notifyAfterBytes, notification and chunkTimeout, by default
						// 0, null and 2000, are passed straight through.
						responseStr=await api.PostAsync("Search/FacebookUserSearch", null, null, null, headerFields, new MemoryStream(ms.ToArray()), notifyAfterBytes, notification, chunkTimeout);
						var responseData = responseStr.Deserialize<ListResultV3<UserV3>>(dataFormat);
						// The result is returned without checking ResultCode, so a non-success
						// result reaches the caller as a normal return value.
						return responseData;
					}
                }
				catch (WebException ex)
				{
					// Error handling from here on follows the GET searches, with
					// ListResultV3<UserV3> as the result type.
					string content = null;
					try
					{
						ListResultV3<UserV3> result=null;
						if (null != ex.Response)
						{
							bool isErrorGzip = false;
							// Only an exact "gzip" header turns on decompression of the error
							// body.
							if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
                                isErrorGzip = true;
							}
							using (Stream stream = ex.Response.GetResponseStream())
							using (Stream bodyStream = isErrorGzip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
							using (StreamReader sr = new StreamReader(bodyStream, Encoding.UTF8))
							{
								content = sr.ReadToEnd();
							}


							// A null result here leads to the status check, and an exception from
							// the parser leads to the catch-all below.
							result = content.Deserialize<ListResultV3<UserV3>>(dataFormat);

							if (result == null)
							{
								var resp = ex.Response as HttpWebResponse;
								if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
								{
									// A 404 with an unreadable body becomes NetworkError with no
									// DebugInfo.
									result = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									// Any other status keeps the raw body in DebugInfo.
									result = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content };
								}
							}
						}
						else
						{
							// No response means no body, so only NetworkError is reported.
							result = new ListResultV3<UserV3>() {ResultCode = EnumResultCode.NetworkError};
						}
						// The transport status from ex travels with the result.
						throw new APIException<ListResultV3<UserV3>>(result, ex.Status);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content }, ex.Status);
					}
				}
				catch (Exception econv)
				{
					// Reached for non-web failures such as a serialization error or an unparseable
					// reply. responseStr is empty if the POST itself failed.
					try
					{
						var data=responseStr.Deserialize<ListResultV3<UserV3>>(dataFormat);
						throw new APIException<ListResultV3<UserV3>>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// The fallback type is ErrorResultV3, not ListResultV3<UserV3>, so
						// handlers for the method's own exception type will not match it.
						throw new APIException<ErrorResultV3>(new ErrorResultV3() {ResultCode = EnumResultCode.UnknownError, DebugInfo=responseStr }, WebExceptionStatus.Success);
					}
				}
			}
			else
			{
				/* data bundle */	
				byte[] response = null;		
				// The data-bundle path handles compressed or binary formats.
				try
				{					
					// This path sends a GET to the same endpoint with query, which carries the
					// indexed IDs, instead of posting the serialized request.
					response = await api.GetDataAsync("Search/FacebookUserSearch", query);
					// The parsed result is returned directly, with no ResultCode check, just as on
					// the text path.
					return SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(response), dataFormat, isCompressed);
                }
				catch (WebException ex)
				{		
					byte[] errorResponse = null;						
					try
					{
						ListResultV3<UserV3> result = null;
						// With no response, result stays null and is thrown as such with
						// ex.Status.
						if (ex.Response != null)
						{
							// Reads the whole error stream before parsing it with the request's
							// format and compression.
							errorResponse = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							result = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(errorResponse), dataFormat, isCompressed);
						}

						throw new APIException<ListResultV3<UserV3>>(result, ex.Status);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Read or parse failures become UnknownError with status Success, and
						// ex.Status is dropped.
						throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}

				}
				catch (Exception econv)
				{	
					try
					{
						// Reached mainly when parsing the bytes above threw. Parsing again usually
						// fails the same way and drops to UnknownError, and a null response also
						// ends there.
						var data = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(response), dataFormat, isCompressed);
						throw new APIException<ListResultV3<UserV3>>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Only the result code is set.
						throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}
		}

		/// <summary>
		/// Builds the GET query with indexed facebookids keys and returns its URL. Nothing is
		/// serialized into a body here, unlike FacebookUserSearch's text path.
		/// </summary>
		public string GetUrlForFacebookUserSearch(FacebookUserSearchRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			Query query = new Query();
			if(req != null && req.FacebookIds!=null)
			{
				for(int i = 0; i < req.FacebookIds.Count; ++i)
				{
					// Uses the same index pattern as FacebookUserSearch, so the URL lists the IDs
					// as facebookids[0], facebookids[1] and so on.
					query[string.Format("facebookids[{0}]", i)] = format(req.FacebookIds[i]);
				}
			}
			if (req != null)
			{
				//Process request data to parameters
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}					
			// Returns the URL for the query only, the form FacebookUserSearch uses on its
			// data-bundle path.
			return api.GetUrl("Search/FacebookUserSearch", query);
		}
		
		/// <summary>
        /// Step-1 : search all other contexts at once - you can search only 'More' content from 'Developers' group and some social service (Social sertice, map, eventplanner)
        /// </summary>
 		public async Task<SearchResultV3> More(SearchMoreRequest req = null)
		{
			// Builds exactly the same query as Developers from SearchMoreRequest. The two methods
			// differ only in the endpoint path and the calls made with it.
			Query query = new Query();
			if (req != null)
			{
				//Process request data to parameters
				query["keyword"] = format(req.Keyword);
				// "group" is sent alongside keyword and paging, and the server applies it to the
				// search.
				query["group"] = format(req.Group);
				query["pagesize"] = format(req.PageSize);
				query["pageindex"] = format(req.PageIndex);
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			// The merge result decides format and compression. query goes to GetAsync or
			// GetDataAsync below unchanged by this step.
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			// Example: compressed "false" parses to false and keeps the text path for Xml, while
			// an unparseable value such as "no" leaves the default false as well.
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}
						
			// On this GET endpoint the headers are computed but neither branch hands them to the
			// api.
			var headerFields = new Dictionary<string, string>
			{
				{"Content-Type", dataFormat.ConvertToContentType()},
				{"Content-Encoding", isCompressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"}
			};			
			

			// Text branch only for uncompressed non-binary formats. For example, Xml with no
			// compressed key comes here.
			if (dataFormat != DataFormat.Binary && !isCompressed)
			{
				/* text data */
				string responseStr = string.Empty;									
				try
				{
					// Awaited in place, so any WebException from the request surfaces in the
					// handler below.
					responseStr=await api.GetAsync("Search/More", query);
					var responseData = responseStr.Deserialize<SearchResultV3>(dataFormat);
					// A non-success code is thrown here, caught by the general handler, parsed
					// again and rethrown with status Success.
					if (responseData.ResultCode != EnumResultCode.Success)
					{
						var result = responseStr.Deserialize<SearchResultV3>(dataFormat);
						throw new APIException<SearchResultV3>(result, WebExceptionStatus.Success);
					}
					else
					{
						// Only a result whose ResultCode equals Success is returned normally.
						return responseData;
					}
                }
				catch (WebException ex)
				{
					string content = null;
					try
					{
						SearchResultV3 result=null;
						if (null != ex.Response)
						{
							bool isErrorGzip = false;
							// Exact, case-sensitive match on the Content-Encoding header value.
							if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
                                isErrorGzip = true;
							}
							using (Stream stream = ex.Response.GetResponseStream())
							using (Stream bodyStream = isErrorGzip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
							using (StreamReader sr = new StreamReader(bodyStream, Encoding.UTF8))
							{
								content = sr.ReadToEnd();
							}


							// The error body is parsed with the requested format. A null result
							// goes to the status check below.
							result = content.Deserialize<SearchResultV3>(dataFormat);

							if (result == null)
							{
								var resp = ex.Response as HttpWebResponse;
								// The status is checked only after the body failed to parse, so a
								// parseable 404 body keeps its own ResultCode.
								if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
								{
									result = new SearchResultV3() { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									// Any non-404 status with an unparseable body keeps the raw
									// text for diagnosis.
									result = new SearchResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content };
								}
							}
						}
						else
						{
							// A missing response is reported as NetworkError with no body.
							result = new SearchResultV3() {ResultCode = EnumResultCode.NetworkError};
						}
						throw new APIException<SearchResultV3>(result, ex.Status);
					}
					catch (APIException rex)
					{
						// Passes the APIException built just above through unchanged.
						throw;
					}
					catch (Exception tx)
					{
						// The body could not be read or parsed. ex.Status is still reported.
						throw new APIException<SearchResultV3>(new SearchResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content }, ex.Status);
					}
				}
				catch (Exception econv)
				{
					try
					{
						// If this parse succeeds, the server's own result is thrown with status
						// Success.
						var data=responseStr.Deserialize<SearchResultV3>(dataFormat);
						throw new APIException<SearchResultV3>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Parsing failed a second time, so the raw text is wrapped in an
						// ErrorResultV3 instead of the method's result type.
						throw new APIException<ErrorResultV3>(new ErrorResultV3() {ResultCode = EnumResultCode.UnknownError, DebugInfo=responseStr }, WebExceptionStatus.Success);
					}
				}
			}
			else
			{
				/* data bundle */		
				byte[] response = null;
				try
				{
					// Bytes from the same endpoint and query, for binary or compressed replies.
					response = await api.GetDataAsync("Search/More", query);
					var binaryResult = SerializationHelper.DeserializeStream<SearchResultV3>(new MemoryStream(response), dataFormat, isCompressed);
					// A non-success code is thrown, caught by the general handler, and rethrown
					// after a second parse.
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<SearchResultV3>(binaryResult, WebExceptionStatus.Success);
					// Returned only when ResultCode is Success.
					return binaryResult;
                }
				catch (WebException ex)
				{		
					byte[] errorResponse = null;						
					try
					{
						SearchResultV3 result = null;
						// A null Response leaves result null, and the exception carries no data.
						if (ex.Response != null)
						{
							// The full error body is buffered before it is parsed.
							errorResponse = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							result = SerializationHelper.DeserializeStream<SearchResultV3>(new MemoryStream(errorResponse), dataFormat, isCompressed);
						}

						// The parsed error result, or null, goes out with the transport status.
						throw new APIException<SearchResultV3>(result, ex.Status);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Read or parse failures report UnknownError with status Success.
						throw new APIException<SearchResultV3>(new SearchResultV3() { ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}

				}
				catch (Exception econv)
				{	
					try
					{
						// A null response makes the MemoryStream constructor throw, and the last
						// handler then reports UnknownError.
						var data = SerializationHelper.DeserializeStream<SearchResultV3>(new MemoryStream(response), dataFormat, isCompressed);
						throw new APIException<SearchResultV3>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// The final fallback attaches nothing but the result code.
						throw new APIException<SearchResultV3>(new SearchResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}
		}

		/// <summary>
		/// Same keys as GetUrlForDevelopers. Only the endpoint path "Search/More" differs.
		/// </summary>
		public string GetUrlForMore(SearchMoreRequest req = null)
		{
			Query query = new Query();
			if (req != null)
			{
				//Process request data to parameters
				query["keyword"] = format(req.Keyword);
				query["group"] = format(req.Group);
				query["pagesize"] = format(req.PageSize);
				query["pageindex"] = format(req.PageIndex);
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}					
			// The path must match the one More uses.
			return api.GetUrl("Search/More", query);
		}
		
		/// <summary>
        /// Preview keywords for totals,
        /// </summary>
/// <seealso cref="DraneNo.WindowsPhone8.Model.Models.Requests.SearchRequest"/>
 		public async Task<SearchResultV3> Preview(SearchRequest req = null)
		{
			// Preview takes a list of groups rather than a single "group" key. Each group becomes
			// an indexed key.
			Query query = new Query();
			if(req != null && req.Groups!=null)
			{
				for(int i = 0; i < req.Groups.Count; ++i)
				{
					// Example: Groups of three items produces groups[0], groups[1] and groups[2],
					// and a null or empty list adds no group keys.
					query[string.Format("groups[{0}]", i)] = format(req.Groups[i]);
				}
			}
			if (req != null)
			{
				//Process request data to parameters
				query["keyword"] = format(req.Keyword);
				// Preview sends pagesize but no pageindex, so only the size of each preview is
				// requested.
				query["pagesize"] = format(req.PageSize);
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			// As elsewhere, the merged dictionary only chooses format and compression.
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			// A compressed value that parses to true sends the call down the byte path below.
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}
						
			// Not passed to GetAsync or GetDataAsync on this endpoint.
			var headerFields = new Dictionary<string, string>
			{
				{"Content-Type", dataFormat.ConvertToContentType()},
				{"Content-Encoding", isCompressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"}
			};			
			

			// Example: format "Binary", matched without regard to case, or compressed "true"
			// selects the data-bundle branch, and plain Xml stays here.
			if (dataFormat != DataFormat.Binary && !isCompressed)
			{
				/* text data */
				string responseStr = string.Empty;									
				try
				{
					// responseStr stays empty if this request fails, which is what the general
					// handler then parses.
					responseStr=await api.GetAsync("Search/Preview", query);
					var responseData = responseStr.Deserialize<SearchResultV3>(dataFormat);
					// A non-success code is thrown and then handled by the general handler, which
					// rethrows the server's data with status Success.
					if (responseData.ResultCode != EnumResultCode.Success)
					{
						var result = responseStr.Deserialize<SearchResultV3>(dataFormat);
						throw new APIException<SearchResultV3>(result, WebExceptionStatus.Success);
					}
					else
					{
						return responseData;
					}
                }
				catch (WebException ex)
				{
					// Holds the error body once read, or null if reading never finished.
					string content = null;
					try
					{
						SearchResultV3 result=null;
						// The text path reports NetworkError when there is no response.
						if (null != ex.Response)
						{
							bool isErrorGzip = false;
							// Only an exact "gzip" value turns on decompression.
							if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
                                isErrorGzip = true;
							}
							using (Stream stream = ex.Response.GetResponseStream())
							using (Stream bodyStream = isErrorGzip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
							using (StreamReader sr = new StreamReader(bodyStream, Encoding.UTF8))
							{
								content = sr.ReadToEnd();
							}


							// If this parse yields a result, it is thrown with its own ResultCode,
							// whatever the HTTP status.
							result = content.Deserialize<SearchResultV3>(dataFormat);

							if (result == null)
							{
								var resp = ex.Response as HttpWebResponse;
								// Only a 404 unparseable reply is given NetworkError.
								if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
								{
									result = new SearchResultV3() { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									// Other statuses keep the unreadable body in DebugInfo.
									result = new SearchResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content };
								}
							}
						}
						else
						{
							result = new SearchResultV3() {ResultCode = EnumResultCode.NetworkError};
						}
						// ex.Status distinguishes HTTP-level errors from the Success status used
						// for server-reported ones.
						throw new APIException<SearchResultV3>(result, ex.Status);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// A failure while handling the error body keeps ex.Status but loses the
						// parsed result.
						throw new APIException<SearchResultV3>(new SearchResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content }, ex.Status);
					}
				}
				catch (Exception econv)
				{
					try
					{
						// Reached for any non-web exception. Parsing the reply again recovers the
						// server's result when the text is valid.
						var data=responseStr.Deserialize<SearchResultV3>(dataFormat);
						throw new APIException<SearchResultV3>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// The ErrorResultV3 type here differs from the method's SearchResultV3.
						throw new APIException<ErrorResultV3>(new ErrorResultV3() {ResultCode = EnumResultCode.UnknownError, DebugInfo=responseStr }, WebExceptionStatus.Success);
					}
				}
			}
			else
			{
				/* data bundle */		
				byte[] response = null;
				try
				{
					// Fetches raw bytes from the preview endpoint with the same query.
					response = await api.GetDataAsync("Search/Preview", query);
					// Parsed with the requested format, and decompressed as isCompressed directs.
					var binaryResult = SerializationHelper.DeserializeStream<SearchResultV3>(new MemoryStream(response), dataFormat, isCompressed);
					// A non-success code is thrown here and ends in the general handler.
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<SearchResultV3>(binaryResult, WebExceptionStatus.Success);
					return binaryResult;
                }
				catch (WebException ex)
				{		
					byte[] errorResponse = null;						
					try
					{
						SearchResultV3 result = null;
						// Without a response the thrown exception carries null data.
						if (ex.Response != null)
						{
							// Buffers the whole error stream before it is parsed.
							errorResponse = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							result = SerializationHelper.DeserializeStream<SearchResultV3>(new MemoryStream(errorResponse), dataFormat, isCompressed);
						}

						// Carries the transport status from the WebException.
						throw new APIException<SearchResultV3>(result, ex.Status);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Any failure while reading the error bytes gives UnknownError with status
						// Success.
						throw new APIException<SearchResultV3>(new SearchResultV3() { ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}

				}
				catch (Exception econv)
				{	
					try
					{
						// Parses response again. A null response throws and ends as UnknownError.
						var data = SerializationHelper.DeserializeStream<SearchResultV3>(new MemoryStream(response), dataFormat, isCompressed);
						throw new APIException<SearchResultV3>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Last resort: only UnknownError is reported.
						throw new APIException<SearchResultV3>(new SearchResultV3() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}
		}

		/// <summary>
		/// Builds Preview's query, with indexed groups keys and no pageindex, and returns the URL.
		/// </summary>
		public string GetUrlForPreview(SearchRequest req = null)
		{
			Query query = new Query();
			if(req != null && req.Groups!=null)
			{
				for(int i = 0; i < req.Groups.Count; ++i)
				{
					// Same index pattern as Preview, so groups[0], groups[1] and so on appear in
					// the URL.
					query[string.Format("groups[{0}]", i)] = format(req.Groups[i]);
				}
			}
			if (req != null)
			{
				//Process request data to parameters
				query["keyword"] = format(req.Keyword);
				query["pagesize"] = format(req.PageSize);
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}					
			// The path must match Preview's endpoint.
			return api.GetUrl("Search/Preview", query);
		}
		
		/// <summary>
        /// Step 2 : after Twitter authentication - user can search other users with TwitterActionHandler TwitterActionHandler
        /// </summary>
 		public  async Task<ListResultV3<UserV3>> TwitterUserSearch(TwitterUserSearchRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			// Mirrors FacebookUserSearch with twitterids keys and TwitterUserSearchRequest.
			Query query = new Query();
			if(req != null && req.TwitterIds!=null)
			{
				for(int i = 0; i < req.TwitterIds.Count; ++i)
				{
					// Example: IDs a and b become twitterids[0] and twitterids[1]. A null list
					// adds nothing.
					query[string.Format("twitterids[{0}]", i)] = format(req.TwitterIds[i]);
				}
			}
			// As in the Facebook search, no keyword, paging, token or uniqueid keys are sent.
			if (req != null)
			{
				//Process request data to parameters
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			// A true compressed value moves the call to the GET data-bundle path below.
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}
						
			// In the text branch these resolve to the format's content type and "UTF-8", because
			// that branch excludes compressed and binary cases.
			var headerFields = new Dictionary<string, string>
			{
				{"Content-Type", dataFormat.ConvertToContentType()},
				{"Content-Encoding", isCompressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8"}
			};
			

			// Text replies go through a POST with the serialized request, and other replies
			// through a GET with query.
			if (dataFormat != DataFormat.Binary && !isCompressed)
			{
				/* text data */
				string responseStr = string.Empty;						
				try
				{
					// The request is serialized first so its bytes can be handed over in a new
					// stream positioned at zero.
					using(var ms = new MemoryStream())
					{
						// isCompressed is false inside this branch, so the body is serialized
						// uncompressed.
						SerializationHelper.SerializeToStream(ms, req, dataFormat, isCompressed);
						// The body carries req. query, including the twitterids keys, is not
						// passed to PostAsync.
						responseStr=await api.PostAsync("Search/TwitterUserSearch", null, null, null, headerFields, new MemoryStream(ms.ToArray()), notifyAfterBytes, notification, chunkTimeout);
						var responseData = responseStr.Deserialize<ListResultV3<UserV3>>(dataFormat);
						// Returned without a ResultCode check.
						return responseData;
					}
                }
				catch (WebException ex)
				{
					string content = null;
					try
					{
						ListResultV3<UserV3> result=null;
						// With no response the result is NetworkError.
						if (null != ex.Response)
						{
							bool isErrorGzip = false;
							// Exact "gzip" match only.
							if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
                                isErrorGzip = true;
							}
							using (Stream stream = ex.Response.GetResponseStream())
							using (Stream bodyStream = isErrorGzip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
							using (StreamReader sr = new StreamReader(bodyStream, Encoding.UTF8))
							{
								content = sr.ReadToEnd();
							}


							// A null parse result leads to the status check below, and a parser
							// exception leads to UnknownError in the catch-all.
							result = content.Deserialize<ListResultV3<UserV3>>(dataFormat);

							if (result == null)
							{
								var resp = ex.Response as HttpWebResponse;
								if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
								{
									// A 404 maps to NetworkError here.
									result = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									result = new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content };
								}
							}
						}
						else
						{
							// No response at all is also NetworkError.
							result = new ListResultV3<UserV3>() {ResultCode = EnumResultCode.NetworkError};
						}
						// Thrown with the WebException's own status.
						throw new APIException<ListResultV3<UserV3>>(result, ex.Status);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Keeps ex.Status and whatever body text was read.
						throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = content }, ex.Status);
					}
				}
				catch (Exception econv)
				{
					try
					{
						// The reply is parsed again after a non-web failure, and a successful
						// parse is thrown with status Success.
						var data=responseStr.Deserialize<ListResultV3<UserV3>>(dataFormat);
						throw new APIException<ListResultV3<UserV3>>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// The result type here is ErrorResultV3, not ListResultV3<UserV3>.
						throw new APIException<ErrorResultV3>(new ErrorResultV3() {ResultCode = EnumResultCode.UnknownError, DebugInfo=responseStr }, WebExceptionStatus.Success);
					}
				}
			}
			else
			{
				/* data bundle */	
				byte[] response = null;		
				try
				{					
					// GET to the same endpoint with query instead of a POST body.
					response = await api.GetDataAsync("Search/TwitterUserSearch", query);
					// Returned directly, with no ResultCode check.
					return SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(response), dataFormat, isCompressed);
                }
				catch (WebException ex)
				{		
					byte[] errorResponse = null;						
					try
					{
						ListResultV3<UserV3> result = null;
						// A null Response yields an exception with null data.
						if (ex.Response != null)
						{
							// Reads the whole error body before parsing it.
							errorResponse = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							result = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(errorResponse), dataFormat, isCompressed);
						}

						// Carries the transport status from ex.
						throw new APIException<ListResultV3<UserV3>>(result, ex.Status);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Reports UnknownError with status Success when the error bytes cannot be
						// read or parsed.
						throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}

				}
				catch (Exception econv)
				{	
					try
					{
						// A null response throws here and ends as UnknownError.
						var data = SerializationHelper.DeserializeStream<ListResultV3<UserV3>>(new MemoryStream(response), dataFormat, isCompressed);
						throw new APIException<ListResultV3<UserV3>>(data, WebExceptionStatus.Success);
					}
					catch (APIException rex)
					{
						throw;
					}
					catch (Exception tx)
					{
						// Only the result code survives this path.
						throw new APIException<ListResultV3<UserV3>>(new ListResultV3<UserV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}
		}

		/// <summary>
		/// Returns the GET URL with indexed twitterids keys. No body is serialized.
		/// </summary>
		public string GetUrlForTwitterUserSearch(TwitterUserSearchRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			Query query = new Query();
			if(req != null && req.TwitterIds!=null)
			{
				for(int i = 0; i < req.TwitterIds.Count; ++i)
				{
					// Same key pattern as TwitterUserSearch.
					query[string.Format("twitterids[{0}]", i)] = format(req.TwitterIds[i]);
				}
			}
			if (req != null)
			{
				//Process request data to parameters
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
			DataFormat dataFormat = DataFormat.Xml;
			bool isCompressed = false;
			Dictionary<string, string> dictQueryNew=api.AppendDefaultParameters(query);
			string formatStr;
			if (dictQueryNew.TryGetValue("format", out formatStr))
			{
				try
				{
					dataFormat = (DataFormat) Enum.Parse(typeof(DataFormat), formatStr, true);
				}
				catch (ArgumentException ex) { }
			}
			string compressedStr;
			bool compressedValue;
			if (dictQueryNew.TryGetValue("compressed", out compressedStr) && bool.TryParse(compressedStr, out compressedValue))
			{
				isCompressed = compressedValue;
			}					
			// The path must match TwitterUserSearch's endpoint.
			return api.GetUrl("Search/TwitterUserSearch", query);
		}
		#endregion
	}
}
