using System.IO.IsolatedStorage;

namespace com.tortatra.soap {
    /// <summary>
    /// class <code> SoapReqPacket </code> provides access to the <code> Packets </code> for making soap calls .
    /// Soap Packet is an xml constructed from SOAPCalls.xml stored in windows phone .
    /// </summary>
    /// 
    public class SoapReqPacket {

        /// <summary>
        /// parameter used to give soap handler method xml req Packet .
        /// </summary>
        private string _soapPacket;

        /// <summary>
        /// parameter used to give soap handle the request read from soapcall.xml .
        /// </summary>
        private string _soapMethod;

        /// <summary>
        /// getter method for soap Packet constructed from soapcall.xml
        /// </summary>
        public string SoapPacket
        {
            get
            {
                return _soapPacket;
            }
        }

        /// <summary>
        /// getter method for soap action read from soapcall.xml
        /// </summary>
        public string SoapMethod
        {
            get
            {
                return _soapMethod;
            }
        }
    }
}
