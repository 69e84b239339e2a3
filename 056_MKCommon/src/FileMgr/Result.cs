/*
 * Defines the file manager's result codes and the HTTP result codes on top of MKResult, and turns
 * a result code back into a symbolic name and a text description. Codes are built by MKResult.MK_S
 * or MK_E from a category and a code. HTTP statuses are stored with their digits read as
 * hexadecimal, so 404 becomes 0x404 (1028); successes occupy 0x100 to 0x3FF and errors start at
 * 0x400. Both lookups defer to DRMResult, then ElvaZo.MKResult, before checking this class's own
 * categories. Static fields initialise in text order, so each field must stay below the fields it
 * reads.
 */
namespace FileMgr
{
    using System;
    using ElvaZo;
    using DRM;

    public class Result : MKResult
    {
        /// <summary>
        /// The file manager category is the raw value 1024, whereas MK_C_HTTP is taken from
        /// MKResult.MK_C; the lookups compare each value as stored with
        /// MKResult._MK_CATEGORY(aRes). It must stay above the codes built from it, which would
        /// otherwise be built with category 0 during static initialisation.
        /// </summary>
        public static readonly int MK_C_FILEMGR = 1024;
        /// <summary>
        /// Error codes 0, 1 and 2 within the file manager category.
        /// </summary>
        public static readonly int MK_E_FILEMGR_FAIL = MK_E_FILEMGR(0);
        public static readonly int MK_E_FILEMGR_CRIT = MK_E_FILEMGR(1);
        public static readonly int MK_E_FILEMGR_NOVARAVAIL = MK_E_FILEMGR(2);

        /* Build internal return codes. */
        static int MK_S_FILEMGR(int aCode) { return MKResult.MK_S(MK_C_FILEMGR, aCode); }
        /// <summary>
        /// Both builders fix the category to MK_C_FILEMGR, so callers supply only the code within
        /// it.
        /// </summary>
        static int MK_E_FILEMGR(int aCode) { return MKResult.MK_E(MK_C_FILEMGR, aCode); }

        /// <summary>
        /// This field is declared before the HTTP code fields for the same initialisation-order
        /// reason as MK_C_FILEMGR.
        /// </summary>
        private static readonly int MK_C_HTTP = MKResult.MK_C(512);

        /* HTTP Handling code. */
        private static int _MK_R_HTTP(int aCode)
        {
            // Chooses success or error by range: 256 to 1023 (statuses 1xx to 3xx in hex form)
            // become success codes and everything else becomes an error code. So 770 (0x302) is a
            // success, while 1028 (0x404) and the plain codes 0 and 1 are errors.
            if (1024 > aCode && 256 <= aCode)
            {
                return MK_S_HTTP(aCode);
            }
            else    
            {
                return MK_E_HTTP(aCode);
            }
        }

        /* The HTTP error codes ids their normal HTTP value. */
        private static int MK_S_HTTP(int aCode)
        {
            // The hex-form status is carried unchanged as the code within MK_C_HTTP.
            return ElvaZo.MKResult.MK_S(MK_C_HTTP, aCode);
        }

        private static int MK_E_HTTP(int aCode)
        {
            return ElvaZo.MKResult.MK_E(MK_C_HTTP, aCode);
        }

        private static int MK_R_HTTP(int aCode)
        {
            return _MK_R_HTTP(aCode);
        }

        /// <summary>
        /// In the 1xx statuses, 100 is stored as 0x100 = 256 and 101 as 0x101 = 257.
        /// </summary>
        public static readonly int MK_S_HTTP_100 = MK_S_HTTP(256);
        public static readonly int MK_S_HTTP_101 = MK_S_HTTP(257);

        /// <summary>
        /// The 2xx statuses run from 0x200 = 512 to 0x206 = 518.
        /// </summary>
        public static readonly int MK_S_HTTP_200 = MK_S_HTTP(512);
        public static readonly int MK_S_HTTP_201 = MK_S_HTTP(513);
        public static readonly int MK_S_HTTP_202 = MK_S_HTTP(514);
        public static readonly int MK_S_HTTP_203 = MK_S_HTTP(515);
        public static readonly int MK_S_HTTP_204 = MK_S_HTTP(516);
        public static readonly int MK_S_HTTP_205 = MK_S_HTTP(517);
        public static readonly int MK_S_HTTP_206 = MK_S_HTTP(518);

        /// <summary>
        /// The 3xx statuses run from 0x300 = 768 to 0x307 = 775; no field exists for 306, so 774
        /// has no name and its lookup returns null.
        /// </summary>
        public static readonly int MK_S_HTTP_300 = MK_S_HTTP(768);
        public static readonly int MK_S_HTTP_301 = MK_S_HTTP(769);
        public static readonly int MK_S_HTTP_302 = MK_S_HTTP(770);
        public static readonly int MK_S_HTTP_303 = MK_S_HTTP(771);
        public static readonly int MK_S_HTTP_304 = MK_S_HTTP(772);
        public static readonly int MK_S_HTTP_305 = MK_S_HTTP(773);
        public static readonly int MK_S_HTTP_307 = MK_S_HTTP(775);

        /// <summary>
        /// FAIL and CRIT use codes 0 and 1, below every hex-form status, so they cannot clash with
        /// a status value.
        /// </summary>
        public static readonly int MK_E_HTTP_FAIL = MK_E_HTTP(0);
        public static readonly int MK_E_HTTP_CRIT = MK_E_HTTP(1);
        /// <summary>
        /// The 4xx and 5xx fields are private; callers use the named aliases below, which hold the
        /// same values.
        /// </summary>
        private static readonly int MK_E_HTTP_400 = MK_E_HTTP(1024);
        private static readonly int MK_E_HTTP_401 = MK_E_HTTP(1025);
        private static readonly int MK_E_HTTP_402 = MK_E_HTTP(1026);
        private static readonly int MK_E_HTTP_403 = MK_E_HTTP(1027);
        private static readonly int MK_E_HTTP_404 = MK_E_HTTP(1028);
        private static readonly int MK_E_HTTP_405 = MK_E_HTTP(1029);
        private static readonly int MK_E_HTTP_406 = MK_E_HTTP(1030);
        private static readonly int MK_E_HTTP_407 = MK_E_HTTP(1031);
        private static readonly int MK_E_HTTP_408 = MK_E_HTTP(1032);
        private static readonly int MK_E_HTTP_409 = MK_E_HTTP(1033);
        /// <summary>
        /// The jump from 1033 to 1040 follows from the hex form: 409 is 0x409 = 1033 and 410 is
        /// 0x410 = 1040.
        /// </summary>
        private static readonly int MK_E_HTTP_410 = MK_E_HTTP(1040);
        private static readonly int MK_E_HTTP_411 = MK_E_HTTP(1041);
        private static readonly int MK_E_HTTP_412 = MK_E_HTTP(1042);
        private static readonly int MK_E_HTTP_413 = MK_E_HTTP(1043);
        private static readonly int MK_E_HTTP_414 = MK_E_HTTP(1044);
        private static readonly int MK_E_HTTP_415 = MK_E_HTTP(1045);
        private static readonly int MK_E_HTTP_416 = MK_E_HTTP(1046);
        private static readonly int MK_E_HTTP_417 = MK_E_HTTP(1047);
        /// <summary>
        /// The 5xx statuses run from 0x500 = 1280 to 0x505 = 1285.
        /// </summary>
        private static readonly int MK_E_HTTP_500 = MK_E_HTTP(1280);
        private static readonly int MK_E_HTTP_501 = MK_E_HTTP(1281);
        private static readonly int MK_E_HTTP_502 = MK_E_HTTP(1282);
        private static readonly int MK_E_HTTP_503 = MK_E_HTTP(1283);
        private static readonly int MK_E_HTTP_504 = MK_E_HTTP(1284);
        private static readonly int MK_E_HTTP_505 = MK_E_HTTP(1285);

        /// <summary>
        /// The named aliases copy the numbered fields' values when initialised, so they must stay
        /// below those fields; moved above them, they would hold 0.
        /// </summary>
        public static readonly int MK_S_HTTP_CONTINUE = MK_S_HTTP_100;
        public static readonly int MK_S_HTTP_SWITCHING_PROTOCOLS = MK_S_HTTP_101;

        public static readonly int MK_S_HTTP_OK = MK_S_HTTP_200;
        public static readonly int MK_S_HTTP_CREATED = MK_S_HTTP_201;
        public static readonly int MK_S_HTTP_ACCEPTED = MK_S_HTTP_202;
        public static readonly int MK_S_HTTP_NON_AUTHORITATIVE_INFORMATION = MK_S_HTTP_203;
        public static readonly int MK_S_HTTP_NO_CONTENT = MK_S_HTTP_204;
        public static readonly int MK_S_HTTP_RESET_CONTENT = MK_S_HTTP_205;
        public static readonly int MK_S_HTTP_PARTIAL_CONTENT = MK_S_HTTP_206;

        public static readonly int MK_S_HTTP_MULTIPLE_CHOICES = MK_S_HTTP_300;
        public static readonly int MK_S_HTTP_MOVED_PERMANENTLY = MK_S_HTTP_301;
        public static readonly int MK_S_HTTP_FOUND = MK_S_HTTP_302;
        public static readonly int MK_S_HTTP_SEE_OTHER = MK_S_HTTP_303;
        public static readonly int MK_S_HTTP_NOT_MODIFIED = MK_S_HTTP_304;
        public static readonly int MK_S_HTTP_USE_PROXY = MK_S_HTTP_305;
        public static readonly int MK_S_HTTP_TEMPORARY_REDIRECT = MK_S_HTTP_307;

        /// <summary>
        /// The error aliases re-export the private 4xx fields under public descriptive names.
        /// </summary>
        public static readonly int MK_E_HTTP_BAD_REQUEST = MK_E_HTTP_400;
        public static readonly int MK_E_HTTP_UNAUTHORIZED = MK_E_HTTP_401;
        public static readonly int MK_E_HTTP_PAYMENT_REQUIRED = MK_E_HTTP_402;
        public static readonly int MK_E_HTTP_FORBIDDEN = MK_E_HTTP_403;
        public static readonly int MK_E_HTTP_NOT_FOUND = MK_E_HTTP_404;
        public static readonly int MK_E_HTTP_METHOD_NOT_ALLOWED = MK_E_HTTP_405;
        public static readonly int MK_E_HTTP_NOT_ACCEPTABLE = MK_E_HTTP_406;
        public static readonly int MK_E_HTTP_PROXY_AUTHENTICATION_REQUIRED = MK_E_HTTP_407;
        public static readonly int MK_E_HTTP_REQUEST_TIME_OUT = MK_E_HTTP_408;
        public static readonly int MK_E_HTTP_CONFLICT = MK_E_HTTP_409;
        public static readonly int MK_E_HTTP_GONE = MK_E_HTTP_410;
        public static readonly int MK_E_HTTP_LENGTH_REQUIRED = MK_E_HTTP_411;
        public static readonly int MK_E_HTTP_PRECONDITION_FAILED = MK_E_HTTP_412;
        public static readonly int MK_E_HTTP_REQUEST_ENTITY_TOO_LARGE = MK_E_HTTP_413;
        public static readonly int MK_E_HTTP_REQUEST_URI_TOO_LARGE = MK_E_HTTP_414;
        public static readonly int MK_E_HTTP_UNSUPPORTED_MEDIA_TYPE = MK_E_HTTP_415;
        public static readonly int MK_E_HTTP_REQUESTED_RANGE_NOT_SATISFIABLE = MK_E_HTTP_416;
        public static readonly int MK_E_HTTP_EXPECTATION_FAILED = MK_E_HTTP_417;

        public static readonly int MK_E_HTTP_INTERNAL_SERVER_ERROR = MK_E_HTTP_500;
        public static readonly int MK_E_HTTP_NOT_IMPLEMENTED = MK_E_HTTP_501;
        public static readonly int MK_E_HTTP_BAD_GATEWAY = MK_E_HTTP_502;
        public static readonly int MK_E_HTTP_SERVICE_UNAVAILABLE = MK_E_HTTP_503;
        public static readonly int MK_E_HTTP_GATEWAY_TIME_OUT = MK_E_HTTP_504;
        public static readonly int MK_E_HTTP_HTTP_VERSION_NOT_SUPPORTED = MK_E_HTTP_505;

        /**
            Language support for the codes above.
        */
        public static String MK_FileMgr_GetCategoryDesc(int aRes, ref String aName)
        {
            // Asks DRMResult first and ElvaZo.MKResult second. The || stops at the first non-null
            // description, so once one answers, the later lookup is not called and neither of this
            // class's categories is examined.
            String rDesc = null;

            if ((rDesc = DRMResult.MK_DRM_GetCategoryDesc(aRes, ref aName)) != null ||
                (rDesc = ElvaZo.MKResult.MK_GetCategoryDesc(aRes, ref aName)) != null)
            {
                return rDesc;
            }
            else if (MK_C_FILEMGR == MKResult._MK_CATEGORY(aRes))
            {
                // Sets the symbolic name through the ref parameter and returns the description.
                // When no category matches, null comes back, and this method itself does not
                // assign aName.
                aName = "MK_C_FILEMGR"; return "File Manager";
            }
            else if (MK_C_HTTP == MKResult._MK_CATEGORY(aRes))
            {
                aName = "MK_C_HTTP"; return "HTTP";
            }

            return null;
        }

        public static String MK_FileMgr_GetResultDesc(int aRes, ref String aName)
        {
            String rDesc = null;

            // This is the same chain as the category lookup: the DRM and generic descriptions take
            // precedence, so a code they recognise never reaches the checks below.
            if ((rDesc = DRMResult.MK_DRM_GetResultDesc(aRes, ref aName)) != null ||
                (rDesc = ElvaZo.MKResult.MK_GetResultDesc(aRes, ref aName)) != null)
            {
                    return rDesc;
            }
            else if (MK_C_FILEMGR == MKResult._MK_CATEGORY(aRes))
            {
                // Only the three codes defined above are recognised; any other code in this
                // category drops out of the chain to the final null.
                if (MK_E_FILEMGR_FAIL == aRes)
                {
                    aName = "MK_E_FILEMGR_FAIL";
                    return "Unspecified failure";
                }
                else if (MK_E_FILEMGR_CRIT == aRes)
                {
                    aName = "MK_E_FILEMGR_CRIT";
                    return "Unspecified critical/abortive failure";
                }
                else if (MK_E_FILEMGR_NOVARAVAIL == aRes)
                {
                    aName = "MK_E_FILEMGR_NOVARAVAIL";
                    return "No variants available";
                }
            }
            else if (MK_C_HTTP == MKResult._MK_CATEGORY(aRes))
            {
                // Each branch compares aRes with one static field in turn, so branch order affects
                // only the number of comparisons, not the result. A code in this category with no
                // field, such as hex-form 418, falls through to null.
                if (aRes == MK_S_HTTP_100)
                {
                    aName = "MK_S_HTTP_100";
                    return "HTTP/100: Continue";
                }
                else if (aRes == MK_S_HTTP_101)
                {
                    aName = "MK_S_HTTP_101";
                    return "HTTP/101: Switching Protocols";
                }
                else if (aRes == MK_S_HTTP_200)
                {
                    aName = "MK_S_HTTP_200";
                    return "HTTP/200: OK";
                }
                else if (aRes == MK_S_HTTP_201)
                {
                    aName = "MK_S_HTTP_201";
                    return "HTTP/201: Created";
                }
                else if (aRes == MK_S_HTTP_202)
                {
                    aName = "MK_S_HTTP_202";
                    return "HTTP/202: Accepted";
                }
                else if (aRes == MK_S_HTTP_203)
                {
                    aName = "MK_S_HTTP_203";
                    return "HTTP/203: Non-Authoritative Information";
                }
                else if (aRes == MK_S_HTTP_204)
                {
                    aName = "MK_S_HTTP_204";
                    return "HTTP/204: No Content";
                }
                else if (aRes == MK_S_HTTP_205)
                {
                    aName = "MK_S_HTTP_205";
                    return "HTTP/205: Reset Content";
                }
                else if (aRes == MK_S_HTTP_206)
                {
                    aName = "MK_S_HTTP_206";
                    return "HTTP/206: Partial Content";
                }
                else if (aRes == MK_S_HTTP_300)
                {
                    aName = "MK_S_HTTP_300";
                    return "HTTP/300: Multiple Choices";
                }
                else if (aRes == MK_S_HTTP_301)
                {
                    aName = "MK_S_HTTP_301";
                    return "HTTP/301: Moved Permanently";
                }
                else if (aRes == MK_S_HTTP_302)
                {
                    aName = "MK_S_HTTP_302";
                    return "HTTP/302: Found";
                }
                else if (aRes == MK_S_HTTP_303)
                {
                    aName = "MK_S_HTTP_303";
                    return "HTTP/303: See Other";
                }
                else if (aRes == MK_S_HTTP_304)
                {
                    aName = "MK_S_HTTP_304";
                    return "HTTP/304: Not Modified";
                }
                else if (aRes == MK_S_HTTP_305)
                {
                    aName = "MK_S_HTTP_305";
                    return "HTTP/305: Use Proxy";
                }
                else if (aRes == MK_S_HTTP_307)
                {
                    aName = "MK_S_HTTP_307";
                    return "HTTP/307: Temporary Redirect";
                }
                else if (aRes == MK_E_HTTP_FAIL)
                {
                    // FAIL and CRIT share their descriptions with the file manager codes; only the
                    // names differ.
                    aName = "MK_E_HTTP_FAIL";
                    return "Unspecified failure";
                }
                else if (aRes == MK_E_HTTP_CRIT)
                {
                    aName = "MK_E_HTTP_CRIT";
                    return "Unspecified critical/abortive failure";
                }
                else if (aRes == MK_E_HTTP_400)
                {
                    // The error branches compare against the private numbered fields, which hold
                    // the same values as their public aliases.
                    aName = "MK_E_HTTP_400";
                    return "HTTP/400: Bad Request";
                }
                else if (aRes == MK_E_HTTP_401)
                {
                    aName = "MK_E_HTTP_401";
                    return "HTTP/401: Unauthorized";
                }
                else if (aRes == MK_E_HTTP_402)
                {
                    aName = "MK_E_HTTP_402";
                    return "HTTP/402: Payment Required";
                }
                else if (aRes == MK_E_HTTP_403)
                {
                    aName = "MK_E_HTTP_403";
                    return "HTTP/403: Forbidden";
                }
                else if (aRes == MK_E_HTTP_404)
                {
                    aName = "MK_E_HTTP_404";
                    return "HTTP/404: Not Found";
                }
                else if (aRes == MK_E_HTTP_405)
                {
                    aName = "MK_E_HTTP_405";
                    return "HTTP/405: Method Not Allowed";
                }
                else if (aRes == MK_E_HTTP_406)
                {
                    aName = "MK_E_HTTP_406";
                    return "HTTP/406: Not Acceptable";
                }
                else if (aRes == MK_E_HTTP_407)
                {
                    aName = "MK_E_HTTP_407";
                    return "HTTP/407: Proxy Authentication Required";
                }
                else if (aRes == MK_E_HTTP_408)
                {
                    aName = "MK_E_HTTP_408";
                    return "HTTP/408: Request Time-out";
                }
                else if (aRes == MK_E_HTTP_409)
                {
                    aName = "MK_E_HTTP_409";
                    return"HTTP/409: Conflict";
                }
                else if (aRes == MK_E_HTTP_410)
                {
                    aName = "MK_E_HTTP_410";
                    return "HTTP/410: Gone";
                }
                else if (aRes == MK_E_HTTP_411)
                {
                    aName = "MK_E_HTTP_411";
                    return "HTTP/411: Length Required";
                }
                else if (aRes == MK_E_HTTP_412)
                {
                    aName = "MK_E_HTTP_412";
                    return "HTTP/412: Precondition Failed";
                }
                else if (aRes == MK_E_HTTP_413)
                {
                    aName = "MK_E_HTTP_413";
                    return "HTTP/413: Request Entity Too Large";
                }
                else if (aRes == MK_E_HTTP_414)
                {
                    aName = "MK_E_HTTP_414";
                    return"HTTP/414: Request-URI Too Large";
                }
                else if (aRes == MK_E_HTTP_415)
                {
                    aName = "MK_E_HTTP_415";
                    return "HTTP/415: Unsupported Media Type";
                }
                else if (aRes == MK_E_HTTP_416)
                {
                    aName = "MK_E_HTTP_416";
                    return "HTTP/416: Requested range not satisfiable";
                }
                else if (aRes == MK_E_HTTP_417)
                {
                    aName = "MK_E_HTTP_417";
                    return "HTTP/417: Expectation Failed";
                }
                else if (aRes == MK_E_HTTP_500)
                {
                    aName = "MK_E_HTTP_500";
                    return "HTTP/500: Internal Server Error";
                }
                else if (aRes == MK_E_HTTP_501)
                {
                    aName = "MK_E_HTTP_501";
                    return"HTTP/501: Not Implemented";
                }
                else if (aRes == MK_E_HTTP_502)
                {
                    aName = "MK_E_HTTP_502";
                    return "HTTP/502: Bad Gateway";
                }
                else if (aRes == MK_E_HTTP_503)
                {
                    aName = "MK_E_HTTP_503";
                    return "HTTP/503: Service Unavailable";
                }
                else if (aRes == MK_E_HTTP_504)
                {
                    aName = "MK_E_HTTP_504";
                    return "HTTP/504: Gateway Time-out";
                }
                else if (aRes == MK_E_HTTP_505)
                {
                    aName = "MK_E_HTTP_505";
                    return "HTTP/505: HTTP Version not supported";
                }
            }
            // This is reached for any code that no branch above recognises, including codes of
            // other categories, and this method does not assign aName then.
            return null;
        }
    }
}
