/*
 * Wraps the Settings endpoints of a remote REST service: reading keyed settings and per-user
 * settings, writing one setting, posting a client settings blob, and saving performance log
 * entries. Each call copies the request's fields into a query and lets the shared api object add
 * its default parameters. It then reads the effective data format and compression flag from the
 * result and takes one of two transport paths: raw bytes for binary or compressed traffic, strings
 * otherwise. Every failure becomes an APIException carrying a result object, taken from the
 * server's error body when it decodes and built from a fixed result code when it does not. Each
 * call has a GetUrlFor twin that builds the same query and returns the address without sending
 * anything.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.Models;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;
namespace DraneNo.ApiV3
{
	/// <summary>
	/// Maintains user settings
	/// </summary>
	public class SettingsAPI : DraneNoAPIV3Base
	{
		/// <summary>
		/// The IApi is handed to the base class. Every method below reaches the transport, the
		/// default parameters and URL building through the inherited api member, so one instance
		/// serves any number of calls.
		/// </summary>
		public SettingsAPI(IApi api) : base(api)
		{

		}

		/// <summary>
		/// Change user settings <remarks>Saves the user settings based on the contents of the posted content/stream.</remarks>
		/// </summary>
		public async Task<BaseResultV3> ChangeUserSettings(ChangeUserSettingsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			// Builds the query from req, posts req.Settings as the body to
			// Settings/ChangeUserSettings and returns the decoded BaseResultV3. notifyAfterBytes,
			// notification and chunkTimeout are passed straight to the upload call. A null req
			// only skips the query fields; both transport paths still read req.Settings to build
			// the body, so callers must supply a request whose Settings is set.
			var param = new Query();

			// String representation of client settings.
			if  (req != null) {
				// The settings object is sent twice: formatted as the "settings" query value here,
				// and written as the raw body further down. The lowercase key names are what go on
				// the wire, so renaming one changes the request the server receives.
				param["settings"] = format(req.Settings);
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			// Format and compression are looked up in the dictionary returned by
			// AppendDefaultParameters, not in param itself. Both stay at Json and uncompressed
			// when their key is missing.
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					// Parsing ignores case, so "binary" and "BINARY" both give DataFormat.Binary.
					// A name that is not a member throws ArgumentException, which the empty
					// handler swallows, so Json stays in place. Enum.Parse also accepts a numeric
					// string, so "7" succeeds even if no member has that number.
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				// bool.TryParse accepts only "true" or "false" in any letter case. A value such as
				// "1" or "yes" fails quietly and compressed stays false instead of throwing.
				if (bool.TryParse(strValue, out boolValue)) {
					compressed = boolValue;
				}
			}

			var headers = new Dictionary<string, string>();
			// Content-Type starts out following the effective format. Both transport paths below
			// replace it with the settings object's own ContentType before posting.
			headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
			// Compression is tested before format. For example compressed=true with Json gives
			// "gzip", compressed=false with Binary gives "binary", and compressed=false with Json
			// gives "UTF-8".
			headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

			// Binary or compressed answers cannot be handled as a string, so this path reads raw
			// bytes and decodes them with the same format and compression flags; the settings are
			// posted as on the text path.
			if (dataFormat == DataFormat.Binary || compressed)
			{
				// data starts null so the general handler below can detect that no reply arrived.
				// Wrapping a null array in a MemoryStream throws there, which ends in an
				// UnknownError result.
				byte[] data = null;
				try
				{
					using (var stream = new MemoryStream())
					{
						// Writing the settings leaves the memory stream positioned at its end.
						// That is why the body is handed over as a new MemoryStream over
						// stream.ToArray(): the copy starts at position 0 and is read from its
						// first byte.
						req.Settings.WriteToStream(stream);
						// The format-derived header set earlier is overwritten here. The upload is
						// labelled with the settings object's content type, whatever the
						// negotiated format is.
						headers["Content-Type"] = req.Settings.ContentType;
						// The full query, including the settings string, goes along with the body.
						// The reply comes back as raw bytes because binary or gzip payloads cannot
						// be handled as text.
						data = await api.PostDataAsync(@"Settings/ChangeUserSettings", param, headers, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout);
					}
					// The reply is decoded with the same format and compression flags that chose
					// this path. If the server answered in some other encoding, decoding throws
					// and the general handler takes over.
					return SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, compressed);
				}
				catch (WebException ex)
				{
					// The inner try makes every outcome of this handler an APIException. The
					// exception thrown just below passes through the catch (APIException) clause
					// untouched. A failure while reading or decoding the error body is replaced by
					// an UnknownError result.
					try
					{
						BaseResultV3 errorResult = null;
						// With no response, such as after a timeout or a failed name lookup,
						// errorResult stays null and the exception carries only ex.Status. With a
						// response, the whole body is read as bytes and decoded using the
						// request's format and compression.
						if (ex.Response != null)
						{
							var responseData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseData), dataFormat, compressed);
						}
						throw new APIException<BaseResultV3>(errorResult, ex.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// A failure while decoding the error body is reported with
						// WebExceptionStatus.Success, not the original ex.Status. Status alone
						// does not show that a transport error happened.
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception)
				{
					// Catches failures of the upload or decode other than WebException. An
					// APIException raised inside the WebException handler above never arrives
					// here, because one catch clause of a try does not see exceptions thrown by
					// another. The handler decodes whatever bytes arrived, so a reply that was
					// received but failed later still yields the server's result.
					try
					{
						var errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, compressed);
						throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Reached when data is still null because no reply arrived, or when its
						// bytes cannot be decoded. The caller then gets a bare UnknownError
						// result.
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}

			// result starts as the empty string rather than null. The general handler below can
			// then always attempt a decode, even when the call failed before any reply text
			// arrived.
			string result = string.Empty;
			BaseResultV3 returnValue = null;

			try
			{
				using (var stream = new MemoryStream())
				{
					req.Settings.WriteToStream(stream);
					headers["Content-Type"] = req.Settings.ContentType;
					// As on the byte path, the body is a copy of the written bytes, so it is read
					// from the beginning. The header change on the line before again replaces the
					// format-derived Content-Type.
					var content = new MemoryStream(stream.ToArray());
// The two nulls sit between the query and the headers. The reply comes back as a string, and the
// transfer settings are the same as on the byte path.
var retVal = await api.PostAsync(@"Settings/ChangeUserSettings", param, null, null, headers, content, notifyAfterBytes, notification, chunkTimeout);

				// The reply is stored in result before decoding, so the general handler can decode
				// the same text again if decoding here throws.
				result = retVal;

					// Deserialize based upon string version
					returnValue = SerializationHelper.Deserialize<BaseResultV3>(result, dataFormat);
					content.Dispose();
				}
			}
			catch (WebException ex)
			{
				// responseText is declared outside the inner try so the last-resort handler can
				// still attach any text already read as DebugInfo. It stays null if reading never
				// finished.
				string responseText = null;
				try
				{
					BaseResultV3 errorResult = null;
					if (ex.Response != null)
					{
						bool gzipped = false;
						// The comparison is exact and case-sensitive. Only "gzip" turns on
						// decompression; "GZIP", "x-gzip" or a missing header leave the body read
						// as it came.
						if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
							gzipped = true;
						}
						// The reader, decoder and response stream are disposed together when the
						// block ends. Whatever the negotiated format, the error body is read as
						// UTF-8 text here.
						using (var responseStream = ex.Response.GetResponseStream())
						using (Stream decodedStream = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
						using (var reader = new StreamReader(decodedStream, Encoding.UTF8))
						{
							responseText = reader.ReadToEnd();
						}
						// An error body in the negotiated format yields the server's own result
						// and code. A null result means nothing decodable was found, and a
						// substitute result is built below.
						errorResult = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
						if (errorResult == null)
						{
							var httpResponse = ex.Response as HttpWebResponse;
							// A 404 with no parseable body is reported as a NetworkError rather
							// than an UnknownError, since no server result came back.
							if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) {
								errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
							}
							else {
								// Any status other than 404 with an undecodable body becomes
								// UnknownError, with the raw text kept in DebugInfo. For example,
								// a 500 whose body is an HTML page carries that HTML, either from
								// here or from the last-resort clause if decoding throws instead
								// of returning null.
								errorResult = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
							}
						}
					}
					else
					{
						// No response at all, such as a timeout or a failed name lookup, is
						// reported as a NetworkError.
						errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
					}
					// ex.Status goes along with the result, so callers can tell a ProtocolError
					// answer apart from a timeout or a connection failure.
					throw new APIException<BaseResultV3>(errorResult, ex.Status);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					// Reached when reading, decompressing or decoding the error body throws.
					// DebugInfo gets the text if the read had finished, or null otherwise, and the
					// original transport status is kept.
					throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
				}
			}
			catch (Exception)
			{
				// Handles failures on the text path other than WebException, such as a reply that
				// could not be decoded. result holds the raw reply, or the empty string if none
				// arrived, and one more decode is tried.
				try
				{
					var errorResult = SerializationHelper.Deserialize<BaseResultV3>(result, dataFormat);
					throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					// This last resort throws APIException<ErrorResultV3> instead of the
					// BaseResultV3 form used elsewhere in this method. These are distinct generic
					// types, so a caller catching only APIException<BaseResultV3> misses this one.
					throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, WebExceptionStatus.Success);
				}
			}

	        // The decoded result is returned whatever its ResultCode. Unlike Get and
	        // GetUserSettings, this method makes no Success check, so callers must read ResultCode
	        // themselves.
	        return returnValue;
		}

		/// <summary>
		/// Change user settings <remarks>Saves the user settings based on the contents of the posted content/stream.</remarks>
		/// </summary>
		public string GetUrlForChangeUserSettings(ChangeUserSettingsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			// Builds the same query as ChangeUserSettings and returns the
			// Settings/ChangeUserSettings address without sending anything. Since there is no
			// body, the settings appear only as the "settings" query value.
			var param = new Query();

			// String representation of client settings.
			if  (req != null) {
				param["settings"] = format(req.Settings);
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			// The defaults step runs here exactly as in the live call, so both build their
			// parameters the same way before the address is formed.
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				bool.TryParse(strValue, out boolValue);
			}


	        // GetUrl joins the endpoint path with param. With a null req, no request fields were
	        // added to param.
	        return this.api.GetUrl("Settings/ChangeUserSettings", param);
		}

		/// <summary>
		/// Get user settings for schema editor <remarks>Gets settings for the specified key. Returns a reference to a SettingsResultV3 object containing the settings or an error.</remarks>
		/// </summary>
		public async Task<SettingsResultV3> Get(GetSettingsRequest req = null)
		{
			// Queries Settings/Get for the requested keys and returns a SettingsResultV3. Unlike
			// the write methods, it throws when the server answers with any ResultCode other than
			// Success, so a returned value always carries Success.
			var param = new Query();

			// Keys are sent as an indexed list: Keys ["theme", "lang"] becomes keys[0]=theme and
			// keys[1]=lang. A null or empty Keys adds no key parameters, but the client fields
			// below are still sent.
			if  (req != null && req.Keys != null) {
				for (int keyIndex = 0; keyIndex < req.Keys.Count; keyIndex++) {
					param[string.Format("{0}[{1}]", "keys", keyIndex)] = format(req.Keys[keyIndex]);
				}
			}
			if  (req != null) {
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				if (bool.TryParse(strValue, out boolValue)) {
					compressed = boolValue;
				}
			}

			if (dataFormat == DataFormat.Binary || compressed)
			{
				byte[] data = null;
				try
				{
					// No body is sent; the query carries everything. The reply is fetched as raw
					// bytes so binary or gzip content is not mangled by text decoding.
					data = await api.GetDataAsync(@"Settings/Get", param);
					var binaryResult = SerializationHelper.DeserializeStream<SettingsResultV3>(new MemoryStream(data), dataFormat, compressed);
					// This throw is caught by the catch (Exception) clause of the same try, which
					// decodes the same bytes again and throws an equivalent exception. A
					// non-success answer therefore reaches the caller as an APIException with
					// status Success.
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<SettingsResultV3>(binaryResult, WebExceptionStatus.Success);
					return binaryResult;
				}
				catch (WebException ex)
				{
					try
					{
						SettingsResultV3 errorResult = null;
						if (ex.Response != null)
						{
							// The error body is read as bytes without the gzip header check used
							// on the text path. Decoding relies on the compressed flag from the
							// request instead.
							var responseData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<SettingsResultV3>(new MemoryStream(responseData), dataFormat, compressed);
						}
						throw new APIException<SettingsResultV3>(errorResult, ex.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<SettingsResultV3>(new SettingsResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception)
				{
					// Also reached by the non-success throw above and by any decode failure. If
					// data is still null because the fetch failed without a WebException, the
					// MemoryStream constructor throws and the caller gets UnknownError.
					try
					{
						var errorResult = SerializationHelper.DeserializeStream<SettingsResultV3>(new MemoryStream(data), dataFormat, compressed);
						throw new APIException<SettingsResultV3>(errorResult, WebExceptionStatus.Success);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<SettingsResultV3>(new SettingsResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}

			string result = string.Empty;
			SettingsResultV3 retVal = null;

			try
			{
// The text reply is kept in result so the general handler can decode it again if anything below
// fails.
result = await api.GetAsync(@"Settings/Get", param);

	        
	        // Deserialize based upon string version
	        retVal = SerializationHelper.Deserialize<SettingsResultV3>(result, dataFormat);

			// A reply that decodes but reports failure is thrown with status Success. The throw
			// lands in the catch (Exception) clause below, which decodes result a second time and
			// throws the same kind of exception.
			if (retVal.ResultCode != EnumResultCode.Success)
			{
				var deserResult = SerializationHelper.Deserialize<SettingsResultV3>(result, dataFormat);
				throw new APIException<SettingsResultV3>(deserResult, WebExceptionStatus.Success);
			}
			}
			catch (WebException ex)
			{
				string responseText = null;
				try
				{
					SettingsResultV3 errorResult = null;
					if (ex.Response != null)
					{
						bool gzipped = false;
						// The same exact "gzip" test as in ChangeUserSettings. Any other encoding
						// value is read as plain UTF-8 text.
						if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
							gzipped = true;
						}
						using (var responseStream = ex.Response.GetResponseStream())
						using (Stream decodedStream = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
						using (var reader = new StreamReader(decodedStream, Encoding.UTF8))
						{
							responseText = reader.ReadToEnd();
						}
						// The error text is decoded into a SettingsResultV3, so a server failure
						// such as a missing key can reach the caller with its own code.
						errorResult = SerializationHelper.Deserialize<SettingsResultV3>(responseText, dataFormat);
						if (errorResult == null)
						{
							var httpResponse = ex.Response as HttpWebResponse;
							// A 404 with no parseable body is reported as a NetworkError.
							if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) {
								errorResult = new SettingsResultV3 { ResultCode = EnumResultCode.NetworkError };
							}
							else {
								errorResult = new SettingsResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
							}
						}
					}
					else
					{
						// No response object means no HTTP answer came back. NetworkError is
						// reported, and the transport cause stays in ex.Status.
						errorResult = new SettingsResultV3 { ResultCode = EnumResultCode.NetworkError };
					}
					throw new APIException<SettingsResultV3>(errorResult, ex.Status);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					throw new APIException<SettingsResultV3>(new SettingsResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
				}
			}
			catch (Exception)
			{
				// Catches the non-success throw above as well as decode failures. In the first
				// case the second decode gives the same result, so the caller still sees the
				// server's code.
				try
				{
					var errorResult = SerializationHelper.Deserialize<SettingsResultV3>(result, dataFormat);
					throw new APIException<SettingsResultV3>(errorResult, WebExceptionStatus.Success);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					// As in ChangeUserSettings, the last resort throws
					// APIException<ErrorResultV3>, a different type from the
					// APIException<SettingsResultV3> thrown on every other failure here.
					throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, WebExceptionStatus.Success);
				}
			}

	        // Only reached with a Success result, because every other outcome above throws.
	        return retVal;
		}

		/// <summary>
		/// Get user settings for schema editor <remarks>Gets settings for the specified key. Returns a reference to a SettingsResultV3 object containing the settings or an error.</remarks>
		/// </summary>
		public string GetUrlForGet(GetSettingsRequest req = null)
		{
			// Builds the same indexed keys query as Get and returns the Settings/Get address for
			// it without sending a request.
			var param = new Query();

			if  (req != null && req.Keys != null) {
				for (int keyIndex = 0; keyIndex < req.Keys.Count; keyIndex++) {
					// The index format matches Get exactly, so the URL and the live call use the
					// same parameter names in the same order.
					param[string.Format("{0}[{1}]", "keys", keyIndex)] = format(req.Keys[keyIndex]);
				}
			}
			if  (req != null) {
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				bool.TryParse(strValue, out boolValue);
			}


	        // With a null req or null Keys, the address carries no key entries, the same as the
	        // request Get would send.
	        return this.api.GetUrl("Settings/Get", param);
		}

		/// <summary>
		/// Get user settings for MEC <remarks>Gets setting details for the current User</remarks>
		/// </summary>
		public async Task<EntityResultV3<UserSettingsV3>> GetUserSettings(PersonalizedRequest req = null)
		{
			// Fetches the current settings from Settings/GetUserSettings and returns them wrapped
			// in EntityResultV3<UserSettingsV3>. The request has only the shared client fields.
			// Like Get, it throws on any ResultCode other than Success, so a returned value always
			// carries Success.
			var param = new Query();

			if  (req != null) {
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				if (bool.TryParse(strValue, out boolValue)) {
					compressed = boolValue;
				}
			}

			if (dataFormat == DataFormat.Binary || compressed)
			{
				byte[] data = null;
				try
				{
					// A GET with no body; every field travels in the query. The reply is fetched
					// as raw bytes because it is binary or gzip-compressed on this path.
					data = await api.GetDataAsync(@"Settings/GetUserSettings", param);
					var binaryResult = SerializationHelper.DeserializeStream<EntityResultV3<UserSettingsV3>>(new MemoryStream(data), dataFormat, compressed);
					// The throw here is caught by the sibling catch (Exception) clause, which
					// decodes data again and rethrows. The caller ends up with the server's
					// failure result and status Success.
					if (binaryResult.ResultCode != EnumResultCode.Success)
						throw new APIException<EntityResultV3<UserSettingsV3>>(binaryResult, WebExceptionStatus.Success);
					return binaryResult;
				}
				catch (WebException ex)
				{
					try
					{
						EntityResultV3<UserSettingsV3> errorResult = null;
						if (ex.Response != null)
						{
							// The bytes are decoded with the request's compression flag rather
							// than the response's Content-Encoding header.
							var responseData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<EntityResultV3<UserSettingsV3>>(new MemoryStream(responseData), dataFormat, compressed);
						}
						throw new APIException<EntityResultV3<UserSettingsV3>>(errorResult, ex.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<EntityResultV3<UserSettingsV3>>(new EntityResultV3<UserSettingsV3> { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception)
				{
					try
					{
						// Also reached when the fetch failed before data was assigned. The null
						// array then makes this decode throw, and the next clause reports
						// UnknownError.
						var errorResult = SerializationHelper.DeserializeStream<EntityResultV3<UserSettingsV3>>(new MemoryStream(data), dataFormat, compressed);
						throw new APIException<EntityResultV3<UserSettingsV3>>(errorResult, WebExceptionStatus.Success);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<EntityResultV3<UserSettingsV3>>(new EntityResultV3<UserSettingsV3> { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}

			string result = string.Empty;
			EntityResultV3<UserSettingsV3> retVal = null;

			try
			{
// The reply text is stored first so the general handler can try decoding it again after a failure.
result = await api.GetAsync(@"Settings/GetUserSettings", param);

	        
	        // Deserialize based upon string version
	        retVal = SerializationHelper.Deserialize<EntityResultV3<UserSettingsV3>>(result, dataFormat);

			// Deserializing result a second time gives the exception its own copy of the failure
			// result. The throw then passes through the general handler, which decodes once more
			// before rethrowing.
			if (retVal.ResultCode != EnumResultCode.Success)
			{
				var deserResult = SerializationHelper.Deserialize<EntityResultV3<UserSettingsV3>>(result, dataFormat);
				throw new APIException<EntityResultV3<UserSettingsV3>>(deserResult, WebExceptionStatus.Success);
			}
			}
			catch (WebException ex)
			{
				string responseText = null;
				try
				{
					EntityResultV3<UserSettingsV3> errorResult = null;
					if (ex.Response != null)
					{
						bool gzipped = false;
						// Only an exact "gzip" Content-Encoding triggers decompression of the
						// error body.
						if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
							gzipped = true;
						}
						using (var responseStream = ex.Response.GetResponseStream())
						using (Stream decodedStream = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
						using (var reader = new StreamReader(decodedStream, Encoding.UTF8))
						{
							responseText = reader.ReadToEnd();
						}
						// A body in the negotiated format gives the server's own failure code.
						// Otherwise a NetworkError or UnknownError substitute is built below.
						errorResult = SerializationHelper.Deserialize<EntityResultV3<UserSettingsV3>>(responseText, dataFormat);
						if (errorResult == null)
						{
							var httpResponse = ex.Response as HttpWebResponse;
							// A 404 with no parseable body is reported as a NetworkError.
							if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) {
								errorResult = new EntityResultV3<UserSettingsV3> { ResultCode = EnumResultCode.NetworkError };
							}
							else {
								errorResult = new EntityResultV3<UserSettingsV3> { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
							}
						}
					}
					else
					{
						// No HTTP answer at all, so NetworkError is reported together with the
						// transport status.
						errorResult = new EntityResultV3<UserSettingsV3> { ResultCode = EnumResultCode.NetworkError };
					}
					throw new APIException<EntityResultV3<UserSettingsV3>>(errorResult, ex.Status);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					throw new APIException<EntityResultV3<UserSettingsV3>>(new EntityResultV3<UserSettingsV3> { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
				}
			}
			catch (Exception)
			{
				try
				{
					var errorResult = SerializationHelper.Deserialize<EntityResultV3<UserSettingsV3>>(result, dataFormat);
					throw new APIException<EntityResultV3<UserSettingsV3>>(errorResult, WebExceptionStatus.Success);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					// The last resort throws APIException<ErrorResultV3>, not
					// APIException<EntityResultV3<UserSettingsV3>>. Callers that catch only the
					// latter do not see this case.
					throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, WebExceptionStatus.Success);
				}
			}

	        // Only a Success result gets this far; every other outcome throws above.
	        return retVal;
		}

		/// <summary>
		/// Get user settings for MEC <remarks>Gets setting details for the current User</remarks>
		/// </summary>
		public string GetUrlForGetUserSettings(PersonalizedRequest req = null)
		{
			// Builds the GetUserSettings query and returns its address without making a request. A
			// null req leaves only the endpoint path plus whatever GetUrl and the defaults step
			// supply.
			var param = new Query();

			if  (req != null) {
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				bool.TryParse(strValue, out boolValue);
			}


	        return this.api.GetUrl("Settings/GetUserSettings", param);
		}

		/// <summary>
		/// Save performance log <remarks>This method is used to save performance metrics for requests.</remarks>
		/// </summary>
		public async Task<BaseResultV3> SavePerformanceLog(SetSettingsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			// Posts a key/value performance entry to Settings/SavePerformanceLog and returns the
			// server's BaseResultV3 without checking its ResultCode. Unlike ChangeUserSettings,
			// the body is the whole request object serialized in the negotiated format. The query
			// built here is never sent; its only use in this method is to find the format and
			// compression through the defaults step.
			var param = new Query();

			// Key of the performance request.
			// Value of the performance request.
			if  (req != null) {
				// key and value also travel inside the serialized request body. These query
				// entries appear on the wire only through GetUrlForSavePerformanceLog.
				param["key"] = format(req.Key);
				param["value"] = format(req.Value);
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				if (bool.TryParse(strValue, out boolValue)) {
					compressed = boolValue;
				}
			}

			// The headers describe the serialized body on both paths.
			var headers = new Dictionary<string, string>();
			// Unlike ChangeUserSettings, nothing overwrites these headers, so Content-Type matches
			// the format the body is serialized in.
			headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
			headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

			if (dataFormat == DataFormat.Binary || compressed)
			{
				byte[] data = null;
				try
				{
					using (var stream = new MemoryStream())
					{
						// The whole req is serialized with the same format and compression that
						// set the headers. The trailing 8 is passed to SerializationHelper as is,
						// and a null req reaches the serializer unchanged.
						SerializationHelper.SerializeToStream(stream, req, dataFormat, compressed, 8);
						// The query argument is null, so nothing from param goes on the URL. Every
						// field reaches the endpoint through the body.
						data = await api.PostDataAsync(@"Settings/SavePerformanceLog", null, headers, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout);
					}
					// No ResultCode check is made: a decoded failure result is returned to the
					// caller, not thrown.
					return SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, compressed);
				}
				catch (WebException ex)
				{
					try
					{
						BaseResultV3 errorResult = null;
						if (ex.Response != null)
						{
							var responseData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							// The error bytes are decoded with the request's format and
							// compression. If there is no response, errorResult stays null and
							// only ex.Status describes the failure.
							errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(responseData), dataFormat, compressed);
						}
						throw new APIException<BaseResultV3>(errorResult, ex.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception)
				{
					try
					{
						// data is still null if the upload failed before a reply, so this decode
						// throws and the caller gets UnknownError.
						var errorResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(data), dataFormat, compressed);
						throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}

			string result = string.Empty;
			BaseResultV3 returnValue = null;

			try
			{
				using (var stream = new MemoryStream())
				{
					// Same serialization as the byte path. On this path the format is never Binary
					// and compression is always off, so the body is plain serialized text.
					SerializationHelper.SerializeToStream(stream, req, dataFormat, compressed, 8);
// The body is a copy of the written bytes, so the upload starts at its first byte. The query
// argument is again null.
var retVal = await api.PostAsync(@"Settings/SavePerformanceLog", null, null, null, headers, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout);

				// The reply is kept in result so the general handler can decode it again if the
				// decode below throws.
				result = retVal;

					// Deserialize based upon string version
					returnValue = SerializationHelper.Deserialize<BaseResultV3>(result, dataFormat);
				}
			}
			catch (WebException ex)
			{
				string responseText = null;
				try
				{
					BaseResultV3 errorResult = null;
					if (ex.Response != null)
					{
						bool gzipped = false;
						if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
							gzipped = true;
						}
						using (var responseStream = ex.Response.GetResponseStream())
						using (Stream decodedStream = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
						using (var reader = new StreamReader(decodedStream, Encoding.UTF8))
						{
							responseText = reader.ReadToEnd();
						}
						// A decodable error body keeps the server's code; otherwise a 404 becomes
						// NetworkError and anything else UnknownError with the text.
						errorResult = SerializationHelper.Deserialize<BaseResultV3>(responseText, dataFormat);
						if (errorResult == null)
						{
							var httpResponse = ex.Response as HttpWebResponse;
							// A 404 with no parseable body is reported as a NetworkError.
							if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) {
								errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
							}
							else {
								errorResult = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
							}
						}
					}
					else
					{
						// With no HTTP response at all, NetworkError is reported together with the
						// transport status.
						errorResult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
					}
					throw new APIException<BaseResultV3>(errorResult, ex.Status);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
				}
			}
			catch (Exception)
			{
				try
				{
					var errorResult = SerializationHelper.Deserialize<BaseResultV3>(result, dataFormat);
					throw new APIException<BaseResultV3>(errorResult, WebExceptionStatus.Success);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					// The last resort uses APIException<ErrorResultV3>, unlike the
					// APIException<BaseResultV3> thrown on every other failure in this method.
					throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, WebExceptionStatus.Success);
				}
			}

	        // Returned whatever its ResultCode, as on the byte path.
	        return returnValue;
		}

		/// <summary>
		/// Save performance log <remarks>This method is used to save performance metrics for requests.</remarks>
		/// </summary>
		public string GetUrlForSavePerformanceLog(SetSettingsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			// Returns the Settings/SavePerformanceLog address with every field, key and value
			// included, on the query string. The live call instead sends them in the body and
			// leaves the query empty.
			var param = new Query();

			// Key of the performance request.
			// Value of the performance request.
			if  (req != null) {
				param["key"] = format(req.Key);
				param["value"] = format(req.Value);
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				bool.TryParse(strValue, out boolValue);
			}


	        // Nothing is sent. The address reflects param after the defaults step, exactly as the
	        // live call would build it before discarding it.
	        return this.api.GetUrl("Settings/SavePerformanceLog", param);
		}

		/// <summary>
		/// Set user setting for schema editor <remarks>Sets the value for the specific key. If the key already exists, it will be overwritten.</remarks>
		/// </summary>
		public async Task<SettingsResultV3> Set(SetSettingsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			// Writes a single key/value through Settings/Set, serialized the same way as
			// SavePerformanceLog, and returns the SettingsResultV3 the server sends back. A
			// non-success ResultCode is returned to the caller rather than thrown, unlike Get.
			var param = new Query();

			// Key of the setting.
			// Value of the setting.
			if  (req != null) {
				// As in SavePerformanceLog, key and value reach the live endpoint inside the
				// serialized body. These query entries feed only the defaults lookup and
				// GetUrlForSet.
				param["key"] = format(req.Key);
				param["value"] = format(req.Value);
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				if (bool.TryParse(strValue, out boolValue)) {
					compressed = boolValue;
				}
			}

			// The headers describe the serialized body on both paths.
			var headers = new Dictionary<string, string>();
			// These headers are not overwritten later, so they describe the serialized request
			// exactly.
			headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
			headers.Add("Content-Encoding", compressed ? "gzip" : (dataFormat == DataFormat.Binary ? "binary" : "UTF-8"));

			if (dataFormat == DataFormat.Binary || compressed)
			{
				byte[] data = null;
				try
				{
					using (var stream = new MemoryStream())
					{
						// The request is serialized in the negotiated format, compressed when the
						// flag is set. The memory stream is then copied so the upload reads from
						// position 0.
						SerializationHelper.SerializeToStream(stream, req, dataFormat, compressed, 8);
						// No query is attached; the endpoint receives everything through the body,
						// and the reply comes back as raw bytes.
						data = await api.PostDataAsync(@"Settings/Set", null, headers, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout);
					}
					// Decoded with the same flags used to encode the request. A failure code is
					// returned as is.
					return SerializationHelper.DeserializeStream<SettingsResultV3>(new MemoryStream(data), dataFormat, compressed);
				}
				catch (WebException ex)
				{
					try
					{
						SettingsResultV3 errorResult = null;
						if (ex.Response != null)
						{
							// The error body is read as bytes and decoded with the request's
							// compression flag, not with the response header.
							var responseData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
							errorResult = SerializationHelper.DeserializeStream<SettingsResultV3>(new MemoryStream(responseData), dataFormat, compressed);
						}
						throw new APIException<SettingsResultV3>(errorResult, ex.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<SettingsResultV3>(new SettingsResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception)
				{
					try
					{
						// If the post failed before data was set, this decode throws on the null
						// array and the caller receives UnknownError.
						var errorResult = SerializationHelper.DeserializeStream<SettingsResultV3>(new MemoryStream(data), dataFormat, compressed);
						throw new APIException<SettingsResultV3>(errorResult, WebExceptionStatus.Success);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<SettingsResultV3>(new SettingsResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}

			string result = string.Empty;
			SettingsResultV3 returnValue = null;

			try
			{
				using (var stream = new MemoryStream())
				{
					// On this text path the body is never compressed and never Binary, because
					// either condition would have taken the byte path above.
					SerializationHelper.SerializeToStream(stream, req, dataFormat, compressed, 8);
var retVal = await api.PostAsync(@"Settings/Set", null, null, null, headers, new MemoryStream(stream.ToArray()), notifyAfterBytes, notification, chunkTimeout);

				// The raw reply is kept so the general handler can decode it again after a
				// failure.
				result = retVal;

					// Deserialize based upon string version
					returnValue = SerializationHelper.Deserialize<SettingsResultV3>(result, dataFormat);
				}
			}
			catch (WebException ex)
			{
				string responseText = null;
				try
				{
					SettingsResultV3 errorResult = null;
					if (ex.Response != null)
					{
						bool gzipped = false;
						// Only the exact header value "gzip" switches on decompression of the
						// error body.
						if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") {
							gzipped = true;
						}
						using (var responseStream = ex.Response.GetResponseStream())
						using (Stream decodedStream = gzipped ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
						using (var reader = new StreamReader(decodedStream, Encoding.UTF8))
						{
							responseText = reader.ReadToEnd();
						}
						// A decodable body keeps the server's code; otherwise a 404 becomes
						// NetworkError and anything else UnknownError with the raw text.
						errorResult = SerializationHelper.Deserialize<SettingsResultV3>(responseText, dataFormat);
						if (errorResult == null)
						{
							var httpResponse = ex.Response as HttpWebResponse;
							// A 404 with no parseable body is reported as a NetworkError.
							if (httpResponse != null && httpResponse.StatusCode == HttpStatusCode.NotFound) {
								errorResult = new SettingsResultV3 { ResultCode = EnumResultCode.NetworkError };
							}
							else {
								errorResult = new SettingsResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText };
							}
						}
					}
					else
					{
						// No HTTP response, so NetworkError is reported and ex.Status shows the
						// transport cause.
						errorResult = new SettingsResultV3 { ResultCode = EnumResultCode.NetworkError };
					}
					throw new APIException<SettingsResultV3>(errorResult, ex.Status);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					throw new APIException<SettingsResultV3>(new SettingsResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseText }, ex.Status);
				}
			}
			catch (Exception)
			{
				try
				{
					var errorResult = SerializationHelper.Deserialize<SettingsResultV3>(result, dataFormat);
					// A second decode of the same reply; if it succeeds, the caller gets the
					// server's result inside an exception with status Success.
					throw new APIException<SettingsResultV3>(errorResult, WebExceptionStatus.Success);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					// Falls back to APIException<ErrorResultV3>, a different type from the
					// APIException<SettingsResultV3> used elsewhere in Set.
					throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = result }, WebExceptionStatus.Success);
				}
			}

	        // Returned without a ResultCode check, so a failed write arrives here as an ordinary
	        // result.
	        return returnValue;
		}

		/// <summary>
		/// Set user setting for schema editor <remarks>Sets the value for the specific key. If the key already exists, it will be overwritten.</remarks>
		/// </summary>
		public string GetUrlForSet(SetSettingsRequest req = null, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 2000)
		{
			// Builds the Set query, with key and value on the query string, and returns the
			// Settings/Set address without sending anything. The live Set call puts these fields
			// in the body instead.
			var param = new Query();

			// Key of the setting.
			// Value of the setting.
			if  (req != null) {
				param["key"] = format(req.Key);
				param["value"] = format(req.Value);
				param["token"] = format(req.Token);
				param["uniqueid"] = format(req.UniqueId);
				param["countrycode"] = format(req.CountryCode);
				param["osversion"] = format(req.OsVersion);
				param["clientversion"] = format(req.ClientVersion);
				param["currentuiculture"] = format(req.CurrentUICulture);
				param["currentculture"] = format(req.CurrentCulture);
				param["schemaversion"] = format(req.SchemaVersion);
				param["format"] = format(req.Format);
				param["networkinterfacetype"] = format(req.NetworkInterfaceType);
				param["screenpixelheight"] = format(req.ScreenPixelHeight);
				param["screenpixelwidth"] = format(req.ScreenPixelWidth);
				param["statistics"] = format(req.Statistics);
				param["nocache"] = format(req.NoCache);
				param["companionapp"] = format(req.CompanionApp);
				param["previewmode"] = format(req.PreviewMode);
				param["deviceid"] = format(req.DeviceId);
				param["region"] = format(req.Region);
				param["devicetype"] = format(req.DeviceType);
				param["platformfilter"] = format(req.PlatformFilter);
				param["clientplatform"] = format(req.ClientPlatform);
				param["clientappid"] = format(req.ClientAppId);
			}

			// Default values
			var dataFormat = DataFormat.Json;
			bool compressed = false;
			string strValue;
			var defaults = this.api.AppendDefaultParameters(param);
			if (defaults.TryGetValue("format", out strValue)) {
				try {
					dataFormat = (DataFormat)Enum.Parse(typeof(DataFormat), strValue, true);
				}
				catch (ArgumentException ex) {
				}
			}
			if (defaults.TryGetValue("compressed", out strValue)) {
				bool boolValue;
				bool.TryParse(strValue, out boolValue);
			}


	        // The address is built from param after the same defaults step the live call runs.
	        return this.api.GetUrl("Settings/Set", param);
		}

	}
}
