/*
 * Holds a user's recording limits: the maximum record length, whether HD recording is allowed, and
 * bit-rate and vertical-resolution caps for HD and SD at 4:3 and 16:9.
 */
using System.Runtime.Serialization;

namespace Telnezo.Api.Model
{
    [DataContract]
    public class UserCapabilities
    {
        /// <summary>
        /// Unlike the numeric limits, this is a string, so callers have to parse it themselves.
        /// </summary>
        [DataMember(Name = "maxRecordSeconds")]
        public string MaxRecordSeconds { get; set; }
        
        [DataMember(Name = "canRecordHD")]
        public bool CanRecordHD { get; set; }
        
        [DataMember(Name = "hdBitRateK")]
        public int HDMaxKpsBitRate { get; set; }
        
        [DataMember(Name = "hdVerticalRes4x3")]
        public int HDMaxVertical4x3Resolution { get; set; }
        
        [DataMember(Name = "hdVerticalRes16x9")]
        public int HDMaxVertical16x9Resolution { get; set; }
        
        [DataMember(Name = "sdBitRateK")]
        public int SDMaxKpsBitRate { get; set; }
        
        [DataMember(Name = "sdVerticalRes4x3")]
        public int SDMaxVertical4x3Resolution { get; set; }
        
        [DataMember(Name = "sdVerticalRes16x9")]
        public int SDMaxVertical16x9Resolution { get; set; }

        /// <summary>
        /// IsRequired = false lets the JSON omit this member; the property keeps its doubled 's',
        /// so code must use Occassion.
        /// </summary>
        [DataMember(Name = "occasion", IsRequired = false)]
        public Occasion Occassion { get; set; }
    }
}
