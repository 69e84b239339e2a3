using System;
namespace EvvoLor.Backends
{
    /// <summary>
    /// Member names are spelled exactly as upper-case HTTP verbs.
    /// </summary>
    internal enum Method {

        /// <summary>
        /// HTTP Method represents the HTTP Action used by the MELSANOR Client.
        /// </summary>

        GET, POST, PUT, DELETE, HEAD, OPTIONS, PATCH
    }
}
