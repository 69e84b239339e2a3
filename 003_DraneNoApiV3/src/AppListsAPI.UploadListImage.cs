/*
 * Uploads an image for an app list and returns the server's change result, turning every failure
 * into an exception that carries a result object. The request's fields become query parameters,
 * and the API object adds its defaults to them. The "format" and "compressed" defaults then choose
 * between two paths: uncompressed JSON or XML posts the image and reads a string answer, while
 * binary or compressed posts it and reads raw bytes. Both paths throw when the result code is not
 * Success, and their catch blocks turn web and parsing failures into results with a result code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.IO;

using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;

using DraneNo.WindowsPhone8.Model.REST;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;



namespace DraneNo.ApiV3
{
	public partial class AppListsAPI : DraneNoAPIV3Base
	{
		/// <summary>
		/// notifyAfterBytes, notification and chunkTimeout are passed unchanged to the post call on
		/// whichever path runs.
		/// </summary>
		public async System.Threading.Tasks.Task<EntityChangedResultV3<AppListV3>> UploadListImage(UploadListImageRequest req, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = 0)
		{
			Query q = new Query();
			// Each request property goes through format() under a lowercase key; with a null
			// request the query stays empty until the default parameters are appended.
			if (req != null)
			{
				q["image"] = format(req.Image);
				q["applistid"] = format(req.AppListId);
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

			// Determine request format (json, xml, binary)
			DataFormat requestFormat = DataFormat.Json;
			bool compressed = false;

			// The returned dictionary is read for "format" and "compressed", and these two
			// settings decide the content headers and which upload path runs below.
			Dictionary<string, string> defaultValues = this.api.AppendDefaultParameters(q);
			if (defaultValues.ContainsKey("format"))
			{
				try
				{
					// Parsing ignores case, so "binary" and "BINARY" both give DataFormat.Binary;
					// a value that is not a member name raises ArgumentException, which is
					// swallowed so Json stays.
					requestFormat = (DataFormat)Enum.Parse(typeof(DataFormat), defaultValues["format"], true);
				}
				catch (ArgumentException) { }
			}
			if (defaultValues.ContainsKey("compressed"))
			{
				bool parsedCompressed;
				// A value that TryParse rejects, such as "yes", leaves compressed false.
				if (bool.TryParse(defaultValues["compressed"], out parsedCompressed))
				{
					compressed = parsedCompressed;
				}
			}

			Dictionary<string, string> headerValuesForFile = new Dictionary<string, string>();
			headerValuesForFile.Add("Content-Type", DataFormatHelper.ConvertToContentType(requestFormat));
			// For example, format=xml without compression gives "UTF-8", format=binary gives
			// "binary", and compressed=true gives "gzip" whatever the format.
			headerValuesForFile.Add("Content-Encoding", compressed ? "gzip" : (requestFormat == DataFormat.Binary ? "binary" : "UTF-8"));
			// headerValues is the same dictionary, not a copy, so the Content-Type overwrite below
			// also changes headerValuesForFile.
			Dictionary<string, string> headerValues = headerValuesForFile;

			// If serializing to json or xml then write the image to recordingStream and post it
			if (requestFormat != DataFormat.Binary && !compressed)
			{
				// Starts empty so the last-chance handler has text to parse even when the post
				// never returned.
				string responseString = string.Empty;
				try
				{
					using (MemoryStream recordingStream = new MemoryStream())
					{
						req.Image.WriteToStream(recordingStream);
						// The image's own content type replaces the one derived from the format,
						// while Content-Encoding keeps its format-based value.
						headerValues["Content-Type"] = req.Image.ContentType;

						// The bytes go into a fresh stream positioned at zero, so the upload reads
						// from the start rather than from the end where writing left
						// recordingStream.
						MemoryStream uploadStream = new MemoryStream(recordingStream.ToArray());
						string postResult = await this.api.PostAsync("AppLists/UploadListImage", q, null, null, headerValues, uploadStream, notifyAfterBytes, notification, chunkTimeout);
						responseString = postResult;
						EntityChangedResultV3<AppListV3> result = SerializationHelper.Deserialize<EntityChangedResultV3<AppListV3>>(responseString, requestFormat);
						uploadStream.Dispose();
						// A non-success result thrown here is caught by the general handler below,
						// which parses responseString again and throws a new exception with that
						// result.
						if (result.ResultCode != EnumResultCode.Success)
							throw new APIException<EntityChangedResultV3<AppListV3>>(result, WebExceptionStatus.Success);

						return result;
					}
				}
				catch (WebException webEx)
				{
					string responseDataString = null;
					try
					{
						EntityChangedResultV3<AppListV3> responseData = null;
						if (webEx.Response != null)
						{
							bool firefallResponseCompressed = false;
							// Only an exact "gzip" Content-Encoding header turns on decompression,
							// and the body is then decoded as UTF-8 text.
							if (webEx.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip") { firefallResponseCompressed = true; }

							using (Stream webResponseStream = webEx.Response.GetResponseStream())
							using (Stream contentStream = firefallResponseCompressed ? new GZipStream(webResponseStream, CompressionMode.Decompress) : webResponseStream)
							using (StreamReader contentReader = new StreamReader(contentStream, Encoding.UTF8))
							{
								responseDataString = contentReader.ReadToEnd();
							}

							// The error body is parsed with the same format as the request.
							responseData = SerializationHelper.Deserialize<EntityChangedResultV3<AppListV3>>(responseDataString, requestFormat);

							// A body that deserializes to nothing maps 404 to NotFound and
							// anything else to UnknownError with the raw text kept for
							// debugging.
							if (responseData == null)
							{
								HttpWebResponse firefallResponse = webEx.Response as HttpWebResponse;
								if (firefallResponse != null && firefallResponse.StatusCode == HttpStatusCode.NotFound)
								{
									// A 404 response whose body yields no result is reported as
									// NetworkError.
									responseData = new EntityChangedResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									responseData = new EntityChangedResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseDataString };
								}
							}
						}
						else
						{
							// With no response object at all, the result is NetworkError and has
							// no debug text.
							responseData = new EntityChangedResultV3<AppListV3>() { ResultCode = EnumResultCode.NetworkError };
						}

						// The exception carries the WebException's status, unlike the Success
						// status used for failures reported by the server.
						throw new APIException<EntityChangedResultV3<AppListV3>>(responseData, webEx.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Any failure while reading or parsing the body becomes UnknownError,
						// keeping whatever text was read, which is null if reading failed before
						// ReadToEnd finished.
						throw new APIException<EntityChangedResultV3<AppListV3>>(new EntityChangedResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseDataString }, webEx.Status);
					}
				}
				catch (Exception)
				{
					// Last chance... try to deserialize the response even if the request failed
					try
					{
						EntityChangedResultV3<AppListV3> errorResult = SerializationHelper.Deserialize<EntityChangedResultV3<AppListV3>>(responseString, requestFormat);
						// The parsed result is thrown whatever its result code.
						throw new APIException<EntityChangedResultV3<AppListV3>>(errorResult, WebExceptionStatus.Success);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// When even this parse fails, the exception carries an ErrorResultV3
						// rather than the list result type, with the raw response text, possibly
						// empty, as DebugInfo.
						throw new APIException<ErrorResultV3>(new ErrorResultV3() { ResultCode = EnumResultCode.UnknownError, DebugInfo = responseString }, WebExceptionStatus.Success);
					}
				}
			}
			else // If serializing to binary or if compression is needed then get data into a byte array
			{
				byte[] recordingBufferCompressed = null;

				try
				{
					// The image is posted as on the text path; only the answer is read as bytes.
					using (MemoryStream imageStream = new MemoryStream())
					{
						req.Image.WriteToStream(imageStream);
						headerValues["Content-Type"] = req.Image.ContentType;
						// PostDataAsync returns the raw response bytes, which stay in
						// recordingBufferCompressed for the last-chance handler.
						recordingBufferCompressed = await this.api.PostDataAsync("AppLists/UploadListImage", q, headerValues, new MemoryStream(imageStream.ToArray()), notifyAfterBytes, notification, chunkTimeout);
					}
					using (MemoryStream recordingStream = new MemoryStream(recordingBufferCompressed))
					{
						// The compressed flag from the defaults is passed along with the format,
						// so the response is read with the same settings the request declared.
						var binaryResult = SerializationHelper.DeserializeStream<EntityChangedResultV3<AppListV3>>(recordingStream, requestFormat, compressed);
						if (binaryResult.ResultCode != EnumResultCode.Success)
							throw new APIException<EntityChangedResultV3<AppListV3>>(binaryResult, WebExceptionStatus.Success);
						return binaryResult;
					}
				}
				catch (WebException webEx)
				{
					byte[] responseDataBuffer = null;
					try
					{
						EntityChangedResultV3<AppListV3> responseData = null;
						if (webEx.Response != null)
						{
							// The body is buffered fully and parsed with the same format and
							// compressed flag as a normal response; unlike the text path, the
							// Content-Encoding header is not checked.
							responseDataBuffer = StreamHelper.ReadToEnd(webEx.Response.GetResponseStream(), false);
							using (MemoryStream recordingStream = new MemoryStream(responseDataBuffer))
							{
								responseData = SerializationHelper.DeserializeStream<EntityChangedResultV3<AppListV3>>(recordingStream, requestFormat, compressed);
							}
						}
						// Without a response object, responseData is still null, so the exception
						// is thrown with a null result.
						throw new APIException<EntityChangedResultV3<AppListV3>>(responseData, webEx.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// Reading or parsing failures here give a plain UnknownError result with
						// Success status and no debug text, so the web status is not kept.
						throw new APIException<EntityChangedResultV3<AppListV3>>(new EntityChangedResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
				catch (Exception)
				{
					// Last chance... try to deserialize the response even if the request failed
					try
					{
						// If the fetch itself threw, recordingBufferCompressed is still null, the
						// MemoryStream constructor throws, and the UnknownError result below
						// is used.
						using (MemoryStream recordingStream = new MemoryStream(recordingBufferCompressed))
						{
							EntityChangedResultV3<AppListV3> errorResult = SerializationHelper.DeserializeStream<EntityChangedResultV3<AppListV3>>(recordingStream, requestFormat, compressed);
							// A buffer that parses is thrown as an exception even when its result
							// code is Success.
							throw new APIException<EntityChangedResultV3<AppListV3>>(errorResult, WebExceptionStatus.Success);
						}
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<EntityChangedResultV3<AppListV3>>(new EntityChangedResultV3<AppListV3>() { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success);
					}
				}
			}
		}

	}
}
