using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using DraneNo.WindowsPhone8.BackgroundTask.Updaters;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using SerializationHelper = DraneNo.WindowsPhone8.Model.REST.SerializationHelper;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
	/// <summary>
	/// The NotificationAPI is one of the APIs that acts
	/// with the V3 Requests/Results.
	/// </summary>
	public class NotificationAPI : DraneNoAPIV3Base
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="NotificationAPI"/> class.
		/// </summary>
		/// <param name="api">The API.</param>
		public NotificationAPI(IApi api)
			: base(api)
		{
		}

		/// <summary>
		/// Gets the list of Notifications.
		/// </summary>
		/// <param name="req">The req.</param>
		/// <returns>The results</returns>
		public async Task<NotificationsResult> List(ListNotificationsRequest req = null)
		{
			// Build a Query to contain the parameters
			Query q = new Query();

			// If there is a request, then add its properties
			if (req != null)
			{
				q["pageindex"] = this.format(req.PageIndex);
				q["pagesize"] = this.format(req.PageSize);
				q["continuationtoken"] = this.format(req.ContinuationToken);
				q["token"] = this.format(req.Token);
				q["uniqueid"] = this.format(req.UniqueId);
				q["isautomatedtest"] = this.format(req.IsAutomatedTest);
				q["countrycode"] = this.format(req.CountryCode);
				q["osversion"] = this.format(req.OsVersion);
				q["clientversion"] = this.format(req.ClientVersion);
				q["currentuiculture"] = this.format(req.CurrentUICulture);
				q["currentculture"] = this.format(req.CurrentCulture);
				q["schemaversion"] = this.format(req.SchemaVersion);
				q["compressed"] = this.format(req.Compressed);
				q["format"] = this.format(req.Format);
				q["statistics"] = this.format(req.Statistics);
				q["nocache"] = this.format(req.NoCache);
				q["companionapp"] = this.format(req.CompanionApp);
				q["previewmode"] = this.format(req.PreviewMode);
				q["region"] = this.format(req.Region);
				q["devicetype"] = this.format(req.DeviceType);
				q["platformfilter"] = this.format(req.PlatformFilter);
				q["clientplatform"] = this.format(req.ClientPlatform);
				q["clientappid"] = this.format(req.ClientAppId);
			}

			// Update the Format and Compressed properties, if those were passed on through the query
			// parameters (GetAsync/GetDataAsync also parse this)
			DataFormat format = DataFormat.Json;
			bool isCompressed = false;
			// Format and compression are read from the merged parameters, so defaults added here
			// still apply when no request is given or it leaves those values out.
			var p = this.api.AppendDefaultParameters(q);
			if (p.ContainsKey("format"))
			{
				try
				{
					// The parse ignores case. An unknown value throws ArgumentException, and a
					// null one throws ArgumentNullException, which derives from it, so both leave
					// the format as Json.
					format = (DataFormat)Enum.Parse(typeof(DataFormat), p["format"], true);
				}
				catch (ArgumentException)
				{
				}
			}

			if (p.ContainsKey("compressed"))
			{
				bool compressed;
				// A value that does not parse as a boolean leaves the reply uncompressed.
				if (bool.TryParse(p["compressed"], out compressed))
				{
					isCompressed = compressed;
				}
			}

			Dictionary<string, string> headers = new Dictionary<string, string>();
			headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
			// Gzip takes precedence: a compressed binary reply is labelled gzip, not binary.
			headers.Add("Content-Encoding", isCompressed ? "gzip" : (format == DataFormat.Binary ? "binary" : "UTF-8"));

			// Get as data
			if (format != DataFormat.Binary && !isCompressed)
			{
				// Store the reply As A String
				string result = string.Empty;

				// The text path is only for uncompressed non-binary replies; everything else goes
				// through the byte path below.
				try
				{
					// Get the string
					result = await this.api.GetAsync("Notification/List", q);

					// Deserialize
					NotificationsResult okr = format == DataFormat.Json ? Updaters.JsonConvert.DeserializeObject<NotificationsResult>(result) : SerializationHelper.Deserialize<NotificationsResult>(result, format);
					// Any result code other than UnknownError is a success and is returned as is.
					if (okr.ResultCode != EnumResultCode.UnknownError)
					{
						return okr;
					}

					var exr = format == DataFormat.Json ? Updaters.JsonConvert.DeserializeObject<NotificationsResult>(result) : SerializationHelper.Deserialize<NotificationsResult>(result, format);
					// This exception is not a WebException, so the general catch below receives
					// it, parses the same text again and throws an equivalent exception.
					throw new APIException<NotificationsResult>(exr);
				}
				catch (WebException we)
				{
					// The WebException encapsulates if an error was returned
					NotificationsResult r = null;

					// Store the reply As A String
					string replyAsString = null;

					// Check if the response is GZIP
					try
					{
						// The exception contains the body
						var resp = we.Response;
						if (resp != null)
						{
							// Gzip check
							if (resp.Headers[HttpResponseHeader.ContentEncoding] == "gzip")
							{
								// This is caught by the general catch below, so a gzip error body
								// becomes a Json result with no debug text.
								throw new NotSupportedException("Gzip is not supported in minimal api");
							}

							// Read the body
							using (var stream = resp.GetResponseStream())
							using (var s = new System.IO.StreamReader(stream, System.Text.Encoding.UTF8))
							{
								replyAsString = s.ReadToEnd();
							}

							// Make sure we parse the response
							r = format == DataFormat.Json ? Updaters.JsonConvert.DeserializeObject<NotificationsResult>(replyAsString) : SerializationHelper.Deserialize<NotificationsResult>(replyAsString, format);

							// Cope with the backend not returning any body from a 404
							if (r == null)
							{
								var httpWebResponse = we.Response as HttpWebResponse;
								// A body that parses to null on a 404 means there is nothing to
								// return, not a malformed reply.
								if (httpWebResponse != null && httpWebResponse.StatusCode == HttpStatusCode.NotFound)
								{
									r = new NotificationsResult { ResultCode = EnumResultCode.NetworkError };
								}
								else
								{
									// For any other status the raw body is kept in DebugInfo.
									r = new NotificationsResult { ResultCode = EnumResultCode.UnknownError, DebugInfo = replyAsString };
								}
							}
						}
						else
						{
							r = new NotificationsResult { ResultCode = EnumResultCode.NetworkError };
						}

						// Throw a new API Exception
						throw new APIException<NotificationsResult>(r, we.Status);
					}
					catch (APIException)
					{
						// Rethrown so the general catch below does not wrap the exception built
						// above a second time.
						throw;
					}
					catch (Exception)
					{
						// replyAsString is still null if the failure happened before the body was
						// read.
						r = new NotificationsResult { ResultCode = EnumResultCode.UnknownError, DebugInfo = replyAsString };
						throw new APIException<NotificationsResult>(r, we.Status);
					}
				}
				catch (Exception)
				{
					// This is reached for both an APIException from the try block and for failures
					// in GetAsync. In the second case the result text is still empty. Exceptions
					// thrown inside the WebException handler never reach this block, because
					// sibling catches do not catch each other.
					try
					{
						var okr = format == DataFormat.Json ? Updaters.JsonConvert.DeserializeObject<NotificationsResult>(result) : SerializationHelper.Deserialize<NotificationsResult>(result, format);
						throw new APIException<NotificationsResult>(okr);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						// The error type changes to ErrorResultV3 when even the reply text cannot
						// be parsed.
						ErrorResultV3 er = new ErrorResultV3();
						er.ResultCode = EnumResultCode.UnknownError;
						er.DebugInfo = result;
						throw new APIException<ErrorResultV3>(er);
					}
				}
			}

			// Clear the Result
			byte[] body = null;

			// This path is for binary or gzip-compressed replies, read as raw bytes.
			try
			{
				// The result we're looking for
				var ok = await this.api.GetDataAsync("Notification/List", q);
				body = ok;

				// Get the Content as a Stream and convert it
				return SerializationHelper.DeserializeStream<NotificationsResult>(new MemoryStream(body), format, isCompressed);
			}
			catch (WebException we)
			{
				// The error reply may still carry a body
				try
				{
					NotificationsResult r = null;

					// The exception contains the body
					if (we.Response != null)
					{
						// The error body replaces any earlier bytes and is decoded with the same
						// format and compression as a success.
						body = StreamHelper.ReadToEnd(we.Response.GetResponseStream());
						r = SerializationHelper.DeserializeStream<NotificationsResult>(new MemoryStream(body), format, isCompressed);
					}

					// Throw a new API Exception
					throw new APIException<NotificationsResult>(r, we.Status);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					NotificationsResult r = new NotificationsResult { ResultCode = EnumResultCode.UnknownError };
					throw new APIException<NotificationsResult>(r);
				}
			}
			catch (Exception)
			{
				try
				{
					// body is null if GetDataAsync failed. In that case new MemoryStream(null)
					// throws ArgumentNullException, which falls through to the Error result.
					var r = SerializationHelper.DeserializeStream<NotificationsResult>(new MemoryStream(body), format, isCompressed);
					throw new APIException<NotificationsResult>(r);
				}
				catch (APIException)
				{
					throw;
				}
				catch (Exception)
				{
					NotificationsResult r = new NotificationsResult { ResultCode = EnumResultCode.UnknownError };
					throw new APIException<NotificationsResult>(r);
				}
			}
		}
	}
}
