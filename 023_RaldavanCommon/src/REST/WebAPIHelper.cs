using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using Raldavan.Common.Serialization;

namespace Raldavan.Common.REST
{
    /// <summary>
    /// Parameter dictionary
    /// </summary>
    public class Query : Dictionary<string, string>
    {
    }

    /// <summary>
    /// API Call completion event arguments
    /// </summary>
    public class APICallCompletedEventArgs
    {
        /// <summary>
        /// Result of API call if successfully completed
        /// </summary>
        public String Result { get; set; }

        /// <summary>
        /// Web exception if an error has occured
        /// </summary>
        public WebException Exception { get; set; }
    }

    /// <summary>
    /// API Call completion event arguments
    /// </summary>
    public class BinaryAPICallCompletedEventArgs
    {
        /// <summary>
        /// Result of API call if successfully completed
        /// </summary>
        public Byte[] Result { get; set; }

        /// <summary>
        /// Web exception if an error has occured
        /// </summary>
        public WebException Exception { get; set; }
    }

    /// <summary>
    /// For POST supporting multipart 
    /// </summary>
    public class FileParameter
    {
        #region Constructors

        /// <summary>
        /// File parameter with name, filename, binary content
        /// </summary>
        /// <param name="parameterName">Parameter name</param>
        /// <param name="fileName">File name</param>
        /// <param name="bytes">File bytes</param>
        public FileParameter(String parameterName, String fileName, Byte[] bytes)
        {
            // The values are stored as given, with no null or empty checks.
            ParameterName = parameterName;
            FileName = fileName;
            // This keeps the same array reference, so changes to that array after construction are
            // seen through Bytes.
            Bytes = bytes;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Text parameter name
        /// </summary>
        public String ParameterName { get; set; }

        /// <summary>
        /// File name
        /// </summary>
        public String FileName { get; set; }

        /// <summary>
        /// Binary contents
        /// </summary>
        public Byte[] Bytes { get; set; }

        #endregion Properties
    }
}
