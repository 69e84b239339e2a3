using System.Collections.Generic;
using System.Runtime.Serialization;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// The phone's answer to a request of the test framework: the request's command and identifier, and
    /// the request itself.
    /// </summary>
    [DataContract(Name = "ResponseFromPhoneBase", Namespace = "http://www.vendor.example/UITestManager")]
    public class ResponseFromPhoneBase : BaseItem
    {
        public string Command { get; set; }

        public string RequestIdentifier { get; set; }

        public string OriginalRequest { get; set; }

        protected override IList<string> GetProperties()
        {
            IList<string> retVal = base.GetProperties();
            retVal.Add("Command");
            retVal.Add("RequestIdentifier");
            retVal.Add("OriginalRequest");
            return retVal;
        }
    }

    /// <summary>
    /// Named as a known type of recorded items; nothing here sends requests to the phone.
    /// </summary>
    [DataContract(Name = "RequestToPhoneBase", Namespace = "http://www.vendor.example/UITestManager")]
    public abstract class RequestToPhoneBase : RecordedItem
    {
        protected RequestToPhoneBase()
            : base(ContextType.Unknown, 0)
        {
        }
    }

    /// <summary>
    /// Named as a known type of recorded items; nothing here records another device's actions.
    /// </summary>
    [DataContract(Name = "AnotherDeviceAction", Namespace = "http://www.vendor.example/UITestManager")]
    public abstract class AnotherDeviceAction : RecordedItem
    {
        protected AnotherDeviceAction()
            : base(ContextType.Unknown, 0)
        {
        }
    }
}
