/*
 * Sends user-details and user-edit requests to a REST service and turns each reply into an
 * EntityResultV3<UserV3>, raising an APIException when the reply is a failure. Both methods take
 * the same path. They copy the request's fields into a Query and let the shared api object add
 * default parameters, which also decide the data format and whether compression is used. They then
 * fetch either a string (text format, uncompressed) or a byte array (binary or compressed) and
 * deserialize it. A WebException is decoded from its error body when one exists, and otherwise
 * falls back to a PlatformNoData or ParsingError result. The two methods differ in how a
 * non-success result travels: EditUserAsync rethrows its APIException directly in the text path,
 * and its byte path returns the result without checking ResultCode.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;

using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;

using System.Net;
using System.IO;
using Microsoft.Phone.Net.NetworkInformation;

namespace DraneNo.ApiV3
{
	/// <summary>
	/// Each endpoint method works through the inherited api object, which appends default
	/// parameters and performs the HTTP call, and through the inherited format helper, which turns
	/// each request field into a query value.
	/// </summary>
	public class UserAPI : DraneNoAPIV3Base
	{
		/// <summary>
		/// Retrieve information about a user
		/// </summary>
		/// <param name="req"></param>
		/// <returns></returns>
		public async Task<EntityResultV3<UserV3>> GetUserDetailsAsync(UserDetailsRequest req)
		{
			#region Build parameters

			// When req is null no keys are set here, so the request carries only what
			// AppendDefaultParameters adds.
			Query query = new Query();
			if (req != null)
			{
				query["userid"] = this.format(req.UserId);
				query["followedlistpagesize"] = this.format(req.FollowedListPageSize);
				query["followedlistpageindex"] = this.format(req.FollowedListPageIndex);
				query["followerspagesize"] = this.format(req.FollowersPageSize);
				query["followerspageindex"] = this.format(req.FollowersPageIndex);
				query["followeduserspagesize"] = this.format(req.FollowedUsersPageSize);
				query["followeduserspageindex"] = this.format(req.FollowedUsersPageIndex);
				query["ownedlistpagesize"] = this.format(req.OwnedListPageSize);
				query["ownedlistpageindex"] = this.format(req.OwnedListPageIndex);
				query["activitystreampageindex"] = this.format(req.ActivityStreamPageIndex);
				query["activitystreampagesize"] = this.format(req.ActivityStreamPageSize);
				query["userfeedpageindex"] = this.format(req.UserFeedPageIndex);
				query["userfeedpagesize"] = this.format(req.UserFeedPageSize);

				// From PersonalizedRequest
				query["token"] = this.format(req.Token);
				query["uniqueid"] = this.format(req.UniqueId);

				// From RequestBaseV3
				query["countrycode"] = this.format(req.CountryCode);
				query["osversion"] = this.format(req.OsVersion);
				query["clientversion"] = this.format(req.ClientVersion);
				query["currentuiculture"] = this.format(req.CurrentUICulture);
				query["currentculture"] = this.format(req.CurrentCulture);
				query["schemaversion"] = this.format(req.SchemaVersion);
				query["format"] = this.format(req.Format);
				query["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
				query["screenpixelheight"] = this.format(req.ScreenPixelHeight);
				query["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
				query["statistics"] = this.format(req.Statistics);
				query["nocache"] = this.format(req.NoCache);
				query["companionapp"] = this.format(req.CompanionApp);
				query["previewmode"] = this.format(req.PreviewMode);
				query["deviceid"] = this.format(req.DeviceId);
				query["region"] = this.format(req.Region);
				query["devicetype"] = this.format(req.DeviceType);
				query["platformfilter"] = this.format(req.PlatformFilter);
				query["clientplatform"] = this.format(req.ClientPlatform);
				query["clientappid"] = this.format(req.ClientAppId);
			}
			
			// Append default parameters
			DataFormat format = DataFormat.XML;
			bool compressed = false;
			// The format and compression used below are read from the dictionary this call
			// returns, not from req.Format, so they reflect whatever the default parameters hold.
			Dictionary<string, string> headers = this.api.AppendDefaultParameters(query);

			string value;
			
			// Get data format
			if (headers.TryGetValue("format", out value))
			{
				try
				{
					// The parse ignores case, so "xml" gives DataFormat.XML; a name that matches
					// no member throws ArgumentException, which is swallowed so that XML stays the
					// format.
					format = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
				}
				catch (ArgumentException)
				{
					// Ignore error and carry on
				}
			}

			// should the response be decompressed
			if (headers.TryGetValue("compressed", out value))
			{
				bool compressedParse;
				// bool.TryParse accepts "true" or "False" in any case; any other text leaves
				// compressed false.
				if (bool.TryParse(value, out compressedParse))
				{
					compressed = compressedParse;
				}
			}

			Dictionary<string, string> catchHeaders = new Dictionary<string, string>();
			catchHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
			catchHeaders.Add("Content-Encoding", (compressed) ? "gzip" : (format == DataFormat.Binary) ? "binary" : "UTF-8");

			#endregion

			#region Http

			// The choice of branch works like this: format XML with compressed false takes the
			// text path, while format Binary, or compressed "true" with any format, takes the byte
			// path below.
			if (format != DataFormat.Binary && !compressed)
			{
				// raw starts empty, so if GetAsync fails with something other than a WebException,
				// the ParsingError below carries an empty DebugInfo.
				string raw = String.Empty;
				try
				{
					raw = await api.GetAsync("User/Details", query);
					EntityResultV3<UserV3> result = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(raw, format);
					// No catch (APIException) sits before the general catch here. The exception
					// thrown for a non-success code therefore lands in catch (Exception), which
					// parses raw a third time and throws a new APIException with the same content.
					if (result.ResultCode != EnumResultCode.Success)
					{
						EntityResultV3<UserV3> deserializedResult = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(raw, format);
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult);
					}
					return result;
				}
				catch (WebException e)
				{
					string stringResult = null;
					try
					{
						EntityResultV3<UserV3> deserializedResult = null;
						// WebException.Response is null when no HTTP reply arrived at all, for
						// example after a timeout or a failed connection.
						if (e.Response != null)
						{
							bool isGZipped = false;
							// Only an exact "gzip" Content-Encoding value triggers decompression;
							// any other value is read as plain bytes.
							if (e.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
								isGZipped = true;
							}
							// The body is always decoded as UTF-8 whatever the data format, and
							// the using chain disposes the reader and the streams before
							// deserialization starts.
							using (Stream eStream = e.Response.GetResponseStream())
							using (Stream eStreamFinal = isGZipped ? new GZipStream(eStream, CompressionMode.Decompress) : eStream)
							using (StreamReader reader = new StreamReader(eStreamFinal, Encoding.UTF8))
							{
								stringResult = reader.ReadToEnd();
							}
							deserializedResult = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(stringResult, format);
							// A body that deserializes to null is classified by status code. For
							// example, a 404 gives PlatformNoData, while a 500 gives ParsingError
							// with the raw body kept in DebugInfo for diagnosis.
							if (deserializedResult == null)
							{
								HttpWebResponse response = (e.Response as HttpWebResponse);
								if (response != null && response.StatusCode == HttpStatusCode.NotFound)
								{
									deserializedResult = new EntityResultV3<UserV3>
									{
										ResultCode = EnumResultCode.PlatformNoData,
									};
								}
								else
								{
									deserializedResult = new EntityResultV3<UserV3>
									{
										ResultCode = EnumResultCode.ParsingError,
										DebugInfo = stringResult
									};
								}
							}
						}
						else
						{
							// With no reply to read, the failure is reported as PlatformNoData.
							deserializedResult = new EntityResultV3<UserV3>
							{
								ResultCode = EnumResultCode.PlatformNoData
							};
						}
						// e.Status carries the WebExceptionStatus, so callers can tell a timeout
						// from a protocol error.
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult, e.Status);
					}
					catch (APIException)
					{
						// This lets the exception built just above escape unchanged instead of
						// being rewrapped by the clause below.
						throw;
					}
					catch (Exception)
					{
						// Any failure while reading, decompressing or parsing the error body ends
						// here. stringResult is null if the failure came before ReadToEnd
						// finished, and otherwise holds the text read so far.
						throw new APIException<EntityResultV3<UserV3>>(
							new EntityResultV3<UserV3>
							{
								ResultCode = EnumResultCode.ParsingError,
								DebugInfo = stringResult
							}, e.Status);
					}
				}
				catch (Exception)
				{
					// API exception
					try
					{
						// This handles every non-web failure, including a success body that failed
						// to parse and the non-success exception thrown inside the try.
						EntityResultV3<UserV3> deserializedResult = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(raw, format);
						// If raw cannot be parsed, the exception thrown is
						// APIException<ErrorResultV3>. A caller catching only
						// APIException<EntityResultV3<UserV3>> will not catch it.
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult);
					}
					catch (APIException)
					{
						// Ignore API exceptions since there was a serialization success
						throw;
					}
					catch (Exception)
					{
						// Server returned error, but errro result parsing failed
						throw new APIException<ErrorResultV3>(
							new ErrorResultV3
							{
								ResultCode = EnumResultCode.ParsingError,
								DebugInfo = raw,
							});
					}
				}
			}
			else
#endregion
			{
				// compressedRaw stays null until GetDataAsync returns, which the general catch
				// below depends on.
				byte[] compressedRaw = null;

				try
				{
					compressedRaw = await api.GetDataAsync("User/Details", query);

					// As in the text path, a non-success result is thrown rather than returned.
					EntityResultV3<UserV3> result = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(compressedRaw), format, compressed);
					// This exception is not caught by the WebException clause. It reaches the
					// general catch, which parses compressedRaw again and rethrows.
					if (result.ResultCode != EnumResultCode.Success)
					{
						throw new APIException<EntityResultV3<UserV3>>(result);
					}
					return result;
				}
				catch (WebException e)
				{
					byte[] bytes = null;
					try
					{
						EntityResultV3<UserV3> deserializedResult = null;
						if (e.Response != null)
						{
							// Here decompression is left to DeserializeStream through the
							// compressed flag, rather than being chosen from the Content-Encoding
							// header as in the text path.
							bytes = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);
							deserializedResult = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(bytes), format, compressed);
						}
						// When e.Response is null, deserializedResult is still null, so the
						// exception carries no result, unlike the PlatformNoData result of the
						// text path.
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult, e.Status);
					}
					catch (APIException)
					{
						// Ignore API exceptions since there was a serialization success
						throw;
					}
					catch (Exception)
					{
						// Server returned error, but error result parsing failed
						throw new APIException<EntityResultV3<UserV3>>(
							new EntityResultV3<UserV3>
							{
								ResultCode = EnumResultCode.ParsingError,
							});
					}
				}
				catch (Exception)
				{
					// API exception
					try
					{
						// If GetDataAsync threw, compressedRaw is null and new MemoryStream(null)
						// throws ArgumentNullException. That sends control to the ParsingError
						// clause below.
						EntityResultV3<UserV3> deserializedResult = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(compressedRaw), format, compressed);
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult);
					}
					catch (APIException)
					{
						// Ignore API exceptions since there was a serialization success
						throw;
					}
					catch (Exception)
					{
						// Server returned error, but errro result parsing failed
						throw new APIException<EntityResultV3<UserV3>>(
							new EntityResultV3<UserV3>
							{
								ResultCode = EnumResultCode.ParsingError,
							});
					}
				}
			}
		}

		/// <summary>
		/// Edit user info
		/// </summary>
		/// <param name="req"></param>
		/// <returns></returns>
		public async Task<EntityResultV3<UserV3>> EditUserAsync(EditUserRequest req)
		{
			#region Build parameters

			// The edit values and the shared client fields go into the same Query; a null req
			// leaves only the default parameters.
			Query query = new Query();
			if (req != null)
			{
				query["userid"] = this.format(req.UserId);
				query["name"] = this.format(req.Name);
				query["email"] = this.format(req.Email);
				query["description"] = this.format(req.Description);
				query["avatar"] = this.format(req.Avatar);
				query["updaterecommender"] = this.format(req.UpdateRecommender);

				// From PersonalizedRequest
				query["token"] = this.format(req.Token);
				query["uniqueid"] = this.format(req.UniqueId);

				// From RequestBaseV2
				query["countrycode"] = this.format(req.CountryCode);
				query["osversion"] = this.format(req.OsVersion);
				query["clientversion"] = this.format(req.ClientVersion);
				query["currentuiculture"] = this.format(req.CurrentUICulture);
				query["currentculture"] = this.format(req.CurrentCulture);
				query["schemaversion"] = this.format(req.SchemaVersion);
				query["format"] = this.format(req.Format);
				query["networkinterfacetype"] = this.format(req.NetworkInterfaceType);
				query["screenpixelheight"] = this.format(req.ScreenPixelHeight);
				query["screenpixelwidth"] = this.format(req.ScreenPixelWidth);
				query["statistics"] = this.format(req.Statistics);
				query["nocache"] = this.format(req.NoCache);
				query["companionapp"] = this.format(req.CompanionApp);
				query["previewmode"] = this.format(req.PreviewMode);
				query["deviceid"] = this.format(req.DeviceId);
				query["region"] = this.format(req.Region);
				query["devicetype"] = this.format(req.DeviceType);

				// From RequestBaseV3
				query["platformfilter"] = this.format(req.PlatformFilter);
				query["clientplatform"] = this.format(req.ClientPlatform);
				query["clientappid"] = this.format(req.ClientAppId);
			}
			
			// Append default parameters
			DataFormat format = DataFormat.XML;
			bool compressed = false;
			Dictionary<string, string> headers = this.api.AppendDefaultParameters(query);

			string value;

			// Get data format
			if (headers.TryGetValue("format", out value))
			{
				try
				{
					format = (DataFormat)Enum.Parse(typeof(DataFormat), value, true);
				}
				catch (ArgumentException)
				{
					// Ignore error and carry on
				}
			}

			// should the response be decompressed
			if (headers.TryGetValue("compressed", out value))
			{
				bool compressedParse;
				if (bool.TryParse(value, out compressedParse))
				{
					compressed = compressedParse;
				}
			}

			Dictionary<string, string> catchHeaders = new Dictionary<string, string>();
			catchHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
			catchHeaders.Add("Content-Encoding", (compressed) ? "gzip" : (format == DataFormat.Binary) ? "binary" : "UTF-8");

			#endregion

			#region Http

			if (format != DataFormat.Binary && !compressed)
			{
				string raw = String.Empty;
				try
				{
					// The edit is sent through GetAsync, so name, email, description and avatar
					// travel as query parameters like every other field.
					raw = await api.GetAsync("User/Edit", query);
					EntityResultV3<UserV3> result = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(raw, format);
					if (result.ResultCode != EnumResultCode.Success)
					{
						EntityResultV3<UserV3> deserializedResult = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(raw, format);
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult);
					}
					return result;
				}
				catch (APIException)
				{
					throw;
				}
				catch (WebException e)
				{
					string stringResult = null;
					try
					{
						EntityResultV3<UserV3> deserializedResult = null;
						if (e.Response != null)
						{
							bool isGZipped = false;
							if (e.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
							{
								isGZipped = true;
							}
							using (Stream eStream = e.Response.GetResponseStream())
							using (Stream eStreamFinal = isGZipped ? new GZipStream(eStream, CompressionMode.Decompress) : eStream)
							using (StreamReader reader = new StreamReader(eStreamFinal, Encoding.UTF8))
							{
								stringResult = reader.ReadToEnd();
							}
							// The same decoding as the details method: a null result becomes
							// PlatformNoData on a 404 and ParsingError otherwise.
							deserializedResult = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(stringResult, format);
							if (deserializedResult == null)
							{
								HttpWebResponse response = (e.Response as HttpWebResponse);
								if (response != null && response.StatusCode == HttpStatusCode.NotFound)
								{
									deserializedResult = new EntityResultV3<UserV3>
									{
										ResultCode = EnumResultCode.PlatformNoData,
									};
								}
								else
								{
									deserializedResult = new EntityResultV3<UserV3>
									{
										ResultCode = EnumResultCode.ParsingError,
										DebugInfo = stringResult
									};
								}
							}
						}
						else
						{
							deserializedResult = new EntityResultV3<UserV3>
							{
								ResultCode = EnumResultCode.PlatformNoData
							};
						}
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult, e.Status);
					}
					catch (APIException)
					{
						throw;
					}
					catch (Exception)
					{
						throw new APIException<EntityResultV3<UserV3>>(
							new EntityResultV3<UserV3>
							{
								ResultCode = EnumResultCode.ParsingError,
								DebugInfo = stringResult
							}, e.Status);
					}
				}
				catch (Exception)
				{
					// API exception
					try
					{
						// This is reached by non-web failures such as a success body that did not
						// parse; raw is still empty if the request itself failed.
						EntityResultV3<UserV3> deserializedResult = SerializationHelper.Deserialize<EntityResultV3<UserV3>>(raw, format);
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult);
					}
					catch (APIException)
					{
						// Ignore API exceptions since there was a serialization success
						throw;
					}
					catch (Exception)
					{
						// Server returned error, but errro result parsing failed
						throw new APIException<ErrorResultV3>(
							new ErrorResultV3
							{
								ResultCode = EnumResultCode.ParsingError,
								DebugInfo = raw,
							});
					}
				}
			}
			else
#endregion
			{
				byte[] compressedRaw = null;

				try
				{
					compressedRaw = await api.GetDataAsync("User/Edit", query);

					// ResultCode is not checked here, so in the byte path a non-success result
					// reaches the caller as a return value rather than an exception.
					return SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(compressedRaw), format, compressed);
				}
				catch (WebException e)
				{
					byte[] bytes = null;
					try
					{
						EntityResultV3<UserV3> deserializedResult = null;
						if (e.Response != null)
						{
							bytes = StreamHelper.ReadToEnd(e.Response.GetResponseStream(), false);
							// A successful parse of the error body yields a result that is thrown
							// below with the web status attached.
							deserializedResult = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(bytes), format, compressed);
						}
						// With no reply, deserializedResult remains null, so the thrown exception
						// carries no result.
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult, e.Status);
					}
					catch (APIException)
					{
						// Ignore API exceptions since there was a serialization success
						throw;
					}
					catch (Exception)
					{
						// Server returned error, but error result parsing failed
						throw new APIException<EntityResultV3<UserV3>>(
							new EntityResultV3<UserV3>
							{
								ResultCode = EnumResultCode.ParsingError,
							});
					}
				}
				catch (Exception)
				{
					// API exception
					try
					{
						// A null compressedRaw, left behind when GetDataAsync threw, makes the
						// MemoryStream constructor throw, and the result becomes ParsingError
						// below.
						EntityResultV3<UserV3> deserializedResult = SerializationHelper.DeserializeStream<EntityResultV3<UserV3>>(new MemoryStream(compressedRaw), format, compressed);
						throw new APIException<EntityResultV3<UserV3>>(deserializedResult);
					}
					catch (APIException)
					{
						// Ignore API exceptions since there was a serialization success
						throw;
					}
					catch (Exception)
					{
						// Server returned error, but errro result parsing failed
						throw new APIException<EntityResultV3<UserV3>>(
							new EntityResultV3<UserV3>
							{
								ResultCode = EnumResultCode.ParsingError,
							});
					}
				}
			}
		}
	}
}
