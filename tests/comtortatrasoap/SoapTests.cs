using System;
using System.IO;
using com.tortatra.soap;
using com.tortatra.soap.exception;
using Xunit;

namespace Tests.comtortatrasoap
{
    public class SoapTests
    {
        private const string Envelope = "<S:Envelope xmlns:S=\"http://schemas.xmlsoap.org/soap/envelope/\"><S:Body>{0}</S:Body></S:Envelope>";
        private const string Common = "http://pat.ws.aab.ixnotia.com/webService/Common";

        [Fact]
        public void Packets_ComeFromTheShippedSoapCalls()
        {
            SoapPacketConstructor constructor = SoapPacketConstructor.Instance;
            constructor.DataToParse = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "soap/xml/SOAPCalls.xml"));
            constructor.ParseRequestData();

            Assert.Contains("<com:isValidSubscriber/>", constructor.GetRequestPacket(SoapPacketConstructor.RequestTag.SOAP_ISVALIDSUBSCBERSREQ));
            Assert.Contains("<language>KEY_LANGUAGE</language>", constructor.GetRequestPacket(SoapPacketConstructor.RequestTag.SOAP_TERMSANDCONDITIONSREQ));
            Assert.Contains("<versionID>KEY_VERSIONID</versionID>", constructor.GetRequestPacket(SoapPacketConstructor.RequestTag.SOAP_INITIATESUBSCRIBERREQ));
        }

        [Fact]
        public void Answers_AreReadFromTheirElements()
        {
            SoapParser valid = new SoapParser(string.Format(Envelope, "<isValidSubscriberResponse xmlns=\"" + Common + "\"><result>true</result></isValidSubscriberResponse>"));
            Assert.False(valid.IsFaultResponse());
            Assert.Equal("true", valid.ParseIsValidSubscriberResponse().Result);

            SoapParser terms = new SoapParser(string.Format(Envelope, "<terms><versionID>3_eng</versionID><lang>ENGLISH</lang><text>Kept.</text></terms>"));
            Assert.Equal("3_eng", terms.ParseTermsAndConditionResponse().VersionID);

            Assert.NotNull(new SoapParser(string.Format(Envelope, "<ns2:initiateSubscriberResponse xmlns:ns2=\"" + Common + "\"/>")).ParseInitiateSubscriber());
            Assert.Null(new SoapParser(string.Format(Envelope, "<initiateSubscriberResponse/>")).ParseInitiateSubscriber());
        }

        [Fact]
        public void Fault_GivesItsStatusAndMessage_OrItsDescription()
        {
            SoapParser fault = new SoapParser(string.Format(Envelope, "<S:Fault><faultcode>S:Server</faultcode><faultstring>No</faultstring><detail>"
                + "<ns2:status xmlns:ns2=\"" + Common + "\">10402</ns2:status><ns2:message xmlns:ns2=\"" + Common + "\">Prepaid</ns2:message></detail></S:Fault>"));
            Assert.True(fault.IsFaultResponse());
            FaultResponse response = fault.ParseFaultResponse();
            Assert.Equal("10402", response.Status);
            Assert.Equal("Prepaid", response.Message);

            SoapParser described = new SoapParser(string.Format(Envelope, "<S:Fault><faultcode>S:Client</faultcode>"
                + "<cer:faultDescription xmlns:cer=\"http://csi.cingular.com/CSI/Namespaces/Types/Public/ErrorResponse.xsd\">Line suspended</cer:faultDescription></S:Fault>"));
            Assert.Null(described.ParseFaultResponse());
            Assert.Equal("Line suspended", described.ParseFaultResponseAlgo2().Message);
        }
    }
}
