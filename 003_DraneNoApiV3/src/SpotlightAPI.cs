/*
 * Wraps three server endpoints, Spotlight/FeaturedV4, Spotlight/V4 and Spotlight/V5. Each has an
 * async call that returns a parsed result and a GetUrlFor method that returns the request URL
 * instead. Every method copies the request object into a Query, passes that query to
 * api.AppendDefaultParameters, and reads "format" and "compressed" from the dictionary it returns
 * to choose the data format and compression. The call methods then take a string path for
 * uncompressed, non-binary replies and a byte path otherwise. They turn failures into an
 * APIException whose payload is a result object. The only shared state is the api object held by
 * the base class.
 */
namespace DraneNo.ApiV3
{
	using DraneNo.WindowsPhone8.Model.Models;
	using DraneNo.WindowsPhone8.Model.Models.Requests;
	using DraneNo.WindowsPhone8.Model.REST;
	using Raldavan.Common;
	using Raldavan.Common.REST;
	using Raldavan.Common.Serialization;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Net;
	using System.Text;
	using System.Threading.Tasks;
	using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
	using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

	/// <summary>
	/// DraneNo API - Spotlight
	/// </summary>
	public class SpotlightAPI : DraneNoAPIV3Base
	{
		/// <summary>
		/// Hands the client object to the base class; every method below reaches the server through
		/// it as this.api.
		/// </summary>
		public SpotlightAPI(IApi api)
			: base(api)
		{
		}

		/// <summary>
        /// **Featured** Retrieves a set of applications, games, collections, & products that apply to most people based on internal preferences for recommendation.
		/// </summary>
		/// <param name="req">Request model parameter object</param>
		public async Task<FeaturedResultV4> FeaturedV4(RequestBaseV3 req = null)
		{
			// Keys are lower-case parameter names. Each value goes through format() first, so the
			// text sent is whatever format() produces for that property.
			Query query = new Query();

			// The type test is false for a null req, so calling with no argument leaves the query
			// empty until AppendDefaultParameters runs.
			if(req is RequestBaseV3)
			{
				query[@"countrycode"] = format(@req.CountryCode);
				query[@"osversion"] = format(@req.OsVersion);
				query[@"clientversion"] = format(@req.ClientVersion);
				query[@"currentuiculture"] = format(@req.CurrentUICulture);
				query[@"currentculture"] = format(@req.CurrentCulture);
				query[@"schemaversion"] = format(@req.SchemaVersion);
				query[@"format"] = format(@req.Format);
				query[@"networkinterfacetype"] = format(@req.NetworkInterfaceType);
				query[@"screenpixelheight"] = format(@req.ScreenPixelHeight);
				query[@"screenpixelwidth"] = format(@req.ScreenPixelWidth);
				query[@"statistics"] = format(@req.Statistics);
				query[@"nocache"] = format(@req.NoCache);
				query[@"companionapp"] = format(@req.CompanionApp);
				query[@"previewmode"] = format(@req.PreviewMode);
				query[@"deviceid"] = format(@req.DeviceId);
				query[@"region"] = format(@req.Region);
				query[@"devicetype"] = format(@req.DeviceType);
				query[@"platformfilter"] = format(@req.PlatformFilter);
				query[@"clientplatform"] = format(@req.ClientPlatform);
				query[@"clientappid"] = format(@req.ClientAppId);
			}

			// Xml is the fallback used when the returned parameters hold no usable format value.
			var dataFormat = DataFormat.Xml;
			var isCompressed = false;
			string value;

			// Format and compression are taken from the dictionary this call returns, not from
			// req.Format. Reply handling therefore follows whatever that dictionary holds.
			var headers = api.AppendDefaultParameters(query);

			if(headers.TryGetValue(@"format", out value))
			{
				try
				{
					// Parsing ignores case, so "binary" and "BINARY" both select
					// DataFormat.Binary. A name that matches no member throws ArgumentException,
					// which is swallowed and leaves Xml in place. Enum.Parse also accepts a
					// numeric string and casts it even when no member has that value.
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
				}
				catch(ArgumentException e)
				{
				}
			}

			if(headers.TryGetValue(@"compressed", out value))
			{
				bool parsed;
				// bool.TryParse accepts only "true" or "false" in any case. Inputs such as "1" or
				// "yes" fail and leave isCompressed false.
				if(bool.TryParse(value, out parsed))
				{
					isCompressed = parsed;
				}
			}

			// Example: format "Binary" with no compressed value gives Content-Encoding "binary". A
			// compressed value of "true" gives "gzip" whatever the format. Any other case gives
			// "UTF-8". Content-Type comes from DataFormatHelper for the chosen format.
			var defaultHeaders = new Dictionary<string, string>();
			defaultHeaders.Add(@"Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
			defaultHeaders.Add(@"Content-Encoding", isCompressed ? @"gzip" : dataFormat == DataFormat.Binary ? @"binary" : @"UTF-8");

			// Only plain, uncompressed text formats take this string path. Binary or gzip
			// replies must be read as bytes, so they skip this block and fall through to the
			// GetDataAsync path below.
			if(dataFormat != DataFormat.Binary && !isCompressed)
			{
				// Starts empty so the general handler below still has a string to parse when
				// GetAsync never returned.
				var responseString = string.Empty;

				try
				{
					responseString = await this.api.GetAsync("Spotlight/FeaturedV4", query, null, null);

					var result = SerializationHelper.Deserialize<FeaturedResultV4>(responseString, dataFormat);

					// A reply that parses but reports anything other than Success is not returned.
					// Its body is parsed a second time and sent to the caller inside an
					// APIException with status Success, since the HTTP exchange itself worked.
					if(result.ResultCode != EnumResultCode.Success)
					{
						var errorResult = SerializationHelper.Deserialize<FeaturedResultV4>(responseString, dataFormat);

						throw new APIException<FeaturedResultV4>((FeaturedResultV4)errorResult, WebExceptionStatus.Success);
					}

					return result;
				}
				catch(WebException e)
				{
					// Declared outside the inner try so the fallback handler can still attach any
					// text read before a later step threw. It stays null if reading the body
					// failed.
					var responseDataStr = (string)null;

					try
					{
						FeaturedResultV4 errorResult = null;

						if(e.Response != null)
						{
							var useGZip = false;
							// The header match is exact and case-sensitive. Only a
							// Content-Encoding of exactly "gzip" switches to decompression; any
							// other value reads the body as plain UTF-8 text.
							if(e.Response.Headers[HttpRequestHeader.ContentEncoding] == @"gzip")
							{
								useGZip = true;
							}

							// The using blocks dispose the reader, the optional GZipStream and the
							// response stream in reverse order. Without gzip, temp and stream are
							// the same object.
							using(var stream = e.Response.GetResponseStream())
							using(var temp = useGZip ? (Stream)new GZipStream(stream, CompressionMode.Decompress) : stream)
							using(var reader = new StreamReader(temp, Encoding.UTF8))
							{
								responseDataStr = reader.ReadToEnd();
							}

							// The error body is parsed with the format chosen for the request.
							// When that parse gives no result, the code falls into the synthetic
							// cases below.
							errorResult = SerializationHelper.Deserialize<FeaturedResultV4>(responseDataStr, dataFormat);

							// A body that does not parse produces a synthetic result. A 404
							// becomes code -1. Any other status becomes UnknownError and
							// carries the raw text in DebugInfo.
							if(errorResult == null)
							{
								var httpResponse = e.Response as HttpWebResponse;
								if(httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
								{
									errorResult = new FeaturedResultV4()
									{
										ResultCode = (EnumResultCode)(-1)
									};
								}
								else
								{
									errorResult = new FeaturedResultV4()
									{
										ResultCode = EnumResultCode.UnknownError, DebugInfo = responseDataStr
									};
								}
							}
						}
						else
						{
							// With no response object there was no HTTP reply at all, as with a
							// timeout or a failed connection. That case gets code -1, the same as
							// a 404, and e.Status tells the two apart.
							errorResult = new FeaturedResultV4()
							{
								ResultCode = (EnumResultCode)(-1)
							};
						}

						// Carries the WebException status, so callers see the transport outcome
						// next to the parsed result code.
						throw new APIException<FeaturedResultV4>(errorResult, e.Status);
					}
					catch(APIException)
					{
						// Passes the APIException built just above through unchanged, so the
						// broader handler below does not replace it with UnknownError.
						throw;
					}
					catch(Exception ex)
					{
						// Reached when reading or parsing the error body throws. The caller gets
						// UnknownError with any text read so far and the original web status.
						throw new APIException<FeaturedResultV4>(new FeaturedResultV4()
						{
							ResultCode = EnumResultCode.UnknownError, DebugInfo = responseDataStr
						}, e.Status);
					}
				}
				catch(Exception e)
				{
					try
					{
						// If GetAsync threw before returning, responseString is still empty.
						// Parsing it then usually fails, and the failure lands in the
						// UnknownError branch.
						var errorResult = SerializationHelper.Deserialize<FeaturedResultV4>(responseString, dataFormat);

						// Status Success marks this as a failure that did not come from a
						// WebException.
						throw new APIException<FeaturedResultV4>(errorResult, WebExceptionStatus.Success);
					}
					catch(APIException)
					{
						throw;
					}
					catch(Exception ex)
					{
						// The payload here is ErrorResultV3, not FeaturedResultV4, so a caller
						// that catches only APIException<FeaturedResultV4> will not catch this
						// one.
						throw new APIException<ErrorResultV3>(new ErrorResultV3()
						{
							ResultCode = EnumResultCode.UnknownError, DebugInfo = responseString
						}, WebExceptionStatus.Success);
					}
				}
			}

			// Byte path for Binary or compressed replies. The bytes stay null until GetDataAsync
			// succeeds.
			var responseData = (byte[])null;

			try
			{
				responseData = await this.api.GetDataAsync("Spotlight/FeaturedV4", query);

				// DeserializeStream receives isCompressed, so on this path decompression is left
				// to the serializer rather than decided from a response header.
				var result = SerializationHelper.DeserializeStream<FeaturedResultV4>(new MemoryStream(responseData), dataFormat, isCompressed);

				// Unlike the string path, this path does not check the result code, so a reply
				// with a non-success code is returned normally.
				return (FeaturedResultV4)result;
			}
			catch(WebException e)
			{
				try
				{
					FeaturedResultV4 errorResult = null;

					// With no response, errorResult stays null and the APIException below carries
					// a null payload.
					if(e.Response != null)
					{
						// The whole error body is buffered first, then parsed with the same format
						// and compression flag as a normal reply.
						responseData = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);

						errorResult = SerializationHelper.DeserializeStream<FeaturedResultV4>(new MemoryStream(responseData), dataFormat, isCompressed);
					}

					throw new APIException<FeaturedResultV4>(errorResult, e.Status);
				}
				catch(APIException)
				{
					throw;
				}
				catch(Exception ex)
				{
					// If the error body cannot be read or parsed, the web status is dropped and a
					// bare UnknownError with status Success is reported.
					throw new APIException<FeaturedResultV4>(new FeaturedResultV4()
					{
						ResultCode = EnumResultCode.UnknownError
					}, WebExceptionStatus.Success);
				}
			}
			catch(Exception e)
			{
				try
				{
					// If GetDataAsync threw before assigning, responseData is null and the
					// MemoryStream constructor throws ArgumentNullException. That sends this case
					// to the UnknownError branch.
					var result = (FeaturedResultV4)SerializationHelper.DeserializeStream<FeaturedResultV4>(
						new MemoryStream(responseData), dataFormat, isCompressed);

					throw new APIException<FeaturedResultV4>(result, WebExceptionStatus.Success);
				}
				catch(APIException)
				{
					throw;
				}
				catch(Exception ex)
				{
					// Same bare UnknownError as the WebException branch. No response text is
					// attached because this path never holds the reply as a string.
					throw new APIException<FeaturedResultV4>(new FeaturedResultV4()
					{
						ResultCode = EnumResultCode.UnknownError
					}, WebExceptionStatus.Success);
				}
			}
		}
		
		/// <summary>
        /// **Featured** Retrieves the URL of a set of applications, games, collections, & products that apply to most people based on internal preferences for recommendation.
		/// </summary>
		/// <param name="req">Request model parameter object</param>
		public string GetUrlForFeaturedV4(RequestBaseV3 req = null)
		{
			// Uses the same keys and the same null handling for req as FeaturedV4.
			Query query = new Query();

			if(req is RequestBaseV3)
			{
				query[@"countrycode"] = format(@req.CountryCode);
				query[@"osversion"] = format(@req.OsVersion);
				query[@"clientversion"] = format(@req.ClientVersion);
				query[@"currentuiculture"] = format(@req.CurrentUICulture);
				query[@"currentculture"] = format(@req.CurrentCulture);
				query[@"schemaversion"] = format(@req.SchemaVersion);
				query[@"format"] = format(@req.Format);
				query[@"networkinterfacetype"] = format(@req.NetworkInterfaceType);
				query[@"screenpixelheight"] = format(@req.ScreenPixelHeight);
				query[@"screenpixelwidth"] = format(@req.ScreenPixelWidth);
				query[@"statistics"] = format(@req.Statistics);
				query[@"nocache"] = format(@req.NoCache);
				query[@"companionapp"] = format(@req.CompanionApp);
				query[@"previewmode"] = format(@req.PreviewMode);
				query[@"deviceid"] = format(@req.DeviceId);
				query[@"region"] = format(@req.Region);
				query[@"devicetype"] = format(@req.DeviceType);
				query[@"platformfilter"] = format(@req.PlatformFilter);
				query[@"clientplatform"] = format(@req.ClientPlatform);
				query[@"clientappid"] = format(@req.ClientAppId);
			}

			var dataFormat = DataFormat.Xml;
			var isCompressed = false;
			string value;

			// AppendDefaultParameters runs on the query before GetUrl, in the same order as in
			// FeaturedV4.
			var headers = api.AppendDefaultParameters(query);

			if(headers.TryGetValue(@"format", out value))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
				}
				catch(ArgumentException e)
				{
				}
			}

			if(headers.TryGetValue(@"compressed", out value))
			{
				bool parsed;
				if(bool.TryParse(value, out parsed))
				{
					isCompressed = parsed;
				}
			}

			// Same endpoint path as FeaturedV4, so for the same req this URL names the resource
			// that method requests.
			var url = api.GetUrl("Spotlight/FeaturedV4", query);

			return url;
		}
		
		/// <summary>
        /// **Spotlight** Retrieves a set of applications, games, and collections that apply based on the internal preferences for recommendation and heat.
		/// </summary>
		/// <param name="req">Request model parameter object</param>
		public async Task<SpotlightResultV4> V4(SpotlightRequestV4 req = null)
		{
			// Takes the FeaturedV4 parameter set plus body, token, uniqueid and three per-section
			// lists.
			Query query = new Query();

			if(req is SpotlightRequestV4)
			{
				// Each list becomes indexed keys. For example, SectionIndex {2, 5} adds
				// sectionindex[0]=2 and sectionindex[1]=5. A null or empty list adds no keys.
				if(req.SectionIndex != null)
				{
					for(var i = 0; i < req.SectionIndex.Count; i++)
					{
						query[string.Format(@"sectionindex[{0}]", i)] = format(@req.SectionIndex[i]);
					}
				}
					
				// The three lists are written independently, so lists of different lengths produce
				// different numbers of keys. Entries belong together only by sharing an index.
				if(req.SectionPageIndex != null)
				{
					for(var i = 0; i < req.SectionPageIndex.Count; i++)
					{
						query[string.Format(@"sectionpageindex[{0}]", i)] = format(@req.SectionPageIndex[i]);
					}
				}
					
				if(req.SectionPageSize != null)
				{
					for(var i = 0; i < req.SectionPageSize.Count; i++)
					{
						query[string.Format(@"sectionpagesize[{0}]", i)] = format(@req.SectionPageSize[i]);
					}
				}
				// Scalar fields follow the lists. Each key is written once, so a key that
				// AppendDefaultParameters also sets is resolved by that call, not here.
				query[@"body"] = format(@req.Body);
				query[@"token"] = format(@req.Token);
				query[@"uniqueid"] = format(@req.UniqueId);
				query[@"countrycode"] = format(@req.CountryCode);
				query[@"osversion"] = format(@req.OsVersion);
				query[@"clientversion"] = format(@req.ClientVersion);
				query[@"currentuiculture"] = format(@req.CurrentUICulture);
				query[@"currentculture"] = format(@req.CurrentCulture);
				query[@"schemaversion"] = format(@req.SchemaVersion);
				query[@"format"] = format(@req.Format);
				query[@"networkinterfacetype"] = format(@req.NetworkInterfaceType);
				query[@"screenpixelheight"] = format(@req.ScreenPixelHeight);
				query[@"screenpixelwidth"] = format(@req.ScreenPixelWidth);
				query[@"statistics"] = format(@req.Statistics);
				query[@"nocache"] = format(@req.NoCache);
				query[@"companionapp"] = format(@req.CompanionApp);
				query[@"previewmode"] = format(@req.PreviewMode);
				query[@"deviceid"] = format(@req.DeviceId);
				query[@"region"] = format(@req.Region);
				query[@"devicetype"] = format(@req.DeviceType);
				query[@"platformfilter"] = format(@req.PlatformFilter);
				query[@"clientplatform"] = format(@req.ClientPlatform);
				query[@"clientappid"] = format(@req.ClientAppId);
			}

			var dataFormat = DataFormat.Xml;
			var isCompressed = false;
			string value;

			// Format and compression are resolved from the returned dictionary exactly as in
			// FeaturedV4, with Xml and uncompressed as the fallbacks.
			var headers = api.AppendDefaultParameters(query);

			if(headers.TryGetValue(@"format", out value))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
				}
				catch(ArgumentException e)
				{
				}
			}

			if(headers.TryGetValue(@"compressed", out value))
			{
				bool parsed;
				if(bool.TryParse(value, out parsed))
				{
					isCompressed = parsed;
				}
			}

			var defaultHeaders = new Dictionary<string, string>();
			defaultHeaders.Add(@"Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
			defaultHeaders.Add(@"Content-Encoding", isCompressed ? @"gzip" : dataFormat == DataFormat.Binary ? @"binary" : @"UTF-8");

			// Only a non-binary, uncompressed format uses the text request; everything else goes
			// to GetDataAsync below.
			if(dataFormat != DataFormat.Binary && !isCompressed)
			{
				var responseString = string.Empty;

				try
				{
					responseString = await this.api.GetAsync("Spotlight/V4", query, null, null);

					var result = SerializationHelper.Deserialize<SpotlightResultV4>(responseString, dataFormat);

					// A parsed non-success code is thrown rather than returned, with status
					// Success, matching FeaturedV4.
					if(result.ResultCode != EnumResultCode.Success)
					{
						var errorResult = SerializationHelper.Deserialize<SpotlightResultV4>(responseString, dataFormat);

						throw new APIException<SpotlightResultV4>((SpotlightResultV4)errorResult, WebExceptionStatus.Success);
					}

					return result;
				}
				catch(WebException e)
				{
					var responseDataStr = (string)null;

					try
					{
						SpotlightResultV4 errorResult = null;

						if(e.Response != null)
						{
							var useGZip = false;
							// Decompression depends on this exact, case-sensitive "gzip" header
							// value in the error reply.
							if(e.Response.Headers[HttpRequestHeader.ContentEncoding] == @"gzip")
							{
								useGZip = true;
							}

							using(var stream = e.Response.GetResponseStream())
							using(var temp = useGZip ? (Stream)new GZipStream(stream, CompressionMode.Decompress) : stream)
							using(var reader = new StreamReader(temp, Encoding.UTF8))
							{
								responseDataStr = reader.ReadToEnd();
							}

							// A null parse of the error body leads to one of the synthetic results
							// below.
							errorResult = SerializationHelper.Deserialize<SpotlightResultV4>(responseDataStr, dataFormat);

							// A body that cannot be parsed becomes code -1 for a 404, or
							// UnknownError with the raw text for any other status.
							if(errorResult == null)
							{
								var httpResponse = e.Response as HttpWebResponse;
								if(httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
								{
									errorResult = new SpotlightResultV4()
									{
										ResultCode = (EnumResultCode)(-1)
									};
								}
								else
								{
									errorResult = new SpotlightResultV4()
									{
										ResultCode = EnumResultCode.UnknownError, DebugInfo = responseDataStr
									};
								}
							}
						}
						else
						{
							// No HTTP reply at all, for example a connection failure, is reported
							// as code -1, and e.Status distinguishes it from a 404.
							errorResult = new SpotlightResultV4()
							{
								ResultCode = (EnumResultCode)(-1)
							};
						}

						throw new APIException<SpotlightResultV4>(errorResult, e.Status);
					}
					catch(APIException)
					{
						throw;
					}
					catch(Exception ex)
					{
						// Reading or parsing the error body threw. The raw text read so far, if
						// any, goes into DebugInfo with the original web status.
						throw new APIException<SpotlightResultV4>(new SpotlightResultV4()
						{
							ResultCode = EnumResultCode.UnknownError, DebugInfo = responseDataStr
						}, e.Status);
					}
				}
				catch(Exception e)
				{
					try
					{
						var errorResult = SerializationHelper.Deserialize<SpotlightResultV4>(responseString, dataFormat);

						throw new APIException<SpotlightResultV4>(errorResult, WebExceptionStatus.Success);
					}
					catch(APIException)
					{
						throw;
					}
					catch(Exception ex)
					{
						// This payload is ErrorResultV3, so it is an APIException of a different
						// generic type from the SpotlightResultV4 ones above.
						throw new APIException<ErrorResultV3>(new ErrorResultV3()
						{
							ResultCode = EnumResultCode.UnknownError, DebugInfo = responseString
						}, WebExceptionStatus.Success);
					}
				}
			}

			var responseData = (byte[])null;

			try
			{
				// Byte path for Binary or compressed replies. The result code is not checked, so
				// a non-success result is returned to the caller.
				responseData = await this.api.GetDataAsync("Spotlight/V4", query);

				var result = SerializationHelper.DeserializeStream<SpotlightResultV4>(new MemoryStream(responseData), dataFormat, isCompressed);

				return (SpotlightResultV4)result;
			}
			catch(WebException e)
			{
				try
				{
					SpotlightResultV4 errorResult = null;

					if(e.Response != null)
					{
						// The error body is buffered whole and parsed with the request's format
						// and compression flag.
						responseData = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);

						errorResult = SerializationHelper.DeserializeStream<SpotlightResultV4>(new MemoryStream(responseData), dataFormat, isCompressed);
					}

					// A null errorResult, meaning there was no response, still produces an
					// APIException, with a null payload.
					throw new APIException<SpotlightResultV4>(errorResult, e.Status);
				}
				catch(APIException)
				{
					throw;
				}
				catch(Exception ex)
				{
					// A failure while parsing the error body drops the web status and reports
					// Success with a bare UnknownError.
					throw new APIException<SpotlightResultV4>(new SpotlightResultV4()
					{
						ResultCode = EnumResultCode.UnknownError
					}, WebExceptionStatus.Success);
				}
			}
			catch(Exception e)
			{
				try
				{
					// If GetDataAsync threw, responseData is null and this parse fails, so the
					// caller gets UnknownError.
					var result = (SpotlightResultV4)SerializationHelper.DeserializeStream<SpotlightResultV4>(
						new MemoryStream(responseData), dataFormat, isCompressed);

					throw new APIException<SpotlightResultV4>(result, WebExceptionStatus.Success);
				}
				catch(APIException)
				{
					throw;
				}
				catch(Exception ex)
				{
					throw new APIException<SpotlightResultV4>(new SpotlightResultV4()
					{
						ResultCode = EnumResultCode.UnknownError
					}, WebExceptionStatus.Success);
				}
			}
		}
		
		/// <summary>
        /// **Spotlight** Retrieves the URL of a set of applications, games, and collections that apply based on the internal preferences for recommendation and heat.
		/// </summary>
		/// <param name="req">Request model parameter object</param>
		public string GetUrlForV4(SpotlightRequestV4 req = null)
		{
			// Builds the query exactly as V4 does, including the indexed section keys, so the URL
			// carries the same parameters.
			Query query = new Query();

			if(req is SpotlightRequestV4)
			{
				// Same indexing rule as V4: position i of each list becomes a key ending in [i],
				// and null lists add nothing.
				if(req.SectionIndex != null)
				{
					for(var i = 0; i < req.SectionIndex.Count; i++)
					{
						query[string.Format(@"sectionindex[{0}]", i)] = format(@req.SectionIndex[i]);
					}
				}
					
				if(req.SectionPageIndex != null)
				{
					for(var i = 0; i < req.SectionPageIndex.Count; i++)
					{
						query[string.Format(@"sectionpageindex[{0}]", i)] = format(@req.SectionPageIndex[i]);
					}
				}
					
				if(req.SectionPageSize != null)
				{
					for(var i = 0; i < req.SectionPageSize.Count; i++)
					{
						query[string.Format(@"sectionpagesize[{0}]", i)] = format(@req.SectionPageSize[i]);
					}
				}
				query[@"body"] = format(@req.Body);
				query[@"token"] = format(@req.Token);
				query[@"uniqueid"] = format(@req.UniqueId);
				query[@"countrycode"] = format(@req.CountryCode);
				query[@"osversion"] = format(@req.OsVersion);
				query[@"clientversion"] = format(@req.ClientVersion);
				query[@"currentuiculture"] = format(@req.CurrentUICulture);
				query[@"currentculture"] = format(@req.CurrentCulture);
				query[@"schemaversion"] = format(@req.SchemaVersion);
				query[@"format"] = format(@req.Format);
				query[@"networkinterfacetype"] = format(@req.NetworkInterfaceType);
				query[@"screenpixelheight"] = format(@req.ScreenPixelHeight);
				query[@"screenpixelwidth"] = format(@req.ScreenPixelWidth);
				query[@"statistics"] = format(@req.Statistics);
				query[@"nocache"] = format(@req.NoCache);
				query[@"companionapp"] = format(@req.CompanionApp);
				query[@"previewmode"] = format(@req.PreviewMode);
				query[@"deviceid"] = format(@req.DeviceId);
				query[@"region"] = format(@req.Region);
				query[@"devicetype"] = format(@req.DeviceType);
				query[@"platformfilter"] = format(@req.PlatformFilter);
				query[@"clientplatform"] = format(@req.ClientPlatform);
				query[@"clientappid"] = format(@req.ClientAppId);
			}

			var dataFormat = DataFormat.Xml;
			var isCompressed = false;
			string value;

			// Defaults are applied to the query before the URL is built, as in the request
			// methods.
			var headers = api.AppendDefaultParameters(query);

			if(headers.TryGetValue(@"format", out value))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
				}
				catch(ArgumentException e)
				{
				}
			}

			if(headers.TryGetValue(@"compressed", out value))
			{
				bool parsed;
				if(bool.TryParse(value, out parsed))
				{
					isCompressed = parsed;
				}
			}

			// Same endpoint path as V4.
			var url = api.GetUrl("Spotlight/V4", query);

			return url;
		}
		
		/// <summary>
        /// **Spotlight** Retrieves a set of applications, games, and collections that apply based on the internal preferences for recommendation and heat.
		/// </summary>
		/// <param name="req">Request model parameter object</param>
		public async Task<SpotlightResultV4> V5(SpotlightRequestV4 req = null)
		{
			// Builds the same query as V4 and parses into the same SpotlightResultV4 type; only
			// the endpoint path differs.
			Query query = new Query();

			if(req is SpotlightRequestV4)
			{
				// For example, SectionPageSize {10, 20, 20} adds sectionpagesize[0]=10,
				// sectionpagesize[1]=20 and sectionpagesize[2]=20.
				if(req.SectionIndex != null)
				{
					for(var i = 0; i < req.SectionIndex.Count; i++)
					{
						query[string.Format(@"sectionindex[{0}]", i)] = format(@req.SectionIndex[i]);
					}
				}
					
				if(req.SectionPageIndex != null)
				{
					for(var i = 0; i < req.SectionPageIndex.Count; i++)
					{
						query[string.Format(@"sectionpageindex[{0}]", i)] = format(@req.SectionPageIndex[i]);
					}
				}
					
				if(req.SectionPageSize != null)
				{
					for(var i = 0; i < req.SectionPageSize.Count; i++)
					{
						query[string.Format(@"sectionpagesize[{0}]", i)] = format(@req.SectionPageSize[i]);
					}
				}
				query[@"body"] = format(@req.Body);
				query[@"token"] = format(@req.Token);
				query[@"uniqueid"] = format(@req.UniqueId);
				query[@"countrycode"] = format(@req.CountryCode);
				query[@"osversion"] = format(@req.OsVersion);
				query[@"clientversion"] = format(@req.ClientVersion);
				query[@"currentuiculture"] = format(@req.CurrentUICulture);
				query[@"currentculture"] = format(@req.CurrentCulture);
				query[@"schemaversion"] = format(@req.SchemaVersion);
				query[@"format"] = format(@req.Format);
				query[@"networkinterfacetype"] = format(@req.NetworkInterfaceType);
				query[@"screenpixelheight"] = format(@req.ScreenPixelHeight);
				query[@"screenpixelwidth"] = format(@req.ScreenPixelWidth);
				query[@"statistics"] = format(@req.Statistics);
				query[@"nocache"] = format(@req.NoCache);
				query[@"companionapp"] = format(@req.CompanionApp);
				query[@"previewmode"] = format(@req.PreviewMode);
				query[@"deviceid"] = format(@req.DeviceId);
				query[@"region"] = format(@req.Region);
				query[@"devicetype"] = format(@req.DeviceType);
				query[@"platformfilter"] = format(@req.PlatformFilter);
				query[@"clientplatform"] = format(@req.ClientPlatform);
				query[@"clientappid"] = format(@req.ClientAppId);
			}

			var dataFormat = DataFormat.Xml;
			var isCompressed = false;
			string value;

			// Format and compression come from the returned dictionary, as in V4, not from
			// req.Format.
			var headers = api.AppendDefaultParameters(query);

			if(headers.TryGetValue(@"format", out value))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
				}
				catch(ArgumentException e)
				{
				}
			}

			if(headers.TryGetValue(@"compressed", out value))
			{
				bool parsed;
				if(bool.TryParse(value, out parsed))
				{
					isCompressed = parsed;
				}
			}

			var defaultHeaders = new Dictionary<string, string>();
			defaultHeaders.Add(@"Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
			defaultHeaders.Add(@"Content-Encoding", isCompressed ? @"gzip" : dataFormat == DataFormat.Binary ? @"binary" : @"UTF-8");

			// Text path only for a non-binary, uncompressed format. Binary or gzip replies skip
			// this block.
			if(dataFormat != DataFormat.Binary && !isCompressed)
			{
				var responseString = string.Empty;

				try
				{
					responseString = await this.api.GetAsync("Spotlight/V5", query, null, null);

					var result = SerializationHelper.Deserialize<SpotlightResultV4>(responseString, dataFormat);

					// A non-success code in an otherwise good reply becomes an APIException with
					// status Success.
					if(result.ResultCode != EnumResultCode.Success)
					{
						var errorResult = SerializationHelper.Deserialize<SpotlightResultV4>(responseString, dataFormat);

						throw new APIException<SpotlightResultV4>((SpotlightResultV4)errorResult, WebExceptionStatus.Success);
					}

					return result;
				}
				catch(WebException e)
				{
					var responseDataStr = (string)null;

					try
					{
						SpotlightResultV4 errorResult = null;

						if(e.Response != null)
						{
							var useGZip = false;
							// Only an exact "gzip" Content-Encoding on the error reply switches on
							// decompression.
							if(e.Response.Headers[HttpRequestHeader.ContentEncoding] == @"gzip")
							{
								useGZip = true;
							}

							using(var stream = e.Response.GetResponseStream())
							using(var temp = useGZip ? (Stream)new GZipStream(stream, CompressionMode.Decompress) : stream)
							using(var reader = new StreamReader(temp, Encoding.UTF8))
							{
								responseDataStr = reader.ReadToEnd();
							}

							errorResult = SerializationHelper.Deserialize<SpotlightResultV4>(responseDataStr, dataFormat);

							// A null parse becomes code -1 for a 404, or UnknownError with
							// the raw text otherwise.
							if(errorResult == null)
							{
								// When the error body does not parse, a 404 becomes code -1 and
								// any other status becomes UnknownError with the raw text.
								var httpResponse = e.Response as HttpWebResponse;
								if(httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound)
								{
									errorResult = new SpotlightResultV4()
									{
										ResultCode = (EnumResultCode)(-1)
									};
								}
								else
								{
									errorResult = new SpotlightResultV4()
									{
										ResultCode = EnumResultCode.UnknownError, DebugInfo = responseDataStr
									};
								}
							}
						}
						else
						{
							// Without a response object the result is code -1, and e.Status tells
							// this case apart from a 404.
							errorResult = new SpotlightResultV4()
							{
								ResultCode = (EnumResultCode)(-1)
							};
						}

						throw new APIException<SpotlightResultV4>(errorResult, e.Status);
					}
					catch(APIException)
					{
						throw;
					}
					catch(Exception ex)
					{
						// Reading or parsing the error body failed, so any partial text goes into
						// DebugInfo with the original web status.
						throw new APIException<SpotlightResultV4>(new SpotlightResultV4()
						{
							ResultCode = EnumResultCode.UnknownError, DebugInfo = responseDataStr
						}, e.Status);
					}
				}
				catch(Exception e)
				{
					try
					{
						var errorResult = SerializationHelper.Deserialize<SpotlightResultV4>(responseString, dataFormat);

						throw new APIException<SpotlightResultV4>(errorResult, WebExceptionStatus.Success);
					}
					catch(APIException)
					{
						throw;
					}
					catch(Exception ex)
					{
						// ErrorResultV3 payload again, so catching APIException<SpotlightResultV4>
						// alone will miss this case.
						throw new APIException<ErrorResultV3>(new ErrorResultV3()
						{
							ResultCode = EnumResultCode.UnknownError, DebugInfo = responseString
						}, WebExceptionStatus.Success);
					}
				}
			}

			var responseData = (byte[])null;

			try
			{
				// Byte path for Binary or compressed replies. The result is returned without
				// checking its result code.
				responseData = await this.api.GetDataAsync("Spotlight/V5", query);

				var result = SerializationHelper.DeserializeStream<SpotlightResultV4>(new MemoryStream(responseData), dataFormat, isCompressed);

				return (SpotlightResultV4)result;
			}
			catch(WebException e)
			{
				try
				{
					SpotlightResultV4 errorResult = null;

					if(e.Response != null)
					{
						// Buffers the full error body and parses it with the request's format and
						// compression flag.
						responseData = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);

						errorResult = SerializationHelper.DeserializeStream<SpotlightResultV4>(new MemoryStream(responseData), dataFormat, isCompressed);
					}

					// When there is no response, errorResult stays null and the APIException
					// carries a null payload.
					throw new APIException<SpotlightResultV4>(errorResult, e.Status);
				}
				catch(APIException)
				{
					throw;
				}
				catch(Exception ex)
				{
					// A failure while handling the error body reports a bare UnknownError with
					// status Success.
					throw new APIException<SpotlightResultV4>(new SpotlightResultV4()
					{
						ResultCode = EnumResultCode.UnknownError
					}, WebExceptionStatus.Success);
				}
			}
			catch(Exception e)
			{
				try
				{
					// A null responseData here means the request itself failed, so the caller gets
					// UnknownError.
					var result = (SpotlightResultV4)SerializationHelper.DeserializeStream<SpotlightResultV4>(
						new MemoryStream(responseData), dataFormat, isCompressed);

					throw new APIException<SpotlightResultV4>(result, WebExceptionStatus.Success);
				}
				catch(APIException)
				{
					throw;
				}
				catch(Exception ex)
				{
					throw new APIException<SpotlightResultV4>(new SpotlightResultV4()
					{
						ResultCode = EnumResultCode.UnknownError
					}, WebExceptionStatus.Success);
				}
			}
		}
		
		/// <summary>
        /// **Spotlight** Retrieves the URL of a set of applications, games, and collections that apply based on the internal preferences for recommendation and heat.
		/// </summary>
		/// <param name="req">Request model parameter object</param>
		public string GetUrlForV5(SpotlightRequestV4 req = null)
		{
			// Builds the query exactly as V5 does, so this URL carries the same parameters that V5
			// sends.
			Query query = new Query();

			if(req is SpotlightRequestV4)
			{
				// A null list adds nothing; otherwise each item i adds a key ending in [i].
				if(req.SectionIndex != null)
				{
					for(var i = 0; i < req.SectionIndex.Count; i++)
					{
						query[string.Format(@"sectionindex[{0}]", i)] = format(@req.SectionIndex[i]);
					}
				}
					
				if(req.SectionPageIndex != null)
				{
					for(var i = 0; i < req.SectionPageIndex.Count; i++)
					{
						query[string.Format(@"sectionpageindex[{0}]", i)] = format(@req.SectionPageIndex[i]);
					}
				}
					
				if(req.SectionPageSize != null)
				{
					for(var i = 0; i < req.SectionPageSize.Count; i++)
					{
						query[string.Format(@"sectionpagesize[{0}]", i)] = format(@req.SectionPageSize[i]);
					}
				}
				query[@"body"] = format(@req.Body);
				query[@"token"] = format(@req.Token);
				query[@"uniqueid"] = format(@req.UniqueId);
				query[@"countrycode"] = format(@req.CountryCode);
				query[@"osversion"] = format(@req.OsVersion);
				query[@"clientversion"] = format(@req.ClientVersion);
				query[@"currentuiculture"] = format(@req.CurrentUICulture);
				query[@"currentculture"] = format(@req.CurrentCulture);
				query[@"schemaversion"] = format(@req.SchemaVersion);
				query[@"format"] = format(@req.Format);
				query[@"networkinterfacetype"] = format(@req.NetworkInterfaceType);
				query[@"screenpixelheight"] = format(@req.ScreenPixelHeight);
				query[@"screenpixelwidth"] = format(@req.ScreenPixelWidth);
				query[@"statistics"] = format(@req.Statistics);
				query[@"nocache"] = format(@req.NoCache);
				query[@"companionapp"] = format(@req.CompanionApp);
				query[@"previewmode"] = format(@req.PreviewMode);
				query[@"deviceid"] = format(@req.DeviceId);
				query[@"region"] = format(@req.Region);
				query[@"devicetype"] = format(@req.DeviceType);
				query[@"platformfilter"] = format(@req.PlatformFilter);
				query[@"clientplatform"] = format(@req.ClientPlatform);
				query[@"clientappid"] = format(@req.ClientAppId);
			}

			var dataFormat = DataFormat.Xml;
			var isCompressed = false;
			string value;

			// Defaults are applied before the URL is built, as in every other method here.
			var headers = api.AppendDefaultParameters(query);

			if(headers.TryGetValue(@"format", out value))
			{
				try
				{
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
				}
				catch(ArgumentException e)
				{
				}
			}

			if(headers.TryGetValue(@"compressed", out value))
			{
				bool parsed;
				if(bool.TryParse(value, out parsed))
				{
					isCompressed = parsed;
				}
			}

			// Same endpoint path as V5.
			var url = api.GetUrl("Spotlight/V5", query);

			return url;
		}
	}
}
