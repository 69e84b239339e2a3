/*
 * A serializable record for one entity linked to an activity: its detail type, its Guid and a
 * title, stored under the ActivityDetail element in XML, JSON and data-contract form.
 */
using System;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
	[XmlRoot("ActivityDetail")]
    [DataContract]
    public class ActivityDetailV3
    {
        /// <summary>
        /// Same text as the XmlRoot name on this class.
        /// </summary>
        public const string ElementName = "ActivityDetail";

        #region · Properties ·

        [JsonProperty]
        [DataMember]
        public ActivityDetailType ActivityDetailType { get; set; }

        [JsonProperty]
        [DataMember]
        public Guid EntityId { get; set; }
        
        [DataMember]
        [JsonProperty]
        public string Title { get; set; }

        #endregion
    }
}
