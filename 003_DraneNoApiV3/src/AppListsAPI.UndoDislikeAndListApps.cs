/*
 * Wraps two AppLists endpoints as async calls that copy a request object into query parameters,
 * fetch the reply and return it as a typed result. Each method follows the same path: fill a
 * Query, let api.AppendDefaultParameters produce the full parameter set, and read format and
 * compressed from it. It then takes either the byte path (Binary or compressed) through
 * GetDataAsync and DeserializeStream, or the text path through GetAsync and Deserialize. A reply
 * whose ResultCode is not Success, a WebException, or a parse failure all end as an APIException
 * carrying a result object, with ParseError or NotFound filled in when no usable body exists.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using SerializationHelper = DraneNo.WindowsPhone8.Model.REST.SerializationHelper;

namespace DraneNo.ApiV3
{
	/// <summary>
	/// Client for the AppLists endpoints; it relies on the inherited api member for transport and
	/// default parameters, and on format to turn each request value into a query value.
	/// </summary>
	public class AppListsAPI : DraneNoAPIV3Base {
		/// <summary>
		/// Sends an undo-dislike for one app list item and returns the BaseResultV3 only when its
		/// ResultCode is Success; every other outcome is thrown as an APIException. A null req
		/// leaves the Query empty, so only the defaults from AppendDefaultParameters can then
		/// decide format and compression.
		/// </summary>
		public async Task<BaseResultV3> undoDislikeAppListItem(AppListItemRequest req) {
			Query q = new Query();
			if (req != null) {
				q["applistid"] = format(req.AppListId);
				q["publisherid"] = format((object)req.PublisherId);
				q["applistitemid"] = format((object)req.AppListItemId);
				q["token"] = format(req.Token);
				q["uniqueid"] = format(req.UniqueId);
				q["countrycode"] = format(req.CountryCode);
				q["osversion"] = format(req.OsVersion);
				q["clientversion"] = format(req.ClientVersion);
				q["currentuiculture"] = format(req.CurrentUICulture);
				q["currentculture"] = format(req.CurrentCulture);
				q["schemaversion"] = format((object)req.SchemaVersion);
				q["format"] = format((object)req.Format);
				q["networkinterfacetype"] = format((object)req.NetworkInterfaceType);
				q["screenpixelheight"] = format((object)req.ScreenPixelHeight);
				q["screenpixelwidth"] = format((object)req.ScreenPixelWidth);
				q["statistics"] = format((object)req.Statistics);
				q["nocache"] = format((object)req.NoCache);
				q["companionapp"] = format((object)req.CompanionApp);
				q["previewmode"] = format((object)req.PreviewMode);
				q["deviceid"] = format(req.DeviceId);
				q["region"] = format((object)req.Region);
				q["devicetype"] = format(req.DeviceType);
				q["platformfilter"] = format((object)req.PlatformFilter);
				q["clientplatform"] = format((object)req.ClientPlatform);
				q["clientappid"] = format((object)req.ClientAppId);
			}
			// Xml and uncompressed are the fallbacks when the parameters say nothing usable.
			DataFormat dataFormat = DataFormat.Xml;
			bool compressed = false;
			// Format and compression are read from the parameter set returned here, not from q
			// alone, so defaults can decide them.
			var allParameters = api.AppendDefaultParameters(q);
			string strFormat;
			if (allParameters.TryGetValue("format", out strFormat)) {
				try {
					// Parsing ignores case, so "binary" and "BINARY" both select
					// DataFormat.Binary. An unknown name such as "abc" throws ArgumentException,
					// which is swallowed and leaves Xml; a null value throws
					// ArgumentNullException, a subclass, and is swallowed the same way.
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true);
				} catch (ArgumentException) {
				}
			}
			bool tmpCompressed;
			// strFormat is reused as a scratch variable. bool.TryParse accepts only true or false
			// in any letter case, so "1" or "yes" leave compressed false.
			if (allParameters.TryGetValue("compressed", out strFormat) && bool.TryParse(strFormat, out tmpCompressed)) {
				compressed = tmpCompressed;
			}
			Dictionary<string, string> headers = new Dictionary<string,string>();
			headers.Add("Content-Type", dataFormat.ConvertToContentType());
			headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));
			// Binary replies and any compressed reply are read as raw bytes so DeserializeStream
			// can decode them with the same format and compressed flags. Everything else goes to
			// the text path below; for example, format=xml with compressed=true still takes this
			// byte path.
			if (dataFormat == DataFormat.Binary || compressed) {
				byte[] r = null;
				try {
					r = await api.GetDataAsync("AppLists/UndoDislikeAppListItem", q);
					BaseResultV3 resultBase = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(r), dataFormat, compressed);
					if (resultBase.ResultCode != EnumResultCode.Success) {
						// Status Success marks that the transport worked. This APIException is not
						// a WebException, so it falls to the general catch below, which rebuilds
						// it from r.
						throw new APIException<BaseResultV3>(resultBase, WebExceptionStatus.Success);
					}
					return resultBase;
				} catch (WebException e) {
					byte[] errorData = null;
					try {
						BaseResultV3 resultBase = null;
						if (e.Response != null) {
							// The error body is buffered in full before parsing. Without any
							// response, resultBase stays null and the thrown exception carries no
							// result object.
							errorData = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);
							resultBase = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(errorData), dataFormat, compressed);
						}
						throw new APIException<BaseResultV3>(resultBase, e.Status);
					} catch (APIException) {
						throw;
					} catch (Exception) {
						// Any failure while reading or parsing the error body becomes ParseError,
						// reported with status Success rather than e.Status.
						throw new APIException<BaseResultV3>(new BaseResultV3 {
							ResultCode = EnumResultCode.ParseError,
						}, WebExceptionStatus.Success);
					}
				} catch (Exception) {
					// Reached for the non-success APIException and for every other failure. When
					// GetDataAsync itself threw, r is still null and new MemoryStream(null) throws
					// ArgumentNullException, so the outcome is ParseError.
					try {
						BaseResultV3 resultBase = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(r), dataFormat, compressed);
						throw new APIException<BaseResultV3>(resultBase, WebExceptionStatus.Success);
					} catch (APIException) {
						throw;
					} catch (Exception) {
						throw new APIException<BaseResultV3>(new BaseResultV3 {
							ResultCode = EnumResultCode.ParseError,
						}, WebExceptionStatus.Success);
					}
				}
			}
			// Starts empty so the general catch has a defined value to parse when GetAsync fails
			// before assigning it.
			string responseText = string.Empty;
			try {
				responseText = await api.GetAsync("AppLists/UndoDislikeAppListItem", q);
				BaseResultV3 resultBase = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
				if (resultBase.ResultCode != EnumResultCode.Success) {
					throw new APIException<BaseResultV3>(SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat), WebExceptionStatus.Success);
				}
				return resultBase;
			} catch (WebException we) {
				String s = null;
				try {
					BaseResultV3 res = null;
					if (we.Response != null) {
						bool isStreamGzipped = false;
						// The error body is decompressed only when the response declares
						// Content-Encoding gzip; any other encoding is read as plain UTF-8 text.
						if (we.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
							isStreamGzipped = true;
						}
						using (Stream rs = we.Response.GetResponseStream())
						using (Stream ds = isStreamGzipped ? new GZipStream(rs, CompressionMode.Decompress) : rs)
						using (StreamReader reader = new StreamReader(ds, Encoding.UTF8)) {
							s = reader.ReadToEnd();
						}
						res = SerializationHelper.Deserialize<BaseResultV3>(s, dataFormat);
						// When Deserialize yields null, an HTTP 404 maps to NotFound, and any
						// other status to ParseError with the raw body kept in DebugInfo.
						if (res == null) {
							var httpResponse = we.Response as HttpWebResponse;
							if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) {
								res = new BaseResultV3 {
									ResultCode = EnumResultCode.NotFound
								};
							} else {
								res = new BaseResultV3 {
									ResultCode = EnumResultCode.ParseError,
									DebugInfo = s,
								};
							}
						}
					} else {
						// A WebException without a response, such as a failed connection, is
						// reported as NotFound together with the exception's own status.
						res = new BaseResultV3 {
							ResultCode = EnumResultCode.NotFound,
						};
					}
					throw new APIException<BaseResultV3>(res, we.Status);
				} catch (APIException) {
					throw;
				} catch (Exception) {
					// Errors while reading or parsing the body keep we.Status and put whatever
					// text was read into DebugInfo; s is still null if reading failed before
					// ReadToEnd returned.
					throw new APIException<BaseResultV3>(new BaseResultV3 {
						ResultCode = EnumResultCode.ParseError,
						DebugInfo = s,
					}, we.Status);
				}
			} catch (Exception) {
				// This catch also receives the APIException thrown at the non-success check.
				// Parsing responseText again and rethrowing keeps that result. If responseText is still empty because
				// GetAsync failed, parsing fails and ParseError follows.
				try {
					BaseResultV3 resultBase = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
					throw new APIException<BaseResultV3>(resultBase, WebExceptionStatus.Success);
				} catch (APIException) {
					throw;
				} catch (Exception) {
					// This failure throws APIException<ErrorResultV3> instead of the BaseResultV3
					// form, so a catch written only for APIException<BaseResultV3> does not
					// receive it.
					throw new APIException<ErrorResultV3>(new ErrorResultV3 {
						ResultCode = EnumResultCode.ParseError,
						DebugInfo = responseText,
					}, WebExceptionStatus.Success);
				}
			}
		}

		/// <summary>
		/// Fetches apps for an app list and returns the ActivityResultV3 only when its ResultCode
		/// is Success. The query adds selection keys such as excludeapplistid, numberofitems,
		/// skipitemidlist and relateditemsid to the device and client keys shared with
		/// undoDislikeAppListItem.
		/// </summary>
		public async Task<ActivityResultV3> ListApps(MultiListRequest req) {
			Query q = new Query();
			if (req != null) {
				q["applistid"] = format(req.AppListId);
				q["excludeapplistid"] = format((object)req.ExcludeAppListId);
				q["publisherid"] = format((object)req.PublisherId);
				q["relateditemstype"] = format(req.RelatedItemsType);
				q["relateditemsid"] = format((object)req.RelatedItemsId);
				q["numberofitems"] = format((object)req.NumberOfItems);
				q["skipitemidlist"] = format((object)req.SkipItemIdList);
				q["trackonimpression"] = format((object)req.TrackOnImpression);
				q["applistitemid"] = format((object)req.AppListItemId);
				q["ratingid"] = format((object)req.RatingId);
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
			// Format and compression are resolved exactly as in undoDislikeAppListItem: Xml and
			// uncompressed unless the merged parameters parse otherwise.
			DataFormat dataFormat = DataFormat.Xml;
			bool compressed = false;
			var allParameters = api.AppendDefaultParameters(q);
			string strFormat;
			if (allParameters.TryGetValue("format", out strFormat)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strFormat, true);
				} catch (ArgumentException) {
				}
			}
			bool tmpCompressed;
			if (allParameters.TryGetValue("compressed", out strFormat) && bool.TryParse(strFormat, out tmpCompressed)) {
				compressed = tmpCompressed;
			}
			Dictionary<string, string> headers = new Dictionary<string,string>();
			headers.Add("Content-Type", dataFormat.ConvertToContentType());
			headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));
			// Byte path for Binary or compressed replies, with the same flow as in
			// undoDislikeAppListItem.
			if (dataFormat == DataFormat.Binary || compressed) {
				byte[] r = null;
				try {
					r = await api.GetDataAsync("AppLists/ListApps", q);
					ActivityResultV3 resultBase = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(r), dataFormat, compressed);
					if (resultBase.ResultCode != EnumResultCode.Success) {
						// Not a WebException, so this lands in the general catch below, which
						// reparses r and throws again with the same result.
						throw new APIException<ActivityResultV3>(resultBase, WebExceptionStatus.Success);
					}
					return resultBase;
				} catch (WebException e) {
					byte[] errorData = null;
					try {
						// The error body is read from the response, since r is still null when
						// GetDataAsync threw.
						ActivityResultV3 resultBase = null;
						if (e.Response != null) {
							errorData = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);
							resultBase = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(errorData), dataFormat, compressed);
						}
						throw new APIException<ActivityResultV3>(resultBase, e.Status);
					} catch (APIException<ActivityResultV3>) {
						throw;
					} catch (Exception) {
						throw new APIException<ActivityResultV3>(new ActivityResultV3 {
							ResultCode = EnumResultCode.ParseError,
						}, WebExceptionStatus.Success);
					}
				} catch (Exception) {
					// r is null when GetDataAsync threw something other than a WebException; the
					// MemoryStream constructor then throws, and the outcome is ParseError.
					try {
						ActivityResultV3 resultBase = SerializationHelper.DeserializeStream<ActivityResultV3>(new MemoryStream(r), dataFormat, compressed);
						throw new APIException<ActivityResultV3>(resultBase, WebExceptionStatus.Success);
					} catch (APIException<ActivityResultV3>) {
						throw;
					} catch (Exception) {
						throw new APIException<ActivityResultV3>(new ActivityResultV3 {
							ResultCode = EnumResultCode.ParseError,
						}, WebExceptionStatus.Success);
					}
				}
			}
			// Text path: responseText starts empty so the general catch can still attempt a parse
			// after GetAsync fails.
			string responseText = string.Empty;
			try {
				responseText = await api.GetAsync("AppLists/ListApps", q);
				ActivityResultV3 resultBase = SerializationHelper.Deserialize<ActivityResultV3>(responseText, dataFormat);
				if (resultBase.ResultCode != EnumResultCode.Success) {
					throw new APIException<ActivityResultV3>(SerializationHelper.Deserialize<ActivityResultV3>(responseText, dataFormat), WebExceptionStatus.Success);
				}
				return resultBase;
			} catch (WebException we) {
				String s = null;
				try {
					ActivityResultV3 res = null;
					if (we.Response != null) {
						bool isStreamGzipped = false;
						// Gzip is detected only from the error response's Content-Encoding header;
						// other bodies are read as UTF-8.
						if (we.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
							isStreamGzipped = true;
						}
						using (Stream rs = we.Response.GetResponseStream())
						using (Stream ds = isStreamGzipped ? new GZipStream(rs, CompressionMode.Decompress) : rs)
						using (StreamReader reader = new StreamReader(ds, Encoding.UTF8)) {
							s = reader.ReadToEnd();
						}
						res = SerializationHelper.Deserialize<ActivityResultV3>(s, dataFormat);
						// A body that yields no result maps to NotFound on HTTP 404, and otherwise
						// to ParseError with the text in DebugInfo.
						if (res == null) {
							var httpResponse = we.Response as HttpWebResponse;
							if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) {
								res = new ActivityResultV3 {
									ResultCode = EnumResultCode.NotFound
								};
							} else {
								res = new ActivityResultV3 {
									ResultCode = EnumResultCode.ParseError,
									DebugInfo = s,
								};
							}
						}
					} else {
						// No response at all, such as a connection failure, is reported as
						// NotFound with the WebException's status.
						res = new ActivityResultV3 {
							ResultCode = EnumResultCode.NotFound,
						};
					}
					throw new APIException<ActivityResultV3>(res, we.Status);
				} catch (APIException) {
					throw;
				} catch (Exception) {
					throw new APIException<ActivityResultV3>(new ActivityResultV3 {
						ResultCode = EnumResultCode.ParseError,
						DebugInfo = s,
					}, we.Status);
				}
			} catch (Exception) {
				// Rebuilds the exception from responseText for the non-success case. If that parse
				// fails, the exception type switches to APIException<ErrorResultV3> with the raw
				// text in DebugInfo.
				try {
					ActivityResultV3 resultBase = SerializationHelper.Deserialize<ActivityResultV3>(responseText, dataFormat);
					throw new APIException<ActivityResultV3>(resultBase, WebExceptionStatus.Success);
				} catch (APIException) {
					throw;
				} catch (Exception) {
					throw new APIException<ErrorResultV3>(new ErrorResultV3 {
						ResultCode = EnumResultCode.ParseError,
						DebugInfo = responseText,
					}, WebExceptionStatus.Success);
				}
			}
		}
	}
}
