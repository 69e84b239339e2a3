/*
 * Sends two requests to the remote Home service: Init returns an InitResultV3, and Inappropriate
 * reports a piece of content and returns a BaseResultV3. Each method copies the request's fields
 * into a Query and lets the shared api object add its default parameters. It then reads "format"
 * and "compressed" back from the merged parameters to pick the serialization format and
 * compression. When the format is Binary or compression is on, the request object itself is
 * serialized and posted with Content-Type and Content-Encoding headers. Otherwise the query goes
 * to GetDataAsync and the returned bytes are deserialized. Every failure surfaces as an
 * APIException carrying a result object whose ResultCode comes from the server's error body, a
 * 404, or a generic Error.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.ApiV3
{
public partial class HomeAPI
    : DraneNoAPIV3Base
{
 /// <summary>
 /// Init still sends when req is null; the query then holds only what AppendDefaultParameters adds.
 /// On the post path the result is null only if PostAsync returned a null string, because sResult
 /// starts as string.Empty.
 /// </summary>
 public async Task<InitResultV3> Init(PersonalizedRequest req)
  {
   // create query
   var query = new Query();
   // With a null request no key is added here, so format and compression fall back to any defaults
   // or to Xml and uncompressed.
   if (req != null)
    {
     // personalization

       query["token"] = this.format((System.String) req.Token);
       query["uniqueid"] = this.format((System.String) req.UniqueId);
      // shared
       query["countrycode"] = this.format((System.String) req.CountryCode);
       query["osversion"] = this.format((System.String) req.OsVersion);
       query["clientversion"] = this.format((System.String) req.ClientVersion);
       query["currentuiculture"] = this.format((System.String) req.CurrentUICulture);
       query["currentculture"] = this.format((System.String) req.CurrentCulture);
       query["schemaversion"] = this.format((System.Int32?) req.SchemaVersion);

       // The request's own Format becomes the "format" key read back below, so a request asking
       // for Binary takes the post path unless AppendDefaultParameters replaces the value.
       query["format"] = this.format((DraneNo.WindowsPhone8.Model.REST.DataFormat?) req.Format);
       query["networkinterfacetype"] = this.format((DraneNo.WindowsPhone8.Model.Models.EnumNetworkInterfaceType?) req.NetworkInterfaceType);
       query["screenpixelheight"] = this.format((System.Decimal?) req.ScreenPixelHeight);
       query["screenpixelwidth"] = this.format((System.Decimal?) req.ScreenPixelWidth);
       query["statistics"] = this.format((System.Boolean?) req.Statistics);
       query["nocache"] = this.format((System.Boolean?) req.NoCache);
       query["companionapp"] = this.format((object) req.CompanionApp);
       query["previewmode"] = this.format((System.Boolean?) req.PreviewMode);
       query["deviceid"] = this.format((System.String) req.DeviceId);
       query["region"] = this.format((object) req.Region);
       query["devicetype"] = this.format((System.String) req.DeviceType);
       query["platformfilter"] = this.format((DraneNo.WindowsPhone8.Model.Models.EnumPlatformType?) req.PlatformFilter);
       query["clientplatform"] = this.format((object) req.ClientPlatform);
       query["clientappid"] = this.format((object) req.ClientAppId);

    }
   // handle response formats
   var responseFormat = DataFormat.Xml;
   // Xml and no compression are the defaults kept when the parameters carry no usable "format" or
   // "compressed" value.
   bool compress = false;
   // shared
   var queryParams = this.api.AppendDefaultParameters(query);
   // response format
   string sResponseFormat;
   // The lookup uses the merged queryParams, not query, so defaults added by the api object also
   // steer the format. Parsing ignores case, so "binary" gives DataFormat.Binary.
   if (queryParams.TryGetValue("format", out sResponseFormat))
    {
     try
      {
       // An unrecognised name throws ArgumentException, which is swallowed and leaves Xml. A
       // numeric string is accepted by Enum.Parse as the underlying value.
       responseFormat = (DataFormat)Enum.Parse(typeof(DataFormat), sResponseFormat, true);
      }
     catch (ArgumentException)
      {
       // ignored
      }
    }
   bool bCompress;
   // sResponseFormat is reused as the out variable for "compressed". Only a value bool.TryParse
   // accepts, such as "true" or "False", changes compress; anything else leaves it false.
   if (queryParams.TryGetValue("compressed", out sResponseFormat) && bool.TryParse(sResponseFormat, out bCompress))
    {
     compress = bCompress;
    }
   // Content-Encoding is "gzip" whenever compress is set, even for Binary. Otherwise it is
   // "binary" for the Binary format and "UTF-8" for every other format; for example, Xml without
   // compression sends "UTF-8".
   var headers = new Dictionary<string, string>
     {
      {
       "Content-Type", DataFormatHelper.ConvertToContentType(responseFormat)
      },
      {
       // Bug 665: If compressed is true, set the appropriate header.  Otherwise if it is binary, set it to binary
       "Content-Encoding", compress ? "gzip" : (responseFormat == DataFormat.Binary ? "binary" : "UTF-8")
      }
     };
   var respHeaders = headers;
   // Only this branch serializes req into a body. The else path below sends the query alone, and
   // there compress is always false and the format is never Binary.
   if (responseFormat == DataFormat.Binary || compress)
    {
     // binary or compressed response
     string sResult = string.Empty;
     try
      {
       // The serialized bytes are copied with ToArray into a fresh stream, so the posted stream
       // starts at position 0 whatever position fs was left at.
       using (var fs = new MemoryStream())
        {
         // serialize message to stream
         SerializationHelper.SerializeToStream(fs, req, responseFormat, compress, 8);
         // PostPostInit is the route passed in; the response comes back as a string that is
         // deserialized after the try.
         var resultString = await this.api.PostAsync(PostPostInit, null, null, null, respHeaders, new MemoryStream(fs.ToArray()));
         sResult = resultString;
        }
      }
     catch (WebException ex)
      {
       // Bug 2695: WebException when user's internet goes away
       string error = null;
       // A WebException is turned into an APIException holding the server's error body when it can
       // be read and parsed, with the web status kept from ex.Status.
       try
        {
         // web exception
         ErrorResultV3 errResult = null;
         if (ex.Response != null)
          {
           bool isGZip = false;
           // Only an exact "gzip" Content-Encoding on the error response triggers decompression.
           // The nested usings close the reader, the decompressor and the response stream in turn.
           if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
            {
             isGZip = true;
            }
           using (var stream = ex.Response.GetResponseStream())
            {
             using (var gzipStream = isGZip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
              {
               using (var reader = new StreamReader(gzipStream, Encoding.UTF8))
                {
                 error = reader.ReadToEnd();
                }
              }
            }
           // The error body is parsed in the format used for the request. A null result means the
           // body was not an ErrorResultV3 in that format.
           errResult = SerializationHelper.Deserialize<ErrorResultV3>(error, responseFormat);
          }
         // This indicates the result is not in the request format
         if (errResult == null)
          {
           // res.StatusCode = 404 doesn't get caught in HttpResponseSerializer
           var httpResp = ex.Response as HttpWebResponse;
           // A 404 maps to UnknownEndOfFile. Any other unparsed reply, including one with no
           // response at all (error is still null), maps to Error with the raw body as DebugInfo.
           if (httpResp != null && httpResp.StatusCode == HttpStatusCode.NotFound)
            {
             errResult = new ErrorResultV3 {
                                          ResultCode = EnumResultCode.UnknownEndOfFile 
                                        };
            }
           else
            {
             errResult = new ErrorResultV3 {
                                          ResultCode = EnumResultCode.Error, 
                                          DebugInfo = error 
                                        };
            }
          }
         // The thrown APIException leaves through the rethrow clause below, so it is not rewrapped
         // by the generic catch.
         throw new APIException<ErrorResultV3>(errResult, ex.Status);
        }
       catch (APIException)
        {
         // rethrow
         throw;
        }
       // ReSharper restore RedundantCatchClause
       catch (Exception)
        {
         // Reached when reading or parsing the error body throws; DebugInfo holds whatever text
         // was read before the failure, possibly null.
         throw new APIException<ErrorResultV3>(new ErrorResultV3 {
                                                               ResultCode = EnumResultCode.Error, 
                                                               DebugInfo = error 
                                                             }, ex.Status);
        }
      }
     // Bug 1738: Exception from Deserialize was being caught by the next catch block
     // ReSharper disable RedundantCatchClause
     catch (Exception)
      {
       // deserialize error
       try
        {
         // Handles non-web failures from serializing or posting. sResult is still string.Empty if
         // the post never returned, and WebExceptionStatus.Success marks that no web error
         // occurred.
         var errResult = SerializationHelper.Deserialize<ErrorResultV3>(sResult, responseFormat);
         // This indicates the result is not in the request format
         throw new APIException<ErrorResultV3>(errResult, WebExceptionStatus.Success);
        }
       catch (APIException)
        {
         // rethrow
         throw;
        }
       catch (Exception)
        {
         // If the text cannot be parsed as ErrorResultV3 either, the raw text is passed on as
         // DebugInfo.
         throw new APIException<ErrorResultV3>(new ErrorResultV3 {
                                                                 ResultCode = EnumResultCode.Error, 
                                                                 DebugInfo = sResult 
                                                               }, WebExceptionStatus.Success);
        }
      }
     // parse result
     return sResult == null
        ? null
        : SerializationHelper.Deserialize<InitResultV3>(sResult, responseFormat);
    }
   // non-binary response
   byte[] content = null;
   // The GET-style path: the query is sent as is and the reply is read as bytes.
   try
    {
     // get response
     content = await this.api.GetDataAsync(PostPostInit, query);

     // In this branch compress is always false, so the stream is deserialized uncompressed in the
     // chosen format.
     return SerializationHelper.DeserializeStream<InitResultV3>(new MemoryStream(content), responseFormat, compress);
    }
   catch (WebException ex)
    {
     // Bug 2695: WebException when user's internet goes away
     byte[] errorData = null;
     try
      {
       InitResultV3 responseData = null;
       if (ex.Response != null)
        {
         // The error body is read fully before parsing. If there is no response, responseData
         // stays null and the APIException carries a null result.
         errorData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
         responseData = SerializationHelper.DeserializeStream<InitResultV3>(new MemoryStream(errorData), responseFormat, compress);
        }
       throw new APIException<InitResultV3>(responseData, ex.Status);
      }
     catch (APIException)
      {
       // rethrow
       throw;
      }
     // ReSharper restore RedundantCatchClause
     catch (Exception)
      {
       // Parsing failures of the error body give a generic Error result with status Success, so
       // ex.Status is lost on this route.
       throw new APIException<InitResultV3>(new InitResultV3 {
                                                            ResultCode = EnumResultCode.Error 
                                                          }, WebExceptionStatus.Success);
      }
    }
   // Bug 1738: Exception from Deserialize was being caught by the next catch block
   // ReSharper disable RedundantCatchClause
   catch (Exception)
    {
     try
      {
       // If GetDataAsync threw before content was assigned, content is null. The MemoryStream
       // constructor then throws, and the generic Error result below is what the caller sees.
       var errResult = SerializationHelper.DeserializeStream<InitResultV3>(new MemoryStream(content), responseFormat, compress);
       // This indicates the result is not in the request format
       throw new APIException<InitResultV3>(errResult, WebExceptionStatus.Success);
      }
     catch (APIException)
      {
       // rethrow
       throw;
      }
     catch (Exception)
      {
       throw new APIException<InitResultV3>(new InitResultV3 {
                                                            ResultCode = EnumResultCode.Error 
                                                          }, WebExceptionStatus.Success);
      }
      // ReSharper restore RedundantCatchClause
    }
   }

 /// <summary>
 /// Inappropriate follows the same flow as Init. notification, notifyAfterBytes and chunkTimeout
 /// reach the server call only on the post path; the query path ignores them.
 /// </summary>
 public async Task<BaseResultV3> Inappropriate(Action<long, long> notification, ReportInappropriateContentRequest req, int notifyAfterBytes = 0, int chunkTimeout = 8)
  {
   // create query
   var query = new Query();
   if (req != null)
    {

       // entityid and entitytype identify the reported content. entitytype is cast to the
       // non-nullable enum, unlike the optional fields that follow.
       query["entityid"] = this.format(req.EntityId);

       // The enum cast selects the format overload for EnumEntityType.
       query["entitytype"] = this.format((DraneNo.WindowsPhone8.Model.Models.EnumEntityType) req.EntityType);

       // personalization

       query["token"] = this.format((System.String) req.Token);
       query["uniqueid"] = this.format((System.String) req.UniqueId);
      // shared
       query["countrycode"] = this.format((System.String) req.CountryCode);
       query["osversion"] = this.format((System.String) req.OsVersion);
       query["clientversion"] = this.format((System.String) req.ClientVersion);
       query["currentuiculture"] = this.format((System.String) req.CurrentUICulture);
       query["currentculture"] = this.format((System.String) req.CurrentCulture);
       query["schemaversion"] = this.format((System.Int32?) req.SchemaVersion);

       query["format"] = this.format((DraneNo.WindowsPhone8.Model.REST.DataFormat?) req.Format);
       query["networkinterfacetype"] = this.format((DraneNo.WindowsPhone8.Model.Models.EnumNetworkInterfaceType?) req.NetworkInterfaceType);
       query["screenpixelheight"] = this.format((System.Decimal?) req.ScreenPixelHeight);
       query["screenpixelwidth"] = this.format((System.Decimal?) req.ScreenPixelWidth);
       query["statistics"] = this.format((System.Boolean?) req.Statistics);
       query["nocache"] = this.format((System.Boolean?) req.NoCache);
       query["companionapp"] = this.format((object) req.CompanionApp);
       query["previewmode"] = this.format((System.Boolean?) req.PreviewMode);
       query["deviceid"] = this.format((System.String) req.DeviceId);
       query["region"] = this.format((object) req.Region);
       query["devicetype"] = this.format((System.String) req.DeviceType);
       query["platformfilter"] = this.format((DraneNo.WindowsPhone8.Model.Models.EnumPlatformType?) req.PlatformFilter);
       query["clientplatform"] = this.format((object) req.ClientPlatform);
       query["clientappid"] = this.format((object) req.ClientAppId);

    }
   // handle response formats
   var responseFormat = DataFormat.Xml;
   bool compress = false;
   // shared
   var queryParams = this.api.AppendDefaultParameters(query);
   // response format
   string sResponseFormat;
   if (queryParams.TryGetValue("format", out sResponseFormat))
    {
     try
      {
       responseFormat = (DataFormat)Enum.Parse(typeof(DataFormat), sResponseFormat, true);
      }
     catch (ArgumentException)
      {
       // ignored
      }
    }
   bool bCompress;
   if (queryParams.TryGetValue("compressed", out sResponseFormat) && bool.TryParse(sResponseFormat, out bCompress))
    {
     compress = bCompress;
    }
   var headers = new Dictionary<string, string>
     {
      {
       "Content-Type", DataFormatHelper.ConvertToContentType(responseFormat)
      },
      {
       // Bug 665: If compressed is true, set the appropriate header.  Otherwise if it is binary, set it to binary
       "Content-Encoding", compress ? "gzip" : (responseFormat == DataFormat.Binary ? "binary" : "UTF-8")
      }
     };
   var respHeaders = headers;
   // The routing matches Init: binary or compressed formats post the serialized request, while
   // every other format sends a GET built from the query.
   if (responseFormat == DataFormat.Binary || compress)
    {
     // binary or compressed response: post the serialized request
     string sResult = string.Empty;
     // Unlike Init, parsing happens inside the try, so a reply that fails to deserialize is caught
     // by the generic catch below instead of reaching the caller.
     BaseResultV3 result;
     try
      {
       using (var fs = new MemoryStream())
        {
         // serialize message to stream
         SerializationHelper.SerializeToStream(fs, req, responseFormat, compress, 8);
         // Progress is reported through notification once notifyAfterBytes is reached, with
         // chunkTimeout passed through, according to the parameter names; their exact meaning
         // rests on PostAsync.
         var resultString = await this.api.PostAsync("Home/Inappropriate", null, null, null, respHeaders, new MemoryStream(fs.ToArray()), notifyAfterBytes, notification, chunkTimeout);
         sResult = resultString;
         // parse result
         result = SerializationHelper.Deserialize<BaseResultV3>(sResult, responseFormat);
        }
      }
     catch (WebException ex)
      {
       // Bug 2695: WebException when user's internet goes away
       string error = null;
       try
        {
         // web exception
         BaseResultV3 errResult = null;
         if (ex.Response != null)
          {
           bool isGZip = false;
           // The same gzip check as in Init decides whether the error body is decompressed before
           // being read as UTF-8 text.
           if (ex.Response.Headers[HttpRequestHeader.ContentEncoding] == "gzip")
            {
             isGZip = true;
            }
           using (var stream = ex.Response.GetResponseStream())
            {
             using (var gzipStream = isGZip ? new GZipStream(stream, CompressionMode.Decompress) : stream)
              {
               using (var reader = new StreamReader(gzipStream, Encoding.UTF8))
                {
                 error = reader.ReadToEnd();
                }
              }
            }
           // A null parse result means the body is not a BaseResultV3 in the request format.
           errResult = SerializationHelper.Deserialize<BaseResultV3>(error, responseFormat);
           // This indicates the result is not in the request format
           if (errResult == null)
            {
             // res.StatusCode = 404 doesn't get caught in HttpResponseSerializer
             var httpResp = ex.Response as HttpWebResponse;
             // A 404 gives UnknownEndOfFile, and any other status gives Error with the body text
             // as DebugInfo.
             if (httpResp != null && httpResp.StatusCode == HttpStatusCode.NotFound)
              {
               errResult = new BaseResultV3 {
                                            ResultCode = EnumResultCode.UnknownEndOfFile 
                                          };
              }
             else
              {
               errResult = new BaseResultV3 {
                                            ResultCode = EnumResultCode.Error, 
                                            DebugInfo = error 
                                          };
              }
            }
          }
         else
          {
           // With no response at all, the result is UnknownEndOfFile, where Init would report
           // Error with null DebugInfo.
           errResult = new BaseResultV3 {
                                        ResultCode = EnumResultCode.UnknownEndOfFile 
                                      };
          }
         // Thrown with the web status and passed on unchanged by the rethrow clause.
         throw new APIException<BaseResultV3>(errResult, ex.Status);
        }
       catch (APIException)
        {
         // rethrow
         throw;
        }
       // ReSharper restore RedundantCatchClause
       catch (Exception)
        {
         // Reading or parsing the error body failed, so the text read so far becomes DebugInfo.
         throw new APIException<BaseResultV3>(new BaseResultV3 {
                                                              ResultCode = EnumResultCode.Error, 
                                                              DebugInfo = error 
                                                            }, ex.Status);
        }
      }
     // Bug 1738: Exception from Deserialize was being caught by the next catch block
     // ReSharper disable RedundantCatchClause
     catch (Exception)
      {
       // deserialize error
       try
        {
         // sResult holds the server reply when the earlier parse threw, or string.Empty when
         // serializing or posting failed. It is parsed again as BaseResultV3.
         var errResult = SerializationHelper.Deserialize<BaseResultV3>(sResult, responseFormat);
         // This indicates the result is not in the request format
         throw new APIException<BaseResultV3>(errResult, WebExceptionStatus.Success);
        }
       catch (APIException)
        {
         // rethrow
         throw;
        }
       catch (Exception)
        {
         // This fallback carries an ErrorResultV3 rather than a BaseResultV3, so callers matching
         // on the result type see a different generic argument here than on the other failure
         // routes.
         throw new APIException<ErrorResultV3>(new ErrorResultV3 {
                                                                 ResultCode = EnumResultCode.Error, 
                                                                 DebugInfo = sResult 
                                                               }, WebExceptionStatus.Success);
        }
      }
     // result is only reached after a successful parse inside the try, so it is always assigned
     // here.
     return result;
    }
   // non-binary response
   byte[] content = null;
   try
    {
     // get response
     content = await this.api.GetDataAsync("Home/Inappropriate", query);

     // compress is false in this branch, matching the uncompressed query request.
     return SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(content), responseFormat, compress);
    }
   catch (WebException ex)
    {
     // Bug 2695: WebException when user's internet goes away
     byte[] errorData = null;
     try
      {
       BaseResultV3 responseData = null;
       if (ex.Response != null)
        {
         // The error response body is read fully so it can be parsed as a BaseResultV3.
         errorData = StreamHelper.ReadToEnd(ex.Response.GetResponseStream(), false);
         responseData = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(errorData), responseFormat, compress);
        }
       // ex.Status travels with whatever result could be parsed, which may be null.
       throw new APIException<BaseResultV3>(responseData, ex.Status);
      }
     catch (APIException)
      {
       // rethrow
       throw;
      }
     // ReSharper restore RedundantCatchClause
     catch (Exception)
      {
       // A failed parse of the error body reports Error with status Success.
       throw new APIException<BaseResultV3>(new BaseResultV3 {
                                                            ResultCode = EnumResultCode.Error 
                                                          }, WebExceptionStatus.Success);
      }
    }
   // Bug 1738: Exception from Deserialize was being caught by the next catch block
   // ReSharper disable RedundantCatchClause
   catch (Exception)
    {
     try
      {
       // A null content from an early failure makes this throw, which leads to the generic Error
       // result below.
       var errResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(content), responseFormat, compress);
       // This indicates the result is not in the request format
       throw new APIException<BaseResultV3>(errResult, WebExceptionStatus.Success);
      }
     catch (APIException)
      {
       // rethrow
       throw;
      }
     catch (Exception)
      {
       // The final fallback gives only ResultCode Error, with no DebugInfo, unlike the post path.
       throw new APIException<BaseResultV3>(new BaseResultV3 {
                                                            ResultCode = EnumResultCode.Error 
                                                          }, WebExceptionStatus.Success);
      }
      // ReSharper restore RedundantCatchClause
    }
   }
}
}
