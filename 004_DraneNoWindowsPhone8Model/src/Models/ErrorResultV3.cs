/*
 * Result type for failed calls: it rejects a success code at construction and defaults to
 * UnknownError when built without arguments.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.REST;
using System.Xml.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [DataContract]
    [XmlRoot("ErrorResult")]
    public class ErrorResultV3 : BaseResultV3
    {
        public const string ElementName = "ErrorResult";

        public ErrorResultV3(EnumResultCode resultCode, string debugInfo = null)
        {
            if (resultCode == EnumResultCode.Success)
                throw new InvalidOperationException("ErrorResult cant have EnumResultCode.Success");

            ResultCode = resultCode;
            DebugInfo = debugInfo;
        }

        public ErrorResultV3()
        {
            ResultCode = EnumResultCode.UnknownError;
        }

        /// <summary>
        /// Example: with DebugInfo null the text is "[ ResultCode: X ]", then a newline, then
        /// "DebugInfo: " with nothing after it.
        /// </summary>
        public override string ToString()
        {
            return string.Format("[ ResultCode: {0} ]\nDebugInfo: {1}", ResultCode, DebugInfo);
        }
    }
}
