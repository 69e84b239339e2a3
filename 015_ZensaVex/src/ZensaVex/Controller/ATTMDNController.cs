/*
 * Sends an MDN string to a server in a request header on a GET, then turns the XML reply into a
 * result code and message and raises property-change notifications for both. SubmitToServer
 * creates the timer and issues the request. HandleResponseString reads CODE and MESSAGE from the
 * reply. HandleServerResult then calls OnSuccess or OnFail and raises WebAPIResultEvent. Every On*
 * override stops AddTimer, which only SubmitToServer creates.
 */
using System;
using System.Xml.Linq;
using System.Windows.Threading;
using Platform;
using System.Net;
using System.Windows.Controls;
using System.ComponentModel;

namespace ZensaVex.Controller
{
    public class ATTMDNController : WebAPIWrapper, INotifyPropertyChanged
    {
        private const string XROOT = "ACK";
        private const string XCODE = "CODE";
        private const string XMESSAGE = "MESSAGE";
        
        string message;
        MDN_RESULT result;
        internal string Message
        {
            get
            {
                return this.message;
            }
            private set
            {
                if (value != this.message)
                {
                    this.message = value;
                }
                // Raised even when the value is unchanged, so listeners hear every assignment,
                // repeats included.
                NotifyPropertyChanged("Message");
            }
        }

        internal MDN_RESULT Result
        {
            get
            {
                return this.result;
            }
            private set
            {
                if (value != this.result)
                {
                    this.result = value;
                }
                NotifyPropertyChanged("Result");
            }
        }

        DispatcherTimer AddTimer;


        internal void SubmitToServer(string MDNString)
        {
            AddTimer = new DispatcherTimer();
            AddTimer.Tick += new EventHandler(AddTimer_Tick);
            // The interval is JSONVariables.MDNTimeOut taken as whole seconds.
            AddTimer.Interval = new TimeSpan(0, 0, JSONVariables.MDNTimeOut);
            // The MDN travels as a header, not in the URL.
            AddHeader("MDN_NUMBER", MDNString);
            // The query string is just the URL-encoded current tick count, so each request gets a
            // distinct URL.
            SubmitGet("?" + HttpUtility.UrlEncode(System.DateTime.Now.Ticks.ToString()), Platform.Platform.RadioServerUrl +
                PropertiesManager.GetProperty("IxnotiaVPNPath"));
        }

        protected override void HandleResponseString(string ResponseString)
        {
            XElement Root = null;
            try
            {
                Root = XElement.Parse(ResponseString);
                // The CODE text is parsed as an integer and cast to the enum; bad XML, a missing
                // CODE element or non-numeric text all end as NO_MDN.
                this.Result = (MDN_RESULT)int.Parse(Root.Element(XCODE).Value);
            }
            catch (Exception )
            {
                this.Result = MDN_RESULT.NO_MDN;
            }
                // Runs even after a parse failure; Root is then null, and the message falls back
                // to the fixed text.
                try
                {
                    this.Message = Root.Element(XMESSAGE).Value;
                }
                catch (Exception)
                {
                    this.Message = "Temp";
                }
            HandleServerResult();
        }

        /// <summary>
        /// Codes other than SUCCESS, SMS_FAIL and NO_MDN call no handler and raise no event.
        /// </summary>
        private void HandleServerResult()
        {
            if (this.Result == MDN_RESULT.SUCCESS)
            {
                // No document is available here, so null is passed.
                OnSuccess(null);

                if (WebAPIResultEvent != null)
                    WebAPIResultEvent(WEBAPI_RESULT.SUCCESS);
            }
            else if (this.Result == MDN_RESULT.SMS_FAIL || this.Result == MDN_RESULT.NO_MDN)
            {
                OnFail();
                if (WebAPIResultEvent != null)
                    WebAPIResultEvent(WEBAPI_RESULT.FAIL);
            }
        }

        private void AddTimer_Tick(object sender, EventArgs e)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// Error, fail, cancel and success all end the same way, by stopping the submit timer.
        /// </summary>
        protected override void OnError()
        {
            AddTimer.Stop();
        }
        protected override void OnFail()
        {
            AddTimer.Stop();
        }

        protected override void OnCancel()
        {
            AddTimer.Stop();
        }

        protected override void OnSuccess(XDocument Result)
        {
            AddTimer.Stop();
        }

        protected override void HandleXMLResults(XDocument Results)
        {
        }
    }
}
