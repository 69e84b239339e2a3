using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace nokia.test.applicationtestlib.Playback
{
    /// <summary>
    /// What the page showed at a step, as XML (a serialized PageInfo), or only the page's name, for
    /// playback to compare with.
    /// </summary>
    [DataContract(Name = "RecordedXmlScreenshot", Namespace = "http://www.vendor.example/UITestManager")]
    public class RecordedXmlScreenshot : RecordedItem
    {
        public enum XmlScreenshotType
        {
            /// <summary>
            /// The whole page is compared.
            /// </summary>
            Default,

            /// <summary>
            /// Only the page's name is compared.
            /// </summary>
            ValidatePageNameOnly
        }

        public RecordedXmlScreenshot()
            : base(ContextType.Unknown, 0)
        {
        }

        public RecordedXmlScreenshot(double timeOffset, string xmlScreenshot, ContextType contextType)
            : base(contextType, timeOffset)
        {
            XmlScreenshot = xmlScreenshot;
        }

        public string XmlScreenshot { get; set; }

        public XmlScreenshotType ValidationMode { get; set; }

        public override string DescriptionShort
        {
            get { return String.Format("{0} Xml screenshot", GetDescriptionForTimeOffset(TimeOffset)); }
        }

        public override string DescriptionLong
        {
            get { return DescriptionShort + " " + ValidationMode; }
        }

        protected override IList<string> GetProperties()
        {
            IList<string> retVal = base.GetProperties();
            retVal.Add("XmlScreenshot");
            retVal.Add("ValidationMode");
            return retVal;
        }
    }
}
