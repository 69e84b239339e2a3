/*
 * Serializable copy of the API's UserCapabilities: the recording length, whether HD is allowed,
 * and for HD and SD the maximum bitrate and the vertical resolutions for 4:3 and 16:9. Only
 * members marked DataMember take part in data contract serialization. TelnezoClientFactory.Resume
 * loads a saved instance of this type from transient state into the configuration service.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace Telnezo.Common.Model
{
    [DataContract]
    public class UserCapabilitiesModel
    {
        [DataMember]
        public string MaxRecordSeconds { get; set; }

        [DataMember]
        public bool CanRecordHD { get; set; }

        [DataMember]
        public int HDMaxKpsBitRate { get; set; }

        [DataMember]
        public int HDMaxVertical4x3Resolution { get; set; }

        [DataMember]
        public int HDMaxVertical16x9Resolution { get; set; }

        [DataMember]
        public int SDMaxKpsBitRate { get; set; }

        [DataMember]
        public int SDMaxVertical4x3Resolution { get; set; }

        [DataMember]
        public int SDMaxVertical16x9Resolution { get; set; }

        // Constructor to create the UserCapabilitiesModel from the API UserCapabilities
        public UserCapabilitiesModel(Telnezo.Api.Model.UserCapabilities userCapabilities)
        {
            // Every field is copied one to one, and MaxRecordSeconds stays a string as in the
            // source object. A null argument throws on this first read.
            this.MaxRecordSeconds = userCapabilities.MaxRecordSeconds;
            this.CanRecordHD = userCapabilities.CanRecordHD;
            this.HDMaxKpsBitRate = userCapabilities.HDMaxKpsBitRate;
            this.HDMaxVertical4x3Resolution = userCapabilities.HDMaxVertical4x3Resolution;
            this.HDMaxVertical16x9Resolution = userCapabilities.HDMaxVertical16x9Resolution;
            this.SDMaxKpsBitRate = userCapabilities.SDMaxKpsBitRate;
            this.SDMaxVertical4x3Resolution = userCapabilities.SDMaxVertical4x3Resolution;
            this.SDMaxVertical16x9Resolution = userCapabilities.SDMaxVertical16x9Resolution;
        }
    }
}
