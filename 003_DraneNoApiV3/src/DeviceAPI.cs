/*
 * Wraps four device endpoints of a REST service, Device/LogPush, Device/SetNotificationSettings,
 * Device/SubscribePush and Device/UnsubscribePush, each as an async call plus a GetUrlFor method
 * that builds that endpoint's address without sending anything. Each call copies the request's
 * fields into a Query, merges the IApi defaults to learn the "format" and "compressed" settings,
 * and then takes either a text path (GetAsync or PostAsync with string deserialization) or a byte
 * path (GetDataAsync or PostDataAsync with stream deserialization). A BaseResultV3 is returned
 * only when its ResultCode is Success. A non-Success code, a WebException or a failure to parse
 * the answer surfaces as an APIException carrying a result object and a WebExceptionStatus.
 * SetNotificationSettings is the only POST and also sends the request body as a stream with its
 * own content headers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using Raldavan.Common.REST;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using DraneNo.WindowsPhone8.Model.Models;
using System.Net;
using Raldavan.Common.Serialization;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Holds no fields of its own; every method reaches the server through the api instance and the
    /// format helper that come from DraneNoAPIV3Base.
    /// </summary>
    public class DeviceAPI : DraneNoAPIV3Base
    {
		 /// <summary>
		 /// Only hands the IApi to the base class, so every call depends on that instance for URLs,
		 /// default parameters and transport.
		 /// </summary>
		 public DeviceAPI(IApi api) : base(api) {}
		 /// <summary>
		 /// Sends Device/LogPush as a GET with the notification log fields as query parameters and
		 /// returns the result only when its ResultCode is Success. With req null, q stays empty
		 /// and the format and compressed choices come only from what AppendDefaultParameters
		 /// returns.
		 /// </summary>
		 public async Task<DraneNo.WindowsPhone8.Model.Models.BaseResultV3> LogPush(NotificationLogRequest req = null)
		{
			Query q = new Query();
			// Keys are the property names in lowercase, each value passed through the inherited
			// format; GetUrlForLogPush builds the same keys again, so a key added here must be
			// added there too for the URL to match the call.
			if (req != null)
			{
				q["notificationid"] = format(req.NotificationId);
				q["notificationtype"] = format(req.NotificationType);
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
			// Special handling for format
			Dictionary<string,string> p = api.AppendDefaultParameters(q);
			// JSON is the default when "format" is missing from the merged parameters or does not
			// parse.
			DataFormat dataFormat = DataFormat.Json;
			string tempValue;
			// The lookup reads p, the dictionary returned by AppendDefaultParameters, not q, so a
			// default supplied there counts even when req is null.
			if (p.TryGetValue("format", out tempValue))
			{
				try
				{
					// Parsing ignores case, so "binary" and "BINARY" both select
					// DataFormat.Binary. A value naming no member throws ArgumentException, and a
					// null value throws ArgumentNullException, which derives from it; the empty
					// catch absorbs both and JSON stays. Enum.Parse also accepts a numeric string
					// as the underlying value.
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tempValue, true);
				}
				catch (ArgumentException)
				{
				}
			}
			// Special handling for compressed
			bool compressed = false;
			// Only a value Boolean.TryParse accepts, such as "true" or "False", changes
			// compressed; "1" or "yes" fail to parse and leave it false.
			if (p.TryGetValue("compressed", out tempValue))
			{
				bool tempBool;
				if (Boolean.TryParse(tempValue, out tempBool))
					compressed = tempBool;
			}
			// Worked choice: format Json with compressed false takes the text path; format Binary,
			// or any format with compressed true, takes the byte path, where the compressed flag
			// is handed to DeserializeStream.
			if (dataFormat != DataFormat.Binary && !compressed) // Strings!
			{
				// str is declared outside the try so the general catch below can parse the
				// response text again; it is still empty if GetAsync itself failed.
				string str=string.Empty;
				try
				{
					string _temp1;
					_temp1 = await api.GetAsync("Device/LogPush", q);
					str =  _temp1 ;
					// A null result here makes the ResultCode access throw NullReferenceException,
					// which the general catch below turns into an APIException.
					BaseResultV3 _temp2 = SerializationHelper.Deserialize<BaseResultV3>( str, dataFormat);
					// This exception is thrown inside the try and so passes through the catch
					// clauses below; the general one deserializes str again and throws an
					// APIException with that result and WebExceptionStatus.Success, so the caller
					// still sees the server's ResultCode.
					if(_temp2.ResultCode != EnumResultCode.Success) 
					{
						BaseResultV3 _temp3 = SerializationHelper.Deserialize<BaseResultV3>(str, dataFormat);
						throw new APIException<BaseResultV3>(_temp3, WebExceptionStatus.Success);
					} 
					return _temp2;
					
				}
				catch (WebException wex)
				{
					// responseText is declared before the inner try so the fallback UnknownError
					// can carry it; it stays null unless the body was read in full.
					string responseText =null;
					try 
					{
						BaseResultV3 resultObj = null;
						// A WebException without a response, such as a failed connection, has
						// nothing to read and is reported as NetworkError.
						if (wex.Response != null)
						{
							bool gzipped = false;
							// The comparison is exact, so only the value "gzip" switches on
							// decompression; any other encoding is read as plain UTF-8 text.
							if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
								gzipped = true;
							// The nested usings dispose reader, decompressor and response stream
							// in reverse order once the whole body has been read.
							using (Stream responseStream = wex.Response.GetResponseStream())
							using (Stream responseData = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream as Stream)
							using (StreamReader reader = new StreamReader(responseData, Encoding.UTF8)) 
								responseText = reader.ReadToEnd();
							// The error body is parsed with the format chosen from the parameters;
							// only when that yields no result does the HTTP status decide the code
							// below.
							resultObj = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
							if (resultObj == null)
							{
								HttpWebResponse resp = wex.Response as HttpWebResponse;
								// Example: a 404 whose body deserializes to null becomes
								// NetworkError without DebugInfo, while a 500 with the same body
								// becomes UnknownError with the raw text in DebugInfo.
								if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
								{
									resultObj = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									resultObj = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
								}
							}
						}
						else
						{
							resultObj = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
						}
						// wex.Status travels with the exception, so callers can tell transport
						// failures from server results, which the success path throws with
						// WebExceptionStatus.Success.
						throw new APIException<BaseResultV3>(resultObj, wex.Status);
							
					} 
					catch (APIException)
					{
						// Lets the APIException built above leave unchanged instead of being
						// replaced by the UnknownError in the next catch.
						throw;
					} 
					catch (Exception ex)
					{
						// Any other failure while reading or parsing the error body, such as a
						// broken gzip stream, ends as UnknownError with responseText and the
						// original transport status.
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError , DebugInfo = responseText}, wex.Status);
					}
				} 
				catch (Exception e)
				{
					try
					{
						// Reached by non-Web exceptions from the try, including the non-Success
						// exception above and a NullReferenceException from a null result; parsing
						// str again recovers the server's own result when there is one.
						BaseResultV3 result = SerializationHelper.Deserialize<BaseResultV3>(str, dataFormat);
						if (result != null)
						{
							throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
						}
					}
					catch (APIException)
					{
						// Keeps the result-bearing exception from being swallowed by the empty
						// catch that follows.
						throw;
					}
					catch (Exception innerE)
					{}
					// When str yields no result or cannot be parsed, the caller gets an
					// ErrorResultV3 with the raw text as DebugInfo. The byte path throws
					// APIException<BaseResultV3> here instead, so code catching by the generic
					// type must handle both.
					throw new APIException<ErrorResultV3>(new ErrorResultV3() { DebugInfo = str, ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
				}
			}
			else // Binary!
			{
				// bytes stays null if GetDataAsync throws; the general catch then calls new
				// MemoryStream(null), which throws ArgumentNullException, the empty catch absorbs
				// it, and UnknownError is thrown.
				byte[] bytes = null;
				try 
				{
					bytes = await api.GetDataAsync("Device/LogPush", q);
					// The format and the compressed flag both go to DeserializeStream; a
					// non-Success code is thrown and then recovered by the general catch as on the
					// text path.
					var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>( new MemoryStream(bytes), dataFormat, compressed);
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
					return binaryResult;
				}
				catch (WebException wex)
				{
					byte[] responseBytes = null;
					try
					{
						BaseResultV3 errorResult = null;
						if (wex.Response != null)
						{
							// The error body is buffered in full and parsed with the same format
							// and compressed flag as a normal answer; the Content-Encoding header
							// is not consulted on this path.
							responseBytes = Raldavan.Common.StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseBytes), dataFormat, compressed);
						}
						// errorResult stays null when there is no response, so the exception can carry
						// a null result.
						throw new APIException<BaseResultV3>(errorResult, wex.Status);
					} 
					catch (APIException)
					{
						throw;
					} 
					catch (Exception ex)
					{
						// Unlike the text path, a failure to read or parse the error body reports
						// WebExceptionStatus.Success rather than the transport status.
						throw new APIException<BaseResultV3>(new BaseResultV3 {ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}
				} 
				catch (Exception)
				{
					try
					{
						// Same recovery as on the text path, working on the raw bytes instead of a
						// string.
						BaseResultV3 result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(bytes), dataFormat, compressed);
						if (result != null)
						{
							throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
						}
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception e)
					{}
					// This fallback carries no DebugInfo, since the bytes are never turned into
					// text.
					throw new APIException<BaseResultV3>(new BaseResultV3 {ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
				}
			} // else Binary
		}
		/// <summary>
		/// Builds a URL for Device/LogPush from the same query keys LogPush sends, through
		/// api.GetUrl; no request is made.
		/// </summary>
		public string GetUrlForLogPush(NotificationLogRequest req = null)
		{
			Query q = new Query();
			if (req != null)
			{
				q["notificationid"] = format(req.NotificationId);
				q["notificationtype"] = format(req.NotificationType);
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
			// Special handling for format
			Dictionary<string,string> p = api.AppendDefaultParameters(q);
			DataFormat dataFormat = DataFormat.Json;
			string tempValue;
			if (p.TryGetValue("format", out tempValue))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tempValue, true);
				}
				catch (ArgumentException) 
				{
				}
			}
			// Special handling for compressed
			bool compressed = false;
			if (p.TryGetValue("compressed", out tempValue))
			{
				bool tempBool;
				if (Boolean.TryParse(tempValue, out tempBool))
					compressed = tempBool;
			}
			// Only q and the endpoint path are passed to GetUrl.
			return api.GetUrl("Device/LogPush", q); ;
		}
		 /// <summary>
		 /// POST counterpart of the GET calls: the request fields go in the query and the body
		 /// travels as a stream. notifyAfterBytes, notification and chunkTimeout are forwarded
		 /// unchanged to PostAsync or PostDataAsync, so their meaning is set by IApi; chunkTimeout
		 /// defaults to 2000.
		 /// </summary>
		 public async Task<DraneNo.WindowsPhone8.Model.Models.BaseResultV3> SetNotificationSettings(NotificationSettingsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			Query q = new Query();
			if (req != null)
			{
				// The body is also placed in the query through format, besides being written into
				// the POST stream below.
				q["body"] = format(req.Body);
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
			// Special handling for format
			Dictionary<string,string> p = api.AppendDefaultParameters(q);
			// Format and compressed are chosen exactly as in LogPush, from the merged parameters,
			// and also decide the default headers below.
			DataFormat dataFormat = DataFormat.Json;
			string tempValue;
			if (p.TryGetValue("format", out tempValue))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tempValue, true);
				}
				catch (ArgumentException) 
				{
				}
			}
			// Special handling for compressed
			bool compressed = false;
			if (p.TryGetValue("compressed", out tempValue))
			{
				bool tempBool;
				if (Boolean.TryParse(tempValue, out tempBool))
					compressed = tempBool;
			}
			// Content-Encoding is "gzip" when compressed, "binary" for Binary, and "UTF-8"
			// otherwise. On both paths Content-Type is replaced below by the body's own type.
			Dictionary<string, string> headers = new Dictionary<string, string>() 
			{
				{ "Content-Type", DataFormatHelper.ConvertToContentType(dataFormat) }, 
				{ "Content-Encoding", compressed ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8" }
			};
			if (dataFormat != DataFormat.Binary && !compressed) // Strings!
			{
				// On the text path a null req fails at once, outside any try, as UnknownError with
				// WebExceptionStatus.Success.
				if (req == null)
					throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
				using (MemoryStream stream = new MemoryStream())
				{
					// The body writes itself into a buffer; the copy made with ToArray gives
					// memStream a position of 0, whereas stream is left at its end after the
					// writes.
					req.Body.WriteToStream(stream);
					// The body's own Content-Type replaces the one derived from dataFormat;
					// Content-Encoding keeps its derived value.
					headers["Content-Type"] = req.Body.ContentType;
					using (MemoryStream memStream = new MemoryStream(stream.ToArray()))
					{
						string str=string.Empty;
						try
						{
							string _temp1;
							// The progress arguments notifyAfterBytes, notification and
							// chunkTimeout are passed through as received.
							_temp1 =  await api.PostAsync("Device/SetNotificationSettings", q, null, null, headers, memStream, notifyAfterBytes, notification, chunkTimeout);
							str =  _temp1 ;
							// As in the GET calls, a non-Ok ResultCode is thrown as an APIException.
							BaseResultV3 _temp2 = SerializationHelper.Deserialize<BaseResultV3>( str, dataFormat);
							// memStream is disposed as soon as the answer is parsed; the enclosing
							// using disposes it again on exit, which MemoryStream allows.
							memStream.Dispose();
							// Here _temp2 itself is thrown, with no second parse, but the general
							// catch below still parses str again and throws that result.
							if (_temp2.ResultCode != EnumResultCode.Success)
								throw new APIException<BaseResultV3>(_temp2, WebExceptionStatus.Success);
							return _temp2;
						}
						catch (WebException wex)
						{
							string responseText =null;
							try 
							{
								BaseResultV3 resultObj = null;
								// Decoding mirrors LogPush: decompression only on an exact "gzip"
								// header, NetworkError when there is no response or when a 404
								// body yields no result.
								if (wex.Response != null)
								{
									bool gzipped = false;
									if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
										gzipped = true;
									using (Stream responseStream = wex.Response.GetResponseStream())
									using (Stream responseData = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream as Stream)
									using (StreamReader reader = new StreamReader(responseData, Encoding.UTF8)) 
										responseText = reader.ReadToEnd();
									resultObj = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
									if (resultObj == null)
									{
										HttpWebResponse resp = wex.Response as HttpWebResponse;
										if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
										{
											resultObj = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
										}
										else
										{
											resultObj = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
										}
									}
								}
								else
								{
									resultObj = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
								}
								// The transport status is passed on as in LogPush.
								throw new APIException<BaseResultV3>(resultObj, wex.Status);
									
							} 
							catch (APIException)
							{
								throw;
							} 
							catch (Exception ex)
							{
								throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError , DebugInfo = responseText}, wex.Status);
							}
						} 
						catch (Exception e)
						{
							try
							{
								// If PostAsync failed before returning, str is still empty, and
								// only a non-null result from parsing it avoids the fallback
								// below.
								BaseResultV3 result = SerializationHelper.Deserialize<BaseResultV3>(str, dataFormat);
								if (result != null)
								{
									throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
								}
							}
							catch (APIException)
							{
								throw;
							}
							catch (Exception innerE)
							{}
							// Same ErrorResultV3 fallback as LogPush, with the raw text as
							// DebugInfo.
							throw new APIException<ErrorResultV3>(new ErrorResultV3() { DebugInfo = str, ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
						}
					}
				}
			}
			else // Binary!
			{
				// bytes stays null if posting fails, so the general catch ends in UnknownError as
				// in LogPush.
				byte[] bytes = null;
				try 
				{
					// The body is posted as on the string path; only the answer is read as bytes.
					using (MemoryStream stream = new MemoryStream())
					{
						// This path has no null check: a null req makes req.Body throw
						// NullReferenceException, which the general catch turns into UnknownError
						// because bytes is still null.
						req.Body.WriteToStream(stream);
						headers["Content-Type"] = req.Body.ContentType;
						// PostDataAsync receives a fresh MemoryStream over the copied bytes,
						// positioned at 0.
						bytes = await api.PostDataAsync("Device/SetNotificationSettings", q, headers, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout);
					}
					// Parsed with the format and compressed flag, as on LogPush's byte path.
					var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>( new MemoryStream(bytes), dataFormat, compressed);
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
					return binaryResult;
				}
				catch (WebException wex)
				{
					byte[] responseBytes = null;
					try
					{
						BaseResultV3 errorResult = null;
						if (wex.Response != null)
						{
							// The error body is buffered and parsed as in LogPush's byte path;
							// errorResult may still be null when thrown.
							responseBytes = Raldavan.Common.StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseBytes), dataFormat, compressed);
						}
						throw new APIException<BaseResultV3>(errorResult, wex.Status);
					} 
					catch (APIException)
					{
						throw;
					} 
					catch (Exception ex)
					{
						// As in LogPush, a failure here reports WebExceptionStatus.Success instead
						// of the transport status.
						throw new APIException<BaseResultV3>(new BaseResultV3 {ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}
				} 
				catch (Exception)
				{
					try
					{
						// Throws ArgumentNullException when bytes is still null, which the empty
						// catch below absorbs.
						BaseResultV3 result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(bytes), dataFormat, compressed);
						if (result != null)
						{
							throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
						}
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception e)
					{}
					// Fallback without DebugInfo, as on the other byte paths.
					throw new APIException<BaseResultV3>(new BaseResultV3 {ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
				}
			} // else Binary
		}
		/// <summary>
		/// Builds a URL for Device/SetNotificationSettings from the query keys only, including the
		/// formatted body; nothing is posted.
		/// </summary>
		public string GetUrlForSetNotificationSettings(NotificationSettingsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			Query q = new Query();
			if (req != null)
			{
				// The body enters the query through format exactly as in the POST call, so the
				// URL's body key matches it.
				q["body"] = format(req.Body);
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
			// Special handling for format
			Dictionary<string,string> p = api.AppendDefaultParameters(q);
			DataFormat dataFormat = DataFormat.Json;
			string tempValue;
			if (p.TryGetValue("format", out tempValue))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tempValue, true);
				}
				catch (ArgumentException) 
				{
				}
			}
			// Special handling for compressed
			bool compressed = false;
			if (p.TryGetValue("compressed", out tempValue))
			{
				bool tempBool;
				if (Boolean.TryParse(tempValue, out tempBool))
					compressed = tempBool;
			}
			// Only q and the endpoint path are passed to GetUrl.
			return api.GetUrl("Device/SetNotificationSettings", q); ;
		}
		 /// <summary>
		 /// GET to Device/SubscribePush, handled exactly like LogPush: same parameter merge, same
		 /// text or byte path and the same exceptions.
		 /// </summary>
		 public async Task<DraneNo.WindowsPhone8.Model.Models.BaseResultV3> SubscribePush(RegisterPushNotificationRequest req = null)
				{
			Query q = new Query();
			if (req != null)
			{
				// notificationtarget is the only key this request adds to the shared set; the rest
				// match the other calls.
				q["notificationtarget"] = format(req.NotificationTarget);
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
			// Special handling for format
			Dictionary<string,string> p = api.AppendDefaultParameters(q);
			// JSON is the default, replaced only by a value Enum.Parse accepts, as in LogPush.
			DataFormat dataFormat = DataFormat.Json;
			string tempValue;
			if (p.TryGetValue("format", out tempValue))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tempValue, true);
				}
				catch (ArgumentException)
				{
				}
			}
			// Special handling for compressed
			bool compressed = false;
			if (p.TryGetValue("compressed", out tempValue))
			{
				bool tempBool;
				if (Boolean.TryParse(tempValue, out tempBool))
					compressed = tempBool;
			}
			// Binary format or compressed true selects the byte path, as in LogPush.
			if (dataFormat != DataFormat.Binary && !compressed) // Strings!
			{
				string str=string.Empty;
				try
				{
					string _temp1;
					_temp1 = await api.GetAsync("Device/SubscribePush", q);
					str =  _temp1 ;
					BaseResultV3 _temp2 = SerializationHelper.Deserialize<BaseResultV3>( str, dataFormat);
					// The failing result is parsed again from str and thrown, then recovered once
					// more by the general catch below.
					if(_temp2.ResultCode != EnumResultCode.Success) 
					{
						BaseResultV3 _temp3 = SerializationHelper.Deserialize<BaseResultV3>(str, dataFormat);
						throw new APIException<BaseResultV3>(_temp3, WebExceptionStatus.Success);
					} 
					return _temp2;
					
				}
				catch (WebException wex)
				{
					string responseText =null;
					try 
					{
						BaseResultV3 resultObj = null;
						// With no response the error is NetworkError; otherwise the body is
						// decoded as in LogPush.
						if (wex.Response != null)
						{
							bool gzipped = false;
							if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
								gzipped = true;
							using (Stream responseStream = wex.Response.GetResponseStream())
							using (Stream responseData = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream as Stream)
							using (StreamReader reader = new StreamReader(responseData, Encoding.UTF8)) 
								responseText = reader.ReadToEnd();
							resultObj = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
							if (resultObj == null)
							{
								HttpWebResponse resp = wex.Response as HttpWebResponse;
								if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
								{
									resultObj = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									resultObj = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
								}
							}
						}
						else
						{
							resultObj = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
						}
						// Carries the transport status of the WebException.
						throw new APIException<BaseResultV3>(resultObj, wex.Status);
							
					} 
					catch (APIException)
					{
						throw;
					} 
					catch (Exception ex)
					{
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError , DebugInfo = responseText}, wex.Status);
					}
				} 
				catch (Exception e)
				{
					try
					{
						// Recovers the server's result from str after a non-Web failure, including
						// the non-Success exception above.
						BaseResultV3 result = SerializationHelper.Deserialize<BaseResultV3>(str, dataFormat);
						if (result != null)
						{
							throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
						}
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception innerE)
					{}
					// Throws ErrorResultV3 rather than BaseResultV3, as on every text path.
					throw new APIException<ErrorResultV3>(new ErrorResultV3() { DebugInfo = str, ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
				}
			}
			else // Binary!
			{
				byte[] bytes = null;
				try 
				{
					// If this throws, bytes stays null and the general catch ends in UnknownError.
					bytes = await api.GetDataAsync("Device/SubscribePush", q);
					var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>( new MemoryStream(bytes), dataFormat, compressed);
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
					return binaryResult;
				}
				catch (WebException wex)
				{
					byte[] responseBytes = null;
					try
					{
						BaseResultV3 errorResult = null;
						if (wex.Response != null)
						{
							responseBytes = Raldavan.Common.StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
							// errorResult stays null when there is no response, as in LogPush.
							errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseBytes), dataFormat, compressed);
						}
						throw new APIException<BaseResultV3>(errorResult, wex.Status);
					} 
					catch (APIException)
					{
						throw;
					} 
					catch (Exception ex)
					{
						// Parse failures on the error body report WebExceptionStatus.Success.
						throw new APIException<BaseResultV3>(new BaseResultV3 {ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}
				} 
				catch (Exception)
				{
					try
					{
						BaseResultV3 result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(bytes), dataFormat, compressed);
						if (result != null)
						{
							throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
						}
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception e)
					{}
					// Fallback without DebugInfo.
					throw new APIException<BaseResultV3>(new BaseResultV3 {ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
				}
			} // else Binary
		}
		/// <summary>
		/// Builds a URL for Device/SubscribePush from the same keys SubscribePush sends; no request
		/// is made.
		/// </summary>
		public string GetUrlForSubscribePush(RegisterPushNotificationRequest req = null)
		{
			Query q = new Query();
			if (req != null)
			{
				// Key set must stay in step with SubscribePush for the URL to match the call.
				q["notificationtarget"] = format(req.NotificationTarget);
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
			// Special handling for format
			Dictionary<string,string> p = api.AppendDefaultParameters(q);
			DataFormat dataFormat = DataFormat.Json;
			string tempValue;
			if (p.TryGetValue("format", out tempValue))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tempValue, true);
				}
				catch (ArgumentException) 
				{
				}
			}
			// Special handling for compressed
			bool compressed = false;
			if (p.TryGetValue("compressed", out tempValue))
			{
				bool tempBool;
				if (Boolean.TryParse(tempValue, out tempBool))
					compressed = tempBool;
			}
			// Only q and the endpoint path are passed to GetUrl.
			return api.GetUrl("Device/SubscribePush", q); ;
		}
		 /// <summary>
		 /// GET to Device/UnsubscribePush with only the shared keys of PersonalizedRequest, handled
		 /// exactly like LogPush.
		 /// </summary>
		 public async Task<DraneNo.WindowsPhone8.Model.Models.BaseResultV3> UnsubscribePush(PersonalizedRequest req = null)
				{
			Query q = new Query();
			if (req != null)
			{
				// No endpoint-specific key is added; only the fields every request type here
				// shares.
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
			// Special handling for format
			Dictionary<string,string> p = api.AppendDefaultParameters(q);
			DataFormat dataFormat = DataFormat.Json;
			string tempValue;
			if (p.TryGetValue("format", out tempValue))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tempValue, true);
				}
				catch (ArgumentException)
				{
				}
			}
			// Special handling for compressed
			bool compressed = false;
			if (p.TryGetValue("compressed", out tempValue))
			{
				bool tempBool;
				if (Boolean.TryParse(tempValue, out tempBool))
					compressed = tempBool;
			}
			// Binary format or compressed true selects the byte path.
			if (dataFormat != DataFormat.Binary && !compressed) // Strings!
			{
				string str=string.Empty;
				try
				{
					string _temp1;
					// A non-Web failure here leaves str empty for the general catch.
					_temp1 = await api.GetAsync("Device/UnsubscribePush", q);
					str =  _temp1 ;
					BaseResultV3 _temp2 = SerializationHelper.Deserialize<BaseResultV3>( str, dataFormat);
					if(_temp2.ResultCode != EnumResultCode.Success) 
					{
						BaseResultV3 _temp3 = SerializationHelper.Deserialize<BaseResultV3>(str, dataFormat);
						throw new APIException<BaseResultV3>(_temp3, WebExceptionStatus.Success);
					} 
					return _temp2;
					
				}
				catch (WebException wex)
				{
					string responseText =null;
					try 
					{
						BaseResultV3 resultObj = null;
						if (wex.Response != null)
						{
							bool gzipped = false;
							if (wex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
								gzipped = true;
							using (Stream responseStream = wex.Response.GetResponseStream())
							using (Stream responseData = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream as Stream)
							using (StreamReader reader = new StreamReader(responseData, Encoding.UTF8)) 
								responseText = reader.ReadToEnd();
							// The error body is parsed with the chosen format; a null result is
							// mapped by HTTP status below.
							resultObj = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
							if (resultObj == null)
							{
								HttpWebResponse resp = wex.Response as HttpWebResponse;
								if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
								{
									resultObj = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									resultObj = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
								}
							}
						}
						else
						{
							resultObj = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
						}
						// Carries the transport status of the WebException.
						throw new APIException<BaseResultV3>(resultObj, wex.Status);
							
					} 
					catch (APIException)
					{
						throw;
					} 
					catch (Exception ex)
					{
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError , DebugInfo = responseText}, wex.Status);
					}
				} 
				catch (Exception e)
				{
					try
					{
						// Parses str again to recover the server's own result.
						BaseResultV3 result = SerializationHelper.Deserialize<BaseResultV3>(str, dataFormat);
						if (result != null)
						{
							throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
						}
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception innerE)
					{}
					// Throws ErrorResultV3 with the raw text, as on the other text paths.
					throw new APIException<ErrorResultV3>(new ErrorResultV3() { DebugInfo = str, ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
				}
			}
			else // Binary!
			{
				byte[] bytes = null;
				try 
				{
					// If this throws, bytes stays null and the general catch ends in UnknownError.
					bytes = await api.GetDataAsync("Device/UnsubscribePush", q);
					var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>( new MemoryStream(bytes), dataFormat, compressed);
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<BaseResultV3>(binaryResult, WebExceptionStatus.Success);
					return binaryResult;
				}
				catch (WebException wex)
				{
					byte[] responseBytes = null;
					try
					{
						BaseResultV3 errorResult = null;
						if (wex.Response != null)
						{
							responseBytes = Raldavan.Common.StreamHelper.ReadToEnd(wex.Response.GetResponseStream(), false);
							// errorResult may stay null when there is no response.
							errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseBytes), dataFormat, compressed);
						}
						throw new APIException<BaseResultV3>(errorResult, wex.Status);
					} 
					catch (APIException)
					{
						throw;
					} 
					catch (Exception ex)
					{
						throw new APIException<BaseResultV3>(new BaseResultV3 {ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
					}
				} 
				catch (Exception)
				{
					try
					{
						BaseResultV3 result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(bytes), dataFormat, compressed);
						if (result != null)
						{
							throw new APIException<BaseResultV3>(result, WebExceptionStatus.Success);
						}
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception e)
					{}
					// Fallback without DebugInfo.
					throw new APIException<BaseResultV3>(new BaseResultV3 {ResultCode = EnumResultCode.UnknownError}, WebExceptionStatus.Success);
				}
			} // else Binary
		}
		/// <summary>
		/// Builds a URL for Device/UnsubscribePush from the same keys UnsubscribePush sends; no
		/// request is made.
		/// </summary>
		public string GetUrlForUnsubscribePush(PersonalizedRequest req = null)
		{
			Query q = new Query();
			if (req != null)
			{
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
			// Special handling for format
			Dictionary<string,string> p = api.AppendDefaultParameters(q);
			DataFormat dataFormat = DataFormat.Json;
			string tempValue;
			if (p.TryGetValue("format", out tempValue))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tempValue, true);
				}
				catch (ArgumentException) 
				{
				}
			}
			// Special handling for compressed
			bool compressed = false;
			if (p.TryGetValue("compressed", out tempValue))
			{
				bool tempBool;
				if (Boolean.TryParse(tempValue, out tempBool))
					compressed = tempBool;
			}
			// Only q and the endpoint path are passed to GetUrl.
			return api.GetUrl("Device/UnsubscribePush", q); ;
		}
    }
}
