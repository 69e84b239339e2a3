namespace com.tortatra.soap {
	using com.tortatra.basis;
	using System;
	using System.Collections.Generic;
	using System.Xml.Linq;
	using System.Xml.Serialization;

	/// <summary>
	/// It contains methods to construct SAOP Requests
	/// </summary>
	public class SoapPacketConstructor {
		/// <summary>
		/// TAG for Logging
		/// </summary>
		private const String TAG = "SoapPacketConstructor - ";
		/// <summary>
		/// soap method name to fetch request packet for IsvalidSubscriber
		/// </summary>
		private const String SOAP_METHOD_ISVALIDSUBSCRIBER = "isValidSubscriber";
		/// <summary>
		/// soap method name to fetch request packet for GettermsANDCondition
		/// </summary>
		private const String SOAP_METHOD_GETTERMSANDCONDITION = "getTermsAndConditions";
		/// <summary>
		/// soap method name to fetch request packet for InitialSubscriber
		/// </summary>
		private const String SOAP_METHOD_INITIALSUBSCRIBER = "initiateSubscriber";
		/// <summary>
		/// data To be parsed
		/// </summary>
		private String _dataToParse;
		/// <summary>
		/// Static instance
		/// </summary>
		private static SoapPacketConstructor _instance;
		/// <summary>
		/// Api list
		/// </summary>
		private Dictionary<String, String> _ApiList;

		/// <summary>
		/// Initialising the instance varaibles
		/// </summary>
		private SoapPacketConstructor() {
			_ApiList = new Dictionary<string, string>();
		}

		/// <summary>
		/// Instance getter
		/// </summary>
		public static SoapPacketConstructor Instance {
			get {
				if (_instance == null) {
					_instance = new SoapPacketConstructor();
				}

				return _instance;
			}
		}

		public String DataToParse {
			get { return _dataToParse; }
			set { _dataToParse = value; }
		}

		/// <summary>
		/// Parses the data and stores it in the variable (Prepare the packet)
		/// </summary>
		public void ParseRequestData() {
			// DataToParse must be set first; this reads the field once per call.
			try {
				XmlSerializer serializer = new XmlSerializer(typeof(SoapApis));
				XDocument xmlDoc = XDocument.Parse(_dataToParse);

				SoapApis soapApis = (SoapApis)serializer.Deserialize(xmlDoc.CreateReader());

				foreach (Api obj in soapApis.ApiCollection) {
					// Add throws on a duplicate or null ApID, so the loop stops at that entry.
					// Earlier entries stay stored and later ones are skipped. Calling this twice
					// re-adds the same IDs and fails at the first.
					_ApiList.Add(obj.ApID, obj.ApiPacket);
				}
			} catch (Exception e) {
				// Every failure is only logged: a null or malformed DataToParse, a schema mismatch
				// or a duplicate ID. The list keeps whatever was added before the error.
				Log.e(TAG + "ParseRequestData Exception " + e.Message);
			}
		}

		/// <summary>
		/// gets the Request Packet for a particular tag
		/// </summary>
		/// <param name="tag">Tag</param>
		/// <returns>corresponding packet</returns>
		public String GetRequestPacket(RequestTag tag) {
			String request = null;

			if (_ApiList != null) {
				if (tag == RequestTag.SOAP_INITIATESUBSCRIBERREQ) {
					// TryGetValue writes null into request when the key is absent, so a missing
					// template comes back as null.
					_ApiList.TryGetValue(SOAP_METHOD_INITIALSUBSCRIBER, out request);
				} else if (tag == RequestTag.SOAP_ISVALIDSUBSCBERSREQ) {
					_ApiList.TryGetValue(SOAP_METHOD_ISVALIDSUBSCRIBER, out request);
				} else if (tag == RequestTag.SOAP_TERMSANDCONDITIONSREQ) {
					_ApiList.TryGetValue(SOAP_METHOD_GETTERMSANDCONDITION, out request);
				}
			}

			return request;
		}

		/// <summary>
		/// Tags for various soap calls
		/// </summary>
		public enum RequestTag {
			/// <summary>
			/// SOAP call signature for IsValidSubscriber
			/// </summary>
			SOAP_ISVALIDSUBSCBERSREQ,
			/// <summary>
			/// SOAP call signature for GettingTermsAndCondition
			/// </summary>
			SOAP_TERMSANDCONDITIONSREQ,
			/// <summary>
			/// SOAP call signature for InitialSubscriber
			/// </summary>
			SOAP_INITIATESUBSCRIBERREQ
		};
	}
}
