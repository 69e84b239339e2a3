/*
 * Describes one activity: its id, type, date and acting user, plus detail records for the entities
 * involved. The same attributes drive XML, JSON and data-contract serialization. DisplayText is a
 * computed label that JSON and data contracts skip.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using DraneNo.WindowsPhone8.Model.REST;
using System.Runtime.Serialization;

namespace DraneNo.WindowsPhone8.Model.Models
{
    [XmlRoot("Activity")]
    [DataContract]
    public class ActivityV3
    {
        public const string ElementName = "Activity";

        #region .. Constructors ..

        public ActivityV3()
        {
            // Starts as an empty list, so Details is non-null after construction.
            this.Details = new List<ActivityDetailV3>();
        }

        #endregion

        #region .. Properties ..
        
        [JsonProperty]
        [DataMember]
        public Guid ActivityId { get; set; }

        [JsonProperty]
        [DataMember]
        public ActivityType ActivityType { get; set; }

        [JsonProperty]
        [DataMember]
        public DateTime Date { get; set; }
        
        [JsonProperty]
        [DataMember]
        public Guid ActingUserId { get; set; }

        [JsonProperty]
        [DataMember]
        public string ActingUserName { get; set; }
        
        [JsonIgnore]
        [IgnoreDataMember]
        public string DisplayText
        {
            get
            {
                // For activity type X and user Y this returns "X by Y". A null ActingUserName
                // gives "X by ".
                return string.Format("{0} by {1}", ActivityType, ActingUserName);
            }
        }
        
        [JsonProperty]
        [DataMember]
        [XmlArrayItem("ActivityDetail")]
        [XmlArray]
        public List<ActivityDetailV3> Details { get; set; }

        #endregion
    }
}
