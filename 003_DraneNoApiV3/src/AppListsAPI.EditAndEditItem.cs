/*
 * Sends an edit of an app list, and an edit of a list item, to the service and turns the reply
 * into a typed result or a thrown APIException. Each method copies the request's fields into a
 * Query and passes it to api.AppendDefaultParameters. It then reads "format" and "compressed" from
 * the returned options to pick a parser. Uncompressed non-binary replies are fetched as a string
 * with GetAsync, and the rest as bytes with GetDataAsync and
 * SerializationHelper.DeserializeStream. A non-success ResultCode, a WebException or a parse
 * failure ends in an APIException carrying either the server's parsed error or a built result
 * coded NetworkError or UnknownError.
 */
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common.REST;
using System;
using System.Collections.Generic;
using System.Net;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using System.Threading.Tasks;
using System.IO;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
	public partial class AppListsAPI : DraneNoAPIV3Base
	{
		/// <summary>
		/// Api/AppLists/Edit
		/// </summary>
		public async Task<EntityResultV3<AppListV3>> Edit(EditListRequest req)
		{
			Query q = new Query();

			// With a null request the query stays empty and carries only what
			// AppendDefaultParameters adds.
			if (req != null)
			{
				q["applistid"] = format(req.AppListId);
				q["title"] = format(req.Title);
				q["description"] = format(req.Description);
				q["private"] = format(req.Private);
				q["language"] = format(req.Language);
				q["location"] = format(req.Location);
				q["hashtags"] = format(req.HashTags);
				q["platform"] = format(req.Platform);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format(req.SchemaVersion);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			
			#region Decide Request Format
			
			// Set the default request result format
			DataFormat resultFormat = DataFormat.Xml;
			
			// Decide on response type based off of the data format set by the options replacement
			// in the "AppendDefaultParameters" line right below this section
			bool resultCompressed = false;

			// The format decision below reads only the dictionary returned here, never req.Format
			// directly. Whatever this call supplies for "format" and "compressed" therefore
			// decides how the reply is parsed.
			var options = this.api.AppendDefaultParameters(q);

			string forcedFormat;

			if (options.TryGetValue("format", out forcedFormat))
			{
				try
				{
					// The parse ignores case, so "binary" and "Binary" both match. An unknown name
					// throws ArgumentException, which is swallowed and leaves DataFormat.Xml.
					resultFormat = (DataFormat)Enum.Parse(typeof(DataFormat), forcedFormat, true);
				}
				catch (ArgumentException)
				{ }
			}

			if (options.TryGetValue("compressed", out forcedFormat))
			{
				bool compressed;

				// bool.TryParse accepts only "true" or "false", in any case; a value such as "yes"
				// or "1" leaves resultCompressed false.
				if (bool.TryParse(forcedFormat, out compressed))
					resultCompressed = compressed;
			}

			Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
			requestHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(resultFormat));
			requestHeaders.Add("Content-Encoding", resultCompressed ? "gzip" : resultFormat == DataFormat.Binary ? "binary" : "UTF-8");
			#endregion
			
			#region Text Result
			// The string path is taken only when the format is not Binary and compression is off.
			// For example, Xml with compressed "true" goes to the byte path in the else branch.
			if (resultFormat != DataFormat.Binary && !resultCompressed)
			{
				string rawResult = string.Empty;

				try
				{
					rawResult = await api.GetAsync("AppLists/Edit", q);

					var result = rawResult.Deserialize<EntityResultV3<AppListV3>>(resultFormat);

					// A reply that parses but reports a non-success code is turned into an
					// exception here. Being neither a WebException nor inside a handler, it is
					// caught by the general catch further down, which parses rawResult again and
					// throws from that.
					if (result.ResultCode != EnumResultCode.Success)
					{
						EntityResultV3<AppListV3> errorResult = rawResult.Deserialize<EntityResultV3<AppListV3>>(resultFormat);
						throw new APIException<EntityResultV3<AppListV3>>(errorResult);
					}

					return result;
				}
				catch (WebException webException)
				{
					// Declared outside the try so the fallback at the end can still attach any
					// body text read before a later step failed; it is null if the failure came
					// before ReadToEnd.
					string debugInfo = null;

					try
					{
						#region Parse The Error
						EntityResultV3<AppListV3> errorResult = null;

						// Sometimes the Response is null when WebExceptionStatus.UnknownError
						if (webException.Response != null)
						{
							bool responseCompressed = false;

							// This is an exact, case-sensitive string comparison, so only a header
							// value of "gzip" switches on decompression.
							if (webException.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
								responseCompressed = true;

							// Read the response, which will be serialized into our custom error object
							// and then tossed into the APIException
							using (Stream responseStream = webException.Response.GetResponseStream())
							using (Stream errorStream = responseCompressed ? (Stream)new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream)
							using (StreamReader errorStreamReader = new StreamReader(errorStream, System.Text.Encoding.UTF8))
							{
								debugInfo = errorStreamReader.ReadToEnd();
							}

							// The error body is parsed with the format chosen for the request, not
							// with a type taken from the response headers.
							errorResult = debugInfo.Deserialize<EntityResultV3<AppListV3>>(resultFormat);

							// When the body does not yield a result, a 404 becomes NetworkError
							// with no debug text. Any other status becomes UnknownError carrying
							// the raw body, so the text is not lost.
							if (errorResult == null)
							{
								// The default error
								HttpWebResponse response = webException.Response as HttpWebResponse;

								if (response != null && response.StatusCode == HttpStatusCode.NotFound)
								{
									errorResult = new EntityResultV3<AppListV3>()
									{
										ResultCode = EnumResultCode.NetworkError
									};
								}
								else
								{
									errorResult = new EntityResultV3<AppListV3>()
									{
										ResultCode = EnumResultCode.UnknownError,
										DebugInfo = debugInfo
									};
								}
							}
						}
						else
						{
							// A WebException without a response is treated as a network failure.
							errorResult = new EntityResultV3<AppListV3>()
							{
								ResultCode = EnumResultCode.NetworkError
							};
						}
						#endregion

						// The WebException's status travels with the parsed or built error. A
						// stream or deserialization failure while reading the body lands in the
						// catch (Exception) below instead and becomes UnknownError.
						throw new APIException<EntityResultV3<AppListV3>>(errorResult, webException.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Throw a pre-defined APIException
						throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>()
						{
							ResultCode = EnumResultCode.UnknownError,
							DebugInfo = debugInfo
						}, webException.Status);
					}
				}
				catch (Exception)
				{
					// rawResult is still string.Empty if GetAsync itself failed. If parsing fails
					// here, the fallback wraps an ErrorResultV3, a different closed type from
					// APIException<EntityResultV3<AppListV3>>, so a catch for that type will not
					// receive it.
					try
					{
						#region Parse Generic Exception
						EntityResultV3<AppListV3> errorResult = rawResult.Deserialize<EntityResultV3<AppListV3>>(resultFormat);
						throw new APIException<EntityResultV3<AppListV3>>(errorResult);
						#endregion
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Throw a pre-defined APIException
						throw new APIException<ErrorResultV3>(new ErrorResultV3()
						{
							ResultCode = EnumResultCode.UnknownError,
							DebugInfo = rawResult
						});
					}
				}
			}
			#endregion
			
			#region Binary / Compressed Result
			else
			{
				// Kept outside the try so the general catch can reach it; it stays null when
				// GetDataAsync fails.
				byte[] rawBytes = null;
				try
				{
					rawBytes = await api.GetDataAsync("AppLists/Edit", q);
			// The compression flag from the options is handed to the helper together with the
			// format, so the bytes are read in the same mode the request selected.
			var binaryResult = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(rawBytes), resultFormat, resultCompressed);
			// Throwing with WebExceptionStatus.Success lands in the general catch below, which
			// deserializes rawBytes again and throws a new APIException without that status.
			if (binaryResult.ResultCode != EnumResultCode.Success)
				throw new APIException<EntityResultV3<AppListV3>>(binaryResult, WebExceptionStatus.Success);
			return binaryResult;
				}
				catch (WebException webException)
				{
					try
					{
						#region Parse The Error
						EntityResultV3<AppListV3> errorResult = null;

						if (webException.Response != null)
						{
							// Unlike the string path, the error body is read as raw bytes and
							// parsed with the request's format and compression flag, not the
							// response's Content-Encoding header.
							var errorBytes = Raldavan.Common.StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);

							errorResult = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(errorBytes), resultFormat, resultCompressed);
						}
						#endregion

						// When the WebException had no response, errorResult is still null and the
						// exception carries a null result.
						throw new APIException<EntityResultV3<AppListV3>>(errorResult, webException.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Read or parse failures of the error body become UnknownError without
						// debug text, since no string form of the body exists here.
						throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>()
						{

							ResultCode = EnumResultCode.UnknownError
						});
					}
				}
				catch (Exception)
				{
					// If GetDataAsync failed, rawBytes is null, and new MemoryStream(null) throws
					// ArgumentNullException. That leads to the UnknownError fallback.
					try
					{
						#region Parse Generic Exception
						EntityResultV3<AppListV3> errorResult = SerializationHelper.DeserializeStream<EntityResultV3<AppListV3>>(new MemoryStream(rawBytes), resultFormat, resultCompressed);
						throw new APIException<EntityResultV3<AppListV3>>(errorResult);
						#endregion
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<EntityResultV3<AppListV3>>(new EntityResultV3<AppListV3>()
						{
							ResultCode = EnumResultCode.UnknownError
						});
					}
				}
			}
			#endregion
		}

		/// <summary>
		/// Api/AppLists/EditItem
		/// </summary>
		public async Task<BaseResultV3> EditItem(EditListItemRequest req)
		{
			// Builds a smaller query than Edit, with no title, description, privacy, language,
			// location, hashtags, platform or schema version. The rest follows the same format
			// decision and error handling, with BaseResultV3 as the result type.
			Query q = new Query();

			if (req != null)
			{
				q["applistid"] = format(req.AppListId);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["platform"] = format(req.Platform);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["format"] = format(req.Format);
				q["networkinterfacetype"] = format(req.NetworkInterfaceType);
				q["screenpixelheight"] = format(req.ScreenPixelHeight);
				q["screenpixelwidth"] = format(req.ScreenPixelWidth);
				q["statistics"] = format(req.Statistics);
				q["nocache"] = format(req.NoCache);
				q["companionapp"] = format(req.CompanionApp);
				q["previewmode"] = format(req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format(req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format(req.PlatformFilter);
				q["clientplatform"] = format(req.ClientPlatform);
				q["clientappid"] = format(req.ClientAppId);
			}

			
			#region Decide Request Format
			
			// Set the default request result format
			DataFormat resultFormat = DataFormat.Xml;
			
			// Decide on response type based off of the data format set by the options replacement
			// in the "AppendDefaultParameters" line right below this section
			bool resultCompressed = false;

			// As in Edit, only the returned options, not req.Format, decide between the string and
			// byte paths.
			var options = this.api.AppendDefaultParameters(q);

			string forcedFormat;

			if (options.TryGetValue("format", out forcedFormat))
			{
				try
				{
					// The parse ignores case. An unknown name is swallowed and leaves
					// DataFormat.Xml.
					resultFormat = (DataFormat)Enum.Parse(typeof(DataFormat), forcedFormat, true);
				}
				catch (ArgumentException)
				{ }
			}

			if (options.TryGetValue("compressed", out forcedFormat))
			{
				bool compressed;

				if (bool.TryParse(forcedFormat, out compressed))
					resultCompressed = compressed;
			}

			Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
			requestHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(resultFormat));
			requestHeaders.Add("Content-Encoding", resultCompressed ? "gzip" : resultFormat == DataFormat.Binary ? "binary" : "UTF-8");
			#endregion
			
			#region Text Result
			// Non-binary, uncompressed replies are parsed as text; any other combination goes to
			// the byte path.
			if (resultFormat != DataFormat.Binary && !resultCompressed)
			{
				string rawResult = string.Empty;

				try
				{
					rawResult = await api.GetAsync("AppLists/EditItem", q);

					var result = rawResult.Deserialize<BaseResultV3>(resultFormat);

					// A parsed reply that is not Success is thrown here and then rebuilt from
					// rawResult by the general catch below.
					if (result.ResultCode != EnumResultCode.Success)
					{
						BaseResultV3 errorResult = rawResult.Deserialize<BaseResultV3>(resultFormat);
						throw new APIException<BaseResultV3>(errorResult);
					}

					return result;
				}
				catch (WebException webException)
				{
					string debugInfo = null;

					try
					{
						#region Parse The Error
						BaseResultV3 errorResult = null;

						// Sometimes the Response is null when WebExceptionStatus.UnknownError
						if (webException.Response != null)
						{
							bool responseCompressed = false;

							// Only the exact value "gzip" turns on decompression of the error
							// stream.
							if (webException.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
								responseCompressed = true;

							// Read the response, which will be serialized into our custom error object
							// and then tossed into the APIException
							using (Stream responseStream = webException.Response.GetResponseStream())
							using (Stream errorStream = responseCompressed ? (Stream)new Raldavan.Common.Serialization.GZipStream(responseStream, Raldavan.Common.Serialization.CompressionMode.Decompress) : responseStream)
							using (StreamReader errorStreamReader = new StreamReader(errorStream, System.Text.Encoding.UTF8))
							{
								debugInfo = errorStreamReader.ReadToEnd();
							}

							// A body that does not parse as BaseResultV3 falls back to
							// NetworkError for a 404 and UnknownError with the raw text otherwise.
							errorResult = debugInfo.Deserialize<BaseResultV3>(resultFormat);

							if (errorResult == null)
							{
								// The default error
								HttpWebResponse response = webException.Response as HttpWebResponse;

								if (response != null && response.StatusCode == HttpStatusCode.NotFound)
								{
									errorResult = new BaseResultV3()
									{
										ResultCode = EnumResultCode.NetworkError
									};
								}
								else
								{
									errorResult = new BaseResultV3()
									{
										ResultCode = EnumResultCode.UnknownError,
										DebugInfo = debugInfo
									};
								}
							}
						}
						else
						{
							// No response object means no body to parse, so the result is marked
							// as a network error.
							errorResult = new BaseResultV3()
							{
								ResultCode = EnumResultCode.NetworkError
							};
						}
						#endregion

						throw new APIException<BaseResultV3>(errorResult, webException.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Throw a pre-defined APIException
						throw new APIException<BaseResultV3>(new BaseResultV3()
						{
							ResultCode = EnumResultCode.UnknownError,
							DebugInfo = debugInfo
						}, webException.Status);
					}
				}
				catch (Exception)
				{
					// A failed re-parse here also throws APIException<ErrorResultV3> rather than
					// APIException<BaseResultV3>, with the raw text as debug info.
					try
					{
						#region Parse Generic Exception
						BaseResultV3 errorResult = rawResult.Deserialize<BaseResultV3>(resultFormat);
						throw new APIException<BaseResultV3>(errorResult);
						#endregion
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Throw a pre-defined APIException
						throw new APIException<ErrorResultV3>(new ErrorResultV3()
						{
							ResultCode = EnumResultCode.UnknownError,
							DebugInfo = rawResult
						});
					}
				}
			}
			#endregion
			
			#region Binary / Compressed Result
			else
			{
				// Stays null when the fetch fails, which sends the general catch straight to its
				// UnknownError fallback.
				byte[] rawBytes = null;
				try
				{
					rawBytes = await api.GetDataAsync("AppLists/EditItem", q);
			var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(rawBytes), resultFormat, resultCompressed);
			// The Success status marks a transport that worked but a reply whose code did not; the
			// general catch then rethrows from a second parse of the same bytes.
			if (binaryResult.ResultCode != EnumResultCode.Success)
				throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
			return binaryResult;
				}
				catch (WebException webException)
				{
					try
					{
						#region Parse The Error
						BaseResultV3 errorResult = null;

						if (webException.Response != null)
						{
							// Error bytes are parsed with the request's format and compression
							// flag; without a response, the exception carries a null result.
							var errorBytes = Raldavan.Common.StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);

							errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(errorBytes), resultFormat, resultCompressed);
						}
						#endregion

						throw new APIException<BaseResultV3>(errorResult, webException.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<BaseResultV3>(new BaseResultV3()
						{

							ResultCode = EnumResultCode.UnknownError
						});
					}
				}
				catch (Exception)
				{
					try
					{
						#region Parse Generic Exception
						// A null rawBytes or an unparseable payload throws here and is replaced by
						// a plain UnknownError result.
						BaseResultV3 errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(rawBytes), resultFormat, resultCompressed);
						throw new APIException<BaseResultV3>(errorResult);
						#endregion
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<BaseResultV3>(new BaseResultV3()
						{
							ResultCode = EnumResultCode.UnknownError
						});
					}
				}
			}
			#endregion
		}
	}
}
