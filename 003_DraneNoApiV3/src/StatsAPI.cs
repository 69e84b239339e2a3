/*
 * Implements client calls for three statistics endpoints, Stats/AppDeeplink, Stats/Launch and
 * Stats/Tick. Each endpoint has an async method that fetches and deserializes a result, and a
 * companion method that only returns the request URL. Every method copies the request object's
 * fields into a Query under fixed lowercase keys, skipping all of them when the request is null.
 * It then asks the shared api for its default parameters, which give the reply format and whether
 * the reply is compressed. The async methods then take one of two paths: uncompressed non-Binary
 * replies are fetched and deserialized as text, while Binary or compressed replies are fetched as
 * bytes and given to a stream deserializer. A non-success result code, a transport failure or an
 * unreadable body inside those steps surfaces as an APIException carrying a result object, so
 * callers get a return value only when ResultCode is Success.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.Models.Requests;
using DraneNo.WindowsPhone8.Model.REST;
using Raldavan.Common;
using Raldavan.Common.REST;
using Raldavan.Common.Serialization;
using System.Threading.Tasks;
using DataFormat = DraneNo.WindowsPhone8.Model.REST.DataFormat;
using DataFormatHelper = DraneNo.WindowsPhone8.Model.REST.DataFormatHelper;

namespace DraneNo.ApiV3
{
    /// <summary>
    /// Has no fields of its own. Every call goes through the api instance handed to the base
    /// constructor, so all calls share that instance's default parameters and transport.
    /// </summary>
    public class StatsAPI : DraneNoAPIV3Base
    {


        public StatsAPI( Raldavan.Common.REST.IApi api ) : base( api ) { }

        /// <summary>
        /// Sends a GET to Stats/AppDeeplink and returns the deserialized result only when its
        /// ResultCode is Success; every other outcome ends in an APIException. A null request is
        /// allowed and sends only what AppendDefaultParameters supplies.
        /// </summary>
        public async Task<BaseResultV3> AppDeeplink( AppDeeplinkRequest req = null )
        {

            var query = new Query();
            if ( req != null )
            {
                // These keys must stay identical to the ones in GetUrlForAppDeeplink, or the URL
                // that method reports would differ from the one actually requested here.
                query[ "origin" ] = this.format( req.Origin );
                query[ "appid" ] = this.format( req.AppID );
                query[ "token" ] = this.format( req.Token );
                query[ "uniqueid" ] = this.format( req.UniqueId );
                query[ "countrycode" ] = this.format( req.CountryCode );
                query[ "osversion" ] = this.format( req.OsVersion );
                query[ "clientversion" ] = this.format( req.ClientVersion );
                query[ "currentuiculture" ] = this.format( req.CurrentUICulture );
                query[ "currentculture" ] = this.format( req.CurrentCulture );
                query[ "schemaversion" ] = this.format( req.SchemaVersion );
                query[ "format" ] = this.format( req.Format );
                query[ "networkinterfacetype" ] = this.format( req.NetworkInterfaceType );
                query[ "screenpixelheight" ] = this.format( req.ScreenPixelHeight );
                query[ "screenpixelwidth" ] = this.format( req.ScreenPixelWidth );
                query[ "statistics" ] = this.format( req.Statistics );
                query[ "nocache" ] = this.format( req.NoCache );
                query[ "companionapp" ] = this.format( req.CompanionApp );
                query[ "previewmode" ] = this.format( req.PreviewMode );
                query[ "deviceid" ] = this.format( req.DeviceId );
                query[ "region" ] = this.format( req.Region );
                query[ "devicetype" ] = this.format( req.DeviceType );
                query[ "platformfilter" ] = this.format( req.PlatformFilter );
                query[ "clientplatform" ] = this.format( req.ClientPlatform );
                query[ "clientappid" ] = this.format( req.ClientAppId );

            }


 string tf;
// Json is the fallback used whenever the defaults carry no "format" entry or carry one that does
// not parse.
DataFormat format = DataFormat.Json; 
// The dictionary returned here is read only for "format" and "compressed". For example,
// format="binary" with no "compressed" entry gives Binary and false, which selects the byte path
// and a Content-Encoding of "binary".
var headers = api.AppendDefaultParameters(query); if(headers.TryGetValue("format", out tf)) {
// Parsing ignores case, so "json" and "JSON" both map to Json. An unknown name throws
// ArgumentException, and a null value throws ArgumentNullException, which derives from it. The
// empty handler swallows both and keeps Json.
try { format = (DataFormat)Enum.Parse(typeof(DataFormat), tf, true);} 
catch( ArgumentException )
{
}
}

// bool.TryParse accepts only "true" or "false" in any case, with surrounding whitespace allowed.
// "1", "yes" or an empty value leave compressed at false.
bool compressed = false; if(headers.TryGetValue("compressed", out tf)) { bool test; if(bool.TryParse(tf, out test)){ compressed = test; } } 
 
var requestHeaders = new System.Collections.Generic.Dictionary<string, string>();
// The content type follows the parsed format, so a default "format" of Binary changes this header
// as well as the read path chosen below.
requestHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
// gzip takes precedence over the format. A compressed Binary reply is labelled "gzip",
// not "binary".
requestHeaders.Add("Content-Encoding", compressed ? "gzip" : (format == DataFormat.Binary) ? "binary" : "UTF-8");


string resultStr;
byte[] resultData;
BaseResultV3 result;
 


// Only uncompressed, non-Binary replies are read as text here. Every other combination
// falls through to the byte-based path below, which hands the compressed flag to the stream
// deserializer.
if(format != DataFormat.Binary && !compressed)
{
// Initialized before the call so the general handler below can still deserialize something when
// GetAsync throws before assigning a reply.
resultStr = string.Empty;
try
            {
                // GetAsync returns the whole reply body as a string, which is then deserialized
                // with the format taken from the defaults, not with the request's own Format
                // field.
                resultStr = await api.GetAsync("Stats/AppDeeplink", query);
                result = SerializationHelper.Deserialize<BaseResultV3>(resultStr, format);
                // A non-WebException thrown from this try, including the APIException below and
                // the NullReferenceException raised when deserialization returns null, is caught
                // by the general handler further down. That handler deserializes resultStr once
                // more and throws a new APIException.
                if( result.ResultCode != EnumResultCode.Success )
                {                    
                    var error = SerializationHelper.Deserialize<BaseResultV3>(resultStr, format);
                    throw new APIException<BaseResultV3>( error );                    
                }
            }
            catch( WebException wex )
            {
                // Stays null if the body cannot be read, so the fallback below reports a null
                // DebugInfo in that case.
                string resultString = null;
                try
                { 
                    BaseResultV3 wexresult = null;
                    // A WebException without a Response means no HTTP reply arrived, for example
                    // on a timeout or a name-resolution failure, so there is no body to parse.
                    if ( wex.Response != null )
                    {
                      
                        var compression = false;
                        // The comparison is exact and case-sensitive: only a Content-Encoding of
                        // precisely "gzip" turns on decompression, and any other value is read as
                        // plain UTF-8 text.
                        if ( wex.Response.Headers[ HttpRequestHeader.ContentEncoding ] == "gzip" ) compression = true;

                        // The nested usings dispose the reader, then the optional GZipStream, then
                        // the response stream, in reverse order of creation.
                        using ( var stream = wex.Response.GetResponseStream() )
                        using ( var availableStream = compression ? new GZipStream( stream, CompressionMode.Decompress ) : stream )
                        using ( var streamReader = new StreamReader( availableStream, Encoding.UTF8 ) )
                        {
                            resultString = streamReader.ReadToEnd();
                        }

                        // Error bodies are parsed with the same format as success bodies, so the
                        // server is expected to answer errors in the requested format too.
                        wexresult = SerializationHelper.Deserialize<BaseResultV3>( resultString, format );
                        // A body that yields no result object is classified by HTTP status. A 404
                        // becomes Unknown. Anything else becomes UnknownError with the raw body
                        // kept in DebugInfo.
                        if( wexresult == null )
                        {
                            // The cast yields null for non-HTTP responses, which then fall to
                            // UnknownError. A genuine HTTP 404 with no parsable body is reported
                            // as NetworkError.
                            var webResponse = wex.Response as HttpWebResponse;
                            if( ( webResponse != null ) && webResponse.StatusCode == HttpStatusCode.NotFound )
                                wexresult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                            else
                                wexresult = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString };

                        }



                    }
                    else
                    {
                        // Same code as the 404 case, so callers cannot tell "no reply" from "not
                        // found" by ResultCode alone. Only the WebExceptionStatus passed below
                        // separates them.
                        wexresult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                    }

                    // wex.Status is carried along so callers can tell, for example, a
                    // ProtocolError reply from a ConnectFailure.
                    throw new APIException<BaseResultV3>( wexresult, wex.Status );
                }
                catch(APIException )
                {
                    // This rethrow has to come before catch(Exception); otherwise the APIException
                    // just built would be replaced by the generic fallback below.
                    throw;
                 
                }
                catch( Exception )
                {
                    // Reached when reading, decompressing or parsing the error body throws.
                    // Exceptions raised inside this catch leave the method directly and are not
                    // seen by the sibling catch(Exception) that follows.
                    throw new APIException<BaseResultV3>( new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString }, wex.Status );
                }
            }
            catch( Exception )
            {
                // Handles every non-WebException from the try above. It retries deserialization on
                // whatever text arrived, which is still empty if GetAsync itself failed.
                try
                {
                    var error = SerializationHelper.Deserialize<BaseResultV3>( resultStr, format );
                    // The rethrow below keeps this APIException from being turned into the
                    // ErrorResultV3 fallback.
                    throw new APIException<BaseResultV3>( error );
                }

                catch ( APIException )
                {
                    throw;
                }
                catch ( Exception )
                {
                    // This last fallback wraps an ErrorResultV3 rather than BaseResultV3. The raw
                    // text, possibly empty, goes into DebugInfo.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultStr });
                }
            }

        // Reached only when ResultCode was Success, because every other outcome of the text path
        // throws.
        return result;
}

        // Cleared before the call so that a failure in GetDataAsync leaves no stale bytes for the
        // handlers below.
        resultData = null;

try 
{

        // The reply comes back as raw bytes. Decompression is not done here; the compressed flag
        // is passed to DeserializeStream instead.
        resultData = await api.GetDataAsync("Stats/AppDeeplink", query);
        // With compressed=true and format=Json, the stream deserializer is given both values and
        // must undo gzip before parsing Json.
        var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(resultData), format, compressed);
        // As on the text path, a non-success result thrown here is caught by the general handler
        // below, which parses resultData again and throws a fresh APIException.
        if( binaryResult.ResultCode != EnumResultCode.Success )
            throw new APIException<BaseResultV3>( binaryResult );
        return binaryResult;


}
catch( WebException wex )
            {
                try
                {
                    BaseResultV3 wexresult = null;
                    if ( wex.Response != null )
                    {
                        var stream = wex.Response.GetResponseStream();
                        // Unlike the text path, the response's Content-Encoding header is not
                        // checked here. The body is decoded with the request's compressed flag.
                        resultData = stream.ReadToEnd(false);                        
                        // If this throws, for example on a body that does not match the format,
                        // the generic catch below turns it into UnknownError.
                        wexresult = SerializationHelper.DeserializeStream<BaseResultV3>( new MemoryStream( resultData ),format,compressed );
                    }                   
                    // When there was no Response, wexresult is still null here and the
                    // APIException carries no result object, only wex.Status.
                    throw new APIException<BaseResultV3>( wexresult, wex.Status );
                }
                catch ( APIException )
                {
                    // Keeps the APIException thrown just above from being replaced by the generic
                    // UnknownError.
                    throw;
                }
                catch( Exception )
                {
                    // The status reported here is Success rather than the WebException's own
                    // status, so callers see UnknownError without the transport status.
                    throw new APIException<BaseResultV3>( new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success );
                }
            }
            catch( Exception )
            {
                try
                {

                    // resultData is still null if GetDataAsync threw something other than
                    // WebException. new MemoryStream(null) then throws ArgumentNullException,
                    // which ends in the UnknownError result below.
                    var error = SerializationHelper.DeserializeStream<BaseResultV3>( new MemoryStream( resultData ),format,compressed );
                    // Handles non-success results thrown from the try above as well as any other
                    // non-WebException, re-parsing the bytes already received.
                    throw new APIException<BaseResultV3>( error );
                }
                catch( APIException )
                {
                    throw;
                }
                catch (Exception )
                {
                    // No DebugInfo is set on this path because the reply is bytes rather than
                    // text.
                    throw new APIException<BaseResultV3>( new BaseResultV3 { ResultCode = EnumResultCode.UnknownError } );
                    
                }
            }
       
          
        }
        /// <summary>
        /// Builds the same query and endpoint path as AppDeeplink but sends nothing and returns the
        /// URL that api.GetUrl produces for them.
        /// </summary>
        public string GetUrlForAppDeeplink( AppDeeplinkRequest req = null )
        {
            var query = new Query();
            if ( req != null )
            {
                // Kept in step with AppDeeplink so both methods describe the same request.
                query[ "origin" ] = this.format( req.Origin );
                query[ "appid" ] = this.format( req.AppID );
                query[ "token" ] = this.format( req.Token );
                query[ "uniqueid" ] = this.format( req.UniqueId );
                query[ "countrycode" ] = this.format( req.CountryCode );
                query[ "osversion" ] = this.format( req.OsVersion );
                query[ "clientversion" ] = this.format( req.ClientVersion );
                query[ "currentuiculture" ] = this.format( req.CurrentUICulture );
                query[ "currentculture" ] = this.format( req.CurrentCulture );
                query[ "schemaversion" ] = this.format( req.SchemaVersion );
                query[ "format" ] = this.format( req.Format );
                query[ "networkinterfacetype" ] = this.format( req.NetworkInterfaceType );
                query[ "screenpixelheight" ] = this.format( req.ScreenPixelHeight );
                query[ "screenpixelwidth" ] = this.format( req.ScreenPixelWidth );
                query[ "statistics" ] = this.format( req.Statistics );
                query[ "nocache" ] = this.format( req.NoCache );
                query[ "companionapp" ] = this.format( req.CompanionApp );
                query[ "previewmode" ] = this.format( req.PreviewMode );
                query[ "deviceid" ] = this.format( req.DeviceId );
                query[ "region" ] = this.format( req.Region );
                query[ "devicetype" ] = this.format( req.DeviceType );
                query[ "platformfilter" ] = this.format( req.PlatformFilter );
                query[ "clientplatform" ] = this.format( req.ClientPlatform );
                query[ "clientappid" ] = this.format( req.ClientAppId );

            }


string tf;
DataFormat format = DataFormat.Json; 
var headers = api.AppendDefaultParameters(query); if(headers.TryGetValue("format", out tf)) {
try {format = (DataFormat)Enum.Parse( typeof( DataFormat ), tf, true );} 
catch( ArgumentException )
{
}
}

bool compressed = false; if(headers.TryGetValue("compressed", out tf)) { bool test; if(bool.TryParse(tf, out test)){ compressed = test; } }

            // The format and compressed values worked out above play no part in this call; the URL
            // depends only on the endpoint path and query.
            return api.GetUrl( "Stats/AppDeeplink", query );
        }

        /// <summary>
        /// Same two-path flow as AppDeeplink, against Stats/Launch. It deserializes into
        /// StatLaunchResult and takes a PersonalizedRequest, which has no origin or appid fields.
        /// </summary>
        public async Task<StatLaunchResult> Launch( PersonalizedRequest req = null )
        {

            var query = new Query();
            if ( req != null )
            {
                // Starts at token because PersonalizedRequest has no origin or appid fields. The
                // keys that follow match AppDeeplink's list from token onward.
                query[ "token" ] = this.format( req.Token );
                query[ "uniqueid" ] = this.format( req.UniqueId );
                query[ "countrycode" ] = this.format( req.CountryCode );
                query[ "osversion" ] = this.format( req.OsVersion );
                query[ "clientversion" ] = this.format( req.ClientVersion );
                query[ "currentuiculture" ] = this.format( req.CurrentUICulture );
                query[ "currentculture" ] = this.format( req.CurrentCulture );
                query[ "schemaversion" ] = this.format( req.SchemaVersion );
                query[ "format" ] = this.format( req.Format );
                query[ "networkinterfacetype" ] = this.format( req.NetworkInterfaceType );
                query[ "screenpixelheight" ] = this.format( req.ScreenPixelHeight );
                query[ "screenpixelwidth" ] = this.format( req.ScreenPixelWidth );
                query[ "statistics" ] = this.format( req.Statistics );
                query[ "nocache" ] = this.format( req.NoCache );
                query[ "companionapp" ] = this.format( req.CompanionApp );
                query[ "previewmode" ] = this.format( req.PreviewMode );
                query[ "deviceid" ] = this.format( req.DeviceId );
                query[ "region" ] = this.format( req.Region );
                query[ "devicetype" ] = this.format( req.DeviceType );
                query[ "platformfilter" ] = this.format( req.PlatformFilter );
                query[ "clientplatform" ] = this.format( req.ClientPlatform );
                query[ "clientappid" ] = this.format( req.ClientAppId );

            }


 string tf;
DataFormat format = DataFormat.Json; 
// Format and compression come from the api defaults exactly as in AppDeeplink, with Json and false
// as the fallbacks.
var headers = api.AppendDefaultParameters(query); if(headers.TryGetValue("format", out tf)) {
try { format = (DataFormat)Enum.Parse(typeof(DataFormat), tf, true);} 
catch( ArgumentException )
{
}
}

bool compressed = false; if(headers.TryGetValue("compressed", out tf)) { bool test; if(bool.TryParse(tf, out test)){ compressed = test; } } 
 
var requestHeaders = new System.Collections.Generic.Dictionary<string, string>();
requestHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
requestHeaders.Add("Content-Encoding", compressed ? "gzip" : (format == DataFormat.Binary) ? "binary" : "UTF-8");


string resultStr;
byte[] resultData;
StatLaunchResult result;
 


// Only Json-like uncompressed replies take this string path; Binary or compressed replies skip to
// the byte path after this block.
if(format != DataFormat.Binary && !compressed)
{
resultStr = string.Empty;
try
            {
                // Any non-WebException from here, including the non-success APIException below,
                // lands in the general handler at the end of this path.
                resultStr = await api.GetAsync("Stats/Launch", query);
                result = SerializationHelper.Deserialize<StatLaunchResult>(resultStr, format);
                if( result.ResultCode != EnumResultCode.Success )
                {                    
                    var error = SerializationHelper.Deserialize<StatLaunchResult>(resultStr, format);
                    throw new APIException<StatLaunchResult>( error );                    
                }
            }
            catch( WebException wex )
            {
                string resultString = null;
                try
                { 
                    StatLaunchResult wexresult = null;
                    if ( wex.Response != null )
                    {
                      
                        var compression = false;
                        // As in AppDeeplink, only an exact "gzip" header switches the reader to
                        // decompression.
                        if ( wex.Response.Headers[ HttpRequestHeader.ContentEncoding ] == "gzip" ) compression = true;

                        using ( var stream = wex.Response.GetResponseStream() )
                        using ( var availableStream = compression ? new GZipStream( stream, CompressionMode.Decompress ) : stream )
                        using ( var streamReader = new StreamReader( availableStream, Encoding.UTF8 ) )
                        {
                            resultString = streamReader.ReadToEnd();
                        }

                        // A null parse result falls back to NetworkError for HTTP 404 and to
                        // UnknownError with the raw body otherwise.
                        wexresult = SerializationHelper.Deserialize<StatLaunchResult>( resultString, format );
                        if( wexresult == null )
                        {
                            var webResponse = wex.Response as HttpWebResponse;
                            if( ( webResponse != null ) && webResponse.StatusCode == HttpStatusCode.NotFound )
                                wexresult = new StatLaunchResult { ResultCode = EnumResultCode.NetworkError };
                            else
                                wexresult = new StatLaunchResult { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString };

                        }



                    }
                    else
                    {
                        // No HTTP reply at all is reported as NetworkError, with wex.Status
                        // telling the cases apart.
                        wexresult = new StatLaunchResult { ResultCode = EnumResultCode.NetworkError };
                    }

                    throw new APIException<StatLaunchResult>( wexresult, wex.Status );
                }
                catch(APIException )
                {
                    throw;
                 
                }
                catch( Exception )
                {
                    // Failures while reading the error body end here, with whatever text was read,
                    // or null, in DebugInfo.
                    throw new APIException<StatLaunchResult>( new StatLaunchResult { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString }, wex.Status );
                }
            }
            catch( Exception )
            {
                try
                {
                    var error = SerializationHelper.Deserialize<StatLaunchResult>( resultStr, format );
                    throw new APIException<StatLaunchResult>( error );
                }

                catch ( APIException )
                {
                    throw;
                }
                catch ( Exception )
                {
                    // As in AppDeeplink, this final fallback carries an ErrorResultV3 rather than
                    // a StatLaunchResult.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultStr });
                }
            }

        return result;
}

        resultData = null;

try 
{

        // Byte path for Binary or compressed replies; decompression and parsing both happen in
        // DeserializeStream.
        resultData = await api.GetDataAsync("Stats/Launch", query);
        var binaryResult = SerializationHelper.DeserializeStream<StatLaunchResult>(new MemoryStream(resultData), format, compressed);
        if( binaryResult.ResultCode != EnumResultCode.Success )
            throw new APIException<StatLaunchResult>( binaryResult );
        return binaryResult;


}
catch( WebException wex )
            {
                try
                {
                    StatLaunchResult wexresult = null;
                    if ( wex.Response != null )
                    {
                        var stream = wex.Response.GetResponseStream();
                        resultData = stream.ReadToEnd(false);                        
                        // The error body is decoded with the request's compressed flag, not with
                        // the response's Content-Encoding header.
                        wexresult = SerializationHelper.DeserializeStream<StatLaunchResult>( new MemoryStream( resultData ),format,compressed );
                    }                   
                    // wexresult stays null when the WebException had no Response.
                    throw new APIException<StatLaunchResult>( wexresult, wex.Status );
                }
                catch ( APIException )
                {
                    throw;
                }
                catch( Exception )
                {
                    // Reports WebExceptionStatus.Success instead of the caught exception's status.
                    throw new APIException<StatLaunchResult>( new StatLaunchResult { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success );
                }
            }
            catch( Exception )
            {
                try
                {

                    // A null resultData makes the MemoryStream constructor throw, which leads to
                    // the UnknownError result below.
                    var error = SerializationHelper.DeserializeStream<StatLaunchResult>( new MemoryStream( resultData ),format,compressed );
                    throw new APIException<StatLaunchResult>( error );
                }
                catch( APIException )
                {
                    throw;
                }
                catch (Exception )
                {
                    throw new APIException<StatLaunchResult>( new StatLaunchResult { ResultCode = EnumResultCode.UnknownError } );
                    
                }
            }
       
          
        }
        /// <summary>
        /// Returns the Stats/Launch URL for the same query Launch would send, without making a
        /// request.
        /// </summary>
        public string GetUrlForLaunch( PersonalizedRequest req = null )
        {
            var query = new Query();
            if ( req != null )
            {
                query[ "token" ] = this.format( req.Token );
                query[ "uniqueid" ] = this.format( req.UniqueId );
                query[ "countrycode" ] = this.format( req.CountryCode );
                query[ "osversion" ] = this.format( req.OsVersion );
                query[ "clientversion" ] = this.format( req.ClientVersion );
                query[ "currentuiculture" ] = this.format( req.CurrentUICulture );
                query[ "currentculture" ] = this.format( req.CurrentCulture );
                query[ "schemaversion" ] = this.format( req.SchemaVersion );
                query[ "format" ] = this.format( req.Format );
                query[ "networkinterfacetype" ] = this.format( req.NetworkInterfaceType );
                query[ "screenpixelheight" ] = this.format( req.ScreenPixelHeight );
                query[ "screenpixelwidth" ] = this.format( req.ScreenPixelWidth );
                query[ "statistics" ] = this.format( req.Statistics );
                query[ "nocache" ] = this.format( req.NoCache );
                query[ "companionapp" ] = this.format( req.CompanionApp );
                query[ "previewmode" ] = this.format( req.PreviewMode );
                query[ "deviceid" ] = this.format( req.DeviceId );
                query[ "region" ] = this.format( req.Region );
                query[ "devicetype" ] = this.format( req.DeviceType );
                query[ "platformfilter" ] = this.format( req.PlatformFilter );
                query[ "clientplatform" ] = this.format( req.ClientPlatform );
                query[ "clientappid" ] = this.format( req.ClientAppId );

            }


string tf;
DataFormat format = DataFormat.Json; 
var headers = api.AppendDefaultParameters(query); if(headers.TryGetValue("format", out tf)) {
try {format = (DataFormat)Enum.Parse( typeof( DataFormat ), tf, true );} 
catch( ArgumentException )
{
}
}

bool compressed = false; if(headers.TryGetValue("compressed", out tf)) { bool test; if(bool.TryParse(tf, out test)){ compressed = test; } }

            // The URL depends only on the endpoint path and the query; the format and compressed
            // values computed above do not reach it.
            return api.GetUrl( "Stats/Launch", query );
        }

        /// <summary>
        /// Same flow as AppDeeplink against Stats/Tick, returning BaseResultV3. The request adds an
        /// elapsed-seconds value ahead of the shared fields.
        /// </summary>
        public async Task<BaseResultV3> Tick( StatTickRequest req = null )
        {

            var query = new Query();
            if ( req != null )
            {
                // The only key Tick adds to the shared set; GetUrlForTick writes it in the same
                // position.
                query[ "elapsedseconds" ] = this.format( req.ElapsedSeconds );
                query[ "token" ] = this.format( req.Token );
                query[ "uniqueid" ] = this.format( req.UniqueId );
                query[ "countrycode" ] = this.format( req.CountryCode );
                query[ "osversion" ] = this.format( req.OsVersion );
                query[ "clientversion" ] = this.format( req.ClientVersion );
                query[ "currentuiculture" ] = this.format( req.CurrentUICulture );
                query[ "currentculture" ] = this.format( req.CurrentCulture );
                query[ "schemaversion" ] = this.format( req.SchemaVersion );
                query[ "format" ] = this.format( req.Format );
                query[ "networkinterfacetype" ] = this.format( req.NetworkInterfaceType );
                query[ "screenpixelheight" ] = this.format( req.ScreenPixelHeight );
                query[ "screenpixelwidth" ] = this.format( req.ScreenPixelWidth );
                query[ "statistics" ] = this.format( req.Statistics );
                query[ "nocache" ] = this.format( req.NoCache );
                query[ "companionapp" ] = this.format( req.CompanionApp );
                query[ "previewmode" ] = this.format( req.PreviewMode );
                query[ "deviceid" ] = this.format( req.DeviceId );
                query[ "region" ] = this.format( req.Region );
                query[ "devicetype" ] = this.format( req.DeviceType );
                query[ "platformfilter" ] = this.format( req.PlatformFilter );
                query[ "clientplatform" ] = this.format( req.ClientPlatform );
                query[ "clientappid" ] = this.format( req.ClientAppId );

            }


 string tf;
DataFormat format = DataFormat.Json; 
// Defaults are applied the same way as in the other two calls: the "format" and "compressed"
// entries, if present and parsable, override Json and false.
var headers = api.AppendDefaultParameters(query); if(headers.TryGetValue("format", out tf)) {
try { format = (DataFormat)Enum.Parse(typeof(DataFormat), tf, true);} 
catch( ArgumentException )
{
}
}

bool compressed = false; if(headers.TryGetValue("compressed", out tf)) { bool test; if(bool.TryParse(tf, out test)){ compressed = test; } } 
 
var requestHeaders = new System.Collections.Generic.Dictionary<string, string>();
requestHeaders.Add("Content-Type", DataFormatHelper.ConvertToContentType(format));
requestHeaders.Add("Content-Encoding", compressed ? "gzip" : (format == DataFormat.Binary) ? "binary" : "UTF-8");


string resultStr;
byte[] resultData;
BaseResultV3 result;
 


// For example, "compressed" set to "true" skips this block even when the format is Json, and the
// reply is read as bytes below.
if(format != DataFormat.Binary && !compressed)
{
resultStr = string.Empty;
try
            {
                // The string reply is deserialized with the format from the defaults; a
                // non-success code is raised as an APIException and re-handled by the general
                // catch.
                resultStr = await api.GetAsync("Stats/Tick", query);
                result = SerializationHelper.Deserialize<BaseResultV3>(resultStr, format);
                if( result.ResultCode != EnumResultCode.Success )
                {                    
                    var error = SerializationHelper.Deserialize<BaseResultV3>(resultStr, format);
                    throw new APIException<BaseResultV3>( error );                    
                }
            }
            catch( WebException wex )
            {
                string resultString = null;
                try
                { 
                    BaseResultV3 wexresult = null;
                    if ( wex.Response != null )
                    {
                      
                        var compression = false;
                        // Decompression is chosen from the error response's own header,
                        // independent of the compressed flag computed above.
                        if ( wex.Response.Headers[ HttpRequestHeader.ContentEncoding ] == "gzip" ) compression = true;

                        using ( var stream = wex.Response.GetResponseStream() )
                        using ( var availableStream = compression ? new GZipStream( stream, CompressionMode.Decompress ) : stream )
                        using ( var streamReader = new StreamReader( availableStream, Encoding.UTF8 ) )
                        {
                            resultString = streamReader.ReadToEnd();
                        }

                        wexresult = SerializationHelper.Deserialize<BaseResultV3>( resultString, format );
                        if( wexresult == null )
                        {
                            var webResponse = wex.Response as HttpWebResponse;
                            // A 404 with an unparsable body maps to NetworkError; any other
                            // status, or a non-HTTP response, maps to UnknownError with the body
                            // text.
                            if( ( webResponse != null ) && webResponse.StatusCode == HttpStatusCode.NotFound )
                                wexresult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                            else
                                wexresult = new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString };

                        }



                    }
                    else
                    {
                        wexresult = new BaseResultV3 { ResultCode = EnumResultCode.NetworkError };
                    }

                    // Carries the WebExceptionStatus so callers can distinguish transport failures
                    // from server errors.
                    throw new APIException<BaseResultV3>( wexresult, wex.Status );
                }
                catch(APIException )
                {
                    throw;
                 
                }
                catch( Exception )
                {
                    throw new APIException<BaseResultV3>( new BaseResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultString }, wex.Status );
                }
            }
            catch( Exception )
            {
                try
                {
                    var error = SerializationHelper.Deserialize<BaseResultV3>( resultStr, format );
                    throw new APIException<BaseResultV3>( error );
                }

                catch ( APIException )
                {
                    throw;
                }
                catch ( Exception )
                {
                    // Final fallback of the text path; like the other two calls it wraps
                    // ErrorResultV3 and keeps the received text in DebugInfo.
                    throw new APIException<ErrorResultV3>(new ErrorResultV3 { ResultCode = EnumResultCode.UnknownError, DebugInfo = resultStr });
                }
            }

        return result;
}

        resultData = null;

try 
{

        // Bytes are passed to DeserializeStream together with the compressed flag, which handles
        // gzip and Binary decoding.
        resultData = await api.GetDataAsync("Stats/Tick", query);
        var binaryResult = SerializationHelper.DeserializeStream<BaseResultV3>(new MemoryStream(resultData), format, compressed);
        if( binaryResult.ResultCode != EnumResultCode.Success )
            throw new APIException<BaseResultV3>( binaryResult );
        return binaryResult;


}
catch( WebException wex )
            {
                try
                {
                    BaseResultV3 wexresult = null;
                    if ( wex.Response != null )
                    {
                        var stream = wex.Response.GetResponseStream();
                        resultData = stream.ReadToEnd(false);                        
                        // Decoded with the request's compressed flag; a parse failure here becomes
                        // UnknownError via the catch below.
                        wexresult = SerializationHelper.DeserializeStream<BaseResultV3>( new MemoryStream( resultData ),format,compressed );
                    }                   
                    throw new APIException<BaseResultV3>( wexresult, wex.Status );
                }
                catch ( APIException )
                {
                    throw;
                }
                catch( Exception )
                {
                    // Reports WebExceptionStatus.Success rather than the caught exception's
                    // status, matching the other two calls.
                    throw new APIException<BaseResultV3>( new BaseResultV3 { ResultCode = EnumResultCode.UnknownError }, WebExceptionStatus.Success );
                }
            }
            catch( Exception )
            {
                try
                {

                    // resultData is null when GetDataAsync threw a non-WebException, so this
                    // constructor throws and the UnknownError result below is used.
                    var error = SerializationHelper.DeserializeStream<BaseResultV3>( new MemoryStream( resultData ),format,compressed );
                    throw new APIException<BaseResultV3>( error );
                }
                catch( APIException )
                {
                    throw;
                }
                catch (Exception )
                {
                    throw new APIException<BaseResultV3>( new BaseResultV3 { ResultCode = EnumResultCode.UnknownError } );
                    
                }
            }
       
          
        }
        /// <summary>
        /// Returns the Stats/Tick URL for the query Tick would send, including elapsedseconds,
        /// without contacting the server.
        /// </summary>
        public string GetUrlForTick( StatTickRequest req = null )
        {
            var query = new Query();
            if ( req != null )
            {
                query[ "elapsedseconds" ] = this.format( req.ElapsedSeconds );
                query[ "token" ] = this.format( req.Token );
                query[ "uniqueid" ] = this.format( req.UniqueId );
                query[ "countrycode" ] = this.format( req.CountryCode );
                query[ "osversion" ] = this.format( req.OsVersion );
                query[ "clientversion" ] = this.format( req.ClientVersion );
                query[ "currentuiculture" ] = this.format( req.CurrentUICulture );
                query[ "currentculture" ] = this.format( req.CurrentCulture );
                query[ "schemaversion" ] = this.format( req.SchemaVersion );
                query[ "format" ] = this.format( req.Format );
                query[ "networkinterfacetype" ] = this.format( req.NetworkInterfaceType );
                query[ "screenpixelheight" ] = this.format( req.ScreenPixelHeight );
                query[ "screenpixelwidth" ] = this.format( req.ScreenPixelWidth );
                query[ "statistics" ] = this.format( req.Statistics );
                query[ "nocache" ] = this.format( req.NoCache );
                query[ "companionapp" ] = this.format( req.CompanionApp );
                query[ "previewmode" ] = this.format( req.PreviewMode );
                query[ "deviceid" ] = this.format( req.DeviceId );
                query[ "region" ] = this.format( req.Region );
                query[ "devicetype" ] = this.format( req.DeviceType );
                query[ "platformfilter" ] = this.format( req.PlatformFilter );
                query[ "clientplatform" ] = this.format( req.ClientPlatform );
                query[ "clientappid" ] = this.format( req.ClientAppId );

            }


string tf;
DataFormat format = DataFormat.Json; 
var headers = api.AppendDefaultParameters(query); if(headers.TryGetValue("format", out tf)) {
try {format = (DataFormat)Enum.Parse( typeof( DataFormat ), tf, true );} 
catch( ArgumentException )
{
}
}

bool compressed = false; if(headers.TryGetValue("compressed", out tf)) { bool test; if(bool.TryParse(tf, out test)){ compressed = test; } }

            // Only the endpoint path and the query shape the URL; the format and compressed values
            // above are not passed in.
            return api.GetUrl( "Stats/Tick", query );
        }
    }
}
