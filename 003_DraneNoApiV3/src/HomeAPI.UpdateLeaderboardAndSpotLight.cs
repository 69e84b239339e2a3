/*
 * Calls two Home endpoints of the service, turning each request object's properties into query
 * parameters with format and merging them with defaults through api. A data format (Xml unless a
 * parsable format value is present) and a compression flag are read from the merged parameters.
 * The leaderboard update sends a GET and returns nothing. The spotlight call either POSTs a
 * serialized body and parses text, or fetches raw bytes and parses a stream. Spotlight failures
 * surface as APIException carrying a result object, a result code and a web status.
 */
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.Models;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.REST;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
	public partial class HomeAPI: DraneNoAPIV3Base
	{
		/// <summary>
		/// Completes when the GET to Home/UpdateLeaderboard completes; no response body is read or
		/// returned.
		/// </summary>
		public async Task UpdateLeaderBoardAsync(LeaderBoardRequestV3 req)
		{
			var q = new Query();
			// A null req is allowed; the query then starts empty and no request field is set from
			// it.
			if (req != null)
			{
				q["pagesize"] = format(req.PageSize);
				q["leaderboardversion"] = format(req.LeaderBoardVersion);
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

			// format and compressed are looked up in the dictionary returned here rather than in
			// q; req sets no compressed key, so that value can only come from this dictionary.
			var dict = api.AppendDefaultParameters(q);
			string tmpstr;
			var dataFormat = DataFormat.Xml;
			if (dict.TryGetValue("format", out tmpstr))
			{
				try
				{
					// Parsing ignores case, so "json" and "JSON" match the same member; a value no
					// member matches throws ArgumentException, which is swallowed and leaves Xml.
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tmpstr, true);
				}
				catch (ArgumentException)
				{
				}
			}
			bool compress = false;
			if (dict.TryGetValue("compressed", out tmpstr))
			{
				bool tmp;
				// Only text bool.TryParse accepts, "true" or "false" in any case, changes the
				// flag; anything else leaves it false.
				if (bool.TryParse(tmpstr, out tmp))
					compress = tmp;
			}
			
			await api.GetAsync("Home/UpdateLeaderboard", q);
		}

		/// <summary>
		/// notifyAfterBytes, notification and chunkTimeout are passed only to PostAsync on the text
		/// path; the byte path does not use them.
		/// </summary>
		public async Task<SpotLightResultV3> GetSpotLightAsync(SpotlightRequestV3 req, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 30000)
		{
			var q = new Query();
			if (req != null)
			{
				q["pageindex"] = format(req.PageIndex);
				q["pagesize"] = format(req.PageSize);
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

			var dict = api.AppendDefaultParameters(q);
			string tmpstr;
			var dataFormat = DataFormat.Xml;
			if (dict.TryGetValue("format", out tmpstr))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), tmpstr, true);
				}
				catch (ArgumentException)
				{
				}
			}
			bool compress = false;
			if (dict.TryGetValue("compressed", out tmpstr))
			{
				bool tmp;
				if (bool.TryParse(tmpstr, out tmp))
					compress = tmp;
			}
			
			var hd = new Dictionary<string, string>();
			hd.Add("Content-Type", dataFormat.ConvertToContentType());
			// Checked in order: compress gives gzip even for Binary, otherwise Binary gives
			// binary, and anything else, such as uncompressed Xml, gives UTF-8.
			hd.Add("Content-Encoding", compress ? "gzip" : dataFormat == DataFormat.Binary ? "binary" : "UTF-8");
			var headerDictionary = hd;
			
			// Uncompressed Xml takes this branch; compressed "true" or format Binary takes the
			// byte branch below.
			if (dataFormat != DataFormat.Binary && !compress)
			{
				string responseText = string.Empty;
				SpotLightResultV3 result = null;
				try
				{
					//compound APIs are messages and their serializations are assumed to be text, so cannot use the below method
					using (var ms = new MemoryStream())
					{
						//must serialize current body to create required content type and content
						if (req != null)
						{
							req.Body.WriteToStream(ms);
							// The body's own ContentType replaces the one derived from dataFormat,
							// so the POST declares what was written, while the response is still
							// parsed with dataFormat.
							headerDictionary["Content-Type"] = req.Body.ContentType;
						}
						
						// ToArray copies the written bytes into a new stream positioned at 0,
						// whereas ms sits at its end after writing, so the whole body is sent.
						var mscopy = new MemoryStream(ms.ToArray());
						responseText = await api.PostAsync("Home/SpotLight", q, null, null, headerDictionary, mscopy, notifyAfterBytes, notification, chunkTimeout);
						// Parsing runs inside the try, so a parse failure reaches the general
						// catch with responseText already holding the response.
						result = SerializationHelper.Deserialize<SpotLightResultV3>(responseText, dataFormat);
						mscopy.Dispose();
					}
				}
				catch (WebException e)
				{
					// This clause and the general catch below are siblings, so an APIException
					// thrown here leaves the method without passing through that catch.
					string errorText = null;
					try
					{
						SpotLightResultV3 errorResult = null;
						if (e.Response != null)
						{
							// The error body is gunzipped only when the response says gzip, then
							// read as UTF-8 and parsed with the same dataFormat as a success.
							bool gzipped = e.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip";
							using (var responseStream = e.Response.GetResponseStream())
							using (var stream = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
							using (var reader = new StreamReader(stream, Encoding.UTF8))
							{
								errorText = reader.ReadToEnd();
							}
							errorResult = SerializationHelper.Deserialize<SpotLightResultV3>(errorText, dataFormat);
							// A body that doesn't deserialize becomes a synthetic result. A 404
							// maps to Unknown, and anything else maps to UnknownError with
							// the raw text kept for debugging.
							if (errorResult == null)
							{
								var httpResponse = e.Response as HttpWebResponse;
								if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
								{
									errorResult = new SpotLightResultV3()
									{
										ResultCode = EnumResultCode.NetworkError
									};
								}
								else
								{
									errorResult = new SpotLightResultV3()
									{
										ResultCode = EnumResultCode.UnknownError,
										DebugInfo = errorText
									};
								}
							}
						}
						else
						{
							// No response at all, as with a failed connection or timeout, is
							// reported as NetworkError together with the web status.
							errorResult = new SpotLightResultV3()
							{
								ResultCode = EnumResultCode.NetworkError
							};
						}
						throw new APIException<SpotLightResultV3>(errorResult, e.Status);
					}
					catch (APIException)
					{
						// An APIException leaving the try block is rethrown unchanged so the
						// general clause below does not wrap it again.
						throw;
					}
					catch (Exception)
					{
						// Any other failure here, such as a stream or parse exception, becomes
						// UnknownError; errorText stays null if reading failed before it was set.
						throw new APIException<SpotLightResultV3>(new SpotLightResultV3()
						{
							ResultCode = EnumResultCode.UnknownError,
							DebugInfo = errorText
						}, e.Status);
					}
				}
				catch (Exception)
				{
					try
					{
						// Reached for failures other than WebException, including a posted
						// response that failed to parse; the parse is tried once more and any
						// result is raised with status Success.
						var failedResult = SerializationHelper.Deserialize<SpotLightResultV3>(responseText, dataFormat);
						throw new APIException<SpotLightResultV3>(failedResult, WebExceptionStatus.Success);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// When the text still cannot be parsed, the exception carries an
						// ErrorResultV3 instead of a SpotLightResultV3, with the raw text in
						// DebugInfo.
						throw new APIException<ErrorResultV3>(new ErrorResultV3()
						{
							ResultCode = EnumResultCode.UnknownError,
							DebugInfo = responseText
						}, WebExceptionStatus.Success);
					}
				}
				return result;
			}
 			else
            {
				byte[] bytes = null;
                try
                {
					// Unlike the text branch, this fetches bytes with GetDataAsync and sends no
					// body; compress tells the deserializer whether the bytes are compressed.
					bytes = await api.GetDataAsync("Home/SpotLight", q);
					return SerializationHelper.DeserializeStream<SpotLightResultV3>(new MemoryStream(bytes), dataFormat, compress);
				}
				catch (WebException e)
				{
					try
					{
						SpotLightResultV3 webErrorResult = null;
						if (e.Response != null)
						{
							bytes = e.Response.GetResponseStream().ReadToEnd(false);
							// The error response is read whole into bytes and parsed the same way
							// as a success response.
							webErrorResult = SerializationHelper.DeserializeStream<SpotLightResultV3>(new MemoryStream(bytes), dataFormat, compress);
						}
						else
						{
							webErrorResult = new SpotLightResultV3()
							{
								ResultCode = EnumResultCode.NetworkError
							};
						}
						throw new APIException<SpotLightResultV3>(webErrorResult, e.Status);
					}
					catch (APIException)
                    {
						throw;
                    }
					catch (Exception)
                    {
						// Unlike the clause above, this reports status Success rather than
						// e.Status.
						throw new APIException<SpotLightResultV3>(new SpotLightResultV3()
						{
							ResultCode = EnumResultCode.UnknownError
						}, WebExceptionStatus.Success);
                    }
				}
				catch (Exception)
                {
                    try
                    {
						// If GetDataAsync failed with a non-web exception, bytes is still null,
						// new MemoryStream(null) throws ArgumentNullException, and the
						// UnknownError below is raised; if bytes arrived but failed to parse, the
						// parse is tried once more.
						var reparsedResult = SerializationHelper.DeserializeStream<SpotLightResultV3>(new MemoryStream(bytes), dataFormat, compress);
						throw new APIException<SpotLightResultV3>(reparsedResult, WebExceptionStatus.Success);
					}
                    catch (APIException)
                    {
						throw;
                    }
                    catch (Exception)
                    {
						throw new APIException<SpotLightResultV3>(new SpotLightResultV3()
						{
							ResultCode = EnumResultCode.UnknownError
						}, WebExceptionStatus.Success);
					}
                }
			}
		}
	}
}
