/*
 * Sends two requests to Home endpoints of a REST service: one fetches app categories, the other
 * reports content on an app. Each method copies the request's properties into a Query, then reads
 * "format" and "compressed" from the set returned by api.AppendDefaultParameters to choose between
 * a text path (GetAsync plus Deserialize) and a byte path (GetDataAsync plus DeserializeStream).
 * Outcomes other than a returned result reach the caller as an APIException. That exception
 * carries a result object whose ResultCode tells server-reported errors, Connectivity, NotFound
 * and ParseError apart.
 */
namespace DraneNo.ApiV3
{
 using System;
 using System.Collections.Generic;
 using System.Net;
 using System.IO;
 using System.Text;
 using System.Threading.Tasks;
 using DraneNo.WindowsPhone8.Model.Models;
 using DraneNo.WindowsPhone8.Model.Models.Requests;
 using Raldavan.Common.REST;
 using Raldavan.Common.Serialization;
 using DraneNo.WindowsPhone8.Model.REST;
 using Raldavan.Common;

 /// <summary>
 /// Declares no fields; every call builds its own query, headers and result, sharing only the api
 /// object.
 /// </summary>
 public class HomeAPI : DraneNoAPIV3Base
 {
  /// <summary>
  /// Returns a result only from a reply that parses with ResultCode Ok on the text path, or from a
  /// successful parse on the byte path; other outcomes are raised as APIException.
  /// </summary>
  public async Task<GetAppCategoriesResultV3> GetAppCategoriesAsync(PersonalizedRequest req)
  {
   Query query = new Query();
   // A null request is accepted and simply leaves the query without any of these keys.
   if (!ReferenceEquals(req, null))
   {
    query["token"] = format(req.Token);
    query["uniqueid"] = format(req.UniqueId);
    query["countrycode"] = format(req.CountryCode);
    query["osversion"] = format(req.OsVersion);
    query["clientversion"] = format(req.ClientVersion);
    query["currentuiculture"] = format(req.CurrentUICulture);
    query["currentculture"] = format(req.CurrentCulture);
    query["schemaversion"] = format((object)req.SchemaVersion);
    query["format"] = format((object)req.Format);
    query["networkinterfacetype"] = format((object)req.NetworkInterfaceType);
    query["screenpixelheight"] = format((object)req.ScreenPixelHeight);
    query["screenpixelwidth"] = format((object)req.ScreenPixelWidth);
    query["statistics"] = format((object)req.Statistics);
    query["nocache"] = format((object)req.NoCache);
    query["companionapp"] = format((object)req.CompanionApp);
    query["previewmode"] = format((object)req.PreviewMode);
    query["deviceid"] = format(req.DeviceId);
    query["region"] = format((object)req.Region);
    query["devicetype"] = format(req.DeviceType);
    query["platformfilter"] = format((object)req.PlatformFilter);
    query["clientplatform"] = format((object)req.ClientPlatform);
    query["clientappid"] = format((object)req.ClientAppId);
   }
   // Json without compression is the fallback when the merged parameters give no usable value.
   DraneNo.WindowsPhone8.Model.REST.DataFormat dataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat.Json;
   bool isCompressed = false;
   // Format and compression come from the merged parameter set, so a value added there can switch
   // the path even when req is null.
   var allParams = api.AppendDefaultParameters(query);

   string formatParam;
   if (allParams.TryGetValue("format", out formatParam))
   {
    try
    {
     // The parse ignores case, so "json" and "JSON" both give Json; an unknown name throws
     // ArgumentException (a null one throws ArgumentNullException, which derives from it), and the
     // empty catch keeps Json.
     dataFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), formatParam, true);
    }
    catch (ArgumentException)
    {
    }
   }
   string compressedParam;
   bool compressionParameter;
   // Only "true" or "false" in any case parse; a value such as "1" fails TryParse and compression
   // stays off.
   if (allParams.TryGetValue("compressed", out compressedParam) && Boolean.TryParse(compressedParam, out compressionParameter))
   {
    isCompressed = compressionParameter;
   }

   var headers = new Dictionary<string, string>();

   headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
   // Example: compressed gives "gzip" for any format; uncompressed Binary gives "binary";
   // uncompressed Json gives "UTF-8".
   headers.Add("Content-Encoding", isCompressed ? "gzip" : dataFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary ? "binary" : "UTF-8");

   // The text path runs only for an uncompressed, non-binary format; gzip or Binary goes to the
   // byte path below.
   if(dataFormat != DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary && !isCompressed)
   {
  	// Declared outside the try so the last catch can still parse whatever body was received.
  	string content = string.Empty;
    try
    {
     content = await api.GetAsync("Home/GetAppCategories", query, null, null);
     var result = SerializationHelper.Deserialize<GetAppCategoriesResultV3>(content, dataFormat);

		// A well-formed reply with a non-Ok code is a server-reported failure and is raised rather
		// than returned.
		if (result.ResultCode != EnumResultCode.Ok)
		{
		 var errorResult = SerializationHelper.Deserialize<GetAppCategoriesResultV3>(content, dataFormat);

		 throw new APIException<GetAppCategoriesResultV3>(errorResult);
		}
		return result;
    }
    catch (WebException wexc)
    {
		// Held outside the inner try so the ParseError fallback can put the raw body into
		// DebugInfo.
		string errorContent = null;
		try
		{
		 GetAppCategoriesResultV3 result = null;

		 if (wexc.Response != null)
		 {
		  bool enableGzip = false;
		  // The response's own Content-Encoding header decides whether the error body must be
		  // un-gzipped before reading.
		  if (wexc.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
		  {
		   enableGzip = true;
		  }
		  using (Stream responseStream = wexc.Response.GetResponseStream())
		  using (Stream stream = enableGzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
		  using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
		  {
		   errorContent = sr.ReadToEnd();
		  }
		  // Tries to read the server's error result from the body; null means nothing parsable was
		  // there.
		  result = SerializationHelper.Deserialize<GetAppCategoriesResultV3>(errorContent, dataFormat);
		  if (result == null)
		  {
		   HttpWebResponse resp = wexc.Response as HttpWebResponse;

		   // For this endpoint, a 404 without a readable body is reported as Connectivity.
		   if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
			{
			 result = new GetAppCategoriesResultV3 { ResultCode = EnumResultCode.Connectivity };
			}
		   else
			{
			 result = new GetAppCategoriesResultV3 { ResultCode = EnumResultCode.ParseError, DebugInfo = errorContent };
			}
		  }
       }
		 else
		 {
		  // WebException has no Response when no reply arrived at all, so this counts as a
		  // connectivity failure.
		  result = new GetAppCategoriesResultV3 { ResultCode = EnumResultCode.Connectivity };
		 }
		 // wexc.Status lets callers tell a timeout from a protocol error.
		 throw new APIException<GetAppCategoriesResultV3>(result, wexc.Status);
		}
		catch(APIException)
		{
		 // Rethrown as is so the catch-all below does not wrap it in a ParseError.
		 throw;
		}
		catch(Exception)
		{
		 throw new APIException<GetAppCategoriesResultV3>(new GetAppCategoriesResultV3 { ResultCode = EnumResultCode.ParseError, DebugInfo = errorContent }, wexc.Status);
		}
	  }
	  catch (Exception)
	 {
	  // Other failures land here, including the APIException for a non-Ok result and
	  // deserialization errors; the body is parsed once more and raised with that result.
	  try
	  {
	   var result = SerializationHelper.Deserialize<GetAppCategoriesResultV3>(content, dataFormat);
	   throw new APIException<GetAppCategoriesResultV3>(result);
	  }
	  catch(APIException)
	  {
	   throw;
	  }
	  catch(Exception)
	  {
	   // When even that parse fails, the raw text goes into an ErrorResultV3 so it can still be
	   // inspected.
	   throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.ParseError, DebugInfo = content });
	  }
	 }
     }
   else
     {
    // Stays null if the download itself threw; the MemoryStream in the last catch then throws and
    // the caller gets a ParseError result.
    byte[] content = null;
    try
    {
     content = await api.GetDataAsync("Home/GetAppCategories", query);
     // DeserializeStream gets the format and compression flag so it can decode gzip or binary
     // bodies itself.
     return SerializationHelper.DeserializeStream<GetAppCategoriesResultV3>(new MemoryStream(content), dataFormat, isCompressed);
    }
    catch (WebException wexc)
	{
	 try
	 {
	  GetAppCategoriesResultV3 result = null;
	  byte[] originalContent = null;

	  if(wexc.Response != null)
	  {
	   // The error body is read raw and decoded with the same format and compression settings as a
	   // success body.
	   originalContent = StreamHelper.ReadToEnd(wexc.Response.GetResponseStream(), false);
	   result = SerializationHelper.DeserializeStream<GetAppCategoriesResultV3>(new MemoryStream(originalContent), dataFormat, isCompressed);
	  }

	  // With no response, result stays null and the exception carries only the status.
	  throw new APIException<GetAppCategoriesResultV3>(result, wexc.Status);
	 }
	 catch(APIException)
	 {
	  throw;
	 }
	 catch(Exception)
	 {
	  // No DebugInfo is set on the byte path, only the ParseError code.
	  throw new APIException<GetAppCategoriesResultV3>(new GetAppCategoriesResultV3 { ResultCode = EnumResultCode.ParseError });
	 }
	}
	catch (Exception)
	{
	 try
	 {
	  var result = SerializationHelper.DeserializeStream<GetAppCategoriesResultV3>(new MemoryStream(content), dataFormat, isCompressed);
	  throw new APIException<GetAppCategoriesResultV3>(result);
	 }
	 catch(APIException)
	 {
	  throw;
	 }
	 catch(Exception)
	 {
	  throw new APIException<GetAppCategoriesResultV3>(new GetAppCategoriesResultV3 { ResultCode = EnumResultCode.ParseError });
	 }
	}
     }
  }
  /// <summary>
  /// Same flow as GetAppCategoriesAsync; notifyAfterBytes, notification and chunkTimeout are passed
  /// only to GetDataAsync on the byte path.
  /// </summary>
  public async Task<BaseResultV3> ReportInappropriateContentAsync(ReportInappropriateContentRequest req, int notifyAfterBytes = 0, Action<long, long> notification = null, int chunkTimeout = Int32.MaxValue)
  {
   Query query = new Query();
   if (!ReferenceEquals(req, null))
   {
    query["token"] = format(req.Token);
    query["uniqueid"] = format(req.UniqueId);
    query["countrycode"] = format(req.CountryCode);
    query["osversion"] = format(req.OsVersion);
    query["clientversion"] = format(req.ClientVersion);
    query["currentuiculture"] = format(req.CurrentUICulture);
    query["currentculture"] = format(req.CurrentCulture);
    query["schemaversion"] = format((object)req.SchemaVersion);
    query["format"] = format((object)req.Format);
    query["networkinterfacetype"] = format((object)req.NetworkInterfaceType);
    query["screenpixelheight"] = format((object)req.ScreenPixelHeight);
    query["screenpixelwidth"] = format((object)req.ScreenPixelWidth);
    query["statistics"] = format((object)req.Statistics);
    query["nocache"] = format((object)req.NoCache);
    query["companionapp"] = format((object)req.CompanionApp);
    query["previewmode"] = format((object)req.PreviewMode);
    query["deviceid"] = format(req.DeviceId);
    query["region"] = format((object)req.Region);
    query["devicetype"] = format(req.DeviceType);
    query["platformfilter"] = format((object)req.PlatformFilter);
    query["clientplatform"] = format((object)req.ClientPlatform);
    query["clientappid"] = format((object)req.ClientAppId);
    // Report-specific fields follow the shared personalization keys.
    query["applicationid"] = format(req.ApplicationId);
    query["violation"] = format((object)req.Violation);
    query["commentstext"] = format(req.CommentsText);
    query["contactemail"] = format(req.ContactEmail);
   }
   DraneNo.WindowsPhone8.Model.REST.DataFormat dataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat.Json;
   bool isCompressed = false;
   var allParams = api.AppendDefaultParameters(query);

   string formatParam;
   if (allParams.TryGetValue("format", out formatParam))
   {
    try
    {
     dataFormat = (DraneNo.WindowsPhone8.Model.REST.DataFormat)Enum.Parse(typeof(DraneNo.WindowsPhone8.Model.REST.DataFormat), formatParam, true);
    }
    catch (ArgumentException)
    {
    }
   }
   string compressedParam;
   bool compressionParameter;
   // Same rule as above: only a literal true or false, in any case, changes compression.
   if (allParams.TryGetValue("compressed", out compressedParam) && Boolean.TryParse(compressedParam, out compressionParameter))
   {
    isCompressed = compressionParameter;
   }

   var headers = new Dictionary<string, string>();

   headers.Add("Content-Type", DataFormatHelper.ConvertToContentType(dataFormat));
   headers.Add("Content-Encoding", isCompressed ? "gzip" : dataFormat == DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary ? "binary" : "UTF-8");

   // The path choice matches the categories method: a binary or compressed format uses the byte
   // path.
   if(dataFormat != DraneNo.WindowsPhone8.Model.REST.DataFormat.Binary && !isCompressed)
   {
  	string content = string.Empty;
    try
    {
     // The text path sends only the query; no headers or request body are passed here.
     content = await api.GetAsync("Home/ReportInappropriateContent", query, null, null);
     var result = SerializationHelper.Deserialize<BaseResultV3>(content, dataFormat);

		if (result.ResultCode != EnumResultCode.Ok)
		{
		 var errorResult = SerializationHelper.Deserialize<BaseResultV3>(content, dataFormat);

		 throw new APIException<BaseResultV3>(errorResult);
		}
		return result;
    }
    catch (WebException wexc)
    {
		string errorContent = null;
		try
		{
		 BaseResultV3 result = null;

		 if (wexc.Response != null)
		 {
		  bool enableGzip = false;
		  if (wexc.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
		  {
		   enableGzip = true;
		  }
		  using (Stream responseStream = wexc.Response.GetResponseStream())
		  using (Stream stream = enableGzip ? new GZipStream(responseStream, CompressionMode.Decompress) : responseStream)
		  using (StreamReader sr = new StreamReader(stream, Encoding.UTF8))
		  {
		   errorContent = sr.ReadToEnd();
		  }
		  result = SerializationHelper.Deserialize<BaseResultV3>(errorContent, dataFormat);
		  if (result == null)
		  {
		   HttpWebResponse resp = wexc.Response as HttpWebResponse;

		   if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
			{
			 // Unlike the categories method, a 404 without a readable body maps to NotFound here.
			 result = new BaseResultV3 { ResultCode = EnumResultCode.NotFound };
			}
		   else
			{
			 result = new BaseResultV3 { ResultCode = EnumResultCode.ParseError, DebugInfo = errorContent };
			}
		  }
       }
		 else
		 {
		  // No response object means the server was never reached.
		  result = new BaseResultV3 { ResultCode = EnumResultCode.Connectivity };
		 }
		 throw new APIException<BaseResultV3>(result, wexc.Status);
		}
		catch(APIException)
		{
		 throw;
		}
		catch(Exception)
		{
		 throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.ParseError, DebugInfo = errorContent }, wexc.Status);
		}
	  }
	  catch (Exception)
	 {
	  try
	  {
	   // Re-parses the body received on the text path, which also covers an APIException raised
	   // for a non-Ok code.
	   var result = SerializationHelper.Deserialize<BaseResultV3>(content, dataFormat);
	   throw new APIException<BaseResultV3>(result);
	  }
	  catch(APIException)
	  {
	   throw;
	  }
	  catch(Exception)
	  {
	   // An unparsable body is kept verbatim in DebugInfo of an ErrorResultV3.
	   throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.ParseError, DebugInfo = content });
	  }
	 }
     }
   else
     {
    byte[] content = null;
    try
    {
     // Also sends a body from req.GetHttpContent built with the chosen format and compression,
     // plus the Content-Type and Content-Encoding headers, along with the progress callback and
     // chunk timeout.
     content = await api.GetDataAsync("Home/ReportInappropriateContent", query, notifyAfterBytes, notification, chunkTimeout, req.GetHttpContent(dataFormat, isCompressed), headers);
     return SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(content), dataFormat, isCompressed);
    }
    catch (WebException wexc)
	{
	 try
	 {
	  BaseResultV3 result = null;
	  byte[] originalContent = null;

	  if(wexc.Response != null)
	  {
	   originalContent = StreamHelper.ReadToEnd(wexc.Response.GetResponseStream(), false);
	   // The error body is decoded with the same settings as a success body would be.
	   result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(originalContent), dataFormat, isCompressed);
	  }

	  throw new APIException<BaseResultV3>(result, wexc.Status);
	 }
	 catch(APIException)
	 {
	  throw;
	 }
	 catch(Exception)
	 {
	  throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.ParseError });
	 }
	}
	catch (Exception)
	{
	 try
	 {
	  // If the download threw before any bytes arrived, content is null and this step falls
	  // through to the ParseError result.
	  var result = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(content), dataFormat, isCompressed);
	  throw new APIException<BaseResultV3>(result);
	 }
	 catch(APIException)
	 {
	  throw;
	 }
	 catch(Exception)
	 {
	  throw new APIException<BaseResultV3>(new BaseResultV3 { ResultCode = EnumResultCode.ParseError });
	 }
	}
     }
  }
 }
}
