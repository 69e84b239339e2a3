/*
 * XML response to acting on a terms-and-conditions document, with the status block, the next step
 * as raw text, and a check of the status code against a fixed set of codes.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Ixnotia.Locker.Models.Security;

namespace Ixnotia.Locker.Models.Registration
{
    [XmlRoot("treattcResponse", Namespace = "")]
    public class TreatTermsConditionsResponse : CustomXmlSerializable
    {
        /// <summary>
        /// Used as a set of status codes: only the keys matter, and every value is empty.
        /// </summary>
        [XmlIgnore]
        private Dictionary<string, string> _registeredErrorCodes;
        [XmlElement("responseStatus")]
        public ResponseStatus ResponseStatus { get; set; }
        [XmlElement("nextStep")]
        public string NextStep { get; set; }

        /// <summary>
        /// Exact, case-sensitive string match of ResponseStatus.StatusCode against the keys.
        /// ResponseStatus and its StatusCode must be set before this is read, or the read throws.
        /// </summary>
        public bool InRegisteredErrorState { get { return _registeredErrorCodes.ContainsKey(ResponseStatus.StatusCode); } }

        public TreatTermsConditionsResponse()
            : base()
        {
            _registeredErrorCodes = new Dictionary<string, string>()
            {
                {"209", String.Empty },
                {"226", String.Empty },
                {"285", String.Empty },
                {"510", String.Empty },
                {"503", String.Empty },
                {"500", String.Empty },
            };
        }
    }
}
