/*
 * Maps result codes in the HTTP category to symbolic names and readable descriptions, and hands
 * every other category to the ElvaZo.MKResult base. A success code is 0x02000000 plus the HTTP
 * status digits written as hex, so 200 OK is 0x02000200. A failure code is 0x81F00000 plus the
 * same digits, so 404 is 0x81F00404. Transport failures sit below 0x100 in the failure range.
 * MK_R_HTTP builds such a code from a status number, while GetCategoryDesc and GetResultDesc take
 * any code, check its category and route it to the private HTTP tables or to the base lookup.
 */
using System;

using ElvaZo;

namespace MKNet
{
	/// <summary>
	/// Holds result codes for this layer and turns HTTP-category codes into readable names and
	/// descriptions. Other categories are passed on to ElvaZo.MKResult.
	/// </summary>
	public class MKResult : ElvaZo.MKResult
	{
		// PriroVel Kit Result Codes
		// ========================================================================================

		public const int MK_S = (int)0x00000000;		/* Successful and non-blocking */
		/// <summary>
		/// The literal 0x80000000 is above int.MaxValue, so unchecked is needed to fold it into the
		/// sign bit. As a result every MK_E constant in this class is a negative int, while every
		/// success constant is zero or positive.
		/// </summary>
		public const int MK_E = unchecked((int)0x80000000);		/* Failed */

		// === HTTP-specific PriroVel Kit Result Codes ===

		public const int MK_C_HTTP = 0x02000000;				/* Category for HTTP-related result codes */
		/// <summary>
		/// Same value as MK_C_HTTP: the category value doubles as the bare success code, and
		/// MK_R_HTTP ORs the status digits onto it.
		/// </summary>
		public const int MK_S_HTTP = 0x02000000;				/* HTTP-related successful and non-blocking */
		/// <summary>
		/// Base of every HTTP failure: the sign bit plus 0x01F00000. It equals MK_E_HTTP_FAIL, so
		/// GetHTTPResultDesc reports it under that name.
		/// </summary>
		public const int MK_E_HTTP = unchecked((int)0x81F00000);				/* HTTP-related failure */
		/* === Generic Application Codes === */
		public const int MK_S_HTTP_100 = 0x02000100;			/* HTTP/100: Continue (INTERNAL) */
		/// <summary>
		/// The 1xx codes sit in the success range, matching MK_R_HTTP, which treats 0x100 to 0x2FF
		/// as success.
		/// </summary>
		public const int MK_S_HTTP_101 = 0x02000101;			/* HTTP/101: Switching Protocols (INTERNAL) */
		/* === Success 2xx === */
		public const int MK_S_HTTP_200 = 0x02000200;			/* HTTP/200: OK */
		// HTTP/201: Created
		public const int MK_S_HTTP_201 = 0x02000201;
		// HTTP/202: Accepted
		public const int MK_S_HTTP_202 = 0x02000202;
		// HTTP/203: Non-Authoritative Information
		public const int MK_S_HTTP_203 = 0x02000203;
		// HTTP/204: No Content
		public const int MK_S_HTTP_204 = 0x02000204;
		// HTTP/205: Reset Content
		public const int MK_S_HTTP_205 = 0x02000205;
		// HTTP/206: Partial Content
		public const int MK_S_HTTP_206 = 0x02000206;

		/// <summary>
		/// Transport failures use low values, 0x00 to 0x97, which cannot collide with the
		/// status-digit failures that start at 0x300.
		/// </summary>
		public const int MK_E_HTTP_FAIL = unchecked((int)0x81F00000);			/* HTTP: Unspecified failure */
		/// <summary>
		/// One above the plain failure code; the code here handles it no differently beyond giving
		/// it its own name and description.
		/// </summary>
		public const int MK_E_HTTP_CRIT = unchecked((int)0x81F00001);			/* HTTP: Unspecified critical/abortive failure */
		public const int MK_E_HTTP_SNTX = unchecked((int)0x81F00010);			/* HTTP: Syntax error in data */
		public const int MK_E_HTTP_RESOLV = unchecked((int)0x81F00092);			/* HTTP: Failed to resolve host/service */
		public const int MK_E_HTTP_SOCK = unchecked((int)0x81F00093);			/* HTTP: Failed to create/configure socket */
		public const int MK_E_HTTP_IFACE = unchecked((int)0x81F00094);			/* HTTP: Failed to bind local interface */
		public const int MK_E_HTTP_CONNECT = unchecked((int)0x81F00095);		/* HTTP: Failed to connect to host/service */
		public const int MK_E_HTTP_SEND = unchecked((int)0x81F00096);			/* HTTP: Failed to send request */
		public const int MK_E_HTTP_RECV = unchecked((int)0x81F00097);			/* HTTP: Failed to receive response */
		/* === Redirection 3xx === */
		public const int MK_E_HTTP_300 = unchecked((int)0x81F00300);			/* HTTP/300: Multiple Choices */
		// HTTP/301: Moved Permanently
		public const int MK_E_HTTP_301 = unchecked((int)0x81F00301);
		// HTTP/302: Found
		public const int MK_E_HTTP_302 = unchecked((int)0x81F00302);
		// HTTP/303: See Other
		public const int MK_E_HTTP_303 = unchecked((int)0x81F00303);
		// HTTP/304: Not Modified
		public const int MK_E_HTTP_304 = unchecked((int)0x81F00304);
		// HTTP/305: Use Proxy
		public const int MK_E_HTTP_305 = unchecked((int)0x81F00305);
		// HTTP/306: (Unused)
		// HTTP/307: Temporary Redirect
		public const int MK_E_HTTP_307 = unchecked((int)0x81F00307);
		/* === Client Error 4xx === */
		public const int MK_E_HTTP_400 = unchecked((int)0x81F00400);			/* HTTP/400: Bad Request */
		// HTTP/401: Unauthorized
		public const int MK_E_HTTP_401 = unchecked((int)0x81F00401);
		// HTTP/402: Payment Required
		public const int MK_E_HTTP_402 = unchecked((int)0x81F00402);
		// HTTP/403: Forbidden
		public const int MK_E_HTTP_403 = unchecked((int)0x81F00403);
		// HTTP/404: Not Found
		public const int MK_E_HTTP_404 = unchecked((int)0x81F00404);
		// HTTP/405: Method Not Allowed
		public const int MK_E_HTTP_405 = unchecked((int)0x81F00405);
		// HTTP/406: Not Acceptable
		public const int MK_E_HTTP_406 = unchecked((int)0x81F00406);
		// HTTP/407: Proxy Authentication Required
		public const int MK_E_HTTP_407 = unchecked((int)0x81F00407);
		// HTTP/408: Request Time-out
		public const int MK_E_HTTP_408 = unchecked((int)0x81F00408);
		// HTTP/409: Conflict
		public const int MK_E_HTTP_409 = unchecked((int)0x81F00409);
		// HTTP/410: Gone
		public const int MK_E_HTTP_410 = unchecked((int)0x81F00410);
		// HTTP/411: Length Required
		public const int MK_E_HTTP_411 = unchecked((int)0x81F00411);
		// HTTP/412: Precondition Failed
		public const int MK_E_HTTP_412 = unchecked((int)0x81F00412);
		// HTTP/413: Request Entity Too Large
		public const int MK_E_HTTP_413 = unchecked((int)0x81F00413);
		// HTTP/414: Request-URI Too Large
		public const int MK_E_HTTP_414 = unchecked((int)0x81F00414);
		// HTTP/415: Unsupported Media Type
		public const int MK_E_HTTP_415 = unchecked((int)0x81F00415);
		// HTTP/416: Requested range not satisfiable
		public const int MK_E_HTTP_416 = unchecked((int)0x81F00416);
		// HTTP/417: Expectation Failed
		public const int MK_E_HTTP_417 = unchecked((int)0x81F00417);
		/* === Server Error 5xx === */
		public const int MK_E_HTTP_500 = unchecked((int)0x81F00500);			/* HTTP/500: Internal Server Error */
		// HTTP/501: Not Implemented
		public const int MK_E_HTTP_501 = unchecked((int)0x81F00501);
		// HTTP/502: Bad Gateway
		public const int MK_E_HTTP_502 = unchecked((int)0x81F00502);
		// HTTP/503: Service Unavailable
		public const int MK_E_HTTP_503 = unchecked((int)0x81F00503);
		// HTTP/504: Gateway Time-out
		public const int MK_E_HTTP_504 = unchecked((int)0x81F00504);
		// HTTP/505: HTTP Version not supported
		public const int MK_E_HTTP_505 = unchecked((int)0x81F00505);

		// Alias so code would remain consistent with HTTP/1.1 notation
		public const int MK_S_HTTP_CONTINUE = 0x02000100;
		/// <summary>
		/// Each alias must keep the exact value of its numbered twin. GetHTTPResultDesc switches on
		/// the alias names but writes the numbered names into aName.
		/// </summary>
		public const int MK_S_HTTP_SWITCHING_PROTOCOLS = 0x02000101; 
		public const int MK_S_HTTP_OK = 0x02000200;
		public const int MK_S_HTTP_CREATED = 0x02000201;
		public const int MK_S_HTTP_ACCEPTED = 0x02000202; 
		public const int MK_S_HTTP_NON_AUTHORITATIVE_INFORMATION = 0x02000203;
		public const int MK_S_HTTP_NO_CONTENT = 0x02000204; 
		public const int MK_S_HTTP_RESET_CONTENT = 0x02000205; 
		public const int MK_S_HTTP_PARTIAL_CONTENT = 0x02000206; 
		/// <summary>
		/// No alias exists for 306, matching the missing numbered constant, so a 0x81F00306 code
		/// gets no description.
		/// </summary>
		public const int MK_E_HTTP_MULTIPLE_CHOICES = unchecked((int)0x81F00300);
		public const int MK_E_HTTP_MOVED_PERMANENTLY = unchecked((int)0x81F00301); 
		public const int MK_E_HTTP_FOUND = unchecked((int)0x81F00302); 
		public const int MK_E_HTTP_SEE_OTHER = unchecked((int)0x81F00303); 
		public const int MK_E_HTTP_NOT_MODIFIED = unchecked((int)0x81F00304); 
		public const int MK_E_HTTP_USE_PROXY = unchecked((int)0x81F00305); 
		public const int MK_E_HTTP_TEMPORARY_REDIRECT = unchecked((int)0x81F00307); 
		/// <summary>
		/// The hex digits equal the decimal status, so 0x81F00416 stands for status 416.
		/// </summary>
		public const int MK_E_HTTP_BAD_REQUEST = unchecked((int)0x81F00400); 
		public const int MK_E_HTTP_UNAUTHORIZED = unchecked((int)0x81F00401); 
		public const int MK_E_HTTP_PAYMENT_REQUIRED = unchecked((int)0x81F00402); 
		public const int MK_E_HTTP_FORBIDDEN = unchecked((int)0x81F00403); 
		public const int MK_E_HTTP_NOT_FOUND = unchecked((int)0x81F00404); 
		public const int MK_E_HTTP_METHOD_NOT_ALLOWED = unchecked((int)0x81F00405); 
		public const int MK_E_HTTP_NOT_ACCEPTABLE = unchecked((int)0x81F00406); 
		public const int MK_E_HTTP_PROXY_AUTHENTICATION_REQUIRED = unchecked((int)0x81F00407); 
		public const int MK_E_HTTP_REQUEST_TIME_OUT = unchecked((int)0x81F00408); 
		public const int MK_E_HTTP_CONFLICT = unchecked((int)0x81F00409); 
		public const int MK_E_HTTP_GONE = unchecked((int)0x81F00410); 
		public const int MK_E_HTTP_LENGTH_REQUIRED = unchecked((int)0x81F00411); 
		public const int MK_E_HTTP_PRECONDITION_FAILED = unchecked((int)0x81F00412); 
		public const int MK_E_HTTP_REQUEST_ENTITY_TOO_LARGE = unchecked((int)0x81F00413); 
		public const int MK_E_HTTP_REQUEST_URI_TOO_LARGE = unchecked((int)0x81F00414); 
		public const int MK_E_HTTP_UNSUPPORTED_MEDIA_TYPE = unchecked((int)0x81F00415);
		public const int MK_E_HTTP_REQUESTED_RANGE_NOT_SATISFIABLE = unchecked((int)0x81F00416); 
		public const int MK_E_HTTP_EXPECTATION_FAILED = unchecked((int)0x81F00417); 
		/// <summary>
		/// The server-error aliases stop at 505; any higher 5xx code, such as one MK_R_HTTP builds
		/// from 0x511, has no entry in the description switch.
		/// </summary>
		public const int MK_E_HTTP_INTERNAL_SERVER_ERROR = unchecked((int)0x81F00500); 
		public const int MK_E_HTTP_NOT_IMPLEMENTED = unchecked((int)0x81F00501); 
		public const int MK_E_HTTP_BAD_GATEWAY = unchecked((int)0x81F00502); 
		public const int MK_E_HTTP_SERVICE_UNAVAILABLE = unchecked((int)0x81F00503); 
		public const int MK_E_HTTP_GATEWAY_TIME_OUT = unchecked((int)0x81F00504); 
		public const int MK_E_HTTP_HTTP_VERSION_NOT_SUPPORTED = unchecked((int)0x81F00505); 
              
		// Function to get the MKResult code for unrecognized HTTP result codes
		public static int MK_R_HTTP( int aCode )
		{
			// The bounds are decimal 256 and 768, that is 0x100 and 0x300, so the test holds
			// exactly for 1xx and 2xx status digits written in hex.
			if( 768 > aCode && 256 <= aCode )
			{
				// Example: aCode 0x206 gives 0x02000000 | 0x206 = 0x02000206, the same value as
				// MK_S_HTTP_206 and MK_S_HTTP_PARTIAL_CONTENT.
				return( MK_S_HTTP | aCode );
			}
			// Every other value becomes a failure, 3xx included: aCode 0x404 gives 0x81F00404
			// (MK_E_HTTP_404). Callers must pass the digits in hex form, because a plain decimal
			// 200 is 0xC8, below 256, and comes out as 0x81F000C8.
			return MK_E_HTTP | aCode;
		}

		/// <summary>
		/// Returns the category description and writes its symbolic name into aName. The category
		/// is taken with ElvaZo.MKResult._MK_CATEGORY.
		/// </summary>
		public static string GetCategoryDesc( int aRes, ref string aName )
		{
			// Only the lookup chosen below sets desc and aName, so the caller's aName survives if
			// that lookup leaves it untouched.
			string desc = null;
			int category = ElvaZo.MKResult._MK_CATEGORY( aRes );

			// Only an exact match with MK_C_HTTP (0x02000000) goes to the HTTP table; every other
			// category value goes to the base class.
			if( MK_C_HTTP == category )
			{
				desc = GetHTTPCategoryDesc( ref aName );
			}
			else
			{
				desc = ElvaZo.MKResult.MK_GetCategoryDesc( aRes, ref aName );				
			}

			return desc;
		}

		/// <summary>
		/// Same routing as GetCategoryDesc, but for one result code. HTTP-category codes use the
		/// switch table below and other codes use the base class description. For an HTTP-category
		/// code with no entry, the result is null and aName keeps whatever the caller passed in.
		/// </summary>
		public static string GetResultDesc( int aRes, ref string aName )
		{
			string desc = null;
			int category = ElvaZo.MKResult._MK_CATEGORY( aRes );

			if( MK_C_HTTP == category )
			{
				desc = GetHTTPResultDesc( aRes, ref aName );
			}
			else
			{
				desc = ElvaZo.MKResult.MK_GetResultDesc( aRes, ref aName );				
			}

			return desc;
		}

		// HTTP-specific PriroVel Kit Result Codes
		// =====================================
		private static string GetHTTPCategoryDesc( ref string aName )
		{
			// The name is fixed text, not derived from the constant, so it has to be kept in step
			// with MK_C_HTTP by hand.
			aName = "MK_C_HTTP";
			return "HTTP";
		}

		/// <summary>
		/// Looks up one code in a switch over constants. C# rejects two case labels with the same
		/// value, so adding a label such as MK_E_HTTP_FAIL beside MK_E_HTTP, or an alias beside its
		/// numbered twin, will not compile.
		/// </summary>
		private static string GetHTTPResultDesc( int aRes, ref string aName )
		{
			// There is no default branch, so for a code without a case desc stays null and aName
			// is left unchanged.
			string desc = null;
			
			switch( aRes )
			{
				// === PriroVel Kit HTTP Result Codes ===
				case MKResult.MK_E_HTTP:					// Unspecified Error
				// MK_E_HTTP and MK_E_HTTP_FAIL share 0x81F00000, and the name reported is the FAIL
				// one.
				aName = "MK_E_HTTP_FAIL";
				desc = "HTTP: Unspecified failure";
				break;
				
				case MKResult.MK_E_HTTP_CRIT:				// Unspecified Abort
				aName = "MK_E_HTTP_CRIT";
				desc = "HTTP: Unspecified critical/abortive failure";
				break;
				
				case MKResult.MK_E_HTTP_SNTX:				// Syntax Error
				aName = "MK_E_HTTP_SNTX";
				desc = "HTTP: Syntax error in data";
				break;
				
				case MKResult.MK_E_HTTP_RESOLV:
				aName = "MK_E_HTTP_RESOLV";
				desc = "HTTP: Failed to resolve host/service";
				break;

				case MKResult.MK_E_HTTP_SOCK:
				aName = "MK_E_HTTP_SOCK";
				desc = "HTTP: Failed to create/configure socket";
				break;

				case MKResult.MK_E_HTTP_IFACE:
				aName = "MK_E_HTTP_IFACE";
				desc = "HTTP: Failed to bind local interface";
				break;

				case MKResult.MK_E_HTTP_CONNECT:
				aName = "MK_E_HTTP_CONNECT";
				desc = "HTTP: Failed to connect to host/service";
				break;

				case MKResult.MK_E_HTTP_SEND:
				aName = "MK_E_HTTP_SEND";
				desc = "HTTP: Failed to send request";
				break;

				case MKResult.MK_E_HTTP_RECV:
				aName = "MK_E_HTTP_RECV";
				desc = "HTTP: Failed to receive response";
				break;

				// === HTTP/1.1 Specific Result Codes ===

				// === Success 2xx ===
				case MKResult.MK_S_HTTP_CONTINUE:
				// Continue and Switching Protocols come first; their codes, 0x02000100 and
				// 0x02000101, lie in the same success range as the 2xx entries that follow.
				aName = "MK_S_HTTP_100";
				desc = "HTTP/100: Continue (INTERNAL)";
				break;

				case MKResult.MK_S_HTTP_SWITCHING_PROTOCOLS:
				aName = "MK_S_HTTP_101";
				desc = "HTTP/101: Switching Protocols (INTERNAL)";
				break;
				
				// The aName strings are the numbered constant names, not the alias in the case
				// label, so a caller sees MK_S_HTTP_200 for MK_S_HTTP_OK.
				case MKResult.MK_S_HTTP_OK:
				aName = "MK_S_HTTP_200";
				desc = "HTTP/200: OK";
				break;
				
				case MKResult.MK_S_HTTP_CREATED:
				aName = "MK_S_HTTP_201";
				desc = "HTTP/201: Created";
				break;
				
				case MKResult.MK_S_HTTP_ACCEPTED:
				aName = "MK_S_HTTP_202";
				desc = "HTTP/202: Accepted";
				break;
				
				case MKResult.MK_S_HTTP_NON_AUTHORITATIVE_INFORMATION:
				aName = "MK_S_HTTP_203";
				desc = "HTTP/203: Non-Authoritative Information";
				break;
				
				case MKResult.MK_S_HTTP_NO_CONTENT:
				aName = "MK_S_HTTP_204";
				desc = "HTTP/204: No Content";
				break;
				
				case MKResult.MK_S_HTTP_RESET_CONTENT:
				aName = "MK_S_HTTP_205";
				desc = "HTTP/205: Reset Content";
				break;
				
				case MKResult.MK_S_HTTP_PARTIAL_CONTENT:
				aName = "MK_S_HTTP_206";
				desc = "HTTP/206: Partial Content";
				break;
				
				// === Redirection 3xx ===
				case MKResult.MK_E_HTTP_MULTIPLE_CHOICES:
				aName = "MK_E_HTTP_300";
				desc = "HTTP/300: Multiple Choices";
				break;
				
				case MKResult.MK_E_HTTP_MOVED_PERMANENTLY:
				aName = "MK_E_HTTP_301";
				desc = "HTTP/301: Moved Permanently";
				break;
				
				case MKResult.MK_E_HTTP_FOUND:
				aName = "MK_E_HTTP_302";
				desc = "HTTP/302: Found";
				break;
				
				case MKResult.MK_E_HTTP_SEE_OTHER:
				aName = "MK_E_HTTP_303";
				desc = "HTTP/303: See Other";
				break;
				
				case MKResult.MK_E_HTTP_NOT_MODIFIED:
				aName = "MK_E_HTTP_304";
				desc = "HTTP/304: Not Modified";
				break;
				
				case MKResult.MK_E_HTTP_USE_PROXY:
				aName = "MK_E_HTTP_305";
				desc = "HTTP/305: Use Proxy";
				break;
				
				// 307 follows 305 directly, so a 306 code finds no case here.
				case MKResult.MK_E_HTTP_TEMPORARY_REDIRECT:
				aName = "MK_E_HTTP_307";
				desc = "HTTP/307: Temporary Redirect";
				break;
				
				// === Client Error 4xx ===
				case MKResult.MK_E_HTTP_BAD_REQUEST:
				aName = "MK_E_HTTP_400";
				desc = "HTTP/400: Bad Request";
				break;
				
				case MKResult.MK_E_HTTP_UNAUTHORIZED:
				aName = "MK_E_HTTP_401";
				desc = "HTTP/401: Unauthorized";
				break;
				
				case MKResult.MK_E_HTTP_PAYMENT_REQUIRED:
				aName = "MK_E_HTTP_402";
				desc = "HTTP/402: Payment Required";
				break;
				
				case MKResult.MK_E_HTTP_FORBIDDEN:
				aName = "MK_E_HTTP_403";
				desc = "HTTP/403: Forbidden";
				break;
				
				case MKResult.MK_E_HTTP_NOT_FOUND:
				aName = "MK_E_HTTP_404";
				desc = "HTTP/404: Not Found";
				break;
				
				case MKResult.MK_E_HTTP_METHOD_NOT_ALLOWED:
				aName = "MK_E_HTTP_405";
				desc = "HTTP/405: Method Not Allowed";
				break;
				
				case MKResult.MK_E_HTTP_NOT_ACCEPTABLE:
				aName = "MK_E_HTTP_406";
				desc = "HTTP/406: Not Acceptable";
				break;
				
				case MKResult.MK_E_HTTP_PROXY_AUTHENTICATION_REQUIRED:
				aName = "MK_E_HTTP_407";
				desc = "HTTP/407: Proxy Authentication Required";
				break;
				
				case MKResult.MK_E_HTTP_REQUEST_TIME_OUT:
				aName = "MK_E_HTTP_408";
				desc = "HTTP/408: Request Time-out";
				break;
				
				case MKResult.MK_E_HTTP_CONFLICT:
				aName = "MK_E_HTTP_409";
				desc = "HTTP/409: Conflict";
				break;
				
				case MKResult.MK_E_HTTP_GONE:
				aName = "MK_E_HTTP_410";
				desc = "HTTP/410: Gone";
				break;
				
				case MKResult.MK_E_HTTP_LENGTH_REQUIRED:
				aName = "MK_E_HTTP_411";
				desc = "HTTP/411: Length Required";
				break;
				
				case MKResult.MK_E_HTTP_PRECONDITION_FAILED:
				aName = "MK_E_HTTP_412";
				desc = "HTTP/412: Precondition Failed";
				break;
				
				case MKResult.MK_E_HTTP_REQUEST_ENTITY_TOO_LARGE:
				aName = "MK_E_HTTP_413";
				desc = "HTTP/413: Request Entity Too Large";
				break;
				
				case MKResult.MK_E_HTTP_REQUEST_URI_TOO_LARGE:
				aName = "MK_E_HTTP_414";
				desc = "HTTP/414: Request-URI Too Large";
				break;
				
				case MKResult.MK_E_HTTP_UNSUPPORTED_MEDIA_TYPE:
				aName = "MK_E_HTTP_415";
				desc = "HTTP/415: Unsupported Media Type";
				break;
				
				case MKResult.MK_E_HTTP_REQUESTED_RANGE_NOT_SATISFIABLE:
				aName = "MK_E_HTTP_416";
				desc = "HTTP/416: Requested range not satisfiable";
				break;
				
				case MKResult.MK_E_HTTP_EXPECTATION_FAILED:
				aName = "MK_E_HTTP_417";
				desc = "HTTP/417: Expectation Failed";
				break;
				
				// === Server Error 5xx ===
				case MKResult.MK_E_HTTP_INTERNAL_SERVER_ERROR:
				aName = "MK_E_HTTP_500";
				desc = "HTTP/500: Internal Server Error";
				break;
				
				case MKResult.MK_E_HTTP_NOT_IMPLEMENTED:
				aName = "MK_E_HTTP_501";
				desc = "HTTP/501: Not Implemented";
				break;
				
				case MKResult.MK_E_HTTP_BAD_GATEWAY:
				aName = "MK_E_HTTP_502";
				desc = "HTTP/502: Bad Gateway";
				break;
				
				case MKResult.MK_E_HTTP_SERVICE_UNAVAILABLE:
				aName = "MK_E_HTTP_503";
				desc = "HTTP/503: Service Unavailable";
				break;
				
				case MKResult.MK_E_HTTP_GATEWAY_TIME_OUT:
				aName = "MK_E_HTTP_504";
				desc = "HTTP/504: Gateway Time-out";
				break;
				
				// Last entry. A new code needs a constant, an alias if wanted, and a case here, or
				// GetResultDesc returns null for it.
				case MKResult.MK_E_HTTP_HTTP_VERSION_NOT_SUPPORTED:
				aName = "MK_E_HTTP_505";
				desc = "HTTP/505: HTTP Version not supported";
				break;                             
			}

			// null when no case matched; GetResultDesc passes this value straight back to its
			// caller.
			return desc;
		}
	}
}
