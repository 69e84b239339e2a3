/*
 * Turns SOAP response text into result objects using LINQ to XML. A caller stores the raw response
 * in DataToParse, whose setter rewrites default namespace declarations. It then calls the parse
 * method for the expected response, or first asks IsFaultResponse to choose between a normal parse
 * and a fault parse. Each parse method reparses the stored string and reads only the first
 * matching element. It returns null when the text is null, the element is absent, or a required
 * child is missing.
 */
namespace com.tortatra.soap {
    using System;
    using System.Linq;
    using System.Xml.Linq;

    using com.tortatra.basis;
    using com.tortatra.soap.soapclasses;
    using com.tortatra.soap.exception;

    public class SoapParser {
        private const string TAG = "SoapParser - ";

        /// <summary>
        /// Local names of the request and response body elements; the response names are looked up
        /// either in the NS2 namespace or with no namespace, depending on the method.
        /// </summary>
        public const string SOAP_METHOD_ISVALIDSUBSCRIBER = "isValidSubscriber";
        public const string SOAP_METHOD_GETTERMSANDCONDITION = "getTermsAndConditions";
        public const string SOAP_METHOD_INITIALSUBSCRIBER = "initiateSubscriber";
        public const string SOAP_METHOD_ISVALIDSUBSCRIBER_RESPONSE = "isValidSubscriberResponse";
        public const string SOAP_METHOD_GETTERMSANDCONDITION_RESPONSE = "getTermsAndConditionsResponse";
        public const string SOAP_METHOD_INITIALSUBSCRIBER_RESPONSE = "initiateSubscriberResponse";


        /// <summary>
        /// Child element names inside each terms element; all three must exist for a terms entry to
        /// parse.
        /// </summary>
        public const string GETTERMSANDCONDITION_TERMS = "terms";
        public const string GETTERMSANDCONDITION_VERSIONID = "versionID";
        public const string GETTERMSANDCONDITION_LANG = "lang";
        public const string GETTERMSANDCONDITION_TEXT = "text";


        
        public const string ISVALIDSUBSCRIBER_RESULT = "result";

        /// <summary>
        /// Element names of a SOAP 1.1 fault. Fault is matched in the envelope namespace;
        /// faultcode, faultstring and detail with no namespace; status and message in NS2; and
        /// faultDescription in CER.
        /// </summary>
        public const string SOAP_FAULT = "Fault";
        public const string SOAP_FAULTCODE = "faultcode";
        public const string SOAP_FAULTSTRING = "faultstring";
        public const string SOAP_DETAIL = "detail";
        public const string SOAP_STATUS = "status";
        public const string SOAP_MESSAGE = "message";
        public const string SOAP_FAULTDESCRIPTION = "faultDescription";

        private const string NAMESPACE_NS2 = "http://pat.ws.aab.ixnotia.com/webService/Common";
        private const string NAMESPACE_S = "http://schemas.xmlsoap.org/soap/envelope/";
        private const string NAMESPACE_CER = "http://csi.cingular.com/CSI/Namespaces/Types/Public/ErrorResponse.xsd";

        
        /// <summary>
        /// XNamespace values combined with local names, as in NS2 + name, to build qualified XName
        /// lookups; an element matches only if both the URI and the local name agree.
        /// </summary>
        private XNamespace NS2 = "http://pat.ws.aab.ixnotia.com/webService/Common";
        private XNamespace SOAP = "http://schemas.xmlsoap.org/soap/envelope/";
        private XNamespace CER = "http://csi.cingular.com/CSI/Namespaces/Types/Public/ErrorResponse.xsd";

        private string _dataToParse;
        private TermsAndConditions _termsAndConditionsRes;

        /// <summary>
        /// Stores the response text through the DataToParse setter, so the namespace rewrite is
        /// applied immediately.
        /// </summary>
        public SoapParser(string datatoparse) {


            DataToParse = datatoparse;
        }

        public enum ResponseTag {

            SOAP_ISVALIDSUBSCBERSRESPONSE,
            SOAP_TERMSANDCONDITIONSRESPONSE,
            SOAP_INITIATESUBSCRIBER
        }

        /// <summary>
        /// Leaves DataToParse null, so each parse method logs and returns null until the property
        /// is set.
        /// </summary>
        public SoapParser(string filename, Boolean flag) {
        }

        public string DataToParse {
            get { return _dataToParse; }
            // Turns each default namespace declaration into a prefixed one, so unprefixed elements
            // end up in no namespace and can be found by bare names such as terms. For example, <r
            // xmlns="urn:a"><terms/></r> becomes <r xmlns:QuaviZo="urn:a"><terms/></r>, where
            // terms has an empty namespace. Prefixed declarations such as xmlns:ns2= do not
            // contain the searched text and stay intact, which is why some lookups still need NS2.
            set {
                if(value != null && value.Contains("xmlns=")) {
                    value = value.Replace("xmlns=", "xmlns:QuaviZo=");
                }
                _dataToParse = value;
            }
        }

        /// <summary>
        /// Runs the parse method that matches tag but does not keep the object it returns, and
        /// returns true in every case; call the specific method to get the parsed object.
        /// </summary>
        public bool ParseData(ResponseTag tag) {
            if(tag == ResponseTag.SOAP_TERMSANDCONDITIONSRESPONSE) {
                ParseTermsAndConditionResponse();
            }
            else if(tag == ResponseTag.SOAP_ISVALIDSUBSCBERSRESPONSE) {
                ParseIsValidSubscriberResponse();
            }
            else if(tag == ResponseTag.SOAP_INITIATESUBSCRIBER) {
                ParseInitiateSubscriber();
            }
            return true;
        }

        /// <summary>
        /// Reports success only by the presence of the response element: exactly one NS2-qualified
        /// initiateSubscriberResponse yields InitiateSubscriber(true), while zero or several yield
        /// null.
        /// </summary>
        public InitiateSubscriber ParseInitiateSubscriber() {
            if(DataToParse == null) {
                Log.e(TAG + "ParseInitiateSubscriber DataToParse null ");
            }
            else {
                try {
                    // Malformed text makes XElement.Parse throw XmlException, which is not an
                    // InvalidOperationException and so reaches the caller.
                    XElement n = XElement.Parse(DataToParse);

                    int id = n.Descendants(NS2 + SOAP_METHOD_INITIALSUBSCRIBER_RESPONSE).Count();
                    if(id == 1) {
                        return new InitiateSubscriber(true);
                    }
                    
                }
                catch(System.InvalidOperationException e) {
                    Log.e(TAG + "ParseInitiateSubscriber InvalidOperationException " + e.Message); 
                    return null;
                }
            }
            return null;
        }

        public TermsAndConditions ParseTermsAndConditionResponse() {
            if(DataToParse == null) {
                Log.e(TAG + "ParseTermsAndConditionResponse DataToParse null ");
            }
            else {
                try {
                    XElement n = XElement.Parse(DataToParse);

                    // The query is lazy, so the First calls run inside the foreach below, still
                    // within the try. A terms element lacking versionID, lang or text throws
                    // InvalidOperationException there, and the method returns null.
                    var tncres =
                        from t in n.Descendants(GETTERMSANDCONDITION_TERMS)
                        select new {
                            VersionID = t.Descendants(GETTERMSANDCONDITION_VERSIONID).First().Value,
                            Lang = t.Descendants(GETTERMSANDCONDITION_LANG).First().Value,
                            Text = t.Descendants(GETTERMSANDCONDITION_TEXT).First().Value,
                        };
                    // Returns on the first terms element found and ignores any later ones; with
                    // none, the loop is skipped and null is returned.
                    foreach(var tnc in tncres) {
                        System.Console.WriteLine(tnc.VersionID);
                        System.Console.WriteLine(tnc.Lang);
                        System.Console.WriteLine(tnc.Text);
                        return new TermsAndConditions(tnc.VersionID, tnc.Lang, tnc.Text);
                    }
                    
                }
                catch(System.InvalidOperationException e) {
                    Log.e(TAG + "ParseTermsAndConditionResponse InvalidOperationException " + e.Message); 
                    return null;
                }
            }
            return null;
        }

        public ValidSubscriber ParseIsValidSubscriberResponse() {
            if(DataToParse == null) {
                Log.e(TAG + "ParseIsValidSubscriberResponse DataToParse null ");
            }
            else {
                try {

                    XElement n = XElement.Parse(DataToParse);
                    // Both isValidSubscriberResponse and result are matched without a namespace,
                    // so they must be unprefixed elements whose default namespace the setter
                    // removed.
                    var tncres =
                        from t in n.Descendants(SOAP_METHOD_ISVALIDSUBSCRIBER_RESPONSE)
                        select new {
                            Result = t.Descendants(ISVALIDSUBSCRIBER_RESULT).First().Value,
                        };
                    foreach(var aIsValidSubscriber in tncres) {
                        System.Console.WriteLine(aIsValidSubscriber.Result);
                        // The result text is passed through as a string, without conversion.
                        return new ValidSubscriber(aIsValidSubscriber.Result);
                    }
                }
                catch(System.InvalidOperationException e) {
                    Log.e(TAG + "ParseIsValidSubscriberResponse InvalidOperationException " + e.Message); 
                    return null;
                }
            }
            return null;
        }

        public FaultResponse ParseFaultResponse() {
            if(DataToParse == null) {
                Log.e(TAG + "ParseFaultResponse DataToParse null ");
            }
            else {
                try {
                    XElement n = XElement.Parse(DataToParse);

                    // Each envelope-namespace Fault must contain faultcode, faultstring, detail,
                    // and NS2 status and message; if any is missing, First throws and null is
                    // returned.
                    var tncres =
                        from t in n.Descendants(SOAP + SOAP_FAULT)
                        select new {
                            FaultCode = t.Descendants(SOAP_FAULTCODE).First().Value,
                            FaultString = t.Descendants(SOAP_FAULTSTRING).First().Value,
                            Detail = t.Descendants(SOAP_DETAIL).First().Value,
                            Status = t.Descendants(NS2 + SOAP_STATUS).First().Value,
                            Message = t.Descendants(NS2 + SOAP_MESSAGE).First().Value
                        };
                    foreach(var aFaultResponse in tncres) {
                        System.Console.WriteLine(aFaultResponse.FaultCode);
                        // The detail text only has to be present; its value is not passed to
                        // FaultResponse.
                        return new FaultResponse(aFaultResponse.FaultCode,
                                                aFaultResponse.FaultString,
                                                aFaultResponse.Status,
                                                aFaultResponse.Message);
                        
                    }
                }
                catch(System.InvalidOperationException e) {
                    Log.e(TAG + "ParseFaultResponse InvalidOperationException " + e.Message); 
                    return null;
                }
            }
            return null;
        }

        public FaultResponse ParseFaultResponseAlgo2() {
            if(DataToParse == null) {
                Log.e(TAG + "ParseFaultResponseAlgo2 DataToParse null ");
            }
            else {
                try {
                    XElement n = XElement.Parse(DataToParse);

                    // Reads the fault form whose only required child is faultDescription in the
                    // CER namespace.
                    var tncres =
                        from t in n.Descendants(SOAP + SOAP_FAULT)
                        select new {
                            FaultDescription = t.Descendants(CER + SOAP_FAULTDESCRIPTION).First().Value,
                        };
                    foreach(var aFaultResponse in tncres) {
                        System.Console.WriteLine(aFaultResponse.FaultDescription);
                        // Fields this fault form lacks are filled with "-1", and the description
                        // takes the position that Message has in ParseFaultResponse.
                        return new FaultResponse("-1",
                                                "-1",
                                                "-1",
                                                aFaultResponse.FaultDescription);
                        
                    }
                }
                catch(System.InvalidOperationException e) {
                    Log.e(TAG + "ParseFaultResponseAlgo2 InvalidOperationException " + e.Message); 
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Scans every element below the root and reports a fault when any name string contains
        /// Fault, faultcode or faultstring. Name.ToString gives {namespaceURI}localName, so the
        /// namespace URI is part of the tested text. Contains is case sensitive, so the lowercase
        /// names need their own checks. There is no null check or catch here, so parse errors reach
        /// the caller.
        /// </summary>
        public bool IsFaultResponse() {
            XElement n = XElement.Parse(DataToParse);
            var tncres =
                        from t in n.Descendants()
                        select new {
                            Name = t.Name.ToString()
                        };
            foreach(var anE in tncres) {


                if(anE.Name.Contains(SOAP_FAULT) || 
                    anE.Name.Contains(SOAP_FAULTCODE) ||
                    anE.Name.Contains(SOAP_FAULTSTRING)) {
                    
                    return true;
                }
            }
            return false;
        }
    }
}
