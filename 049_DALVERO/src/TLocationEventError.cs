/*
 * Serializable record of a failed locate for an asset. It holds the error details and a recorded
 * time that is stored as text and parsed into a DateTime on demand.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;
namespace DALVERO
{
    [DataContract]
    public class TLocationEventError
    {
         [DataMember]    
         public long assetId { get; set; }
        [DataMember]
        public String assetName { get; set; }
        [IgnoreDataMember]
        private DateTime date = DateTime.MinValue;
        [DataMember]
        public String dateRecorded { get; set; }
        [IgnoreDataMember]
        public DateTime DateRecorded
        {
            get
            {
                // DateTime.MinValue means "not parsed yet": the first read parses dateRecorded and
                // caches it. A write through the setter clears the cache.
                if (this.date == DateTime.MinValue)
                {
                    date = DateTime.ParseExact(this.dateRecorded,
                            "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz", CultureInfo.InvariantCulture);
                    return this.date;

                }
                else
                    return this.date;
            }
            set { this.dateRecorded = value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffzzz"); this.date = DateTime.MinValue; }
        }
        [DataMember]
        public TLocateError result { get; set; }

        /// <summary>
        /// Calls result.ToString() directly, so result must be set before this runs.
        /// </summary>
        public override String ToString()
        {
            return "[TLocationEventError] assetId=" + assetId + ", assetName=" + assetName + ", dateRecorded="
                    + dateRecorded + ", result=" + result.ToString();
        }
    }
}
