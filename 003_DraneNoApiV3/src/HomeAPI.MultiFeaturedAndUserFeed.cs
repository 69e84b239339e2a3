/*
 * Calls two Home endpoints, MultiFeaturedMetadata and GetUserFeed, and turns each reply into a
 * typed result or an APIException. Both methods run the same pipeline. They copy request fields
 * into a Query and let the api object add its defaults. They then read the format and compressed
 * entries back to choose a text or a byte transport, and deserialize the reply. A non-success
 * ResultCode, a WebException or a parse failure each ends in an APIException whose payload holds a
 * ResultCode, and sometimes the raw body in DebugInfo or the WebException status. The two methods
 * differ only in endpoint, request type, query keys and result type, so a change to the pipeline
 * in one needs the same change in the other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;

using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;

using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.Models.x3FeatureLayers;

namespace DraneNo.ApiV3
{
	/// <summary>
	/// Relies on api and format from DraneNoAPIV3Base and keeps no state of its own, so every call
	/// builds its own query and parse settings.
	/// </summary>
	public class HomeAPI : DraneNoAPIV3Base
	{
		#region APIs

		/// <exception cref="Raldavan.Common.REST.APIException"/>
		public async Task<MultiFeaturedMetadata> MultiFeaturedMetadataAsync(RequestBaseV3 req)
		{
			// With a null req the query stays empty, and only what AppendDefaultParameters
			// supplies decides format and compression.
			var parameters = new Query();
			if (req != null)
			{
				parameters["countrycode"] = this.format(req.CountryCode);
				parameters["osversion"] = this.format(req.OsVersion);
				parameters["clientversion"] = this.format(req.ClientVersion);
				parameters["currentuiculture"] = this.format(req.CurrentUICulture);
				parameters["currentculture"] = this.format(req.CurrentCulture);
				parameters["schemaversion"] = this.format(req.SchemaVersion);
				parameters["format"] = this.format(req.Format);
				parameters["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
				parameters["screenpixelheight"] = this.format(req.ScreenPixelHeight);
				parameters["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
				parameters["statistics"] = this.format(req.Statistics);
				parameters["nocache"] = this.format(req.NoCache);
				parameters["companionapp"] = this.format(req.CompanionApp);
				parameters["previewmode"] = this.format(req.PreviewMode);
				parameters["deviceid"] = this.format(req.DeviceId);
				parameters["region"] = this.format(req.Region);
				parameters["devicetype"] = this.format(req.DeviceType);
				parameters["platformfilter"] = this.format(req.PlatformFilter);
				parameters["clientplatform"] = this.format(req.ClientPlatform);
				parameters["clientappid"] = this.format(req.ClientAppId);
			}

			// Undefined and false are the fallbacks kept when the map holds no usable format or
			// compressed entry.
			var fmt = DataFormat.Undefined;
			bool compressed = false;

			// Format and compression are read from the map this returns, not from req, so the
			// transport follows whatever this map holds for those keys.
			var ep = this.api.AppendDefaultParameters(parameters);
			string fmtStr;
			if (ep.TryGetValue("format", out fmtStr))
			{
				try
				{
					// Parsing ignores case, so "binary" and "BINARY" both give DataFormat.Binary;
					// an unknown name throws ArgumentException, which is swallowed and leaves fmt
					// Undefined.
					fmt = (DataFormat)Enum.Parse(typeof(DataFormat), fmtStr, true);
				}
				catch (ArgumentException)
				{
				}
			}
			if (ep.TryGetValue("compressed", out fmtStr))
			{
				bool c;
				// Only strings that bool.TryParse accepts, such as "true" or "False", change the
				// flag; "1" or "yes" leave it false.
				if (bool.TryParse(fmtStr, out c))
				{
					compressed = c;
				}
			}

			var headers = new Dictionary<string, string>();
			headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(fmt));
			// Content-Encoding is gzip when compressed, otherwise binary for the Raw format and
			// UTF-8 for every other format; for example, Raw uncompressed gives binary.
			headers.Add("Content-Encoding", compressed ? "gzip" : fmt == DataFormat.Raw ? "binary" : "UTF-8");
			// Only an uncompressed, non-Binary format takes the string path. Binary, or any format
			// with compressed true, goes to the byte path in the else branch. For example, Raw
			// with compressed false is read as a string.
			if (fmt != DataFormat.Binary &&
				!compressed)
			{
				string response = string.Empty;
				try
				{
					response = await this.api.GetAsync("Home/MultiFeaturedMetadata", parameters);

					MultiFeaturedMetadata result = SerializationHelper.Deserialize<MultiFeaturedMetadata>(response, fmt);
					// This throw sits inside the try, so it is caught by the general catch below,
					// which parses the response again and throws a fresh APIException carrying
					// that result.
					if (result.ResultCode != EnumResultCode.SUCCESS)
					{
						var errorResult = SerializationHelper.Deserialize<MultiFeaturedMetadata>(response, fmt);
						throw new APIException<MultiFeaturedMetadata>(errorResult);
					}
					else
					{
						return result;
					}
				}
				catch (WebException webException)
				{
					// Holds the error body so the fallback can attach what was read; it stays null
					// if reading fails before ReadToEnd returns.
					string r = null;
					try
					{
						MultiFeaturedMetadata result = null;
						if (webException.Response != null)
						{
							bool isGzip = false;
							// Only an exact "gzip" Content-Encoding header on the error response
							// switches to decompression; any other value, or none, reads the
							// stream as plain UTF-8 text.
							if (webException.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
								isGzip = true;
							}
							using (var responseStream = webException.Response.GetResponseStream())
							using (var stream = isGzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
							using (var sr = new StreamReader(stream, Encoding.UTF8))
							{
								r = sr.ReadToEnd();
							}

							// When the body deserializes to null, the status decides the code: 404
							// gives FAILURE_NO_DATA_FOUND, and any other status gives
							// FAILURE_UNABLE_TO_PARSE_RESPONSE with the raw body in DebugInfo.
							result = SerializationHelper.Deserialize<MultiFeaturedMetadata>(r, fmt);
							if (result == null)
							{
								var httpResponse = webException.Response as HttpWebResponse;
								if (httpResponse != null &&
									(int)httpResponse.StatusCode == 404)
								{
									result = new MultiFeaturedMetadata()
									{
										ResultCode = EnumResultCode.FAILURE_NO_DATA_FOUND
									};
								}
								else
								{
									result = new MultiFeaturedMetadata()
									{
										ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE,
										DebugInfo = r
									};
								}
							}
						}
						else
						{
							// A WebException that carries no response object is reported as
							// FAILURE_NO_DATA_FOUND.
							result = new MultiFeaturedMetadata()
							{
								ResultCode = EnumResultCode.FAILURE_NO_DATA_FOUND
							};
						}
						// The WebException status travels with the payload, and the catch just
						// below rethrows this exception unchanged so that the general catch does
						// not replace it.
						throw new APIException<MultiFeaturedMetadata>(result, webException.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Any failure while reading or parsing the error body, including a
						// decompression error, becomes FAILURE_UNABLE_TO_PARSE_RESPONSE with
						// whatever text r had reached.
						throw new APIException<MultiFeaturedMetadata>(new MultiFeaturedMetadata()
						{
							ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE,
							DebugInfo = r
						}, webException.Status);
					}
				}
				catch (Exception)
				{
					// Reached for failures other than WebException, including the non-success
					// APIException thrown above; if GetAsync itself failed, response is still
					// string.Empty.
					try
					{
						var result = SerializationHelper.Deserialize<MultiFeaturedMetadata>(response, fmt);
						throw new APIException<MultiFeaturedMetadata>(result);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// When this second parse also fails, the payload is an ErrorResultV3
						// rather than MultiFeaturedMetadata, so a caller catching only
						// APIException<MultiFeaturedMetadata> will not see it; the raw text goes
						// to DebugInfo.
						throw new APIException<ErrorResultV3>(new ErrorResultV3()
						{
							ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE,
							DebugInfo = response
						});
					}
				}
			}
			else
			{
				byte[] response = null;
				try
				{
					response = await this.api.GetDataAsync("Home/MultiFeaturedMetadata", parameters);

					// The byte path passes compressed to DeserializeStream, so decompression is
					// left to the serializer instead of being done here.
					MultiFeaturedMetadata result = SerializationHelper.DeserializeStream<MultiFeaturedMetadata>(new MemoryStream(response), fmt, compressed);
					// As on the string path, this throw is caught by the general catch below,
					// which deserializes the same bytes again.
					if (result.ResultCode != EnumResultCode.SUCCESS)
					{
						throw new APIException<MultiFeaturedMetadata>(result);
					}
					return result;
				}
				catch (WebException webException)
				{
					byte[] r = null;
					try
					{
						MultiFeaturedMetadata result = null;
						if (webException.Response != null)
						{
							// The error body is read whole and given to the same deserializer with
							// the same fmt and compressed settings, without the gzip header check
							// or the null fallback of the string path.
							r = StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);
							result = SerializationHelper.DeserializeStream<MultiFeaturedMetadata>(new MemoryStream(r), fmt, compressed);
						}
						else
						{
							// A failure with no response object is reported as no data found.
							result = new MultiFeaturedMetadata()
							{
								ResultCode = EnumResultCode.FAILURE_NO_DATA_FOUND
							};
						}
						throw new APIException<MultiFeaturedMetadata>(result, webException.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Parse failures on the byte path carry no DebugInfo and no WebException
						// status.
						throw new APIException<MultiFeaturedMetadata>(new MultiFeaturedMetadata()
						{
							ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE
						});
					}
				}
				catch (Exception)
				{
					try
					{
						// If GetDataAsync threw before response was assigned, response is null and
						// new MemoryStream(null) throws ArgumentNullException, which ends in the
						// fallback below.
						var result = SerializationHelper.DeserializeStream<MultiFeaturedMetadata>(new MemoryStream(response), fmt, compressed);
						throw new APIException<MultiFeaturedMetadata>(result);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<MultiFeaturedMetadata>(new MultiFeaturedMetadata()
						{
							ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE
						});
					}
				}
			}
		}

		/// <exception cref="Raldavan.Common.REST.APIException"/>
		public async Task<MyFeedResult> GetUserFeedAsync(UserFeedRequestV3 req)
		{
			// Runs the same pipeline as MultiFeaturedMetadataAsync against Home/GetUserFeed, with
			// sign-on, feed-section and paging keys added to the shared request fields.
			var parameters = new Query();
			if (req != null)
			{
				parameters["companionapp"] = this.format(req.CompanionApp);
				parameters["previewmode"] = this.format(req.PreviewMode);
				parameters["countrycode"] = this.format(req.CountryCode);
				parameters["osversion"] = this.format(req.OsVersion);
				parameters["clientversion"] = this.format(req.ClientVersion);
				parameters["currentuiculture"] = this.format(req.CurrentUICulture);
				parameters["currentculture"] = this.format(req.CurrentCulture);
				parameters["schemaversion"] = this.format(req.SchemaVersion);
				parameters["format"] = this.format(req.Format);
				parameters["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
				parameters["screenpixelheight"] = this.format(req.ScreenPixelHeight);
				parameters["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
				parameters["deviceid"] = this.format(req.DeviceId);
				parameters["region"] = this.format(req.Region);
				parameters["statistics"] = this.format(req.Statistics);
				parameters["nocache"] = this.format(req.NoCache);
				// wl.clientid and wl.token carry ClientId and Token, and psi, xli and signon carry
				// the sign-on ticket and provider fields, each converted through format like the
				// rest.
				parameters["wl.clientid"] = this.format(req.ClientId);
				parameters["wl.token"] = this.format(req.Token);
				parameters["filter"] = this.format(req.Filter);
				parameters["psi"] = this.format(req.PsnSignOnTicket);
				parameters["xli"] = this.format(req.XboxLiveSignOnTicket);
				parameters["signon"] = this.format(req.SignOnProviderType);
				parameters["type"] = this.format(req.Type);
				parameters["incfeed"] = this.format(req.Incfeed);
				parameters["incsuggestions"] = this.format(req.Incsuggestions);
				parameters["incotherplayed"] = this.format(req.Incotherplayed);
				parameters["increcent"] = this.format(req.Increcent);
				parameters["incwish"] = this.format(req.Incwish);
				// All three paging keys are set from req together, and this method does not choose
				// between token paging and page-number paging.
				parameters["pagetoken"] = this.format(req.PageToken);
				parameters["page"] = this.format(req.Page);
				parameters["pagesize"] = this.format(req.PageSize);
				parameters["devicetype"] = this.format(req.DeviceType);
				parameters["platformfilter"] = this.format(req.PlatformFilter);
				parameters["clientplatform"] = this.format(req.ClientPlatform);
				parameters["clientappid"] = this.format(req.ClientAppId);
			}

			var fmt = DataFormat.Undefined;
			bool compressed = false;

			var ep = this.api.AppendDefaultParameters(parameters);
			string fmtStr;
			if (ep.TryGetValue("format", out fmtStr))
			{
				try
				{
					// As in the metadata call, an unrecognized format name leaves fmt Undefined,
					// and Undefined still takes the string path.
					fmt = (DataFormat)Enum.Parse(typeof(DataFormat), fmtStr, true);
				}
				catch (ArgumentException)
				{
				}
			}
			if (ep.TryGetValue("compressed", out fmtStr))
			{
				bool c;
				if (bool.TryParse(fmtStr, out c))
				{
					compressed = c;
				}
			}

			var headers = new Dictionary<string, string>();
			headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(fmt));
			headers.Add("Content-Encoding", compressed ? "gzip" : fmt == DataFormat.Raw ? "binary" : "UTF-8");
			// Binary or compressed replies are fetched as bytes from the same endpoint, so both
			// branches must keep the same endpoint string.
			if (fmt != DataFormat.Binary &&
				!compressed)
			{
				string response = string.Empty;
				try
				{
					response = await this.api.GetAsync("Home/GetUserFeed", parameters);

					MyFeedResult result = SerializationHelper.Deserialize<MyFeedResult>(response, fmt);
					// This non-success throw is caught by the general catch and replaced by an
					// APIException built from a second parse.
					if (result.ResultCode != EnumResultCode.SUCCESS)
					{
						var errorResult = SerializationHelper.Deserialize<MyFeedResult>(response, fmt);
						throw new APIException<MyFeedResult>(errorResult);
					}
					else
					{
						return result;
					}
				}
				catch (WebException webException)
				{
					string r = null;
					try
					{
						MyFeedResult result = null;
						if (webException.Response != null)
						{
							bool isGzip = false;
							if (webException.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
								isGzip = true;
							}
							using (var responseStream = webException.Response.GetResponseStream())
							using (var stream = isGzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
							using (var sr = new StreamReader(stream, Encoding.UTF8))
							{
								r = sr.ReadToEnd();
							}

							result = SerializationHelper.Deserialize<MyFeedResult>(r, fmt);
							// A null parse falls back by status: 404 maps to
							// FAILURE_NO_DATA_FOUND, and other statuses map to
							// FAILURE_UNABLE_TO_PARSE_RESPONSE with the body kept in DebugInfo.
							if (result == null)
							{
								var httpResponse = webException.Response as HttpWebResponse;
								if (httpResponse != null &&
									(int)httpResponse.StatusCode == 404)
								{
									result = new MyFeedResult()
									{
										ResultCode = EnumResultCode.FAILURE_NO_DATA_FOUND
									};
								}
								else
								{
									result = new MyFeedResult()
									{
										ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE,
										DebugInfo = r
									};
								}
							}
						}
						else
						{
							// A WebException with no response object gives FAILURE_NO_DATA_FOUND,
							// and the WebException status is still attached below.
							result = new MyFeedResult()
							{
								ResultCode = EnumResultCode.FAILURE_NO_DATA_FOUND
							};
						}
						throw new APIException<MyFeedResult>(result, webException.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<MyFeedResult>(new MyFeedResult()
						{
							ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE,
							DebugInfo = r
						}, webException.Status);
					}
				}
				catch (Exception)
				{
					try
					{
						var result = SerializationHelper.Deserialize<MyFeedResult>(response, fmt);
						throw new APIException<MyFeedResult>(result);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// This payload is again an ErrorResultV3, not a MyFeedResult, so callers
						// must also catch the base APIException.
						throw new APIException<ErrorResultV3>(new ErrorResultV3()
						{
							ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE,
							DebugInfo = response
						});
					}
				}
			}
			else
			{
				byte[] response = null;
				try
				{
					response = await this.api.GetDataAsync("Home/GetUserFeed", parameters);

					MyFeedResult result = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(response), fmt, compressed);
					if (result.ResultCode != EnumResultCode.SUCCESS)
					{
						// This throw is also caught by the general catch below and rebuilt from
						// the same bytes.
						throw new APIException<MyFeedResult>(result);
					}
					return result;
				}
				catch (WebException webException)
				{
					byte[] r = null;
					try
					{
						MyFeedResult result = null;
						if (webException.Response != null)
						{
							// The error bytes go through the same settings as a successful reply,
							// so a body that does not match fmt ends in the parse-failure branch.
							r = StreamHelper.ReadToEnd(webException.Response.GetResponseStream(), false);
							result = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(r), fmt, compressed);
						}
						else
						{
							result = new MyFeedResult()
							{
								ResultCode = EnumResultCode.FAILURE_NO_DATA_FOUND
							};
						}
						throw new APIException<MyFeedResult>(result, webException.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<MyFeedResult>(new MyFeedResult()
						{
							ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE
						});
					}
				}
				catch (Exception)
				{
					try
					{
						// A null response here throws from the MemoryStream constructor, and the
						// fallback below then reports FAILURE_UNABLE_TO_PARSE_RESPONSE without
						// DebugInfo.
						var result = SerializationHelper.DeserializeStream<MyFeedResult>(new MemoryStream(response), fmt, compressed);
						throw new APIException<MyFeedResult>(result);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<MyFeedResult>(new MyFeedResult()
						{
							ResultCode = EnumResultCode.FAILURE_UNABLE_TO_PARSE_RESPONSE
						});
					}
				}
			}
		}

		#endregion
	}
}
